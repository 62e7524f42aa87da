/*
 * Asset holding an array of waves, plus a static helper that totals, per pool name, the enemies
 * those waves spawn.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewWavesData")]
public class EncounterWavesData : ScriptableObject
{
    public EncounterWave[] Waves;

    void OnValidate()
    {

    }

    /// <summary>
    /// Inserts the key with add, or adds add to the existing total.
    /// </summary>
    private static void AddCounts(Dictionary<string, int> counts, string key, int add)
    {
        int c = 0;
        if (!counts.TryGetValue(key, out c))
        {
            counts.Add(key, add);
        }
        else
        {
            counts[key] = c + add;
        }
    }

    /// <summary>
    /// Clears result, then for each reinforcement adds TotalCount(4, 1f) under its name. A
    /// non-Normal special type also adds 5 of the creature that HordeSummoningTable gives for that
    /// name and region. Result order follows dictionary enumeration.
    /// </summary>
    public static void CalculateCounts(List<EncounterWaveEnemyCount> result, EncounterWave[] waves, BalancingData balancing, RegionName region)
    {
        var counts = new Dictionary<string, int>();

        result.Clear();

        foreach (var w in waves)
        {
            foreach (var r in w.Wave.Reinforcments)
            {
                int count = r.TotalCount(4, 1f);

                AddCounts(counts, r.Name, count);

                if (r.SpecialType != SpecialType.Normal)
                {
                    var name = balancing.HordeSummoningTable.Get(r.Name, region);
                    AddCounts(counts, name, 5);
                }
            }
        }

        foreach (var kvp in counts)
        {
            result.Add(new EncounterWaveEnemyCount() { Name = kvp.Key, Count = kvp.Value });
        }
    }
}
