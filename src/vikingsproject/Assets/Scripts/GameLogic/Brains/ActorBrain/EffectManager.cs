/*
 * Runs an actor's active effects on the manager's own clock. ApplyEffect first asks every live
 * timer whether the new effect merges with it, cancels it, or stands beside it. Only an effect
 * that collides with nothing is applied and its timer stored. Timers sit both in a priority queue
 * keyed by EndTime, which drives expiry in Update, and in a set used for lookups. Every removal
 * path calls RemoveFrom on the effect and drops the timer from both.
 */
using Apex.DataStructures;
using System.Collections.Generic;
using UnityEngine;

public class EffectManager
{
    /// <summary>
    /// Local clock, advanced only by Update. Timers' StartTime and EndTime are values on this
    /// clock.
    /// </summary>
    public float Time { get; protected set; }
    public ActorBrain Actor;
    /// <summary>
    /// Keyed by each timer's EndTime. Merging timers remove and re-enqueue themselves here, so the
    /// key follows their changed EndTime.
    /// </summary>
    protected FloatPriorityQueue<IEffectTimer> _effectQueue = new FloatPriorityQueue<IEffectTimer>(10, Apex.DataStructures.QueueType.Min);
    public FloatPriorityQueue<IEffectTimer> EffectQueue { get { return _effectQueue; } }
    /// <summary>
    /// Mirrors the timers in the queue. The IsAffectedBy checks and the count check in Update read
    /// this set.
    /// </summary>
    private HashSet<IEffectTimer> _effects = new HashSet<IEffectTimer>();

    /// <summary>
    /// Collects CancelOut timers during the scan, because Remove changes _effects, and changing it
    /// inside the foreach would throw.
    /// </summary>
    private List<IEffectTimer> _removeList = new List<IEffectTimer>();

    public void Update(float deltaTime)
    {
        Time += deltaTime;

        // Time still advances when no effect is active, so later effects start at the current
        // clock value.
        if (_effects.Count == 0)
            return;
        // The comparison is strict, so a timer with EndTime 5 survives at Time 5.0 and is removed
        // at 5.02. The loop stops at the first head that has not expired, so it relies on the Min
        // queue giving the earliest EndTime first.
        while (_effectQueue.Count > 0 && Time > (_effectQueue.Peek().item.EndTime))
        {
            var x = _effectQueue.Dequeue();
            // The effect is undone on the actor before OnRemoved listeners run, so listeners see
            // the actor without it.
            x.Effect.RemoveFrom(Actor);
            x.Removed();
            _effects.Remove(x);
        }
    }

    public bool IsAffectedBy(IEffect effect)
    {
        foreach (var eft in _effects)
        {
            if (eft.Effect.Equals(effect))
                return true;
        }
        return false;
    }

    public bool IsAffectedBy(EffectType effect)
    {
        foreach (var eft in _effects)
        {
            if (eft.Effect.EffectType == effect)
                return true;
        }
        return false;
    }

    public IEffectTimer ApplyEffect(IEffect effect)
    {
        if (effect == null)
        {
            Debug.LogErrorFormat("EffectManager.ApplyEffect: Null effect applied to actor: {0}", Actor.name);
            return null;
        }
        if (Actor == null)
        {
            Debug.LogError("EffectManager.ApplyEffect: Actor has not been set.");
            return null;
        }
        // Always 0 here, so ApplyTo gets the effect's plain duration.
        float bonusDuration = 0;
        _removeList.Clear();
        bool colideWhitSomething = false;
        // Each active timer is asked in turn. A merging timer may change its EndTime and re-queue
        // itself during this scan.
        foreach (var eft in _effects)
        {
            var strat = eft.TryMerge(effect, this);
            switch (strat)
            {
                case EffectMergeStrategies.KeepBoth:

                    break;
                // CancelOut removes the existing effect and also blocks the new one.
                case EffectMergeStrategies.CancelOut:
                    _removeList.Add(eft);

                    colideWhitSomething = true;

                    break;
                // Any other result (AddTime, Overwrite, KeepOld, and so on) means the existing
                // timer absorbed or kept the new effect, so the new one is not applied.
                default:

                    colideWhitSomething = true;
                    break;
            }
        }

        for (int i = 0; i < _removeList.Count; ++i)
            Remove(_removeList[i].Effect);

        // Null is also returned for a merged or cancelled effect, so callers cannot tell that from
        // an error by the return value alone.
        if (colideWhitSomething)
            return null;

        IEffectTimer effectTimer = effect.ApplyTo(Actor, Time, bonusDuration);
        if (effectTimer == null)
        {
            Debug.LogError("EffectManager.ApplyEffect: EffectTimer has not been set.");
            return null;
        }
        // Must come before the timer is used, because EffectTimer.Progress reads the manager's
        // Time.
        effectTimer.SetEffectManager(this);
        _effectQueue.Enqueue(effectTimer, effectTimer.EndTime);
        _effects.Add(effectTimer);

        return effectTimer;
    }

