using UnityEngine;

/// <summary>Follows a target with its own smoothing on each axis (a camera target or a hint that trails an actor).</summary>
public class DifferentAxisFollower : MonoBehaviour
{
    public Transform Target;
    public Vector3 Offset;
    public float SmoothTimeX = .1f;
    public float SmoothTimeY = .1f;
    public float SmoothTimeZ = .3f;

    private Vector3 _velocity;

    void LateUpdate()
    {
        if (Target == null)
        {
            return;
        }
        Vector3 goal = Target.position + Offset;
        Vector3 pos = transform.position;
        pos.x = Mathf.SmoothDamp(pos.x, goal.x, ref _velocity.x, SmoothTimeX);
        pos.y = Mathf.SmoothDamp(pos.y, goal.y, ref _velocity.y, SmoothTimeY);
        pos.z = Mathf.SmoothDamp(pos.z, goal.z, ref _velocity.z, SmoothTimeZ);
        transform.position = pos;
    }
}
