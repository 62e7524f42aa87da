/*
 * Deals periodic damage to one target and joins that target's effect list through IEffect. Play
 * rejects a missing, dead or immortal target and hands the effect to the target. The target
 * returns a timer when it accepts the effect, and a separate DelayedDestroy coroutine then ends
 * the effect after Duration. ApplyTo starts the damage loop and a one-time death hook. AddTime and
 * ResetStartTime reach the running loop through fields that it reads after each frame.
 */
using UnityEngine;
using System.Collections;

public class DamageOverTimeEffect : EffectBehaviour, IEffect
{
    public Sprite EffectIcon;
    public float DamagePerSecond;
    public DamageType DamageType;
    public EffectType EffectType;
    public EffectMergeStrategies MergeSameSource;
    public EffectMergeStrategies MergeDifferentSources;
    private float _damagePerSecond;

    private Coroutine _delaydDestroyRoutine = null;
    private float _additionalDuration = 0f;
    private bool _resetStartTime = false;
    private Coroutine _routine;

    EffectType IEffect.EffectType => this.EffectType;

    EffectSource IEffect.EffectSource { get => EffectSource; set { this.EffectSource = value; } }
    float IEffect.Duration => Duration;
    public Sprite Icon => EffectIcon;

    #region IEffect

    /// <summary>
    /// The setter ignores assignments, so the strategy always comes from the serialized field.
    /// </summary>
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
        this.hasDamageTicked = false;
        this.timeCounter = 0f;
        this.dmgOverflow = 0f;
        // No level is passed, so the value depends only on the profile that the base Play
        // resolved.
        this._damagePerSecond = effect.GetValue(this._playerProfile, null, 0);
        if (actor != null)
        {
            // With an actor, an immortal target is still accepted when the actor applies the
            // effect to itself. Without an actor, an immortal target is always rejected.
            if (target == null || !target.IsAlive() || target.LifeBrain.immortal && actor != target)
            {
                ReturnToPool();
                return;
            }
        }
        else
        {
            if (target == null || !target.IsAlive() || target.LifeBrain.immortal)
            {
                ReturnToPool();
                return;
            }
        }

        IEffectTimer currentApply = target.ApplyEffect(this);

