using UnityEngine;

public static class MonsterMath
{
    /// <summary>The direction from one point to another on the ground plane (height ignored), normalized.</summary>
    public static Vector3 NoramalizeDirectionIgnoreY(Vector3 to, Vector3 from)
    {
        var direction = to - from;
        // Flattening before normalizing keeps the result unit length on the ground. Points with
        // equal x and z give a zero vector.
        direction.y = 0f;
        return direction.normalized;
    }
}
