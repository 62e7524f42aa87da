/*
 * Stores one expected exp value per region in a serialized list on an asset. SetData replaces the
 * Exp of the first entry already holding that region, or appends a new entry, so it never adds a
 * second entry for a region already listed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Expected exp a player gathers in each region (written by EncountersDataExpPrediction).</summary>
[CreateAssetMenu(fileName = "NewRegionExpData")]
public class RegionExpData : ScriptableObject
{
    [Serializable]
    public class RegionExp
    {
        public RegionName RegionName;
        public int Exp;
    }

    public List<RegionExp> Data = new List<RegionExp>();

    public void SetData(RegionName region, int exp)
    {
        var found = Data.Find(r => r.RegionName == region);
        if (found == null)
        {
            Data.Add(new RegionExp { RegionName = region, Exp = exp });
        }
        else
        {
            found.Exp = exp;
        }
    }
}
