/*
 * Valkyrie events covering possession, seduction, combat, resurrection and passives, plus an
 * equality comparer for the enum.
 */
using System.Collections.Generic;

public enum ValkyrieEvents
{
    WithViking,
    WithoutViking,
    PlayerPossessed,
    PlayerForcedOut,
    TrySeduce,
    Seduced,
    LevelTooLowToSeduce,
    KilledPlayer,
    Killed,
    Multikill,
    Died,
    TryResurrect,
    Resurrected,
    ActivateValkyriePassiveSummonSoul,
    ActivateValkyriePassiveSummonSoul2,
    ActivateValkyriePassiveSummonMasterSoul,
    ActivateValkyriePassiveSummonMasterSoul2,
    ActivateValkyriePassiveSoulVisited
}

public struct ValkyrieEventsComparer : IEqualityComparer<ValkyrieEvents>
{
    public bool Equals(ValkyrieEvents x, ValkyrieEvents y)
    {
        return x == y;
    }

    public int GetHashCode(ValkyrieEvents obj)
    {
        // The hash is the enum value. For example, Killed hashes to 8 and WithViking to 0.
        return (int)obj;
    }
}
