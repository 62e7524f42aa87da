/*
 * Sets a Projector's orthographic size to this object's local X scale times Size times Scaler. It
 * runs in edit mode as well as in play, and it writes to the projector only when that product
 * changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AOEProjector : MonoBehaviour
{
    public Projector Projector;

    public float Size;

    Transform Transform;
    public float Scaler = 1;

    /// <summary>
    /// Starts at -1, so the first Update writes the size unless the product happens to be about -1.
    /// </summary>
    float _previousActualSize = -1.0f;

    // Use this for initialization
    void Start()
    {
        Transform = transform;

    }

    // Update is called once per frame
    void Update()
    {
        if (Projector == null)
            return;
        if (Transform == null)
            Transform = transform;

        var x = Transform.localScale.x;

        var actualSize = x * Size * Scaler;

        // Comparing with Approximately skips tiny float drift, so an unchanged scale does not
        // touch the projector every frame.
        if (Mathf.Approximately(_previousActualSize, actualSize))
            return;


        _previousActualSize = actualSize;

        Projector.orthographicSize = actualSize;
    }
}
