/*
 * Compares EncounterEvents values directly and hashes each one to its underlying integer.
 */
using System.Collections.Generic;

public struct EncounterEventsComparer : IEqualityComparer<EncounterEvents>
{
    public bool Equals(EncounterEvents x, EncounterEvents y)
    {
        return x == y;
    }

    public int GetHashCode(EncounterEvents obj)
    {
        return (int)obj;
    }
}
