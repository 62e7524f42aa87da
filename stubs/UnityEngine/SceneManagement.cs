// Stand-in for Unity's UnityEngine.SceneManagement: scenes by name, each built by a builder that the start registers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Action onActivate;
        internal int framesLeft = 1;
        bool done;
        public bool allowSceneActivation = true;
        public int priority;
        /// <summary>
        /// A load reports 0 progress for one Tick, then 0.9 until activation and 1 when done, while
        /// in Unity progress climbs with the real loading work over however many frames that takes.
        /// </summary>
        public float progress { get { return done ? 1f : framesLeft > 0 ? 0f : 0.9f; } }
        public bool isDone { get { return done; } }
        public event Action<AsyncOperation> completed;
        internal void Tick()
        {
            if (done) return;
            if (framesLeft > 0) { framesLeft--; return; }
            if (!allowSceneActivation) return;
            done = true;
            onActivate?.Invoke();
            completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData data;
        public string name { get { return data?.name; } }
        /// <summary>
        /// Gives the scene name, whereas Unity's path is the scene asset's project path ending in
        /// .unity.
        /// </summary>
        public string path { get { return data?.name; } }
        public int buildIndex { get { return data != null ? data.buildIndex : -1; } }
        public bool isLoaded { get { return data != null && data.loaded; } }
        public int handle { get { return data != null ? data.handle : 0; } }
        public bool IsValid() { return data != null; }
        public GameObject[] GetRootGameObjects()
        {
            var d = data;
            return Host.AllObjects().Where(g => g.transform.parent == null && g.sceneRef.data == d).ToArray();
        }
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object o) { return o is Scene s && s.data == data; }
        public override int GetHashCode() { return handle; }
    }

    internal class SceneData { public string name; public int buildIndex, handle; public bool loaded; }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static SceneData active;
        static int handles;

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>Stand-in only: registers the builder that creates a scene's objects when the scene named so is loaded.</summary>
        public static void RegisterScene(string name, Action builder)
        {
            builders.RemoveAll(p => p.Key == name);
            builders.Add(new KeyValuePair<string, Action>(name, builder));
        }

        static SceneManager() { ResetScenes(false); }

        internal static void ResetScenes(bool clearEvents)
        {
            loaded.Clear(); operations.Clear();
            if (clearEvents) { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
            // Play starts in a loaded, active scene named Boot with build index -1, which Unity
            // does not have; there the first scene is one from the build settings.
            active = new SceneData { name = "Boot", buildIndex = -1, handle = ++handles, loaded = true };
            loaded.Add(active);
            Host.DontDestroyScene = new Scene { data = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, handle = ++handles, loaded = true } };
            Host.SceneForNewObjects = new Scene { data = active };
        }

        internal static void Tick() { foreach (var op in operations.ToList()) { op.Tick(); if (op.isDone) operations.Remove(op); } }

        public static int sceneCount { get { return loaded.Count; } }
        public static Scene GetActiveScene() { return new Scene { data = active }; }
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.loaded) return false;
            var old = GetActiveScene();
            active = scene.data;
            Host.SceneForNewObjects = scene;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) { return new Scene { data = loaded[index] }; }
        public static Scene GetSceneByName(string name) { return new Scene { data = loaded.FirstOrDefault(s => s.name == name) }; }
        public static Scene GetSceneByBuildIndex(int index) { return new Scene { data = loaded.FirstOrDefault(s => s.buildIndex == index) }; }

        /// <summary>
        /// The build index is the position in registration order; an index out of range throws
        /// ArgumentOutOfRangeException here, where Unity logs an error instead.
        /// </summary>
        static string NameOf(int buildIndex) { return builders[buildIndex].Key; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int buildIndex) { LoadScene(NameOf(buildIndex), LoadSceneMode.Single); }
        public static void LoadScene(int buildIndex, LoadSceneMode mode) { LoadScene(NameOf(buildIndex), mode); }
        /// <summary>
        /// Builds the scene at once, before this call returns, while Unity's LoadScene finishes
        /// loading on the next frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            var op = LoadSceneAsync(sceneName, mode);
            operations.Remove(op);
            op.framesLeft = 0;
            op.allowSceneActivation = true;
            op.Tick();
        }
        public static AsyncOperation LoadSceneAsync(int buildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return LoadSceneAsync(NameOf(buildIndex), mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int index = builders.FindIndex(p => p.Key == sceneName || System.IO.Path.GetFileNameWithoutExtension(p.Key) == sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            op.onActivate = () => Build(index, mode);
            operations.Add(op);
            return op;
        }

        static void Build(int index, LoadSceneMode mode)
        {
            var data = new SceneData { name = builders[index].Key, buildIndex = index, handle = ++handles };
            var scene = new Scene { data = data };
            var previous = GetActiveScene();
            if (mode == LoadSceneMode.Single)
            {
                foreach (var old in loaded.ToList()) Unload(old);
                active = data;
            }
            Debug.Log("[SceneManager] loading scene '" + data.name + "' (" + mode + ")");
            var saved = Host.SceneForNewObjects;
            Host.SceneForNewObjects = scene;
            try { Host.Build(builders[index].Value); }
            finally { Host.SceneForNewObjects = mode == LoadSceneMode.Single ? scene : saved; }
            data.loaded = true;
            loaded.Add(data);
            Time.timeSinceLevelLoad = 0;
            if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(previous, scene);
            sceneLoaded?.Invoke(scene, mode);
        }

        static void Unload(SceneData data)
        {
            foreach (var go in new Scene { data = data }.GetRootGameObjects()) Object.DestroyImmediate(go);
            data.loaded = false;
            loaded.Remove(data);
            sceneUnloaded?.Invoke(new Scene { data = data });
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(int buildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(buildIndex)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.data == null || !scene.data.loaded) return null;
            var op = new AsyncOperation();
            op.onActivate = () =>
            {
                Unload(scene.data);
                if (active == scene.data && loaded.Count > 0) SetActiveScene(new Scene { data = loaded[0] });
            };
            operations.Add(op);
            return op;
        }
    }
}
