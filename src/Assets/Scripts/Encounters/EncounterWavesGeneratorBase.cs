using System.Collections.Generic;
using UnityEngine;

/// <summary>A generator of encounter waves; names the skeletons its enemies need.</summary>
public abstract class EncounterWavesGeneratorBase : ScriptableObject
{
    public abstract List<SkeletonDataAsset> GetSkeletonDataAssets();
}
