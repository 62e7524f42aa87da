/*
 * Asset listing per-region wave generators that EncounterWavesDirector searches by Region.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewEncounterWavesGeneratorsData")]
public class EncounterWavesGeneratorsData : ScriptableObject
{
    public List<EncounterWavesGenerator> Generators;
}
