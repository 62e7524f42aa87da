/*
 * Turns button presses and incoming hits into fighter behaviour. Act gates an action on life,
 * stun, trip, state freeze and stamina, asks the ComboManager for the next step, then switches the
 * actor to Attacking and plays the step's Spine animation and lunge. DoDamage runs a hit through
 * the lifeBrain and, depending on the HitResult, records damage and threat, fires on-hit effects
 * and reacts with stun, trip, push, a block animation or a parry response. Defence and parry state
 * is mirrored into the lifeBrain, and a coroutine ends each parry window. Death arrives from the
 * lifeBrain's Died event in OnLifeBrainDied, which credits the killer, raises events and queues
 * cleanup; most other members are virtual hooks for subclasses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public partial class ActorBrain
{
    #region Actions and combos
    /// <summary>
    /// Returns the step that actually started, or null when the action is refused. Order matters:
    /// the stamina check runs before the defend branch, so a stamina-using defend step is paid for
    /// although it only enters defence mode. ButtonB_Defend also enters defence when no step comes
    /// back, and then returns null.
    /// </summary>
    public virtual ComboStep Act(ActionButton a, bool canCombo, bool canActionGhost = true, bool isAI = false)
    {
        // StateChangeFrozen holds for StateChangeFreezeDuration seconds after an attack starts,
        // because the freeze timer is reset to 0 below and BetterUpdate counts it back up.
        if (!IsAlive() || StateChangeFrozen || IsStunned || IsTripped)
        {
            return null;
        }
        if (a == ActionButton.Ultimate && !ConditionManager.IsAbleToUlti())
        {
            return null;
        }
        // Time.time is passed so the ComboManager can judge whether the press falls inside a combo
        // window.
        var step = ComboManager.GetNextStep(a, canCombo, ConditionManager, Time.time);
        if (step != null && step.UsesStamina)
        {
            if (StaminaManager == null || !StaminaManager.CanUseStamina())
            {
                return null;
            }
            // Stamina is spent only after the check passes; from here on the step is non-null, so
            // the action can no longer be refused after payment.
            StaminaManager.UseStamina();
        }
        if (a == ActionButton.ButtonB_Defend)
        {
            StartDefenceMode(step);
            return step;
        }
        if (step == null)
        {
            return null;
        }
        // The step becomes both the one whose AtkMultiplier GetAtk applies and the one whose trip,
        // stun and push settings a victim reads through LastSuccessfulComboStep in DoDamage.
        ComboManager.StepUsed(step, Time.time);
        _lastComboStep = step;
        LastSuccessfulComboStep = step;
        IsCurrentAttackRunning = IsMovingFast;
        AnimationTimeAtWhichCurrentAttackHappened = step.AttackTime;
        // With a 0.3 s freeze duration, Act and CanAttack refuse new input for the next 0.3 s.
        _stateChangeFreezeTimer = 0;
        // Only a non-attack state is remembered, so a chain of attacks keeps the state from before
        // the first attack rather than storing Attacking.
        if (ActorState != ActorState.Attacking)
        {
            _stateBeforeAttack = ActorState;
        }
        ActorState = ActorState.Attacking;
        if (SpineSkeletonAnimation != null && SpineSkeletonAnimation.state != null && !string.IsNullOrEmpty(step.Animation))
        {
            // The animation plays once on the step's own track; its completion calls
            // UpdateAttackEnd, which BetterUpdate also calls every frame.
            _currentAttackEntry = SpineSkeletonAnimation.state.SetAnimation(step.AnimationTrack, step.Animation, false);
            _currentAttackEntry.Complete += (state, trackIndex, loopCount) => UpdateAttackEnd();
        }
        if (step.Movement != null && step.Movement.Use && step.Movement.Duration > 0)
        {
            // The lunge follows the facing direction. For example, facing (1,0,0) with Force 4 and
            // Duration 0.2 adds a (4,0,0) movement effect for 0.2 seconds.
            AddMovementEffect(FacingVector * step.Movement.Force, step.Movement.Duration);
        }
        OnComboStep(step);
        return step;
    }

    public virtual void ActionB(bool canCombo)
    {
        Act(ActionButton.ButtonB_Defend, canCombo);
    }

    /// <summary>
    /// Entry point for AI: it uses the ComboManager's default AI button and AI combo permission,
    /// and turns to face the target only when an action actually started. It returns whether one
    /// did.
    /// </summary>
    public virtual bool Attack(Transform target)
    {
        var step = Act(ComboManager.DefaultAIAttack, ComboManager.CanAICombo, false, true);
        if (step == null)
        {
            return false;
        }
        ForceLookAt(target);
        return true;
    }

    /// <summary>
    /// Repeats Act's first gate without the ultimate and stamina checks, so a true result does not
    /// guarantee that Act will succeed.
    /// </summary>
    public virtual bool CanAttack()
    {
        return IsAlive() && !IsStunned && !IsTripped && !StateChangeFrozen;
    }

    protected virtual bool CanUnfreezePathfinding()
    {
        return IsAlive();
    }

    /// <summary>
    /// A held defend bypasses Act: no stamina is spent and no combo step is used. Unlike Act, it
    /// does not check StateChangeFrozen.
    /// </summary>
    public virtual void DefendDownHold(bool canCombo)
    {
        if (!IsAlive() || IsStunned || IsTripped)
        {
            return;
        }
        StartDefenceMode(null);
    }

    /// <summary>
    /// Clears defence on the actor and its lifeBrain and ends any parry window at once. The walk
    /// mode machine is told only when it is initialized and the stats use WalkMode.Set.
    /// </summary>
    public virtual void DefendUp(bool v)
    {
        DefenceMode = false;
        if (LifeBrain != null)
        {
            LifeBrain.DefenceMode = false;
            LifeBrain.parrying = 0;
        }
        if (WalkModeMachine.Initialized() && Stats.WalkMode == WalkMode.Set)
        {
            WalkModeMachine.StopDefence();
        }
    }

    /// <summary>
    /// Each entry into defence opens a fresh parry window of DefenceModeParryTime seconds, 0.2 by
    /// default.
    /// </summary>
    public virtual void StartDefenceMode(ComboStep comboStep)
    {
        DefenceMode = true;
        if (LifeBrain != null)
        {
            LifeBrain.DefenceMode = true;
        }
        StartParrying(DefenceModeParryTime);
    }

    public void StopDefenceMode()
    {
        DefendUp(false);
    }

    /// <summary>
    /// A zero or negative duration opens no window. Each call increments the lifeBrain's parrying
    /// count, but the timed reset sets it back to zero, so with overlapping windows the first to
    /// expire closes them all.
    /// </summary>
    protected virtual void StartParrying(float duration)
    {
        if (LifeBrain != null && duration > 0)
        {
            LifeBrain.parrying++;
            StartCoroutine(_stopParrying(duration));
        }
    }

    private IEnumerator _stopParrying(float duration)
    {
        yield return new WaitForSeconds(duration);
        ResetParrying();
    }

    public void ResetParrying()
    {
        if (LifeBrain != null)
        {
            LifeBrain.parrying = 0;
        }
    }

    public void ResetDodging()
    {
        if (LifeBrain != null)
        {
            LifeBrain.dodging = 0;
        }
    }

    /// <summary>
    /// Called after a step has fully started (state, animation and lunge are already set up); the
    /// base version does nothing.
    /// </summary>
    protected virtual void OnComboStep(ComboStep step)
    {
    }

    public virtual void HintSpecial(SpecialType specialType, bool force)
    {
    }

    public virtual void DelayedHintSpecial(SpecialType specialType, bool force)
    {
    }
    #endregion

    #region Taking damage
    /// <summary>Takes a hit through the lifeBrain (defence, parry, death), records it and reacts (stun, trip, push).</summary>
    public virtual HitResult DoDamage(DmgInfo dmgInfo)
    {
        // A dead actor, or one without a lifeBrain, takes nothing. This return and the immunity
        // return below skip all bookkeeping and reactions.
        if (!IsAlive() || LifeBrain == null)
        {
            return HitResult.AlreadyDead;
        }
        // An immunity applies unless the hit asks to ignore immunities.
        if (DamageImmunities.Contains(dmgInfo.damageType) && !dmgInfo.ignoreImmunities)
        {
            return HitResult.Immortal;
        }
        var source = dmgInfo.damageSource;
        int dmgCaused;
        var result = LifeBrain.DoDamage(dmgInfo, out dmgCaused);
        // Only hits that landed in some form (damaged, blocked or killed) are credited to the
        // attacker in both the actor and player damage tables; a parried hit is not.
        if (source != null && (result == HitResult.Damaged || result == HitResult.Blocked || result == HitResult.Killed))
        {
            DamageTableActors.AddDmg(source, dmgCaused);
            DamageTablePlayers.AddDmg(source.GetActualPlayer(), dmgCaused);
            // Each landed hit that does not kill raises the attacker's threat by one.
            if (result != HitResult.Killed)
            {
                AddThreat(source, 1);
            }
            // Only effects marked OnHit fire, and only when the hit allows effects and a GameGod
            // instance exists.
            if (dmgInfo.triggerEffects && dmgInfo.AdditionalEffects != null && GameGod.I != null)
            {
                var effects = dmgInfo.AdditionalEffects.Effects;
                for (int i = 0; i < effects.Length; i++)
                {
                    if (effects[i].Effect.EffectTriggerType == EffectTriggerType.OnHit)
                    {
                        GameGod.I.EffectTriggered(source, this, effects[i].Effect);
                    }
                }
            }
        }
        // Hit reactions and the damaged material effect apply only to plain damage from a known
        // source.
        if (result == HitResult.Damaged && source != null)
        {
            FreezeAnimation();
            if (_damagedEffect != null)
            {
                EffectManager.ApplyEffect(_damagedEffect);
            }
            // Trip, stun and push come from the attacker's most recently started step, and only
            // when the hit is flagged as coming from a combo.
            var step = dmgInfo.FromCombo ? source.LastSuccessfulComboStep : null;
            if (step != null)
            {
                // Tripping takes precedence over stun, and a Regular stun duration adds no stun.
                // The push is applied independently of either.
                if (step.Trips)
                {
                    TripBy(source);
                }
                else if (step.StunDuration != StunDuration.Regular)
                {
                    Stun(step.StunDuration);
                }
                if (step.PushTarget != null && step.PushTarget.Force > 0)
                {
                    Push(step.PushTarget, source);
                }
            }
        }
        else if (result == HitResult.Blocked)
        {
            PlayBlockedAnimation();
        }
        else if (result == HitResult.Parried && source != null)
        {
            source.MyHitWasParried(this);
            ParryAttackFrom(source);
        }
        return result;
    }

    public virtual void HitParried()
    {
        FreezeAnimation();
    }

    protected virtual void MyHitWasParried(ActorBrain target)
    {
        Stun(StunDuration.Short);
    }

    protected virtual void ParryAttackFrom(ActorBrain attackSource)
    {
    }

    public virtual void PlayBlockedAnimation()
    {
        if (SpineSkeletonAnimation != null && !string.IsNullOrEmpty(BlockedAnimation))
        {
            SpineSkeletonAnimation.state.SetAnimation(WoundTrack, BlockedAnimation, false);
        }
    }

    public virtual void FreezeAnimation()
    {
        if (GameGod.I == null)
        {
            return;
        }
        FreezeAnimationTracks(GameGod.I.AnimationFreezeDuration);
    }

    public void FreezeAnimation(float duration)
    {
        FreezeAnimationTracks(duration);
    }

    /// <summary>
    /// The duration comes from the balancing data, or 0.5 s when there is no GameGod. Taking the
    /// maximum means a shorter stun never cuts a longer one short: 1.0 s left plus a 0.5 s stun
    /// stays at 1.0 s. BetterUpdate counts it down and clears IsStunned at zero.
    /// </summary>
    public virtual void Stun(StunDuration duration)
    {
        if (!IsAlive())
        {
            return;
        }
        float seconds = GameGod.I != null ? GameGod.I.BalancingData.GetStunDuration(duration).Duration : 0.5f;
        _stunCounter = Mathf.Max(_stunCounter, seconds);
        IsStunned = true;
        IsStunnedThisFrame = true;
        // The frame number lets BetterUpdate keep IsStunnedThisFrame true only during the frame in
        // which the stun landed.
        _stunnedFrame = Time.frameCount;
        BreakAttackAnimation();
        if (SpineSkeletonAnimation != null && !string.IsNullOrEmpty(StunAnimation))
        {
            // The stun animation replaces whatever was playing on track 0.
            SpineSkeletonAnimation.state.SetAnimation(0, StunAnimation, false);
        }
    }

    /// <summary>
    /// Uses the same maximum rule as Stun, with the game's TripComboMovement duration or 1 s when
    /// there is no GameGod. The actor also loses control for the trip with a zero velocity, so it
    /// stays in place, and the tripping actor is remembered.
    /// </summary>
    public virtual void TripBy(ActorBrain source)
    {
        if (!IsAlive())
        {
            return;
        }
        var trip = GameGod.I != null ? GameGod.I.TripComboMovement : new TripComboMovement(1f);
        _tripCounter = Mathf.Max(_tripCounter, trip.Duration);
        IsTripped = true;
        IsTrippedThisFrame = true;
        _trippedFrame = Time.frameCount;
        _trippingMeActor = source;
        AddLostControl(Vector3.zero, trip.Duration);
        BreakAttackAnimation();
        if (SpineSkeletonAnimation != null && !string.IsNullOrEmpty(TripAnimation))
        {
            SpineSkeletonAnimation.state.SetAnimation(0, TripAnimation, false);
        }
    }

    /// <summary>
    /// The horizontal direction is mirrored so the push moves away from the origin. With Direction
    /// (1,0.5,0) and an origin to the right, x flips to give (-1,0.5,0), which is then normalized
    /// and scaled by Force. With no origin, or an origin level with or to the left, the direction
    /// is used as is.
    /// </summary>
    public virtual void Push(ComboMovement movement, ActorBrain origin)
    {
        if (movement == null || !IsAlive())
        {
            return;
        }
        float side = origin != null && origin.Transform.position.x > Transform.position.x ? -1f : 1f;
        var dir = movement.Direction;
        dir.x *= side;
        var velocity = dir.normalized * movement.Force;
        AddMovementEffect(velocity, movement.Duration);
        // A stunning push also removes control for the same duration, carrying the push velocity.
        if (movement.Stuns)
        {
            AddLostControl(velocity, movement.Duration);
        }
    }

    public virtual void MakeShortImmortal()
    {
        MakeShortImmortalFor(ShortImmortalDuration);
    }
    #endregion

    #region Attacking
    /// <summary>
    /// A crit is rolled only when allowed: either ForceCrit forces it, or a 10% roll succeeds for
    /// an actor with the critical-damage skill tag. The value is (atk + additive) × multiplicative
    /// × the last step's AtkMultiplier, times at least 2 on a crit, rounded up. For example, atk
    /// 10, +2, ×1.5 and a step at ×1.2 give 21.6; a crit gives 43.2, which returns as 44.
    /// </summary>
    public virtual int GetAtk(out bool isCrit, ActorBrain enemy = null, bool canBeCrit = true, bool canUseUpBonus = true)
    {
        isCrit = canBeCrit && (ForceCrit() || (GetSkillTag(EffectTags.CanDoCriticalDamage) && UnityEngine.Random.value < 0.1f));
        float value = (atk + GetAdditiveBonus(Stat.Attack)) * GetMultiplicativeBonus(Stat.Attack);
        if (_lastComboStep != null)
        {
            value *= _lastComboStep.AtkMultiplier;
        }
        if (isCrit)
        {
            value *= Mathf.Max(2, ForcedCritMultiplier());
        }
        return Mathf.CeilToInt(value);
    }

    protected virtual bool ForceCrit()
    {
        return false;
    }

    protected virtual int ForcedCritMultiplier()
    {
        return 2;
    }

    public virtual float AttackAngle()
    {
        return 45f;
    }

    public virtual float AttackDistance()
    {
        return AttackRadius;
    }
    #endregion

    #region Death
    /// <summary>
    /// Handler for the lifeBrain's Died event, subscribed in OnEnable. The _isDead guard makes
    /// repeated notifications run only once, and OnStartAndEnable clears it again. The order of
    /// steps is: state set to Dead, suicide event, subclass death work, killer credit, Died
    /// listeners, hub event, glorious sequence, cleanup.
    /// </summary>
    private void OnLifeBrainDied(DeathHandler handler)
    {
        if (_isDead)
        {
            return;
        }
        _isDead = true;
        ActorState = ActorState.Dead;
        var killer = handler.DamageSource;
        if (killer == this)
        {
            OnSuicide();
        }
        OnActorDeath(handler);
        if (killer != null && killer != this)
        {
            killer.OnKilled(this, handler.GloriousDeath);
        }
        Died.Invoke(this, handler);
        // The event kind depends on whether a Player is set: DeathOfAlly for player-owned actors,
        // EnemyDeath otherwise, with the killer attached.
        ActorEventsHub.Invoke(this, new ActorEventsArgs(Player != null ? ActorEvents.DeathOfAlly : ActorEvents.EnemyDeath, killer));
        // A glorious death caused by disabling skips the glorious sequence.
        if (handler.GloriousDeath && !handler.ThroughDisabling)
        {
            OnGloriousDeath();
            StartCoroutine(WaitForGloriousDeathRest());
        }
        EnqueueForCleanup();
    }

    /// <summary>The body comes to rest once its death animation has played: then the glorious death's rested part runs.</summary>
    private IEnumerator WaitForGloriousDeathRest()
    {
        var entry = SpineSkeletonAnimation != null && SpineSkeletonAnimation.state != null ? SpineSkeletonAnimation.state.GetCurrent(0) : null;
        yield return new WaitUntil(() => entry == null || entry.IsComplete);
        PlayRagdollRestedDeathGloriousAnimation();
    }

    /// <summary>
    /// Unsubscribes from each tracked threat's Died and NoLongerAThreat events before clearing the
    /// table, so those threats no longer call back into this actor.
    /// </summary>
    protected virtual void OnActorDeath(DeathHandler handler)
    {
        ResetShortImmortal();
        StopMovement();
        MarkMyTarget(null, false);
        foreach (var threat in _threats.Keys)
        {
            if (threat != null)
            {
                threat.Died.Remove(_threatDied);
                threat.NoLongerAThreat.Remove(RemoveThreat);
            }
        }
        _threats.Clear();
        Threat = null;
        // Points drop only on a real death, not on disabling. For example, 5 points with a bonus
        // of 1.5 drop ceil(7.5) = 8.
        if (!handler.ThroughDisabling && LifeBrain != null)
        {
            LifeBrain.DropPoints(Mathf.CeilToInt(points * GetBonusesForKilling(this)), handler.DamageSource);
        }
        if (SpineSkeletonAnimation != null && !string.IsNullOrEmpty(DeathAnimation))
        {
            var entry = SpineSkeletonAnimation.state.SetAnimation(0, DeathAnimation, false);
            // A named method is used instead of a lambda so the callback can unsubscribe itself
            // when it runs.
            entry.Complete += OnDeathAnimationFinished;
        }
        if (GameGod.I != null && GameGod.I.KillSoundSystem != null)
        {
            GameGod.I.KillSoundSystem.Play(Stats.CreatureSize, Transform.position);
        }
    }

    /// <summary>Credits the kill: the killer's (and its player's valkyrie's) kill count and multikill, kill-steal and the
    /// exp for the victim's points.</summary>
    public virtual void OnKilled(ActorBrain victim, bool isItGlorious)
    {
        enemiesKilledByThisChar++;
        // The exp uses the victim's bonus for this killer, rounded up; 5 points with bonus 1.2
        // gives ceil(6) = 6.
        int exp = Mathf.CeilToInt(victim.points * victim.GetBonusesForKilling(this));
        AddExp(exp);
        if (Player != null && Player.Valkyrie != null)
        {
            Player.Valkyrie.RegisterKill(victim);
            Player.Valkyrie.CountKillForMultikill(victim, exp);
        }
        var player = GetActualPlayer();
        // When this killer's player has hit the victim but the damage table counts the kill as a
        // steal, the table's top entry also gets the same exp as points.
        if (player != null && victim.DamageTablePlayers.EverHitMe(player) && victim.DamageTablePlayers.IsKillSteal(player))
        {
            var top = victim.DamageTablePlayers.GetTop();
            if (top != null)
            {
                top.AddPoints(exp);
            }
        }
    }

    protected virtual float GetBonusesForKilling(ActorBrain killed)
    {
        return 1f;
    }

    protected virtual void OnSuicide()
    {
        ActorEventsHub.Invoke(this, new ActorEventsArgs(ActorEvents.Suicide));
    }

    protected virtual void OnDeathAnimationFinished()
    {
    }

    /// <summary>
    /// Spine Complete callback: it detaches itself from the current entry on that track, then calls
    /// the parameterless hook.
    /// </summary>
    protected void OnDeathAnimationFinished(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        var entry = state.GetCurrent(trackIndex);
        if (entry != null)
        {
            entry.Complete -= OnDeathAnimationFinished;
        }
        OnDeathAnimationFinished();
    }

    protected virtual void OnGloriousDeath()
    {
    }

    protected virtual void OnGloriousDeathRagdollRested()
    {
    }

    /// <summary>
    /// The ragdoll counter goes up once for each ragdoll application.
    /// </summary>
    protected virtual void ApplyRagdoll(DeathHandler handler)
    {
        if (_ragdoll != null)
        {
            _ragdoll.Apply();
            _ragdollCounter++;
        }
    }

    protected virtual void EnqueueForCleanup()
    {
    }

    protected virtual void _threatDied(ActorBrain threat, DeathHandler handler)
    {
        RemoveThreat(threat);
    }

    protected virtual void OnHealthCheckStep(ActorEvents e)
    {
        ActorEventsHub.Invoke(this, new ActorEventsArgs(e));
    }
    #endregion

    #region Hiding, locomotion checks
    protected virtual void OnHideAction()
    {
        IsHiding = true;
    }

    protected virtual void OnExitHideAction()
    {
        IsHiding = false;
        OnNotHiddenAnymore();
    }

    protected virtual void OnNotHiddenAnymore()
    {
    }

    protected virtual void UpdateRunningCheck(Vector3 velocity, Vector3 input, float deltaTime)
    {
        if (WalkModeMachine.Initialized())
        {
            WalkModeMachine.Update(velocity, input, deltaTime);
        }
    }

    /// <summary>
    /// BetterUpdate runs this every 0.5 s; it drops the current threat once that threat is dead.
    /// </summary>
    protected virtual void UpdateThreatEngine()
    {
        if (Threat != null && !Threat.IsAlive())
        {
            RemoveThreat(Threat);
        }
    }
    #endregion
}
