/*
 * Asset holding a serialized list of card definitions, with indexed access, random card creation
 * and lookup by name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewCardData")]
public class CardData : ScriptableObject
{
	[SerializeField]
	private List<CardDefinition> Cards = new List<CardDefinition>();

	public CardDefinition this[int i] {
		get { return Cards[i]; }
	}

	public int Count {
		get { return Cards.Count; }
	}

	public Card GetRandom()
	{
		return Cards.RandomElement().GetCard();
	}

	public void Add(CardDefinition definition)
	{
		Cards.Add(definition);
	}

	/// <summary>
	/// Scans the list in order and skips null entries. It returns the first definition whose Name
	/// matches, or null when none does.
	/// </summary>
	public CardDefinition GetCardByName(string name)
	{
		for (int i = 0; i < Cards.Count; i++)
		{
			if (Cards[i] == null)
			{
				continue;
			}
			if (Cards[i].Name == name)
			{
				return Cards[i];
			}
		}
		return null;
	}
}
