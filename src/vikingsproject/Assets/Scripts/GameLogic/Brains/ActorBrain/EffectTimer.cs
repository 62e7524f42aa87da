/*
 * Tracks the time window of one applied effect on EffectManager's clock, with EndTime = StartTime
 * + Duration. When the same effect arrives again, the timer extends its remaining time or restarts
 * its window, depending on the effect's MergeStrategy. It then re-queues itself at the new EndTime
 * and forwards the change to the effect. SetEffectManager must be called before Progress is read.
 */
using UnityEngine;

/// <summary>
/// Tracks the lifetime of a timed effect
/// </summary>
public class EffectTimer : IEffectTimer
{
    private EffectManager _effectManager;
    protected GenericEvent<IEffectTimer> _onRemoved = new GenericEvent<IEffectTimer>();

    public EffectTimer(float startTime, float duration, IEffect effect)
    {
        StartTime = startTime;
        Duration = duration;
        EndTime = startTime + duration;
        this.Effect = effect;
        // Stays null until EffectManager.ApplyEffect calls SetEffectManager. Progress reads the
        // manager's clock through it.
        _effectManager = null;
    }

    public IEffect Effect { get; private set; }
    public float StartTime { get; private set; }
    public float EndTime { get; private set; }
    public float Duration { get; private set; }

    public GenericEvent<IEffectTimer> OnRemoved { get { return _onRemoved; } }

    public float Progress
    {
        // Fraction of the window used, clamped to 0..1. For example, StartTime 2, Duration 4 and
        // manager Time 3 give 0.25.
        get { return Mathf.Clamp01((_effectManager.Time - StartTime) / Duration); }
    }

    public void Removed()
    {
        OnRemoved.Invoke(this);
    }

    /// <summary>
    /// Any result other than KeepBoth, including KeepOld, re-queues the timer. The pair strategy
    /// itself is returned to EffectManager.
    /// </summary>
    public EffectMergeStrategies TryMerge(IEffect effect, EffectManager manager)
    {
        var strategy = this.Effect.EffectMergeStrategy(effect);
        if (strategy == EffectMergeStrategies.KeepBoth)
            return EffectMergeStrategies.KeepBoth;

        MergeDuration(effect, manager);
        return strategy;
    }

    private void MergeDuration(IEffect effect, EffectManager manager)
    {
        // Removal by reference before re-enqueueing keeps one entry whose priority matches the
        // updated EndTime.
        manager.EffectQueue.Remove((queued) => ReferenceEquals(queued.item, this));

        switch (this.Effect.MergeStrategy)
        {
            case EffectMergeStrategies.AddTime:
                AddTime(manager.Time, effect.Duration);
                break;
            case EffectMergeStrategies.Overwrite:
                ResetStartTime(manager.Time);
                break;
            default:
                break;
        }

        manager.EffectQueue.Enqueue(this, EndTime);
    }

    /// <summary>
    /// Adds the new duration to whatever time remains. EndTime 10, time 7 and bonus 5 give
    /// remaining 3, StartTime 7, Duration 8 and EndTime 15.
    /// </summary>
    public void AddTime(float time, float bonusTime)
    {
        float remaining = EndTime - time;
        StartTime = time;
        Duration = bonusTime + remaining;
        EndTime = StartTime + Duration;
        this.Effect.AddTime(time, bonusTime);
    }

    /// <summary>
    /// Restarts the window with an unchanged Duration. Duration 4 reset at time 7 gives EndTime 11.
    /// </summary>
    public void ResetStartTime(float time)
    {
        StartTime = time;
        EndTime = StartTime + Duration;
        this.Effect.ResetStartTime(time);
    }

    public void SetEffectManager(EffectManager effectManager)
    {
        _effectManager = effectManager;
    }
}
