// Stand-in for Apex Steering (Apex.Steering, Apex.Steering.Components): straight-line steering toward a destination each frame, speed presets, navigation messages.
using System.Collections.Generic;
using Apex.PathFinding;
using Apex.Services;
using Apex.Steering.Components;
using Apex.Units;
using UnityEngine;

namespace Apex.Steering
{
    /// <summary>
    /// Moves the unit every frame in a straight line (on the XZ plane, keeping its height) toward its next waypoint at the
    /// speed of its HumanoidSpeedComponent (defaultSpeed without one). Within arrivalDistance of the last waypoint it stops
    /// and posts ReachedDestination, then Arrived. Disabled, it does not move.
    /// </summary>
    [RequireComponent(typeof(UnitComponent))]
    public class SteerableUnitComponent : MonoBehaviour
    {
        public float arrivalDistance = 0.2f;
        public float defaultSpeed = 3f;

        const float WaypointReach = 0.001f;
        readonly List<Vector3> _waypoints = new List<Vector3>();
        bool _waiting;
        float? _waitUntil;
        bool _arrived = true;
        Vector3 _velocity, _actualVelocity, _lastPosition;
        UnitComponent _unit;
        HumanoidSpeedComponent _speed;

        public float speed
        {
            get
            {
                if (_speed == null) _speed = GetComponent<HumanoidSpeedComponent>();
                return _speed != null ? _speed.preferredSpeed : defaultSpeed;
            }
        }
        public Vector3 velocity { get { return isActiveAndEnabled ? _velocity : Vector3.zero; } }
        public Vector3 actualVelocity { get { return isActiveAndEnabled ? _actualVelocity : Vector3.zero; } }
        public bool hasArrivedAtDestination { get { return _arrived; } }

        /// <summary>
        /// This stub queues the point itself as the next waypoint, with no path search, unlike Apex
        /// Path, whose MoveTo requests a path from the path finder and then follows it.
        /// </summary>
        internal void MoveTo(Vector3 position, bool append)
        {
            if (!append) _waypoints.Clear();
            _waypoints.Add(position);
            _arrived = false;
        }

        internal void MoveAlong(Path path)
        {
            _waypoints.Clear();
            if (path == null || path.count == 0) return;
            for (int i = 0; i < path.count; i++) _waypoints.Add(path[i]);
            _arrived = false;
        }

        internal void Stop()
        {
            _waypoints.Clear();
            _velocity = Vector3.zero;
        }

        internal void Wait(float? seconds)
        {
            _waiting = true;
            _waitUntil = seconds.HasValue ? Time.time + seconds.Value : (float?)null;
            _velocity = Vector3.zero;
        }

        internal void Resume()
        {
            _waiting = false;
            _waitUntil = null;
        }

        void OnEnable() { _lastPosition = transform.position; }

        void OnDisable() { _velocity = _actualVelocity = Vector3.zero; }

        void Update()
        {
            float dt = Time.deltaTime;
            _velocity = Vector3.zero;
            if (_waiting && _waitUntil.HasValue && Time.time >= _waitUntil.Value) Resume();
            if (!_waiting && _waypoints.Count > 0) Steer(dt);

            var now = transform.position;
            _actualVelocity = dt > 0f ? (now - _lastPosition) / dt : Vector3.zero;
            _lastPosition = now;
        }

        void Steer(float dt)
        {
            var pos = transform.position;
            var target = _waypoints[0];
            bool last = _waypoints.Count == 1;
            float reach = last ? arrivalDistance : WaypointReach;
            var delta = new Vector3(target.x - pos.x, 0f, target.z - pos.z);
            float dist = delta.magnitude;
            if (dist > reach)
            {
                float s = speed;
                float step = Mathf.Min(s * dt, dist);
                var dir = delta / dist;
                transform.position = pos + dir * step;
                _velocity = dir * s;
                dist -= step;
                if (_unit == null) _unit = GetComponent<UnitComponent>();
                if (_unit != null) _unit.RecalculateBasePosition();
            }
            if (dist > reach) return;

            _waypoints.RemoveAt(0);
            if (_waypoints.Count > 0) return;
            _arrived = true;
            Post(UnitNavigationEventMessage.Event.ReachedDestination, target);
            Post(UnitNavigationEventMessage.Event.Arrived, target);
        }

        void Post(UnitNavigationEventMessage.Event code, Vector3 destination)
        {
            GameServices.messageBus.Post(new UnitNavigationEventMessage(gameObject) { eventCode = code, destination = destination });
        }
    }

    /// <summary>Posted on the message bus when a unit's navigation reaches a milestone.</summary>
    public class UnitNavigationEventMessage
    {
        public enum Event
        {
            None,
            ReachedDestination,
            Arrived,
            CloseEnoughToDestination,
            FinishedPath,
            BlockedMovement,
            TimedOut,
            PathNotFound,
            DestinationUnreachable,
            RestartingPath,
            PathLost,
            Failed,
            Interrupted
        }

        public UnitNavigationEventMessage(GameObject entity) { this.entity = entity; }

        public GameObject entity { get; private set; }
        public Event eventCode { get; set; }
        public Vector3 destination { get; set; }
        /// <summary>Set by a handler that has dealt with the message; the bus still delivers it to the others.</summary>
        public bool isHandled { get; set; }
    }
}

namespace Apex.Steering.Components
{
    /// <summary>Humanoid speed presets: the unit walks until Run() is called.</summary>
    public class HumanoidSpeedComponent : MonoBehaviour
    {
        public float walkSpeed = 3f;
        public float runSpeed = 6f;

        bool _running;

        public float preferredSpeed { get { return _running ? runSpeed : walkSpeed; } }

        public void Run() { _running = true; }
    }
}
