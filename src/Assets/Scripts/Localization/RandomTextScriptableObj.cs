using System.Collections.Generic;
using UnityEngine;

/// <summary>A list of text keys of which one is drawn at random (loading hints, rescue cries).</summary>
[CreateAssetMenu]
public class RandomTextScriptableObj : ScriptableObject
{
    public List<string> texts = new List<string>();

    public string randomText
    {
        get { return texts.Count == 0 ? string.Empty : texts[Random.Range(0, texts.Count)]; }
    }
}
