/*
 * Serializable data for a level's reinforcements. It holds one list of generic unit waves, each
 * with a delay, a name, counts that scale with player count and difficulty, and spawn options, and
 * one list of viking reinforcements with their own delay range, type, sex and counts.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ReinforcementData  
{
    public List<Reinforcement> Reinforcments = new List<Reinforcement>();
    public List<VikingReinforcement> Vikings = new List<VikingReinforcement>();
}
[System.Serializable]
public class Reinforcement
{
    [Tooltip("Delay")]
    public float Delay;
    [Tooltip("Name")]
    public string Name;
    [Tooltip("Count")]
    public float Count;
    [Tooltip("CountPerPlayer")]
    public float CountPerPlayer;
    [Tooltip("DifficultyCountBonus")]
    public float DifficultyCountBonus;
    public SpawnSide SpawnSide;
    public SpecialType SpecialType;
    public bool Swarm;

    public int TotalCount(int players, float difficulty)
    {
        // The count grows by CountPerPlayer per player and by DifficultyCountBonus per unit of
        // difficulty, rounded to an int. Count 2, CountPerPlayer 1.5, 2 players, difficulty 1 and
        // bonus 0.4 give 5.4, which rounds to 5.
        return Mathf.RoundToInt(Count + CountPerPlayer * players + difficulty * DifficultyCountBonus);
    }
}
[System.Serializable]
public class VikingReinforcement
{
    public FloatOptionalRange Delay;
    public bool RandomViking;
    public VikingTypes Type;
    public VikingSex Sex;
    public int Count ;
    public int CountPerPlayer;
    public SpawnSide SpawnSide;
}
