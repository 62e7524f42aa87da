/*
 * Maps a master name to a summon name for each region, with a fallback at two levels.
 * HordeSummoningTable.Get finds the region entry and returns the table-level Fallback, with a
 * warning, when there is none. The region's own Get finds the master row and returns that region's
 * Fallback when the row is missing or its Summon is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HordeSummoningTableItem
{
    public string Master;
    public string Summon;
}

[Serializable]
public class HordeSummoningRegion
{
    public RegionName Region;
    public string Fallback;
    public List<HordeSummoningTableItem> Table = new List<HordeSummoningTableItem>();

    public string Get(string master)
    {
        // Find returns the first matching row, so later rows with the same Master are never used.
        HordeSummoningTableItem result = Table.Find(m => { return m.Master == master; });

        if (result == null)
        {
            return Fallback;
        }

        string summon = result.Summon;
        if (string.IsNullOrEmpty(summon))
        {
            return Fallback;
        }
        
        return summon;
    }
}

[CreateAssetMenu(fileName = "NewHordeTable")]
public class HordeSummoningTable : ScriptableObject
{
    public string Fallback;
    public List<HordeSummoningRegion> Table = new List<HordeSummoningRegion>();

    public string Get(string master, RegionName region)
    {
        // Only the first entry for a region is consulted.
        HordeSummoningRegion result = Table.Find(m => { return m.Region == region; });
        
        if (result == null)
        {
            Debug.LogWarningFormat("No HordeSummoningTable defined for region: {0}", region);
            return Fallback;
        }

        string summon = result.Get(master);
        if (string.IsNullOrEmpty(summon))
        {
            return result.Fallback;
        }

        return summon;
    }
}
