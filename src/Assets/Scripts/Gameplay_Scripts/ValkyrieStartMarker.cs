using UnityEngine;

/// <summary>Where the valkyries enter a level when it has no starting spots.</summary>
public class ValkyrieStartMarker : MonoBehaviour
{
    public static ValkyrieStartMarker I { get; private set; }

    void Awake()
    {
        I = this;
    }

    void OnDestroy()
    {
        // Cleared only if it still points here, so destroying an older marker does not undo a
        // newer marker's Awake.
        if (I == this)
        {
            I = null;
        }
    }
}
