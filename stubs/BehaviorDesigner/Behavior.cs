// Stand-in for Behavior Designer (BehaviorDesigner.Runtime): Behavior/BehaviorTree components that run a task tree each frame, with variables and events, and BehaviorManager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime
{
    /// <summary>What a behavior is made of: its root task and its variables. A copied component (Instantiate) shares the
    /// original's source until its Awake, where it takes a fresh copy, as if deserialized.</summary>
    public class BehaviorSource
    {
        internal Behavior owner;
        internal Task rootTask;
        internal List<SharedVariable> variables = new List<SharedVariable>();

        internal BehaviorSource CloneFor(Behavior newOwner)
        {
            var copy = new BehaviorSource { owner = newOwner };
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (var v in variables) copy.variables.Add(CloneVariable(v, map));
            copy.rootTask = CloneTask(rootTask, map);
            return copy;
        }

        static SharedVariable CloneVariable(SharedVariable v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (!map.TryGetValue(v, out var c)) map[v] = c = v.CloneVariable();
            return (SharedVariable)c;
        }

        static Task CloneTask(Task task, Dictionary<object, object> map)
        {
            if (task == null) return null;
            if (map.TryGetValue(task, out var done)) return (Task)done;
            var copy = task.CloneTask();
            map[task] = copy;
            copy.awoken = copy.running = false;
            foreach (var f in Behavior.FieldsOf(copy.GetType()))
            {
                var value = f.GetValue(copy);
                if (value is Task t) f.SetValue(copy, CloneTask(t, map));
                else if (value is SharedVariable sv) f.SetValue(copy, CloneVariable(sv, map));
                else if (value is List<Task> tasks) f.SetValue(copy, tasks.Select(x => CloneTask(x, map)).ToList());
                else if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
                {
                    var list = (System.Collections.IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in (System.Collections.IList)value) list.Add(item);
                    f.SetValue(copy, list);
                }
            }
            return copy;
        }
    }

    public abstract class Behavior : MonoBehaviour
    {
        [SerializeField] bool startWhenEnabled = true;
        [SerializeField] bool pauseWhenDisabled;
        [SerializeField] bool restartWhenComplete;
        [SerializeField] internal BehaviorSource source;

        TaskStatus executionStatus = TaskStatus.Inactive;
        bool paused, adopted;
        readonly Dictionary<string, List<Delegate>> eventTable = new Dictionary<string, List<Delegate>>();

        protected Behavior() { source = new BehaviorSource { owner = this }; }

        public bool StartWhenEnabled { get { return startWhenEnabled; } set { startWhenEnabled = value; } }
        /// <summary>Running while the tree executes; Success/Failure after it completed without restarting; Inactive otherwise.</summary>
        public TaskStatus ExecutionStatus { get { return executionStatus; } }
        public bool IsPaused { get { return paused; } }

        /// <summary>The task the tree runs from (an Action, a Conditional or a Sequence/Selector with children).</summary>
        public Task RootTask
        {
            get { return source.rootTask; }
            set
            {
                bool wasRunning = executionStatus == TaskStatus.Running;
                if (wasRunning) EndRunningTasks();
                if (source.owner != this) source = source.CloneFor(this);
                source.rootTask = value;
                if (adopted) BindTasks();
                if (wasRunning) AwakeTasks();
            }
        }

        // ---- variables ----
        public SharedVariable GetVariable(string name) { return source.variables.FirstOrDefault(v => v.Name == name); }

        /// <summary>Adds the variable, or copies its value into the existing one of that name (tasks bound to it see the change).</summary>
        public void SetVariable(string name, SharedVariable item)
        {
            if (item == null) return;
            var existing = GetVariable(name);
            if (existing != null && existing != item) { existing.SetValue(item.GetValue()); return; }
            if (existing != null) return;
            item.Name = name;
            item.IsShared = true;
            source.variables.Add(item);
        }

        public void SetVariableValue(string name, object value)
        {
            var existing = GetVariable(name);
            if (existing == null) { Debug.LogError("Behavior " + this.name + ": unable to find the variable " + name); return; }
            existing.SetValue(value);
        }

        // ---- events ----
        public void RegisterEvent(string name, System.Action handler) { AddHandler(name, handler); }
        public void RegisterEvent<T>(string name, Action<T> handler) { AddHandler(name, handler); }
        public void UnregisterEvent(string name, System.Action handler) { RemoveHandler(name, handler); }
        public void UnregisterEvent<T>(string name, Action<T> handler) { RemoveHandler(name, handler); }

        public void SendEvent(string name)
        {
            foreach (var d in Handlers(name))
                if (d is System.Action a) a();
        }

        public void SendEvent<T>(string name, T arg1)
        {
            foreach (var d in Handlers(name))
            {
                if (d is Action<T> typed) typed(arg1);
                else if (d.Method.GetParameters().Length == 1 && (arg1 == null || d.Method.GetParameters()[0].ParameterType.IsInstanceOfType(arg1))) d.DynamicInvoke(arg1);
            }
        }

        void AddHandler(string name, Delegate handler)
        {
            if (handler == null) return;
            if (!eventTable.TryGetValue(name, out var list)) eventTable[name] = list = new List<Delegate>();
            list.Add(handler);
        }
        void RemoveHandler(string name, Delegate handler) { if (eventTable.TryGetValue(name, out var list)) list.Remove(handler); }
        List<Delegate> Handlers(string name) { return eventTable.TryGetValue(name, out var list) ? list.ToList() : new List<Delegate>(); }

        // ---- running ----
        /// <summary>Starts the tree (or resumes it when paused); it then ticks every frame while this component is enabled.</summary>
        public void EnableBehavior()
        {
            if (paused) Resume();
            else if (executionStatus != TaskStatus.Running)
            {
                Adopt();
                executionStatus = TaskStatus.Running;
                AwakeTasks();
            }
            if (!enabled) enabled = true;
        }

        public void DisableBehavior() { DisableBehavior(false); }

        /// <summary>Stops the tree: paused keeps the running tasks where they are (OnPause), otherwise they end (OnEnd).</summary>
        public void DisableBehavior(bool pause)
        {
            if (executionStatus != TaskStatus.Running) return;
            if (pause)
            {
                if (paused) return;
                paused = true;
                foreach (var t in AllTasks().Where(t => t.running)) t.OnPause(true);
                return;
            }
            EndRunningTasks();
            paused = false;
            executionStatus = TaskStatus.Inactive;
            foreach (var t in AllTasks()) t.OnBehaviorComplete();
        }

        /// <summary>Ends the running tasks and starts again from the root on the next tick.</summary>
        internal void Restart()
        {
            if (executionStatus != TaskStatus.Running) { EnableBehavior(); return; }
            EndRunningTasks();
            if (paused) Resume();
            foreach (var t in AllTasks()) t.OnBehaviorRestart();
        }

        void Resume()
        {
            paused = false;
            foreach (var t in AllTasks().Where(t => t.running)) t.OnPause(false);
        }

        protected virtual void Awake() { Adopt(); }

        protected virtual void OnEnable()
        {
            if (paused) Resume();
            else if (startWhenEnabled && executionStatus != TaskStatus.Running) EnableBehavior();
        }

        protected virtual void OnDisable() { DisableBehavior(pauseWhenDisabled); }

        /// <summary>
        /// In this stub each Behavior ticks its own tree from Update once per frame while it is
        /// enabled. In Behavior Designer, the BehaviorManager component ticks the trees instead.
        /// </summary>
        protected virtual void Update()
        {
            if (executionStatus != TaskStatus.Running || paused || source.rootTask == null) return;
            AwakeTasks();
            var status = Execute(source.rootTask);
            if (status == TaskStatus.Running || executionStatus != TaskStatus.Running) return;
            if (restartWhenComplete)
            {
                foreach (var t in AllTasks()) t.OnBehaviorRestart();
                return;
            }
            executionStatus = status;
            foreach (var t in AllTasks()) t.OnBehaviorComplete();
        }

        /// <summary>Runs one task for this tick: OnStart when it was not running, OnUpdate, then OnEnd when it finished.</summary>
        internal TaskStatus Execute(Task task)
        {
            if (!task.running)
            {
                task.running = true;
                task.OnStart();
            }
            var status = task.OnUpdate();
            if (status != TaskStatus.Running && task.running)
            {
                task.running = false;
                task.OnEnd();
            }
            return status;
        }

        void EndRunningTasks()
        {
            foreach (var t in AllTasks().Reverse().Where(t => t.running).ToList())
            {
                t.running = false;
                t.OnEnd();
            }
        }

        void Adopt()
        {
            if (adopted) return;
            if (source.owner != this) source = source.CloneFor(this);
            adopted = true;
            BindTasks();
        }

        void AwakeTasks()
        {
            foreach (var t in AllTasks().Where(t => !t.awoken).ToList())
            {
                t.awoken = true;
                t.OnAwake();
            }
        }

        /// <summary>Gives each task its owner, and binds its shared-variable fields to this behavior's variables by name
        /// (a field left null gets a fresh variable).</summary>
        void BindTasks()
        {
            foreach (var task in AllTasks())
            {
                task.Bind(this);
                foreach (var f in FieldsOf(task.GetType()))
                {
                    if (!typeof(SharedVariable).IsAssignableFrom(f.FieldType)) continue;
                    var value = (SharedVariable)f.GetValue(task);
                    if (value == null)
                    {
                        if (!f.FieldType.IsAbstract && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                            f.SetValue(task, Activator.CreateInstance(f.FieldType));
                        continue;
                    }
                    if (!value.IsShared || string.IsNullOrEmpty(value.Name)) continue;
                    var shared = GetVariable(value.Name);
                    if (shared == null) source.variables.Add(value);
                    else if (f.FieldType.IsInstanceOfType(shared)) f.SetValue(task, shared);
                }
            }
        }

        internal IEnumerable<Task> AllTasks()
        {
            var result = new List<Task>();
            var seen = new HashSet<Task>();
            void Walk(Task t)
            {
                if (t == null || !seen.Add(t)) return;
                result.Add(t);
                if (t is ParentTask p) foreach (var c in p.Children) Walk(c);
            }
            Walk(source.rootTask);
            return result;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        internal static FieldInfo[] FieldsOf(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fieldCache[type] = list.ToArray();
        }
    }

    public class BehaviorTree : Behavior { }

    /// <summary>The single manager the game asks to restart a behavior.</summary>
    public class BehaviorManager
    {
        /// <summary>
        /// Here a plain object that only restarts a behavior. Behavior Designer's manager is a
        /// component that also drives every tree's ticks.
        /// </summary>
        public static readonly BehaviorManager instance = new BehaviorManager();
        public void RestartBehavior(Behavior behavior) { if (behavior != null) behavior.Restart(); }
    }
}
