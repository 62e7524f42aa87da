/*
 * Compares GameObjectEvents values directly and uses each value's underlying integer as its hash.
 */
using System.Collections.Generic;

public struct GameObjectEventsComparer : IEqualityComparer<GameObjectEvents>
{
    public bool Equals(GameObjectEvents x, GameObjectEvents y)
    {
        return x == y;
    }

    public int GetHashCode(GameObjectEvents obj)
    {
        return (int)obj;
    }
}
