using UnityEngine;

/// <summary>The walkable ground of a level: a strip along x, between MinZ and MaxZ in depth (local to the ground).</summary>
public class Ground : MonoBehaviour
{
    public float MinZ = -2f;
    public float MaxZ = 2f;

    public static Ground I { get; private set; }

    void Awake()
    {
        I = this;
    }

    void OnDestroy()
    {
        if (I == this)
        {
            I = null;
        }
    }

    /// <summary>World z of the near (x) and far (y) edge of the ground.</summary>
    public Vector2 GetTransformedZRange()
    {
        var min = transform.TransformPoint(new Vector3(0, 0, MinZ)).z;
        var max = transform.TransformPoint(new Vector3(0, 0, MaxZ)).z;
        return new Vector2(Mathf.Min(min, max), Mathf.Max(min, max));
    }

    public Vector3 GetRandomPosition()
    {
        var range = GetTransformedZRange();
        var position = transform.position;
        position.z = Random.Range(range.x, range.y);
        return position;
    }
}
