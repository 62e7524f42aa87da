/*
 * Asset that maps regions to scale factors. GetRegionScale returns the Scale of the first entry
 * for a region, or 1 when the region has no entry, so unlisted regions are left unscaled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RegionScaling
{
    public RegionName RegionName;
    public float Scale;
}

[CreateAssetMenu(fileName = "NewRegionScalingData")]
public class RegionScalingData : ScriptableObject
{
   [SerializeField]
    private List<RegionScaling> Data;

    public float GetRegionScale(RegionName region)
    {
        RegionScaling found = Data.Find(r => { return r.RegionName == region; });

        if (found != null)
        {
            return found.Scale;
        }
        
        return 1f;
    }
}
