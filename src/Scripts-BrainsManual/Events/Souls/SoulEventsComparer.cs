/*
 * Compares SoulEvents values directly and hashes each one to its integer value.
 */
using System.Collections.Generic;

public struct SoulEventsComparer : IEqualityComparer<SoulEvents>
{
    public bool Equals(SoulEvents x, SoulEvents y)
    {
        return x == y;
    }

    public int GetHashCode(SoulEvents obj)
    {
        return (int)obj;
    }
}