        if (currentApply != null)
        {
            _delaydDestroyRoutine = StartCoroutine(this.DelayedDestroy(0f));
        }
        else
        {
            ReturnToPool();
        }
    }

    private IEnumerator _dot(float duration, float dps)
    {
        float t = 0f;
        float tickCounter = 0f;
        var currentDuration = duration;

        while (t < currentDuration)
        {
            float dt = Time.deltaTime;
            t += dt;
            tickCounter += dt;
            if (tickCounter > 0.2f)
            {
                Tick(0.2f, dps);
                tickCounter -= 0.2f;
            }
            yield return null;

            // Bonus time is applied after the frame yield, and the teardown is restarted with a
            // start delay of currentDuration - t - Duration, so it waits only the remaining time.
            // With Duration 5 and a 2 second bonus at t = 1, currentDuration becomes 7, the start
            // delay 1 and the wait 6.
            if(_additionalDuration > 0)
            {
                currentDuration += _additionalDuration;
                _additionalDuration = 0f;
                if (_delaydDestroyRoutine != null)
                {
                    StopCoroutine(_delaydDestroyRoutine);
                    _destroyReqested = false;
                    _delaydDestroyRoutine = StartCoroutine(DelayedDestroy(currentDuration - t - Duration));
                }
            }

            // A reset restarts the count from zero and drops any earlier extension by restoring
            // the original duration.
            if (_resetStartTime)
            {
                t = 0;
                _resetStartTime = false;
                currentDuration = duration;
            }
        }

        _routine = null;
    }

    /// <summary>
    /// The bonus is queued here. The running loop adds it to its duration after its next frame and
    /// reschedules the teardown at the same time.
    /// </summary>
    public virtual void AddTime(float time, float bonusTime)
    {
        _additionalDuration += bonusTime;
    }

    /// <summary>
    /// Restarts the teardown for a full Duration. It then either tells a running damage loop to
    /// restart from zero or starts a new loop.
    /// </summary>
    public virtual void ResetStartTime(float time)
    {
        if(_delaydDestroyRoutine != null)
        {
            StopCoroutine(_delaydDestroyRoutine);
            _destroyReqested = false;
        }

        _delaydDestroyRoutine = StartCoroutine(DelayedDestroy());

        if(_routine != null)
        {
            _resetStartTime = true;
        }
        else
        {
            _routine = StartCoroutine(_dot(Duration, _damagePerSecond));
        }
    }

    float timeCounter = 0f;
    float dmgOverflow = 0f;
    protected bool hasDamageTicked = false;
    protected virtual void Tick(float timeSinceLastTick, float dps)
    {
        timeCounter += timeSinceLastTick;
        // Tick receives 0.2 second steps, so one hit lands once the accumulated steps reach one
        // second. Any excess is kept for the next hit.
        if (timeCounter >= 1f)
        {
            this.DamageTickEverySecond(dps);
            timeCounter -= 1f;
        }
    }

    protected virtual void DamageTickEverySecond(float dps)
    {
        // Fractions carry over between hits. At 2.5 damage per second the first hit deals 2 and
        // keeps 0.5, and the second sums to 3.0 and deals 3.
        var dmgF = dps + dmgOverflow;
        var dmg = Mathf.FloorToInt(dmgF);
        dmgOverflow = dmgF - dmg;

        hasDamageTicked = true;

        if (dmg > 0)
        {
            DoDamage(dmg);
        }
    }

    private void DoDamage(int dmg)
    {
        // The hit bypasses shields and defense reduction, triggers no further effects and plays no
        // wound animation. Its recorded source is the stored actor, which may be null.
        var dmgInfo = new DmgInfo()
        {
            dmg = dmg,
            canBeShielded = false,
            damageSource = this._actor,
            damageType = DamageType,
            decreasedByDef = false,
            FromCombo = false,
            isCrit = false,
            triggerEffects = false,
            ignoreImmunities = false,
            gloriousDeath = true,
            AdditionalEffects = null,
            woundAnimation = false
        };

        _target.DoDamage(dmgInfo);
    }

    public override void Reset()
    {
        base.Reset();

        _delaydDestroyRoutine = null;
        _routine = null;
    }

    #region IEffect
    public IEffectTimer ApplyTo(ActorBrain target, float startTime, float bonusDuration)
    {
        if (_routine != null)
        {
            Debug.LogError("PoisonEffect.ApplyTo effect was applied second time while running. Tell Prisario.");
        }
        // The bonus goes through the same queue as AddTime, so the loop adds it after its first
        // frame. The returned timer already covers Duration plus the bonus.
        _additionalDuration = bonusDuration;
        _routine = StartCoroutine(_dot(Duration, _damagePerSecond));
        target.Died.AddOneTime(targetDied);

        return new EffectTimer(startTime, Duration + bonusDuration, this);
    }

    protected void targetDied(ActorBrain target, DeathHandler handler)
    {
        _target.RemoveEffect(this);
    }

    internal override void Remove()
    {
        base.Remove();

        _target.RemoveEffect(this);
    }

    public void RemoveFrom(ActorBrain target)
    {
        target.Died.Remove(targetDied);

        // Unity cannot start coroutines on an inactive object, so an inactive effect only clears
        // its handles and its destroy flag.
        if(!gameObject.activeInHierarchy)
        {
            _routine = null;
            _delaydDestroyRoutine = null;
            _destroyReqested = false;
            return;
        }

        if (_routine != null)
        {
            StopCoroutine(_routine);
            _routine = null;
        }

        if(_delaydDestroyRoutine != null)
        {
            StopCoroutine(_delaydDestroyRoutine);
            _destroyReqested = false;
        }

        // A start delay of -Duration makes the wait zero. BeforeDestroy is raised at once, and the
        // object is pooled after DelayDestroy.
        _delaydDestroyRoutine = StartCoroutine(DelayedDestroy(-Duration));
    }

    public EffectMergeStrategies EffectMergeStrategy(IEffect effect)
    {
        // Another class, or a different effect type, damage type or effect source, keeps both
        // effects. Otherwise a shared non-null Source selects MergeSameSource. Anything else,
        // including two null sources, selects MergeDifferentSources.
        if (effect is DamageOverTimeEffect dot)
        {
            if (dot.EffectType != EffectType)
                return EffectMergeStrategies.KeepBoth;
            if (dot.DamageType != DamageType)
                return EffectMergeStrategies.KeepBoth;

            if (dot.EffectSource != EffectSource)
                return EffectMergeStrategies.KeepBoth;

            if (dot.Source == this.Source && this.Source != null)
                return this.MergeStrategy;
            else
                return this.MergeStrategyDifferentSources;
        }

        return EffectMergeStrategies.KeepBoth;
    }
    #endregion
}