    /// <summary>
    /// Matches timers whose Effect is this same instance (the == on an interface compares
    /// references). The predicate itself does the teardown for each timer it accepts.
    /// </summary>
    public void Remove(IEffect effect)
    {
        if (_effectQueue.Count > 0)
        {
            _effectQueue.Remove((et) =>
            {
                if (et.item.Effect == effect)
                {
                    effect.RemoveFrom(Actor);
                    et.item.Removed();
                    _effects.Remove(et.item);
                    return true;
                }
                return false;
            });
        }
    }

    /// <summary>
    /// Undoes every queued effect on the actor. Removed is not invoked here, so OnRemoved listeners
    /// are not notified.
    /// </summary>
    public void Clear()
    {
        while (_effectQueue.Count > 0)
        {
            var x = _effectQueue.Dequeue();
            x.Effect.RemoveFrom(Actor);
        }
        _effects.Clear();
    }

    /// <summary>
    /// Calls the queue's Remove again and again, counting while the returned item's priority is
    /// above 0. The loop ends at the first returned priority of 0 or below.
    /// </summary>
    public int RemoveAll(Effect effect)
    {
        System.Func<FloatPriorityQueue<IEffectTimer>.FloatQueueItem, bool> selector = (et) =>
        {
            if (et.item.Effect == effect)
            {
                effect.RemoveFrom(Actor);
                et.item.Removed();
                _effects.Remove(et.item);
                return true;
            }
            return false;
        };
        int removed = 0;
        if (_effectQueue.Count > 0)
        {
            while (_effectQueue.Remove(selector).priority > 0)
                ++removed;
        }
        return removed;
    }

    /// <summary>
    /// Same loop as RemoveAll, but it matches on the effect's EffectSource tag, so it ends every
    /// effect from one source whatever instance it is.
    /// </summary>
    public void Remove(EffectSource source)
    {
        System.Func<FloatPriorityQueue<IEffectTimer>.FloatQueueItem, bool> selector = (et) =>
        {
            if (et.item.Effect.EffectSource == source)
            {
                et.item.Effect.RemoveFrom(Actor);
                et.item.Removed();
                _effects.Remove(et.item);
                return true;
            }
            return false;
        };
        int removed = 0;
        if (_effectQueue.Count > 0)
        {
            while (_effectQueue.Remove(selector).priority > 0)
                ++removed;
        }
    }
}

namespace Apex.DataStructures
{
    /// <summary>
    /// Priority queue of items each paired with a float priority, built on BinaryHeapBase. The
    /// QueueType passed in picks which comparer orders the heap.
    /// </summary>
    public class FloatPriorityQueue<T> : BinaryHeapBase<FloatPriorityQueue<T>.FloatQueueItem>
    {
        public FloatPriorityQueue(int capacity, QueueType type)
            : base(capacity, type == QueueType.Max ? (IComparer<FloatQueueItem>)ItemComparerMax.instance : (IComparer<FloatQueueItem>)ItemComparerMin.instance)
        {
        }

        public void Enqueue(T item, float priority)
        {
            this.AddInternal(new FloatQueueItem(item, priority));
        }

        public T Dequeue()
        {
            return this.RemoveInternal().item;
        }

        /// <summary>
        /// Immutable pair, so the priority of a queued item cannot change. To re-key an item,
        /// remove it and enqueue it again.
        /// </summary>
        public struct FloatQueueItem
        {
            private T _item;
            private float _priority;

            public FloatQueueItem(T item, float priority)
            {
                this._item = item;
                this._priority = priority;
            }

            public T item
            {
                get { return this._item; }
            }

            public float priority
            {
                get { return this._priority; }
            }
        }

        private class ItemComparerMax : IComparer<FloatQueueItem>
        {
            public static readonly IComparer<FloatQueueItem> instance = new ItemComparerMax();

            public int Compare(FloatQueueItem x, FloatQueueItem y)
            {
                return x.priority.CompareTo(y.priority);
            }
        }

        private class ItemComparerMin : IComparer<FloatQueueItem>
        {
            public static readonly IComparer<FloatQueueItem> instance = new ItemComparerMin();

            /// <summary>
            /// The operands are reversed compared with ItemComparerMax, so the smaller priority
            /// compares as greater.
            /// </summary>
            public int Compare(FloatQueueItem x, FloatQueueItem y)
            {
                return y.priority.CompareTo(x.priority);
            }
        }
    }
}
