/*
 * Two components carry editor gizmo settings (a color, an icon name, an icon offset, and either a
 * box size or a sphere radius), each with an empty virtual OnDrawGizmos method that subclasses can
 * override.
 */
using UnityEngine;

public class GizmoDrawerCube : MonoBehaviour {
    public virtual void OnDrawGizmos()
    {
    }
    
    public Color GizmoColor;
    public string GizmoIconName;
    public Vector3 Size = Vector3.one;
    public Vector3 IconOffset = new Vector3( 0, 1, 0 );
}

public class GizmoDrawerSphere : MonoBehaviour {
    public virtual void OnDrawGizmos()
    {
    }
    
    public Color GizmoColor;
    public string GizmoIconName;
    public float Radius = 0.5f;
    public Vector3 IconOffset = new Vector3( 0, 1, 0 );
}
