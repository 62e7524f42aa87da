using UnityEngine;

/// <summary>Follows its target on the chosen axes only (a GUI above an actor, a camera target at a fixed height).</summary>
public class DifferentAxisFollower : MonoBehaviour
{
    public Transform Target;
    public bool FollowX = true;
    public bool FollowY = true;
    public bool FollowZ = true;
    public Vector3 Offset;

    void LateUpdate()
    {
        if (Target == null)
        {
            return;
        }

        var position = transform.position;
        var target = Target.position + Offset;
        if (FollowX) position.x = target.x;
        if (FollowY) position.y = target.y;
        if (FollowZ) position.z = target.z;
        transform.position = position;
    }
}
