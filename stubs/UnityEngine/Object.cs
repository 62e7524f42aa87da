// Stand-in for Unity's UnityEngine.Object: identity, destroyed-equals-null, Instantiate (clones a hierarchy), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Gives each object a per-process ID and makes destroyed objects compare equal to null.
    /// Instantiate clones a GameObject hierarchy, copies serialized fields with references
    /// re-pointed through the clone map, then places and awakens the clone through Host.
    /// </summary>
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        string objectName;
        internal bool destroyed;
        public HideFlags hideFlags;

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public int GetInstanceID() { return instanceId; }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            return other is Object o && this == o;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Host.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Host.DestroyNow(obj); }
        /// <summary>
        /// The flag is ignored and the object is always destroyed; Unity refuses to destroy an
        /// asset unless allowDestroyingAssets is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.MoveToScene(Host.DontDestroyScene);
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object { return FindObjectsOfType<T>(includeInactive).FirstOrDefault(); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object { return Host.FindAll(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type) { return Host.FindAll(type, false).ToArray(); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, true, t => { t.position = position; t.rotation = rotation; });
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, true, t => { t.position = position; t.rotation = rotation; });
        }
        public static Object Instantiate(Object original) { return Clone(original, null, false, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, null, true, t => { t.position = position; t.rotation = rotation; });
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Clone(original, parent, true, t => { t.position = position; t.rotation = rotation; });
        }

        static Object Clone(Object original, Transform parent, bool worldPositionStays, Action<Transform> place)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                var copyMap = new Dictionary<object, object> { [original] = copy };
                Serialized.CopyFields(original, copy, copyMap);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            var clone = sourceGo.CloneHierarchy(map);
            clone.name = sourceGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) Serialized.CopyFields(c, pair.Value, map);
            if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            if (place != null) place(clone.transform);
            clone.MoveToScene(parent != null ? parent.gameObject.scene : Host.SceneForNewObjects);
            Host.Awaken(clone);
            return original is GameObject ? clone : (Object)map[original];
        }
    }

    /// <summary>Copies what Unity serializes (public or [SerializeField] fields), re-pointing references inside the clone.</summary>
    static class Serialized
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        public static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        list.Add(f);
            return cache[type] = list.ToArray();
        }

        /// <summary>What a freshly deserialized object holds: empty lists and arrays, "" strings, new [Serializable] class values.</summary>
        public static void FillDefaults(object target, int depth = 0)
        {
            foreach (var f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                var type = f.FieldType;
                object value = null;
                if (type == typeof(string)) value = "";
                else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(type);
                else if (depth < 4 && type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type)
                    && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType
                    && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    value = Activator.CreateInstance(type, true);
                    FillDefaults(value, depth + 1);
                }
                if (value != null) f.SetValue(target, value);
            }
        }

        /// <summary>Copies the serialized fields; a value Unity can't serialize (an event object, a dictionary) is left as the
        /// copy's own initial value, unless the field is marked [SerializeField] (a stand-in's own way to hand state on).</summary>
        public static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0)
        {
            foreach (var f in Fields(from.GetType()))
            {
                var value = f.GetValue(from);
                if (value != null && !CanSerialize(value.GetType()) && !f.IsDefined(typeof(SerializeField), true)) continue;
                f.SetValue(to, CopyValue(value, map, depth));
            }
        }

        static bool CanSerialize(Type t)
        {
            return t.IsValueType || t == typeof(string) || t.IsArray || typeof(Object).IsAssignableFrom(t)
                || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is Object) return map.TryGetValue(value, out var mapped) ? mapped : value;
            if (value is Delegate call) return call.Target != null && map.TryGetValue(call.Target, out var to) ? Delegate.CreateDelegate(call.GetType(), to, call.Method) : value;
            if (depth > 8) return value;
            var type = value.GetType();
            if (type.IsArray)
            {
                var source = (Array)value;
                var array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) array.SetValue(CopyValue(source.GetValue(i), map, depth + 1), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            if (type.IsValueType && !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            // Such a value comes back as the same instance, so a [SerializeField] field ends up
            // shared by clone and original; Unity would leave the clone's field with its own
            // initial value.
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return value;
            var copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }
    }
}
