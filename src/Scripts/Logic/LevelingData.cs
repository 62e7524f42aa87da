using System;
using System.Collections.Generic;
using UnityEngine;

public enum AttachmentChngeAction
{
    ENABLE,
    DISABLE
}

/// <summary>A Spine attachment shown or cleared when a viking gains a level (a helmet, a bigger axe...).</summary>
[Serializable]
public class AttachmentChangeDefinition
{
    public AttachmentChngeAction Action;
    public string SlotName;
    public string AttachmentName;
}

/// <summary>One viking level: the experience needed to leave it and the looks gained on reaching it.</summary>
[Serializable]
public class LevelDefinition
{
    public int ExpToNextLevel = 100;
    [Tooltip("Extra part of ExpToNextLevel needed for each player after the first")]
    public float AdditionalExpPerPlayer = 0.5f;
    public List<AttachmentChangeDefinition> OnLevelGained = new List<AttachmentChangeDefinition>();

    public int GetExpNeededToGainNextLevel(int players, float scale)
    {
        float perPlayers = 1f + AdditionalExpPerPlayer * Mathf.Max(0, players - 1);
        return Mathf.CeilToInt(ExpToNextLevel * perPlayers * scale);
    }
}

[CreateAssetMenu(menuName = "Data/NewLevelingData")]
public class LevelingData : ScriptableObject
{
    public List<LevelDefinition> Levels = new List<LevelDefinition>();

    public int Count { get { return Levels.Count; } }

    public int MaxLevel { get { return Levels.Count - 1; } }

    public LevelDefinition this[int level] { get { return Levels[level]; } }
}
