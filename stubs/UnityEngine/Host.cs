// Stand-in for the Unity player loop: the frame loop that the start and tests drive, messages by reflection, coroutines, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Unlike Unity's read-only Time properties, these are plain writable fields. Only
        /// Host.Step advances them and Host.Reset clears them. realtimeSinceStartup here counts the
        /// simulated seconds passed to Step, not wall-clock time. timeScale can also be set
        /// negative, which Unity rejects.
        /// </summary>
        public static float time, deltaTime, unscaledTime, unscaledDeltaTime, timeSinceLevelLoad, realtimeSinceStartup;
        public static float timeScale = 1f, fixedDeltaTime = 0.02f, fixedTime, fixedUnscaledDeltaTime = 0.02f, maximumDeltaTime = 0.3333f;
        public static int frameCount;
    }

    /// <summary>The frame loop: Host.Step(dt) runs one frame, Host.Run(seconds) runs frames until that much time has passed.</summary>
    public static class Host
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int deferAwake;
        static readonly List<GameObject> deferred = new List<GameObject>();
        static float fixedAccumulator;

        internal static Scene SceneForNewObjects;
        internal static Scene DontDestroyScene;
        public static float DefaultFrame = 1f / 60f;

        class Invocation { public MonoBehaviour target; public string method; public float at, repeat; }

        /// <summary>Destroys every object (OnDisable/OnDestroy run), clears scenes and timers: a fresh player.</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(g => g && g.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear(); invocations.Clear(); deferred.Clear();
            deferAwake = 0; fixedAccumulator = 0;
            Time.time = Time.unscaledTime = Time.timeSinceLevelLoad = Time.realtimeSinceStartup = Time.fixedTime = 0;
            Time.timeScale = 1; Time.frameCount = 0; Time.deltaTime = Time.unscaledDeltaTime = 0;
            SceneManager.ResetScenes(true);
            Physics.Reset();
        }

        static Host() { SceneManager.GetActiveScene(); }

        /// <summary>Creates objects without running their Awake/OnEnable until the action returns, as a scene or prefab is loaded.</summary>
        public static void Build(Action build)
        {
            deferAwake++;
            try { build(); }
            finally
            {
                if (--deferAwake == 0)
                {
                    var list = deferred.ToList();
                    deferred.Clear();
                    foreach (var go in list) if (go && go.transform.parent == null) Awaken(go);
                    foreach (var go in list) if (go && go.transform.parent != null) Awaken(go);
                }
            }
        }

        /// <summary>A prefab: an object outside every scene that never runs; Instantiate makes live copies.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            GameObject go = null;
            Build(() => { go = new GameObject(name, components) { isAsset = true }; });
            return go;
        }

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static IEnumerable<GameObject> AllObjects() { return objects.Where(g => g && !g.isAsset && g.transform.root.gameObject.isAsset == false).ToList(); }
        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject)) return AllObjects().Where(g => includeInactive || g.activeInHierarchy);
            return AllObjects().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)
                    && (includeInactive || !(c is Behaviour b) || b.enabled));
        }

        public static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(Any | BindingFlags.DeclaredOnly).Where(x => x.Name == name && !x.IsGenericMethod)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message by name as Unity does; an IEnumerator result starts a coroutine. Returns whether it exists.</summary>
        internal static bool Message(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                var result = m.Invoke(mb, ps.Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && mb.gameObject.activeInHierarchy) StartCoroutine(mb, routine, null);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }

        internal static void AwakenComponent(Component c)
        {
            if (deferAwake > 0) { if (!deferred.Contains(c.gameObject)) deferred.Add(c.gameObject); return; }
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!behaviours.Contains(mb)) behaviours.Add(mb);
            if (!mb.awoken) { mb.awoken = true; Message(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy && !mb.onEnableCalled) Enable(mb);
        }

        internal static void Awaken(GameObject go)
        {
            if (deferAwake > 0) { if (!deferred.Contains(go)) deferred.Add(go); return; }
            foreach (var g in go.SelfAndDescendants().ToList())
            {
                if (!g.activeInHierarchy) continue;
                foreach (var c in g.components.ToList()) AwakenComponent(c);
            }
        }

        internal static void Enable(MonoBehaviour mb) { mb.onEnableCalled = true; Message(mb, "OnEnable"); }
        internal static void Disable(MonoBehaviour mb) { if (!mb.onEnableCalled) return; mb.onEnableCalled = false; Message(mb, "OnDisable"); }

        internal static void Deactivated(GameObject go)
        {
            foreach (var g in go.SelfAndDescendants().ToList())
                foreach (var c in g.components.ToList())
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutines(mb, x => true);
                        Disable(mb);
                    }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (destroyQueue.Any(p => ReferenceEquals(p.Key, obj))) return;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivated(go);
                foreach (var g in go.SelfAndDescendants().Reverse().ToList())
                {
                    foreach (var c in g.components.ToList()) DestroyComponent(c, false);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.SetParentRaw(null);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) { DestroyComponent(c, true); c.gameObject.components.Remove(c); }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool single)
        {
            if (c is MonoBehaviour mb)
            {
                if (single && mb.gameObject.activeInHierarchy) Disable(mb);
                StopCoroutines(mb, x => true);
                CancelInvokes(mb, null);
                if (mb.awoken) Message(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            co.Advance();
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => c.Owner == owner && which(c)).ToList()) c.Stop();
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.Done) continue;
                if (!co.Owner || !co.Owner.gameObject.activeInHierarchy) { co.Stop(); continue; }
                if (co.Ready(endOfFrame)) co.Advance();
            }
            coroutines.RemoveAll(c => c.Done);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            invocations.Add(new Invocation { target = mb, method = method, at = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvokes(MonoBehaviour mb, string method) { invocations.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method)); }
        internal static bool IsInvoking(MonoBehaviour mb, string method) { return invocations.Any(i => i.target == (object)mb && (method == null || i.method == method)); }

        // ---- frame loop ----
        /// <summary>Runs one frame of dt unscaled seconds, in Unity's order.</summary>
        public static void Step(float dt = -1f)
        {
            if (dt < 0) dt = DefaultFrame;
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.realtimeSinceStartup += dt;
            Time.deltaTime = Mathf.Min(dt, Time.maximumDeltaTime) * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
            SceneManager.Tick();

            foreach (var mb in behaviours.ToList())
                if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Message(mb, "Start"); }

            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                var saved = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                // While FixedUpdate runs, Unity makes Time.time return Time.fixedTime. This stub
                // swaps only deltaTime, so code that reads Time.time inside FixedUpdate sees the
                // frame's time instead.
                Call("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.deltaTime = saved;
            }
            Physics.SendContacts();

            foreach (var inv in invocations.Where(i => i.at <= Time.time).ToList())
            {
                if (inv.repeat > 0) inv.at += inv.repeat; else invocations.Remove(inv);
                if (inv.target && inv.target.isActiveAndEnabled) Message(inv.target, inv.method);
            }
            Call("Update");
            RunCoroutines(false);
            Call("LateUpdate");
            GUI.Labels.Clear();
            Call("OnGUI");
            RunCoroutines(true);

            foreach (var p in destroyQueue.Where(p => p.Value <= Time.time).ToList())
            {
                destroyQueue.Remove(p);
                DestroyNow(p.Key);
            }
        }

        /// <summary>Runs frames of the default length until the given number of unscaled seconds has passed.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-5f; t += DefaultFrame) Step(DefaultFrame);
        }

        /// <summary>Runs frames until the condition holds or the time limit passes; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 10f)
        {
            for (float t = 0; t < maxSeconds; t += DefaultFrame)
            {
                if (condition()) return true;
                Step(DefaultFrame);
            }
            return condition();
        }

        static void Call(string message)
        {
            foreach (var mb in behaviours.ToList())
                if (mb.started && mb.isActiveAndEnabled && FindMethod(mb.GetType(), message) != null) Message(mb, message);
        }

        /// <summary>Sends a message to every live behaviour (OnApplicationQuit, OnGUI, ...).</summary>
        public static void Broadcast(string message)
        {
            foreach (var mb in behaviours.ToList()) if (mb.isActiveAndEnabled) Message(mb, message);
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Unity resumes a coroutine that yields this after the next FixedUpdate. Here Coroutine.Ready
    /// has no case for it and falls through to true, so it resumes in the next Update-phase pass,
    /// like a null yield.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        /// <summary>
        /// Unity measures this wait against Time.realtimeSinceStartup. This stub reads
        /// unscaledTime, which Host.Step advances by the same simulated dt, so the wait ends after
        /// simulated frames rather than wall-clock time.
        /// </summary>
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting { get { return Time.unscaledTime < until - 1e-5f; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waiting;
        float resumeAt;
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly string MethodName;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner; Root = routine; MethodName = methodName;
            stack.Push(routine);
        }

        internal void Stop() { Done = true; stack.Clear(); }

        internal bool Ready(bool endOfFrame)
        {
            var w = waiting;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= resumeAt - 1e-5f;
            if (w is Coroutine c) return c.Done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction y) return !y.keepWaiting;
            return true;
        }

        internal void Advance()
        {
            while (stack.Count > 0 && !Done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (Done) return;
                if (!more) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                waiting = y;
                if (y is WaitForSeconds ws) resumeAt = Time.time + ws.seconds;
                if (y is CustomYieldInstruction cy && !cy.keepWaiting) continue;
                return;
            }
            Done = true;
        }
    }
}
