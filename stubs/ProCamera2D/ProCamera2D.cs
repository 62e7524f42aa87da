// Stand-in for ProCamera2D (Com.LuisPedroFonseca.ProCamera2D): a 2D camera that moves to the weighted mid-point of its targets each LateUpdate, kept inside its numeric boundaries.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>A transform the camera follows and how strongly it pulls the camera on each axis.</summary>
    [System.Serializable]
    public class CameraTarget
    {
        public Transform TargetTransform;
        public float TargetInfluenceH = 1f, TargetInfluenceV = 1f;
        public Vector2 TargetOffset;

        // Blend of the target's weight when it is added or removed over a duration.
        internal float weight = 1f, weightFrom = 1f, weightTo = 1f, blendElapsed, blendDuration;

        internal Vector3 Position { get { return TargetTransform.position + new Vector3(TargetOffset.x, TargetOffset.y, 0f); } }

        internal void BlendTo(float to, float duration)
        {
            weightFrom = weight; weightTo = to; blendElapsed = 0f; blendDuration = duration;
            if (duration <= 0f) weight = to;
        }

        internal void Advance(float dt)
        {
            if (weight == weightTo) return;
            blendElapsed += dt;
            weight = blendDuration <= 0f ? weightTo : Mathf.Lerp(weightFrom, weightTo, blendElapsed / blendDuration);
        }
    }

    /// <summary>Follows the influence-weighted mid-point of CameraTargets on x (horizontal) and y (vertical).</summary>
    public class ProCamera2D : MonoBehaviour
    {
        static ProCamera2D instance;

        /// <summary>The camera set in Awake, or the first one in the scene.</summary>
        public static ProCamera2D Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<ProCamera2D>();
                return instance;
            }
        }

        public List<CameraTarget> CameraTargets = new List<CameraTarget>();
        public bool FollowHorizontal = true, FollowVertical = true;

        /// <summary>Width and height of the view in world units, from the Camera on this object (orthographicSize and aspect).</summary>
        public Vector2 ScreenSizeInWorldCoordinates { get; private set; }
        public bool IsCameraPositionLeftBounded { get; internal set; }
        public bool IsCameraPositionRightBounded { get; internal set; }

        void Awake()
        {
            instance = this;
            UpdateScreenSize();
        }

        void OnDestroy()
        {
            if (ReferenceEquals(instance, this)) instance = null;
        }

        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f, float duration = 0f, Vector2 targetOffset = default(Vector2))
        {
            var target = new CameraTarget { TargetTransform = targetTransform, TargetInfluenceH = targetInfluenceH, TargetInfluenceV = targetInfluenceV, TargetOffset = targetOffset };
            target.weight = 0f;
            target.BlendTo(1f, duration);
            CameraTargets.Add(target);
            return target;
        }

        /// <summary>Removes the target, at once or by fading its pull out over the duration.</summary>
        public void RemoveCameraTarget(Transform targetTransform, float duration = 0f)
        {
            foreach (var target in CameraTargets.ToArray())
                if (target.TargetTransform == targetTransform) Remove(target, duration);
        }

        public void RemoveAllCameraTargets(float duration = 0f)
        {
            foreach (var target in CameraTargets.ToArray()) Remove(target, duration);
        }

        void Remove(CameraTarget target, float duration)
        {
            if (duration <= 0f) CameraTargets.Remove(target);
            else target.BlendTo(0f, duration);
        }

        /// <summary>The weighted mid-point of the live targets; false when no target pulls on either axis.</summary>
        internal bool TryGetTargetsMidPoint(out Vector3 midPoint, out bool hasH, out bool hasV)
        {
            float x = 0f, y = 0f, sumH = 0f, sumV = 0f;
            foreach (var target in CameraTargets)
            {
                if (target.TargetTransform == null) continue;
                var p = target.Position;
                float h = target.TargetInfluenceH * target.weight, v = target.TargetInfluenceV * target.weight;
                x += p.x * h; sumH += h;
                y += p.y * v; sumV += v;
            }
            hasH = sumH > 1e-6f;
            hasV = sumV > 1e-6f;
            var current = transform.position;
            midPoint = new Vector3(hasH ? x / sumH : current.x, hasV ? y / sumV : current.y, current.z);
            return hasH || hasV;
        }

        void LateUpdate()
        {
            UpdateScreenSize();
            float dt = Time.deltaTime;
            foreach (var target in CameraTargets.ToArray())
            {
                target.Advance(dt);
                if (target.TargetTransform == null || (target.weightTo <= 0f && target.weight <= 0f)) CameraTargets.Remove(target);
            }

            var position = transform.position;
            if (TryGetTargetsMidPoint(out var mid, out var hasH, out var hasV))
            {
                if (FollowHorizontal && hasH) position.x = mid.x;
                if (FollowVertical && hasV) position.y = mid.y;
            }

            var boundaries = GetComponent<ProCamera2DNumericBoundaries>();
            if (boundaries != null && boundaries.enabled) position = boundaries.Clamp(this, position);
            else IsCameraPositionLeftBounded = IsCameraPositionRightBounded = false;
            transform.position = position;
        }

        /// <summary>The view of the Camera on this object; a 16:9 view of size 5 when there is none.</summary>
        void UpdateScreenSize()
        {
            var cam = GetComponent<Camera>();
            float size = cam != null ? cam.orthographicSize : 5f;
            float aspect = cam != null ? cam.aspect : Screen.height > 0 ? (float)Screen.width / Screen.height : 16f / 9f;
            ScreenSizeInWorldCoordinates = new Vector2(2f * size * aspect, 2f * size);
        }
    }
}
