/*
 * Shared base for effects on actors. It holds the serialized duration, type and icon, the causing
 * actor and an EffectSource tag, and subclasses decide how to apply and remove the effect.
 * EffectManager asks the effect of each live timer, through EffectMergeStrategy, how a newly
 * arriving effect should combine with it. The timers call the AddTime and ResetStartTime hooks
 * after they change their own times.
 */
using UnityEngine;

/// <summary>
/// Base class for effects applied to actors
/// </summary>
public abstract class Effect : IEffect
{
    [SerializeField]
    protected float _duration;

    [SerializeField]
    protected EffectType _effectType;

    [SerializeField]
    protected Sprite _icon;

    public float Duration
    {
        get { return _duration; }
        protected set { _duration = value; }
    }

    public Sprite Icon
    {
        get { return _icon; }
        protected set { _icon = value; }
    }

    /// <summary>
    /// This is an auto-property, so until something assigns it, it holds the enum's default member.
    /// Subclasses may override it with a fixed value.
    /// </summary>
    public virtual EffectMergeStrategies MergeStrategy { get; set; }

    public virtual EffectMergeStrategies MergeStrategyDifferentSources { get; set; }

    public virtual EffectType EffectType
    {
        get { return _effectType; }
        set { _effectType = value; }
    }

    public EffectSource EffectSource { get; set; }

    /// <summary>
    /// Actor which caused the effect
    /// </summary>
    public ActorBrain Source { get; protected set; }

    public void SetSource(ActorBrain actor)
    {
        Source = actor;
    }

    /// <summary>
    /// Must return a timer. EffectManager logs an error and keeps nothing when it gets null.
    /// </summary>
    public abstract IEffectTimer ApplyTo(ActorBrain actor, float startTime, float bonusDuration);

    public abstract void RemoveFrom(ActorBrain actor);

    /// <summary>
    /// EffectTimer calls this hook, and ResetStartTime below, after updating its own window. Both
    /// do nothing by default.
    /// </summary>
    public virtual void AddTime(float time, float bonusTime)
    {
    }

    public virtual void ResetStartTime(float time)
    {
    }

    /// <summary>
    /// Evaluates the merge startegy with another effects
    /// </summary>
    /// <returns>The merge strategy result.</returns>
    /// <param name="effect">Effect.</param>
    public virtual EffectMergeStrategies EffectMergeStrategy(IEffect effect)
    {
        // Effect does not override Equals, so unless a subclass does, only the very same instance
        // matches. Any other effect gives KeepBoth.
        if (this.Equals(effect))
        {
            return MergeStrategy;
        }
        return EffectMergeStrategies.KeepBoth;
    }
}
