using UnityEngine;

/// <summary>Sits on a parallax camera (a child of the main camera): where that camera looks, to place objects in its layer.</summary>
public class ParallaxSpeedTarget : MonoBehaviour
{
    public Vector3 CameraPosition
    {
        get { return transform.position; }
    }
}
