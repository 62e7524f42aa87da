using System;
using System.Collections.Generic;
using UnityEngine;

public enum AttachmentChngeAction
{
    ENABLE,
    DISABLE
}

/// <summary>A Spine slot shown or cleared when a level is gained.</summary>
[Serializable]
public class AttachmentChangeDefinition
{
    public string SlotName;
    public string AttachmentName;
    public AttachmentChngeAction Action;
}

/// <summary>One viking level: exp to reach the next one, bonus stats and look changes it brings.</summary>
[Serializable]
public class LevelDefinition
{
    public int ExpNeeded = 100;
    public int ExpNeededPerExtraPlayer;

    public int Atk;
    public int Def;
    public int Hp;
    public int Spirit;

    public List<AttachmentChangeDefinition> OnLevelGained = new List<AttachmentChangeDefinition>();

    public int GetExpNeededToGainNextLevel(int players, float scale)
    {
        return Mathf.CeilToInt((ExpNeeded + ExpNeededPerExtraPlayer * Mathf.Max(0, players - 1)) * scale);
    }
}

/// <summary>The level table of a viking.</summary>
[CreateAssetMenu(fileName = "NewLevelingData")]
public class LevelingData : ScriptableObject
{
    public List<LevelDefinition> Levels = new List<LevelDefinition>();

    public int Count { get { return Levels.Count; } }

    public int MaxLevel { get { return Levels.Count - 1; } }

    public LevelDefinition this[int index] { get { return Levels[index]; } }
}
