using UnityEngine;

/// <summary>A parallax camera of one layer (child of the main camera); props are placed relative to where it looks.</summary>
public class ParallaxSpeedTarget : MonoBehaviour
{
    public float Speed = 1f;

    public Vector3 CameraPosition
    {
        get { return transform.position; }
    }
}
