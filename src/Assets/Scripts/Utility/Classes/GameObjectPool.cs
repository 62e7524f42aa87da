using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Pools of prefab instances by name: taken out active, put back inactive.</summary>
public class GameObjectPool : MonoBehaviour
{
    [Serializable]
    public class ObjectPoolEntry
    {
        public string Name;
        public GameObject Prefab;
        public int Count;
    }

    public interface IObjectPoolEntryProvider
    {
        List<ObjectPoolEntry> GetEntries();
    }

    [Serializable]
    public class RegionEntries
    {
        public RegionName Region;
        public List<ScriptableObject> Providers = new List<ScriptableObject>();
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points to this pool.
    /// </summary>
    public static GameObjectPool I { get; private set; }

    public List<ObjectPoolEntry> Entries = new List<ObjectPoolEntry>();
    public List<ScriptableObject> Providers = new List<ScriptableObject>();
    public List<RegionEntries> Regions = new List<RegionEntries>();
    /// <summary>
    /// Number of instances ExtendCoroutine creates before it yields a frame; for example, 25 new
    /// objects at 10 per frame yield after the 10th and the 20th.
    /// </summary>
    public int InstancesPerFrame = 10;

    public bool Initialized { get; private set; }
    public bool Extending { get; private set; }

    /// <summary>
    /// Raised by InvokeAboutToUnloadTheScene; its listeners are cleared when this pool is
    /// destroyed.
    /// </summary>
    public GenericEvent AboutToUnloadTheScene = new GenericEvent();

    private readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
    private readonly Dictionary<string, Stack<GameObject>> _pooled = new Dictionary<string, Stack<GameObject>>();
    private Transform _container;

    protected void Awake()
    {
        I = this;
        _container = transform;
        AddEntries(Entries);
        AddProviders(Providers);
        Initialized = true;
    }

    protected void OnDestroy()
    {
        if (I == this)
        {
            I = null;
        }
        AboutToUnloadTheScene.Clear();
    }

    public void AddProviders(List<ScriptableObject> providers)
    {
        foreach (var provider in providers)
        {
            // Only assets that implement IObjectPoolEntryProvider add entries; other assets in the
            // list are passed over.
            var p = provider as IObjectPoolEntryProvider;
            if (p != null)
            {
                AddEntries(p.GetEntries());
            }
        }
    }

    public void AddEntries(List<ObjectPoolEntry> entries)
    {
        foreach (var entry in entries)
        {
            if (entry == null || entry.Prefab == null)
            {
                continue;
            }
            // The key is the entry's Name, or the prefab's name when Name is empty. Registering a
            // key again replaces its prefab but keeps the instances already pooled for it.
            string key = string.IsNullOrEmpty(entry.Name) ? entry.Prefab.name : entry.Name;
            _prefabs[key] = entry.Prefab;
            // Counts only objects sitting in the pool, so this tops up rather than adds. For
            // example, an entry with Count 5 and 2 pooled creates 3 more.
            for (int i = Count(key); i < entry.Count; i++)
            {
                PoolObject(key, CreateInstance(key), null);
            }
        }
    }

    public void LoadRegionData(RegionName region)
    {
        foreach (var r in Regions)
        {
            // Every region entry that matches is loaded, so one region can span several entries.
            if (r.Region.Equals(region))
            {
                AddProviders(r.Providers);
            }
        }
    }

    public int Count(string objectType)
    {
        Stack<GameObject> stack;
        return _pooled.TryGetValue(objectType, out stack) ? stack.Count : 0;
    }

    public GameObject GetObjectForType(string objectType, bool onlyPooled = false)
    {
        var go = GetObjectForTypeButDontActivate(objectType, onlyPooled);
        if (go != null)
        {
            ActivateGameObject(go);
        }
        return go;
    }

    public GameObject GetObjectForTypeButDontActivate(string objectType, bool onlyPooled = false)
    {
        Stack<GameObject> stack;
        if (_pooled.TryGetValue(objectType, out stack))
        {
            // Skips entries that Unity reports as null, for example destroyed objects, until a
            // live one is found or the stack is empty.
            while (stack.Count > 0)
            {
                var pooled = stack.Pop();
                if (pooled != null)
                {
                    // Moves the object to the scene root while keeping its local transform values.
                    pooled.transform.SetParent(null, false);
                    return pooled;
                }
            }
        }
        // With onlyPooled, an unregistered type returns null here without the error CreateInstance
        // would log. A registered type with an empty stack still gets a new instance.
        if (onlyPooled && !_prefabs.ContainsKey(objectType))
        {
            return null;
        }
        var go = CreateInstance(objectType);
        if (go != null)
        {
            go.transform.SetParent(null, false);
        }
        return go;
    }

    public void ActivateGameObject(GameObject go)
    {
        go.SetActive(true);
        // Only components on the root object are found, not those on its children.
        var resetables = go.GetComponents<IResetable>();
        for (int i = 0; i < resetables.Length; i++)
        {
            resetables[i].OnTakenFromPool();
        }
    }

    public void PoolObject(string objectType, GameObject go, IResetable resetable)
    {
        if (go == null)
        {
            return;
        }
        // Deactivated before reparenting, so the object sits inactive under the container.
        go.SetActive(false);
        go.transform.SetParent(_container, false);
        Stack<GameObject> stack;
        if (!_pooled.TryGetValue(objectType, out stack))
        {
            stack = new Stack<GameObject>();
            _pooled.Add(objectType, stack);
        }
        // Prevents the same object from being pushed twice; the check scans the whole stack.
        if (!stack.Contains(go))
        {
            stack.Push(go);
        }
    }

    public IEnumerator ExtendCoroutine(Dictionary<string, int> counts, bool shrinkBack)
    {
        // Extending stays true until every type in counts is done, which spans several frames.
        Extending = true;
        int made = 0;
        foreach (var pair in counts)
        {
            if (shrinkBack)
            {
                Stack<GameObject> stack;
                // With shrinkBack, surplus pooled instances are destroyed down to the target;
                // instances handed out are not counted.
                while (_pooled.TryGetValue(pair.Key, out stack) && stack.Count > pair.Value)
                {
                    Destroy(stack.Pop());
                }
            }
            for (int i = Count(pair.Key); i < pair.Value; i++)
            {
                var go = CreateInstance(pair.Key);
                if (go == null)
                {
                    // A missing prefab stops work on this type only; the loop goes on to the next
                    // type.
                    break;
                }
                PoolObject(pair.Key, go, null);
                // The counter runs across all types, so the per-frame limit is shared between
                // them.
                if (++made % InstancesPerFrame == 0)
                {
                    yield return null;
                }
            }
        }
        Extending = false;
    }

    public void InvokeAboutToUnloadTheScene()
    {
        AboutToUnloadTheScene.Invoke();
    }

    private GameObject CreateInstance(string objectType)
    {
        GameObject prefab;
        if (!_prefabs.TryGetValue(objectType, out prefab) || prefab == null)
        {
            Debug.LogErrorFormat("GameObjectPool: no prefab for type {0}", objectType);
            return null;
        }
        var go = Instantiate(prefab);
        // Naming the instance after its key lets a pooled ResetableMonoBehviour with no PoolName
        // return to the same pool.
        go.name = objectType;
        return go;
    }
}
