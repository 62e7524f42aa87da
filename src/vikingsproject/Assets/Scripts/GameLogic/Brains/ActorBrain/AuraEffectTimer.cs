/// <summary>
/// Timer for effects that last until removed
/// </summary>
public class AuraEffectTimer : IEffectTimer
{
    protected GenericEvent<IEffectTimer> _onRemoved = new GenericEvent<IEffectTimer>();

    public AuraEffectTimer(float startTime, float duration, IEffect effect)
    {
        StartTime = startTime;
        // The duration argument is ignored. EndTime is float.MaxValue, so EffectManager.Update's
        // check Time > EndTime never passes, and only an explicit removal ends the timer.
        Duration = float.MaxValue;
        EndTime = float.MaxValue;
        this.Effect = effect;
    }

    public IEffect Effect { get; private set; }
    public float StartTime { get; private set; }
    public float EndTime { get; private set; }
    public float Duration { get; private set; }

    public GenericEvent<IEffectTimer> OnRemoved { get { return _onRemoved; } }

    public float Progress
    {
        // An aura has no finite window, so its progress is reported as a constant 0.
        get { return 0f; }
    }

    public void Removed()
    {
        OnRemoved.Invoke(this);
    }

    /// <summary>
    /// KeepBoth and KeepOld return without touching the queue. For any other pair strategy the
    /// timer is re-queued, and the effect's own MergeStrategy is returned instead of the pair
    /// strategy, so EffectManager decides from that value.
    /// </summary>
    public EffectMergeStrategies TryMerge(IEffect effect, EffectManager manager)
    {
        var strategy = this.Effect.EffectMergeStrategy(effect);
        if (strategy == EffectMergeStrategies.KeepBoth)
            return EffectMergeStrategies.KeepBoth;
        if (strategy == EffectMergeStrategies.KeepOld)
            return EffectMergeStrategies.KeepOld;

        MergeDuration(effect, manager);
        return this.Effect.MergeStrategy;
    }

    private void MergeDuration(IEffect effect, EffectManager manager)
    {
        // The timer is taken out by reference first, so the Enqueue below leaves exactly one queue
        // entry for it.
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
    /// AddTime, ResetStartTime and SetEffectManager do nothing here. After a merge the timer is
    /// re-queued at the same float.MaxValue EndTime.
    /// </summary>
    public void AddTime(float time, float bonusTime)
    {
    }

    public void ResetStartTime(float time)
    {
    }

    public void SetEffectManager(EffectManager effectManager)
    {
    }
}
