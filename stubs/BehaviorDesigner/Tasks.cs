// Stand-in for Behavior Designer (BehaviorDesigner.Runtime.Tasks): the task base classes, their status, Sequence/Selector composites and the task attributes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    [AttributeUsage(AttributeTargets.Class)] public sealed class TaskCategoryAttribute : Attribute { public readonly string Category; public TaskCategoryAttribute(string category) { Category = category; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class TaskNameAttribute : Attribute { public readonly string Name; public TaskNameAttribute(string name) { Name = name; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class TaskDescriptionAttribute : Attribute { public readonly string Description; public TaskDescriptionAttribute(string description) { Description = description; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class TaskIconAttribute : Attribute { public readonly string IconPath; public TaskIconAttribute(string iconPath) { IconPath = iconPath; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public readonly string Tooltip; public TooltipAttribute(string tooltip) { Tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RequiredFieldAttribute : Attribute { }

    /// <summary>A node of a behavior tree. Its Behavior calls OnAwake once, OnStart when it starts, OnUpdate each tick while
    /// it runs and OnEnd when it returns Success or Failure (or is stopped).</summary>
    public abstract class Task
    {
        protected GameObject gameObject;
        protected Transform transform;
        public Behavior Owner { get; set; }
        internal bool awoken, running;

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
        public virtual void OnEnd() { }
        public virtual void OnPause(bool paused) { }
        public virtual void OnBehaviorRestart() { }
        public virtual void OnBehaviorComplete() { }
        public virtual void OnReset() { }
        public virtual void OnDrawGizmos() { }

        protected T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        protected Component GetComponent(Type type) { return gameObject.GetComponent(type); }

        internal void Bind(Behavior owner)
        {
            Owner = owner;
            gameObject = owner.gameObject;
            transform = owner.transform;
        }
        internal Task CloneTask() { return (Task)MemberwiseClone(); }
    }

    public abstract class Action : Task { }
    public abstract class Conditional : Task { }

    /// <summary>A task with children, run through its Behavior.</summary>
    public abstract class ParentTask : Task
    {
        public List<Task> Children = new List<Task>();
        protected int currentChildIndex;

        public override void OnStart() { currentChildIndex = 0; }
        protected TaskStatus RunChild(Task child) { return Owner.Execute(child); }
    }

    public abstract class Composite : ParentTask { }

    /// <summary>Runs its children in order until one fails; succeeds when all succeed.</summary>
    public class Sequence : Composite
    {
        public override TaskStatus OnUpdate()
        {
            while (currentChildIndex < Children.Count)
            {
                var status = RunChild(Children[currentChildIndex]);
                if (status == TaskStatus.Running || status == TaskStatus.Failure) return status;
                currentChildIndex++;
            }
            return TaskStatus.Success;
        }
    }

    /// <summary>Runs its children in order until one succeeds; fails when all fail.</summary>
    public class Selector : Composite
    {
        public override TaskStatus OnUpdate()
        {
            while (currentChildIndex < Children.Count)
            {
                var status = RunChild(Children[currentChildIndex]);
                if (status == TaskStatus.Running || status == TaskStatus.Success) return status;
                currentChildIndex++;
            }
            return TaskStatus.Failure;
        }
    }
}
