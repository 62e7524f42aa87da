// Stand-in for Unity's GameObject: components, active flags, tags and layers, scene membership, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Scene sceneRef;
        bool active = true;
        internal bool isAsset;

        /// <summary>
        /// Plain fields that take any value, unlike Unity, which throws on a tag missing from the
        /// tag manager and logs an error for a layer outside 0 to 31.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            AddInternal(typeof(Transform));
            sceneRef = Host.SceneForNewObjects;
            Host.Register(this);
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public Scene scene { get { return transform.root.gameObject.sceneRef; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                var p = transform.parent;
                return active && (p != null ? p.gameObject.activeInHierarchy : !isAsset);
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (!was && now) Host.Awaken(this);
            else if (was && !now) Host.Deactivated(this);
        }

        public bool CompareTag(string t) { return tag == t; }

        RectTransform ToRectTransform()
        {
            if (components[0] is RectTransform rt) return rt;
            var old = transform;
            rt = new RectTransform { attachedTo = this };
            old.CopyLocalTo(rt);
            var parent = old.parent;
            int index = old.GetSiblingIndex();
            foreach (var child in old.children.ToArray()) child.SetParentRaw(rt);
            old.SetParentRaw(null);
            if (parent != null) { rt.SetParentRaw(parent); parent.children.Remove(rt); parent.children.Insert(index, rt); }
            components[0] = rt;
            old.destroyed = true;
            return rt;
        }

        internal Component AddInternal(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.attachedTo = this;
            if (c is MonoBehaviour) Serialized.FillDefaults(c);
            components.Add(c);
            return c;
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform)) return ToRectTransform();
            var c = AddInternal(type);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            if (activeInHierarchy) Host.AwakenComponent(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var go in child.gameObject.SelfAndDescendants()) yield return go;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (var go in SelfAndDescendants())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                var c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return SelfAndDescendants().Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.GetComponents<T>()).ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public Component GetComponentInParent(Type type)
        {
            // Searches inactive objects too, unlike Unity, whose GetComponentInParent without
            // includeInactive returns only components on active objects.
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        internal void MoveToScene(Scene s) { foreach (var go in SelfAndDescendants()) go.sceneRef = s; }

        internal GameObject CloneHierarchy(Dictionary<object, object> map)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            if (transform is RectTransform) copy.ToRectTransform();
            Serialized.CopyFields(transform, copy.transform, map);
            foreach (var c in components)
                if (!(c is Transform) && !c.destroyed)
                {
                    var cc = copy.AddInternal(c.GetType());
                    if (c is Behaviour b) ((Behaviour)cc).enabledFlag = b.enabledFlag;
                    map[c] = cc;
                }
            foreach (var child in transform.children)
            {
                var childCopy = child.gameObject.CloneHierarchy(map);
                childCopy.transform.SetParentRaw(copy.transform);
            }
            return copy;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var root in Host.AllObjects().Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0]))
                {
                    var t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) return root;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Host.AllObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
        /// <summary>
        /// A tag that is not defined gives null here and an empty array in FindGameObjectsWithTag,
        /// unlike Unity, which throws for a tag missing from the tag manager.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return Host.AllObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Host.AllObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
    }
}
