/// <summary>The campaign region a level belongs to; picks wave generators, scalings and pool data.</summary>
public enum RegionName
{
    NOT_SET = -1,
    None = 0,
    _VikingPaths,
    GU_Garden
}

/// <summary>Regions with their own look (named where a prop turns to the region).</summary>
public static class RegionNames
{
    public const RegionName GU_Garden = RegionName.GU_Garden;
}

/// <summary>Regions with their own rules (no follower spawn on the viking paths).</summary>
public static class RegionKind
{
    public const RegionName _VikingPaths = RegionName._VikingPaths;
}
