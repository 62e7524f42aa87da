// Stand-in for Apex Path (Apex.Units, Apex): unit properties, the unit component and the unit facade that GetUnitFacade() hands out.
using System;
using Apex.Common;
using Apex.PathFinding;
using Apex.Steering;
using Apex.Units;
using Apex.WorldGeometry;
using UnityEngine;

namespace Apex.Units
{
    public interface IUnitProperties : IPositioned, IHaveAttributes
    {
        float radius { get; }
        float fieldOfView { get; }
        float groundOffset { get; }
        float baseToPositionOffset { get; }
        float height { get; }
        HeightNavigationCapabilities heightNavigationCapability { get; }
        Vector3 basePosition { get; }
        bool isSelectable { get; }
        bool isSelected { get; set; }
        int determination { get; set; }
        void RecalculateBasePosition();
        void MarkSelectPending(bool pending);
    }

    /// <summary>One handle on a unit: its properties (UnitComponent) and its movement orders (SteerableUnitComponent).</summary>
    public interface IUnitFacade : IUnitProperties
    {
        GameObject gameObject { get; }
        Transform transform { get; }
        PathFinderOptions pathFinderOptions { get; }
        float maximumAngularSpeed { get; }
        /// <summary>The velocity the unit is steering at this frame.</summary>
        Vector3 velocity { get; }
        /// <summary>The velocity measured from how far the unit really moved last frame.</summary>
        Vector3 actualVelocity { get; }
        bool hasArrivedAtDestination { get; }
        /// <summary>Walks in a straight line to the position; append queues it after the current destination.</summary>
        void MoveTo(Vector3 position, bool append);
        void MoveAlong(Path path);
        void Stop();
        /// <summary>Holds still for the seconds given, or until Resume when null. Orders are kept.</summary>
        void Wait(float? seconds);
        void Resume();
    }

    /// <summary>The unit: its size, senses, attributes and path options, set in the inspector.</summary>
    public class UnitComponent : MonoBehaviour, IUnitProperties
    {
        [SerializeField] float _radius = 0.5f;
        [SerializeField] float _fieldOfView = 200f;
        [SerializeField] float _groundOffset;
        [SerializeField] float _baseToPositionOffset;
        [SerializeField] float _height = 2f;
        [SerializeField] float _yawSpeed = 360f;
        [SerializeField] bool _isSelectable;
        [SerializeField] int _determination = 1;
        [SerializeField] AttributeMask _attributes;
        [SerializeField] HeightNavigationCapabilities _heightNavigationCapability;
        public PathFinderOptions pathFinderOptions = new PathFinderOptions();

        Vector3 _basePosition;
        internal UnitFacade facade;

        public float radius { get { return _radius; } set { _radius = value; } }
        public float fieldOfView { get { return _fieldOfView; } set { _fieldOfView = value; } }
        public float groundOffset { get { return _groundOffset; } set { _groundOffset = value; } }
        public float baseToPositionOffset { get { return _baseToPositionOffset; } set { _baseToPositionOffset = value; } }
        public float height { get { return _height; } set { _height = value; } }
        /// <summary>Degrees a second the unit may turn.</summary>
        public float yawSpeed { get { return _yawSpeed; } set { _yawSpeed = value; } }
        public HeightNavigationCapabilities heightNavigationCapability { get { return _heightNavigationCapability; } set { _heightNavigationCapability = value; } }
        public AttributeMask attributes { get { return _attributes; } set { _attributes = value; } }
        public Vector3 position { get { return transform.position; } }
        public Vector3 basePosition { get { return _basePosition; } }
        public bool isSelectable { get { return _isSelectable; } set { _isSelectable = value; } }
        public bool isSelected { get; set; }
        public bool isSelectPending { get; private set; }
        public int determination { get { return _determination; } set { _determination = value; } }

        void Awake() { RecalculateBasePosition(); }

        /// <summary>The point under the unit where it touches the ground.</summary>
        public void RecalculateBasePosition()
        {
            _basePosition = transform.position - new Vector3(0f, _baseToPositionOffset, 0f);
        }

        public void MarkSelectPending(bool pending) { isSelectPending = pending; }
    }

    /// <summary>The facade of one unit; orders go to the SteerableUnitComponent beside the UnitComponent.</summary>
    public sealed class UnitFacade : IUnitFacade
    {
        readonly UnitComponent _unit;
        SteerableUnitComponent _steerable;

        internal UnitFacade(UnitComponent unit) { _unit = unit; }

        SteerableUnitComponent steerable
        {
            get
            {
                if (_steerable == null && _unit != null) _steerable = _unit.GetComponent<SteerableUnitComponent>();
                return _steerable;
            }
        }

        public GameObject gameObject { get { return _unit != null ? _unit.gameObject : null; } }
        public Transform transform { get { return _unit != null ? _unit.transform : null; } }
        public Vector3 position { get { return _unit.position; } }
        public AttributeMask attributes { get { return _unit.attributes; } }
        public float radius { get { return _unit.radius; } }
        public float fieldOfView { get { return _unit.fieldOfView; } }
        public float groundOffset { get { return _unit.groundOffset; } }
        public float baseToPositionOffset { get { return _unit.baseToPositionOffset; } }
        public float height { get { return _unit.height; } }
        public HeightNavigationCapabilities heightNavigationCapability { get { return _unit.heightNavigationCapability; } }
        public Vector3 basePosition { get { return _unit.basePosition; } }
        public bool isSelectable { get { return _unit.isSelectable; } }
        public bool isSelected { get { return _unit.isSelected; } set { _unit.isSelected = value; } }
        public int determination { get { return _unit.determination; } set { _unit.determination = value; } }
        public void RecalculateBasePosition() { _unit.RecalculateBasePosition(); }
        public void MarkSelectPending(bool pending) { _unit.MarkSelectPending(pending); }

        public PathFinderOptions pathFinderOptions { get { return _unit.pathFinderOptions; } }
        public float maximumAngularSpeed { get { return _unit.yawSpeed; } }

        public Vector3 velocity { get { var s = steerable; return s != null ? s.velocity : Vector3.zero; } }
        public Vector3 actualVelocity { get { var s = steerable; return s != null ? s.actualVelocity : Vector3.zero; } }
        public bool hasArrivedAtDestination { get { var s = steerable; return s == null || s.hasArrivedAtDestination; } }

        public void MoveTo(Vector3 position, bool append) { var s = steerable; if (s != null) s.MoveTo(position, append); }
        public void MoveAlong(Path path) { var s = steerable; if (s != null) s.MoveAlong(path); }
        public void Stop() { var s = steerable; if (s != null) s.Stop(); }
        public void Wait(float? seconds) { var s = steerable; if (s != null) s.Wait(seconds); }
        public void Resume() { var s = steerable; if (s != null) s.Resume(); }
    }
}

/// <summary>Apex's extension methods sit in the global namespace: the game calls them without a using.</summary>
public static class ApexUnityExtensions
{
    /// <summary>The unit facade of the object's UnitComponent; null when the object is no unit.</summary>
    public static IUnitFacade GetUnitFacade(this GameObject gameObject, bool createIfMissing = true)
    {
        if (gameObject == null) return null;
        var unit = gameObject.GetComponent<UnitComponent>();
        if (unit == null) return null;
        if (unit.facade == null && createIfMissing) unit.facade = new UnitFacade(unit);
        return unit.facade;
    }

    public static IUnitFacade GetUnitFacade(this Component component, bool createIfMissing = true)
    {
        return component == null ? null : GetUnitFacade(component.gameObject, createIfMissing);
    }
}
