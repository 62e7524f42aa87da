// Stand-in for Unity's SpriteRenderer, TrailRenderer, Projector and TextMesh (UnityEngine): what they show, kept as state; trails sample their transform.
using System.Collections.Generic;

namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;

        /// <summary>The sprite's bounds placed at the transform, scaled by it and mirrored by the flips; empty without a sprite.</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                var local = sprite.bounds;
                var center = local.center;
                if (flipX) center.x = -center.x;
                if (flipY) center.y = -center.y;
                var s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center), Vector3.Scale(local.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))));
            }
        }
    }

    /// <summary>A trail of the positions its transform passed through in the last <see cref="time"/> seconds, sampled whenever it is read.</summary>
    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public bool emitting = true;
        public float minVertexDistance = 0.1f;
        readonly List<KeyValuePair<Vector3, float>> points = new List<KeyValuePair<Vector3, float>>();

        void Sample()
        {
            points.RemoveAll(p => Time.time - p.Value > time);
            if (!enabled || !emitting || gameObject == null || !gameObject.activeInHierarchy) return;
            var here = transform.position;
            if (points.Count == 0 || (points[points.Count - 1].Key - here).magnitude >= minVertexDistance)
                points.Add(new KeyValuePair<Vector3, float>(here, Time.time));
        }

        /// <summary>Removes every point of the trail.</summary>
        public void Clear() { points.Clear(); }
    }

    /// <summary>Projects its material onto what is in front of it; here the projection settings are kept.</summary>
    public class Projector : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 10f;
        public Material material;
    }

    /// <summary>3D text drawn through the MeshRenderer beside it.</summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public Color color = Color.white;
    }
}
