// Stand-in for ProCamera2D's triggers (Com.LuisPedroFonseca.ProCamera2D): a zone that fires OnEnteredTrigger when the camera targets' mid-point enters it; trigger boundaries then set the camera's numeric boundaries.
using System;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>Each frame checks whether the mid-point the camera follows is inside the zone: the bounds of a BoxCollider on this object, else TriggerSize around it (x and y).</summary>
    public abstract class BaseTrigger : MonoBehaviour
    {
        public Action OnEnteredTrigger;
        public Vector2 TriggerSize = new Vector2(10f, 10f);
        protected bool isInside;

        void Update()
        {
            var camera = ProCamera2D.Instance;
            if (camera == null) return;
            bool inside = camera.TryGetTargetsMidPoint(out var mid, out _, out _) && Contains(mid);
            if (inside && !isInside)
            {
                isInside = true;
                EnteredTrigger();
                if (OnEnteredTrigger != null) OnEnteredTrigger();
            }
            else if (!inside && isInside) isInside = false;
        }

        bool Contains(Vector3 point)
        {
            var box = GetComponent<BoxCollider>();
            var zone = box != null ? box.bounds : new Bounds(transform.position, new Vector3(TriggerSize.x, TriggerSize.y, 0f));
            return point.x >= zone.min.x && point.x <= zone.max.x && point.y >= zone.min.y && point.y <= zone.max.y;
        }

        protected virtual void EnteredTrigger() { }
    }

    /// <summary>On entering, sets the camera's numeric left/right boundaries (relative to this object's x unless AreBoundariesRelative is off).</summary>
    public class ProCamera2DTriggerBoundaries : BaseTrigger
    {
        public bool AreBoundariesRelative = true;
        public bool UseLeftBoundary = true, UseRightBoundary = true;
        public float LeftBoundary = -10f, RightBoundary = 10f;

        protected override void EnteredTrigger() { Apply(); }

        void Apply()
        {
            var camera = ProCamera2D.Instance;
            var numeric = camera != null ? camera.GetComponent<ProCamera2DNumericBoundaries>() : null;
            if (numeric == null) return;
            float origin = AreBoundariesRelative ? transform.position.x : 0f;
            numeric.UseLeftBoundary = UseLeftBoundary;
            numeric.UseRightBoundary = UseRightBoundary;
            numeric.LeftBoundary = origin + LeftBoundary;
            numeric.RightBoundary = origin + RightBoundary;
            numeric.AppliedBy = this;
        }

        /// <summary>Turns the trigger on or off; off also lifts the camera boundaries this trigger set.</summary>
        public void Toggle(bool value)
        {
            enabled = value;
            if (value)
            {
                if (isInside) Apply();
                return;
            }
            isInside = false;
            var camera = ProCamera2D.Instance;
            var numeric = camera != null ? camera.GetComponent<ProCamera2DNumericBoundaries>() : null;
            if (numeric != null && numeric.AppliedBy == this)
            {
                numeric.UseLeftBoundary = numeric.UseRightBoundary = false;
                numeric.AppliedBy = null;
            }
        }
    }
}
