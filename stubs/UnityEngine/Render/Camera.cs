// Stand-in for Unity's Camera (UnityEngine): Camera.main by tag, orthographic/perspective projection over Screen.width/height, view tests for Renderer.isVisible.
using System.Linq;

namespace UnityEngine
{
    /// <summary>Looks down its transform's +Z. Screen points are pixels from the lower-left corner, z the depth along the view.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public int cullingMask = -1;
        /// <summary>Normalized viewport rectangle on the screen.</summary>
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        float aspectSet = -1f;

        /// <summary>The first enabled, active camera tagged MainCamera.</summary>
        public static Camera main { get { return Live().FirstOrDefault(c => c.CompareTag("MainCamera")); } }
        static System.Collections.Generic.IEnumerable<Camera> Live() { return Host.FindAll(typeof(Camera), false).Cast<Camera>(); }

        public int pixelWidth { get { return Mathf.RoundToInt(rect.width * Screen.width); } }
        public int pixelHeight { get { return Mathf.RoundToInt(rect.height * Screen.height); } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
        /// <summary>Width over height of the pixel rect unless set.</summary>
        public float aspect
        {
            get { return aspectSet > 0f ? aspectSet : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
            set { aspectSet = value; }
        }

        Vector3 ToView(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        Vector3 FromView(Vector3 view) { return transform.position + transform.rotation * view; }

        /// <summary>Half width and half height of the view at the given depth.</summary>
        Vector2 HalfExtents(float depthAlongView)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depthAlongView;
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var v = ToView(position);
            var half = HalfExtents(v.z);
            if (Mathf.Abs(half.x) < 1e-7f || Mathf.Abs(half.y) < 1e-7f) return new Vector3(0.5f, 0.5f, v.z);
            return new Vector3(v.x / (2f * half.x) + 0.5f, v.y / (2f * half.y) + 0.5f, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var half = HalfExtents(position.z);
            return FromView(new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var vp = WorldToViewportPoint(position);
            var px = pixelRect;
            return new Vector3(px.x + vp.x * px.width, px.y + vp.y * px.height, vp.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var px = pixelRect;
            float w = px.width > 0 ? px.width : 1f, h = px.height > 0 ? px.height : 1f;
            return ViewportToWorldPoint(new Vector3((position.x - px.x) / w, (position.y - px.y) / h, position.z));
        }

        /// <summary>Whether the box overlaps this camera's view volume (tested in view space, conservatively for perspective).</summary>
        internal bool Sees(Bounds bounds, int layer)
        {
            if ((cullingMask & (1 << layer)) == 0) return false;
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            var c = bounds.center;
            var e = bounds.extents;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3(c.x + ((i & 1) == 0 ? -e.x : e.x), c.y + ((i & 2) == 0 ? -e.y : e.y), c.z + ((i & 4) == 0 ? -e.z : e.z));
                var v = ToView(corner);
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            if (max.z < nearClipPlane || min.z > farClipPlane) return false;
            var half = HalfExtents(Mathf.Min(max.z, farClipPlane));
            return max.x >= -half.x && min.x <= half.x && max.y >= -half.y && min.y <= half.y;
        }

        internal static bool AnySees(Bounds bounds, int layer)
        {
            foreach (var camera in Live()) if (camera.Sees(bounds, layer)) return true;
            return false;
        }
    }
}
