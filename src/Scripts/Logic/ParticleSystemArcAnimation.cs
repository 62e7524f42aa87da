/*
 * Each frame, moves the particle system's local position along a circle of Radius in the XY plane.
 * The angle advances by DegreesPerSecond from StartAngle and wraps after ArcAngle degrees.
 */
using UnityEngine;

/// <summary>Moves a particle emitter along an arc around its centre (the valkyrie's mana ring).</summary>
public class ParticleSystemArcAnimation : MonoBehaviour
{
    public ParticleSystem ParticleSystem;
    public float Radius = 1f;
    public float DegreesPerSecond = 180f;
    public float StartAngle;
    public float ArcAngle = 360f;

    private float _angle;

    private void OnEnable()
    {
        // Re-enabling restarts the sweep at StartAngle.
        _angle = 0f;
    }

    private void Update()
    {
        if (ParticleSystem == null)
            return;
        // Example: an ArcAngle of 90 at 180 degrees per second wraps every half second. An
        // ArcAngle of 0 or less falls back to a full circle.
        _angle = Mathf.Repeat(_angle + DegreesPerSecond * Time.deltaTime, ArcAngle <= 0f ? 360f : ArcAngle);
        float rad = (StartAngle + _angle) * Mathf.Deg2Rad;
        ParticleSystem.transform.localPosition = new Vector3(Mathf.Cos(rad) * Radius, Mathf.Sin(rad) * Radius, 0f);
    }
}
