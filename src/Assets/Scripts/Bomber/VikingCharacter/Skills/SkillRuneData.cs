/*
 * Holds a serialized list of rune definitions on an asset, with adding, a uniform random pick and
 * lookup by Name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewSkillRuneData")]
public class SkillRuneData : ScriptableObject
{
    [SerializeField]
    private List<SkillRuneDefinition> Runes = new List<SkillRuneDefinition>();

    public int Count
    {
        get { return Runes.Count; }
    }

    public void Add(SkillRuneDefinition definition)
    {
        Runes.Add(definition);
    }

    public SkillRuneDefinition GetRandom()
    {
        // Integer Random.Range excludes the upper bound, so the index is 0..Count-1; an empty list
        // gives null instead of throwing.
        return Runes.Count == 0 ? null : Runes[Random.Range(0, Runes.Count)];
    }

    public SkillRuneDefinition GetRuneByName(string name)
    {
        // Null entries are skipped and the first rune with a matching Name wins.
        for (int i = 0; i < Runes.Count; i++)
        {
            if (Runes[i] != null && Runes[i].Name == name)
            {
                return Runes[i];
            }
        }
        return null;
    }
}
