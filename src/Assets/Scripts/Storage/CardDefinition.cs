/*
 * Card asset holding display text, an image, an effect and a drop chance, from which GetCard
 * builds a runtime Card.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "NewCardDefinition")]
public class CardDefinition : ScriptableObject
{

	public string Name;
	public string DisplayName;
	public string Description;
	public EffectDefinition Effect;
	public Sprite Image;
	public float DropChance = 0.1f;

	public Card GetCard()
	{
		return new Card(this);
	}
}
