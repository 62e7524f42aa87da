using System.Collections.Generic;
using UnityEngine;

/// <summary>A list of localization keys; one is drawn at random (loading hints, rescue cries).</summary>
[CreateAssetMenu(fileName = "NewRandomTexts")]
public class RandomTextScriptableObj : ScriptableObject
{
    public List<string> texts = new List<string>();

    public string randomText
    {
        get { return texts.Count == 0 ? string.Empty : texts[Random.Range(0, texts.Count)]; }
    }
}
