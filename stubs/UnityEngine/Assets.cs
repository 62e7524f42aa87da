// Stand-in for Unity's asset types (Material, Shader, Texture, Sprite, Mesh, AudioClip, Font) and Renderer: plain state, no drawing; visibility from the cameras.
namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader carrying the requested name, unlike Unity, which returns null
        /// when no shader of that name is found.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        readonly System.Collections.Generic.Dictionary<string, object> props = new System.Collections.Generic.Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; foreach (var p in source.props) props[p.Key] = p.Value; }
        public void SetFloat(string prop, float value) { props[prop] = value; }
        public float GetFloat(string prop) { return props.TryGetValue(prop, out var v) && v is float f ? f : 0f; }
        public void SetColor(string prop, Color value) { if (prop == "_Color") color = value; props[prop] = value; }
        public Color GetColor(string prop) { return prop == "_Color" ? color : props.TryGetValue(prop, out var v) && v is Color c ? c : default(Color); }
        public void SetInt(string prop, int value) { props[prop] = value; }
        public int GetInt(string prop) { return props.TryGetValue(prop, out var v) && v is int i ? i : 0; }
    }

    public class Texture : Object { public int width, height; }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        /// <summary>In pixels from the rect's lower-left corner, as Unity reports it.</summary>
        public Vector2 pivot;
        public float pixelsPerUnit = 100f;
        /// <summary>Local bounds in world units, centred so that the pivot sits at the origin.</summary>
        public Bounds bounds
        {
            get
            {
                var center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0);
                return new Bounds(center, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
            }
        }
        /// <summary>pivot is normalized (0..1) here, as in Unity's Sprite.Create.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class AudioClip : Object { public float length; public int frequency = 44100, channels = 1; }
    public class Font : Object
    {
        public Material material;
        /// <summary>Stand-in only: every character requested so far (no glyph atlas is built).</summary>
        public readonly System.Collections.Generic.HashSet<char> requested = new System.Collections.Generic.HashSet<char>();
        public void RequestCharactersInTexture(string characters) { foreach (var c in characters ?? "") requested.Add(c); }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style = FontStyle.Normal) { RequestCharactersInTexture(characters); }
    }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        /// <summary>
        /// Kept apart from sharedMaterial, so setting one leaves the other unchanged, unlike Unity,
        /// where sharedMaterial is the first entry of sharedMaterials.
        /// </summary>
        public Material[] sharedMaterials = new Material[0];
        public int sortingOrder, sortingLayerID;
        public string sortingLayerName = "Default";
        /// <summary>Whether an enabled camera whose culling mask holds this layer has the bounds in its view.</summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy && Camera.AnySees(bounds, gameObject.layer); } }
        /// <summary>
        /// A unit cube at the transform's position, unlike Unity, which takes the bounds from the
        /// geometry the renderer draws.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
        public Material material
        {
            get { if (sharedMaterial != null && !sharedMaterial.name.EndsWith(" (Instance)")) sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; return sharedMaterial; }
            set { sharedMaterial = value; }
        }
        /// <summary>
        /// Hands back the shared array itself, unlike Unity, which gives copies of the materials
        /// instanced for this renderer.
        /// </summary>
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
    }
    public class MeshRenderer : Renderer
    {
        /// <summary>The filter's mesh bounds moved into the world (scaled, not rotated); a unit box without a mesh.</summary>
        public override Bounds bounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                var mesh = filter != null ? (filter.sharedMesh ?? filter.mesh) : null;
                if (mesh == null) return base.bounds;
                var s = transform.lossyScale;
                var size = Vector3.Scale(mesh.bounds.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(mesh.bounds.center), size);
            }
        }
    }
    public class MeshFilter : Component { public Mesh mesh, sharedMesh; }
}
