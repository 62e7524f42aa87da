/*
 * Applies an effect with an icon to either the caster or the target, chosen by EffectTargeting.
 * Its end is tracked through a restartable DelayedDestroy coroutine. When the brain accepts the
 * effect, a positive Duration starts the timed teardown and records its start time. AddTime and
 * ResetStartTime restart that coroutine with a recomputed delay. With a Duration of zero or less,
 * ApplyTo returns an aura timer of unbounded length and no teardown starts, so the effect lasts
 * until Remove.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectBehaviourWithIcon : EffectBehaviour, IEffect
{
    public Sprite EffectIcon;
    public EffectType EffectType;
    public EffectMergeStrategies MergeSameSource;
    public EffectMergeStrategies MergeDifferentSources;
    private Coroutine _delaydDestroyRoutine = null;
    private float _additionalDuration = 0f;
    private float _destroyStartTime = 0f;

    #region IEffect
    EffectType IEffect.EffectType => this.EffectType;

    EffectSource IEffect.EffectSource { get => EffectSource; set { this.EffectSource = value; } }
    float IEffect.Duration => Duration;
    public Sprite Icon => EffectIcon;

    public EffectMergeStrategies MergeStrategy { get => MergeSameSource;set { } }
    public EffectMergeStrategies MergeStrategyDifferentSources { get => MergeDifferentSources;set { } }
    public ActorBrain Source { get; protected set; }
    public void SetSource(ActorBrain actor)
    {
        this.Source = actor;
    }
    #endregion

    public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
    {
        base.Play(actor, target, effect, targetPosition, args);
        this.SetSource(actor);
        ActorBrain targetBrain = null;

        switch (EffectTargeting)
        {
            case EffectTargeting.Actor:
                targetBrain = actor;
                break;
            case EffectTargeting.Target:
                targetBrain = target;
                break;
            default:
                break;
        }

        var applied = targetBrain.ApplyEffect(this);
        
        if (applied != null)
        {
            OnApplied();
        }
        else
        {
            // A refused effect tears down at once, because a start delay of -Duration makes the
            // wait zero.
            StartCoroutine(DelayedDestroy(-Duration));
        }
    }

    protected virtual void OnApplied()
    {
        if (Duration > 0f)
        {
            _additionalDuration = 0f;
            _destroyStartTime = Time.time;
            _delaydDestroyRoutine = StartCoroutine(DelayedDestroy());
        }
    }

    protected override void OnAfterValuesInit()
    {
        base.OnAfterValuesInit();
    }

    public virtual void AddTime(float time, float bonusTime)
    {
        _additionalDuration += bonusTime;

        if (_delaydDestroyRoutine != null)
        {
            StopCoroutine(_delaydDestroyRoutine);
            _destroyReqested = false;
            // The remaining time is Duration plus all bonus time minus the time since start. With
            // Duration 10 and a 3 second bonus after 4 seconds, the start delay is -1 and the wait
            // 9, ending at 13 seconds.
            _delaydDestroyRoutine = StartCoroutine(DelayedDestroy(_additionalDuration - (Time.time - _destroyStartTime)));
        }
    }

    public virtual void ResetStartTime(float time)
    {
        if(_delaydDestroyRoutine != null)
        {
            StopCoroutine(_delaydDestroyRoutine);
            _destroyReqested = false;
        }

        // Restarting from now keeps the accumulated bonus, so the new wait is Duration plus all
        // bonus time so far.
        _destroyStartTime = Time.time;
        _delaydDestroyRoutine = StartCoroutine(DelayedDestroy(_additionalDuration));
    }

    public override void Reset()
    {
        base.Reset();
    }

    #region IEffect
    public IEffectTimer ApplyTo(ActorBrain target, float startTime, float bonusDuration)
    {
        if(this.Duration <= 0f)
        {
            return new AuraEffectTimer(startTime, float.MaxValue, this);
        }
        else
        {
            return new EffectTimer(startTime, Duration + bonusDuration, this);
        }
    }

    internal override void Remove()
    {
        base.Remove();

        ActorBrain targetBrain = null;

        switch (EffectTargeting)
        {
            case EffectTargeting.Actor:
                targetBrain = _actor;
                break;
            case EffectTargeting.Target:
                targetBrain = _target;
                break;
            default:
                break;
        }

        // The effect is removed from the brain after base.Remove has already raised BeforeDestroy
        // and pooled the object.
        targetBrain.RemoveEffect(this);
    }

    Coroutine _routine;

    public void RemoveFrom(ActorBrain target)
    {
        if (_routine != null)
        {
            StopCoroutine(_routine);
            _routine = null;
        }
    }

    public virtual EffectMergeStrategies EffectMergeStrategy(IEffect effect)
    {
        // Only the effect type is compared before choosing between the same-source and
        // different-source strategies. Two null sources count as different.
        if (effect is EffectBehaviourWithIcon dawi)
        {
            if (dawi.EffectType != EffectType)
                return EffectMergeStrategies.KeepBoth;

            if (dawi.Source == this.Source && this.Source != null)
                return this.MergeStrategy;
            else
                return this.MergeStrategyDifferentSources;
        }

        return EffectMergeStrategies.KeepBoth;
    }
    #endregion
}
