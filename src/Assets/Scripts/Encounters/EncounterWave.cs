/*
 * Serializable wave definition; GetCounter wraps it in a new EncounterWaveCounter that holds the
 * per-run state.
 */
using System;
using UnityEngine;

[Serializable]
public class EncounterWave
{
    [Tooltip("Duration")]
    public float Duration;

    public ReinforcementData Wave;

    public int Repeat = 1;

    public EncounterWaveCounter GetCounter()
    {
        return new EncounterWaveCounter(this);
    }
}
