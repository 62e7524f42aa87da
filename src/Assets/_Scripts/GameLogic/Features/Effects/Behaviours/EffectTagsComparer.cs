/*
 * Compares EffectTags values with == and hashes them by their integer value for use in hashed
 * collections.
 */
using System.Collections.Generic;

public struct EffectTagsComparer : IEqualityComparer<EffectTags>
{
    public bool Equals(EffectTags x, EffectTags y)
    {
        return x == y;
    }

    public int GetHashCode(EffectTags obj)
    {
        return (int)obj;
    }
}
