/// <summary>The kinds of vikings a clan has; AnyNonViking stands for "not a viking" in searches.</summary>
public enum VikingTypes
{
    Villager,
    Warrior,
    Archer,
    Berserker,
    Shieldmaiden,
    AnyNonViking,
}

public enum VikingSex
{
    male,
    Female,
}

/// <summary>The colour a player plays in (blue, green, yellow, red valkyrie).</summary>
public enum PlayerColorType
{
    /// <summary>
    /// The same order as the valkyrie skins added in Prefabs.VikingPlayer.
    /// </summary>
    Blue,
    Green,
    Yellow,
    Red,
}
