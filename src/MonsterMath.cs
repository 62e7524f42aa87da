using UnityEngine;

/// <summary>Small vector helpers of the game's monsters.</summary>
public static class MonsterMath
{
    /// <summary>The flat (y = 0) unit direction from 'from' towards 'to'.</summary>
    public static Vector3 NoramalizeDirectionIgnoreY(Vector3 to, Vector3 from)
    {
        var direction = to - from;
        direction.y = 0f;
        return direction.normalized;
    }
}
