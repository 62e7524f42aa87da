/*
 * An asset, created from the asset menu, that holds an ordered list of story texts.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ComicStory", menuName = "Comic Story definition", order = 1)]
public class ComicStoriesSO : ScriptableObject
{
	public List<string> storyTexts;
}
