/*
 * Unit properties with fixed values: radius 0.5, height 1, field of view 200, zero offsets, base
 * position at the origin, and never selectable. Only position, attributes,
 * heightNavigationCapability and isSelected keep what is assigned to them.
 */
using Apex.Common;
using Apex.Steering;
using Apex.Units;
using Apex.WorldGeometry;
using UnityEngine;

public class DFVModelProps : IUnitProperties, IPositioned, IHaveAttributes
{

    AttributeMask _attribs = AttributeMask.None;

    public float radius { get { return 0.5f; } }

    public float fieldOfView { get { return 200f; } }

    public float groundOffset { get { return 0f; } }

    public float baseToPositionOffset { get { return 0f; } }

    public float height { get { return 1f; } }

    public HeightNavigationCapabilities heightNavigationCapability { get; set; }

    public Vector3 basePosition { get { return Vector3.zero; } }

    public Vector3 position { get; set; }

    public AttributeMask attributes
    {
        get { return _attribs; }
        set { _attribs = value; }
    }

    public bool isSelectable { get { return false; } }

    public bool isSelected
    {
        get;
        set;
    }

    public int determination
    {
        // Always reads 1; assigned values are discarded.
        get
        {
            return 1;
        }
        set
        {
        }
    }

    /// <summary>
    /// These interface methods do nothing, so the base position stays at zero.
    /// </summary>
    public void RecalculateBasePosition()
    {
    }

    public void MarkSelectPending(bool pending)
    {
    }
}
