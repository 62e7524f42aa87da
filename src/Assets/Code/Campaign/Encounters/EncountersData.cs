/*
 * Asset that holds a list of encounter wave sets.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (fileName = "Data/NewEncountersData")]
public class EncountersData : ScriptableObject {
    public List<EncounterWavesData> Encounters;
}
