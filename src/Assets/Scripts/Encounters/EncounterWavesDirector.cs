/*
 * Scene singleton that hands wave generation to the EncounterWavesGenerator configured for a
 * region.
 */
using UnityEngine;

public class EncounterWavesDirector : MonoBehaviour
{
    public EncounterWavesGeneratorsData Data;

    /// <summary>
    /// The first Awake sets this; later instances only log an error.
    /// </summary>
    public static EncounterWavesDirector I { get; protected set; }

    void Awake()
    {
        if (I != null)
        {
            Debug.LogError("More than one EncounterWavesDirector in the scene");
            return;
        }

        I = this;
    }

    /// <summary>
    /// Returns null for RegionName.None, or when Data has no generator for the region. Otherwise
    /// the first generator whose Region matches builds the waves, and the other arguments are
    /// passed through unchanged.
    /// </summary>
    public EncounterWave[] GetWaves(BalancingData balance, 
                                    RegionName region, 
                                    bool lastModule, 
                                    bool isTimeEncounter, 
                                    bool isDefendEncounter, 
                                    int index, 
                                    int count)
    {
        if (region == RegionName.None)
        {
            return null;
        }

        var generator = Data.Generators.Find(g => g.Region == region);
        if (generator == null)
        {
            Debug.LogErrorFormat("Generator not found for region {0}", region);
            return null;
        }

        return generator.GetWaves(balance, lastModule, isTimeEncounter, isDefendEncounter, index, count);
    }
}
