/*
 * Serializable offset and radius describing one sphere.
 */
using UnityEngine;

[System.Serializable]
public class SphereExplosion
{
    public Vector3 Offset;
    public float Radius;
}
