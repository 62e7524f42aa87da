/*
 * Name and total count pair filled in by EncounterWavesData.CalculateCounts.
 */
using System;

[Serializable]
public class EncounterWaveEnemyCount
{
    public string Name;
    public int Count;
}
