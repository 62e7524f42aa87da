/*
 * Gives ActorBrain its life and death checks, its stat and effect lookups, a threat table, timed
 * combat reactions, and player-driven movement. Stat bonuses combine the actor's own
 * StatEffectManager with the global one on GameGod.I. Threat totals live in _threats, and each
 * threatening actor's Died and NoLongerAThreat events are hooked so that entries drop out by
 * themselves. Reaction timers such as off balance, lock facing, animation freeze and the pooled
 * movement counters are raised by setters and lowered by the protected Update* methods, so those
 * states end only while the Update* methods receive each frame's deltaTime. Behavior trees are
 * disabled per source bit and come back on only after every source has released them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public partial class ActorBrain
{
    #region Life and death
    public virtual bool IsAlive()
    {
        // An actor without a LifeBrain counts as dead, as does one flagged dead even if its hp is
        // still positive.
        return !_isDead && LifeBrain != null && LifeBrain.hp > 0;
    }

    public bool IsAliveAndActive()
    {
        // A living actor whose object or any parent is deactivated also fails this check.
        return IsAlive() && gameObject.activeInHierarchy;
    }

    public void Heal(int amount, bool isHealingByEnemy = false)
    {
        // A dead actor is not healed, so healing can never revive one; Resurrect is the way back
        // to life.
        if (!IsAlive() || LifeBrain == null)
        {
            return;
        }
        LifeBrain.Heal(amount);
    }

    public void HealthCheck(int damage)
    {
        // Without a LifeBrain, or with a non-positive max hp, there is no health fraction to step
        // through.
        if (LifeBrain == null || LifeBrain.maxHp <= 0)
        {
            return;
        }
        // This counts whole tenths of max hp lost; for example, HpPercent 0.73 gives floor(0.27 *
        // 10) = 2.
        int lost = Mathf.FloorToInt((1f - LifeBrain.HpPercent) * 10f);
        // _healthCheckStep only grows, so each event fires once, and one big hit fires every step
        // it skipped in a single call; steps stop at the end of _healthCheckEvents. With lost = 2
        // and the step at 0, events 0 and 1 fire.
        while (_healthCheckStep < lost && _healthCheckStep < _healthCheckEvents.Length)
        {
            var e = _healthCheckEvents[_healthCheckStep++];
            OnHealthCheckStep(e);
        }
    }

    public bool CanBeSavedByDeathsDoor()
    {
        // Death's door can save the actor once, and only until NotAtDeathsDoor clears the flag.
        return UseDeathsDoor && !IsAtDeathsDoor;
    }

    public void AtDeathsDoor()
    {
        IsAtDeathsDoor = true;
    }

    public void NotAtDeathsDoor()
    {
        IsAtDeathsDoor = false;
    }

    public void AllTransferDamagesDied()
    {
        // The kill happens only if the actor is still alive, so a repeat notification does
        // nothing.
        if (LifeBrain != null && IsAlive())
        {
            LifeBrain.KillMe();
        }
    }

    public bool IsItHonorableToKill(ActorBrain other)
    {
        // A missing other actor counts as honorable; otherwise ConditionManager decides from the
        // other actor's AffectedStats.
        if (other == null)
        {
            return true;
        }
        return ConditionManager.IsItHonorableToKill(other.AffectedStats);
    }

    public VikingPlayer GetActualPlayer()
    {
        // The direct Player comes first, then BerserkPlayer, then TranzitiveKillPlayer; the result
        // is null if none is set.
        return Player ?? BerserkPlayer ?? TranzitiveKillPlayer;
    }

    public void MakeShortImmortalFor(float duration)
    {
        // This overwrites, and does not extend, any running immortality time. ResetShortImmortal
        // later turns LifeBrain.immortal off no matter what set it.
        _shortImmortalCounter = duration;
        _shortImmortalActive = true;
        if (LifeBrain != null)
        {
            LifeBrain.immortal = true;
        }
    }

    public void ResetShortImmortal()
    {
        _shortImmortalActive = false;
        _shortImmortalCounter = 0;
        if (LifeBrain != null)
        {
            LifeBrain.immortal = false;
        }
    }

    public void PlayRagdollRestedDeathGloriousAnimation()
    {
        if (SpineSkeletonAnimation != null && !string.IsNullOrEmpty(GloriousDeathAnim))
        {
            // The animation plays once on track 0. The hook below runs even when no animation is
            // set.
            SpineSkeletonAnimation.state.SetAnimation(0, GloriousDeathAnim, false);
        }
        OnGloriousDeathRagdollRested();
    }

    public void ReportDefended()
    {
        AddExp(points);
    }

    public void ReportPerfectlyDefended()
    {
        // A perfect defence gives twice the exp of a normal one.
        AddExp(points * 2);
    }

    public IEnumerator SpawnedFromEffect()
    {
        // ResetActor waits one frame, so it runs after the code that spawned the actor in the same
        // frame has finished.
        yield return null;
        ResetActor();
    }

    public virtual void Resurrect()
    {
        _isDead = false;
        // Health is restored before the state goes back to Active, so IsAlive reads the reset hp.
        ResetHealthStats();
        ActorState = ActorState.Active;
    }
    #endregion

    #region Stats, effects and skills
    public float GetAdditiveBonus(Stat stat, StatEffectArgs args = null)
    {
        // A missing manager adds 0. For example, own +5 and global +3 give 8.
        float bonus = StatEffectManager != null ? StatEffectManager.GetAdditiveBonus(this, stat, args) : 0f;
        if (GameGod.I != null && GameGod.I.StatEffectManager != null)
        {
            bonus += GameGod.I.StatEffectManager.GetAdditiveBonus(this, stat, args);
        }
        return bonus;
    }

    public float GetMultiplicativeBonus(Stat stat, StatEffectArgs args = null)
    {
        // A missing manager counts as 1, so it leaves the product unchanged. For example, own 1.2
        // and global 1.5 give 1.8.
        float bonus = StatEffectManager != null ? StatEffectManager.GetMultiplicativeBonus(this, stat, args) : 1f;
        if (GameGod.I != null && GameGod.I.StatEffectManager != null)
        {
            bonus *= GameGod.I.StatEffectManager.GetMultiplicativeBonus(this, stat, args);
        }
        return bonus;
    }

    public bool GetSkillTag(EffectTags tag)
    {
        // The tag counts if either the actor's own manager or the global manager has it set for
        // this actor.
        return (StatEffectManager != null && StatEffectManager.IsTagSet(this, tag))
            || (GameGod.I != null && GameGod.I.StatEffectManager.IsTagSet(this, tag));
    }

    public IEffectTimer ApplyEffect(IEffect effect)
    {
        // EffectType.None is never blocked, even when it is listed in EffectImmunities; a blocked
        // effect returns null.
        if (effect != null && EffectImmunities.Contains(effect.EffectType) && effect.EffectType != EffectType.None)
        {
            return null;
        }
        var timer = EffectManager.ApplyEffect(effect);
        // A null timer means EffectManager did not apply the effect, so nothing is tracked and no
        // event fires.
        if (timer != null)
        {
            // A refreshed effect can return a timer that is already tracked; this check stops a
            // second entry and a second OnRemoved handler.
            if (!ActiveTimers.Contains(timer))
            {
                ActiveTimers.Add(timer);
                // The one-time handler takes the timer out of ActiveTimers when it ends.
                timer.OnRemoved.AddOneTime(OnTimerRemoved);
            }
            // EffectApplied fires on every successful apply, refreshes included.
            EffectApplied.Invoke(this, timer);
        }
        return timer;
    }

    private void OnTimerRemoved(IEffectTimer timer)
    {
        ActiveTimers.Remove(timer);
    }

    public void RemoveEffect(IEffect effect)
    {
        EffectManager.Remove(effect);
    }

    public void RemoveEffects(EffectSource source)
    {
        EffectManager.Remove(source);
    }

    public bool IsAffectedBy(EffectType effectType)
    {
        return EffectManager.IsAffectedBy(effectType);
    }

    public void AddPowerUp(PowerUp powerUp)
    {
        powerUpManager.AddPowerUp(powerUp);
    }

    public void AddPersistentPotion(int potionId, EffectBehaviour potion)
    {
        // These two lists stay aligned by index: potionIDs[i] belongs to potionEffects[i]. The
        // same id can be added twice.
        potionIDs.Add(potionId);
        potionEffects.Add(potion);
    }

    public bool HasSkillAlready(string skillName)
    {
        return _skills.Contains(skillName);
    }

    public void AddSkill(string skillName)
    {
        _skills.Add(skillName);
    }

    public void RemoveSkill(string skillName)
    {
        _skills.Remove(skillName);
    }

    public virtual int GetInternalLevel()
    {
        return GetLevel();
    }

    public virtual void AddBonusStats(LevelDefinition level)
    {
        atk += level.Atk;
        def += level.Def;
        spirit += level.Spirit;
        // Gained hp raises both current and max hp. For example, 80/100 with Hp 20 becomes
        // 100/120.
        hp += level.Hp;
        if (LifeBrain != null)
        {
            LifeBrain.maxHp += level.Hp;
            LifeBrain.hp += level.Hp;
            // LifeBrain takes the new total defence. OnHpReset fires even when there is no
            // LifeBrain.
            LifeBrain.def = def;
        }
        OnHpReset.Invoke();
    }

    public float GetBaseSpeed()
    {
        return baseSpeed;
    }

    public float GetSpeed()
    {
        // For example, speed 4 with a WalkSpeed bonus of 1.25 gives 5.
        return speed * GetMultiplicativeBonus(Stat.WalkSpeed);
    }
    #endregion

    #region Threat and targets
    public void AddThreat(ActorBrain actor, int value, bool force = false)
    {
        // Threat is never kept for a missing actor, for the actor itself, or for a dead actor.
        if (actor == null || actor == this || !actor.IsAlive())
        {
            return;
        }
        // Friendly actors are skipped unless force is set, which SetThreat(ActorBrain) always
        // passes.
        if (!force && IsFriendlyTowards(actor))
        {
            return;
        }
        int current;
        _threats.TryGetValue(actor, out current);
        // A total of 0 marks a new entry. Removing before adding keeps each handler subscribed
        // only once.
        if (current == 0)
        {
            actor.Died.Remove(_threatDied);
            actor.Died.Add(_threatDied);
            actor.NoLongerAThreat.Remove(RemoveThreat);
            actor.NoLongerAThreat.Add(RemoveThreat);
        }
        _threats[actor] = current + value;
        // The newcomer takes over when its total beats the current target's. For example, Threat A
        // holds 10 and B goes from 5 to 11, so B becomes Threat. A forced call always takes over.
        if (Threat == null || _threats[actor] > GetThreatValue(Threat) || force)
        {
            Threat = actor;
            HadTargetEver = true;
        }
    }

    public int GetThreatValue(ActorBrain actor)
    {
        int value;
        // A missing actor or one not in the table counts as 0.
        return actor != null && _threats.TryGetValue(actor, out value) ? value : 0;
    }

    public void SetThreat()
    {
        // A full rescan follows. If no live actor has a positive total, Threat stays null. On a
        // tie, the first entry in dictionary order wins.
        Threat = null;
        int best = 0;
        foreach (var pair in _threats)
        {
            if (pair.Key != null && pair.Key.IsAlive() && pair.Value > best)
            {
                best = pair.Value;
                Threat = pair.Key;
            }
        }
    }

    public void SetThreat(ActorBrain threat)
    {
        // Adding the current target's total plus one makes the new actor lead strictly. For
        // example, a Threat at 10 and a newcomer at 0 gives the newcomer 11. The friendly check is
        // bypassed.
        AddThreat(threat, GetThreatValue(Threat) + 1, true);
    }

    public void DelayedSetThreat(ActorBrain threat)
    {
        // The threat is set one frame later; StartCoroutine needs this object to be active.
        StartCoroutine(_delayedSetThreat(threat));
    }

    private IEnumerator _delayedSetThreat(ActorBrain threat)
    {
        yield return null;
        SetThreat(threat);
    }

    public void RemoveThreat(ActorBrain actor)
    {
        if (actor == null)
        {
            return;
        }
        // The entry and both event handlers go, and a new target is picked only if this actor was
        // the current one.
        _threats.Remove(actor);
        actor.Died.Remove(_threatDied);
        actor.NoLongerAThreat.Remove(RemoveThreat);
        if (Threat == actor)
        {
            SetThreat();
        }
    }

    protected void UpdateThreatFromTable()
    {
        var top = DamageTableActors.GetTop();
        if (top != null && top.IsAlive())
        {
            // Each call adds 1 to the top damage dealer, so repeated calls let it climb steadily.
            AddThreat(top, 1);
        }
    }

    public bool MarkMyTarget(ActorBrain target, bool visibleOnly = true)
    {
        // A null target is allowed and clears the mark. Dead targets are rejected, as are
        // off-screen ones when visibleOnly is set; IsVisible also sets the target's
        // WasEverVisible.
        if (target != null && (!target.IsAlive() || (visibleOnly && !target.IsVisible())))
        {
            return false;
        }
        if (CurrentTarget != null && CurrentTarget != target)
        {
            // The old target's chase count goes down, clamped at zero.
            CurrentTarget.ChasingMeCount = Mathf.Max(0, CurrentTarget.ChasingMeCount - 1);
        }
        // The count rises only when the target changes, so marking the same target again does not
        // count twice.
        if (target != null && CurrentTarget != target)
        {
            target.ChasingMeCount++;
            HadTargetEver = true;
        }
        CurrentTarget = target;
        return true;
    }

    public void AddFriend(ActorBrain friend)
    {
        if (friend != null && !_friends.Contains(friend))
        {
            _friends.Add(friend);
        }
    }

    public bool IsVisible(float margin = 0f)
    {
        // The margin widens the on-screen test. Once the actor is seen, WasEverVisible stays set.
        bool visible = Transform != null && GameGlobals.Global.IsVisible(Transform.position, margin);
        if (visible)
        {
            WasEverVisible = true;
        }
        return visible;
    }
    #endregion

    #region Combat reactions
    public void ReportAttackConnected(ActorBrain target)
    {
        if (target == null)
        {
            return;
        }
        // The attacker's OnHit fires first, then the target's OnBeingHit with the sender and other
        // actor swapped.
        OnHit.Invoke(this, target);
        target.OnBeingHit.Invoke(target, this);
    }

    public void MakeOffBalance(float duration)
    {
        // Going off balance also cancels the current attack and stops movement for the same time.
        _offBalanceCounter = duration;
        BreakAttackAnimation();
        StopMovementFor(duration);
    }

    public void FreezeAnimationTracks(float duration)
    {
        // The longer of the running and the new freeze wins.
        _animationFreezeCounter = Mathf.Max(_animationFreezeCounter, duration);
        if (SpineSkeletonAnimation != null && GameGod.I != null)
        {
            SpineSkeletonAnimation.timeScale = GameGod.I.AnimationFrozenTimeScale;
        }
    }

    public void UpdateAnimatonFreezeCountdown(float deltaTime)
    {
        if (_animationFreezeCounter <= 0)
        {
            return;
        }
        _animationFreezeCounter -= deltaTime;
        if (_animationFreezeCounter <= 0 && SpineSkeletonAnimation != null)
        {
            // The time scale goes back to 1, not to whatever it was before the freeze.
            SpineSkeletonAnimation.timeScale = 1f;
        }
    }

    public void StopMovementFor(float duration)
    {
        // The running stop is replaced, not extended; its counter is returned before a new one is
        // taken.
        if (_stopMovementCounter != null)
        {
            _stopMovementCounter.Return();
        }
        _stopMovementCounter = EffectCounter<float>.Get(0f, duration);
    }

    protected void AddMovementEffect(Vector3 velocity, float duration)
    {
        // Pushes stack up. UpdateComboMovement applies every active one, and
        // UpdateLostControlCounter drains the lost-control stack.
        _movementEffectsCounters.Push(EffectCounter<Vector3>.Get(velocity, duration));
    }

    protected void AddLostControl(Vector3 velocity, float duration)
    {
        _lostControlEffectsCounters.Push(EffectCounter<Vector3>.Get(velocity, duration));
    }

    protected void UpdateMovementFreezeCountdown(float deltaTime)
    {
        // A finished stop counter is returned and cleared. StopMovementDuration is a separate
        // timer and can end slightly below zero.
        if (_stopMovementCounter != null && !_stopMovementCounter.IsInEffect)
        {
            _stopMovementCounter.Return();
            _stopMovementCounter = null;
        }
        if (StopMovementDuration > 0)
        {
            StopMovementDuration -= deltaTime;
        }
    }

    /// <summary>Moves the actor by its pushes in effect and drops the finished ones.</summary>
    protected void UpdateComboMovement(float deltaTime)
    {
        // A finished slowdown is returned so that UpdateMovement stops scaling the velocity.
        if (_slowdownMovementCounter != null && !_slowdownMovementCounter.IsInEffect)
        {
            _slowdownMovementCounter.Return();
            _slowdownMovementCounter = null;
        }
        // _movementEffects is rebuilt each frame with only the velocities of active pushes.
        _movementEffects.Clear();
        // Only finished counters on top are popped, so a finished one under an active one stays
        // and is skipped in the loop below.
        DropFinished(_movementEffectsCounters);
        foreach (var counter in _movementEffectsCounters)
        {
            if (!counter.IsInEffect)
            {
                continue;
            }
            _movementEffects.Add(counter.Value);
            // Pushes move the transform directly, bypassing the CharacterController and the x
            // clamp of CameraClampedMove.
            Transform.position += counter.Value * deltaTime;
        }
    }

    protected void UpdateLostControlCounter(float deltaTime)
    {
        DropFinished(_lostControlEffectsCounters);
    }

    private static void DropFinished(Stack<EffectCounter<Vector3>> counters)
    {
        // Popping stops at the first active counter or when the stack is empty.
        while (counters.Count > 0 && !counters.Peek().IsInEffect)
        {
            counters.Pop().Return();
        }
    }

    protected void UpdateButtonGhosting(float deltaTime)
    {
        // Each counter only drops while it is positive, so it can end slightly below zero.
        if (_buttonGhostingCounter > 0)
        {
            _buttonGhostingCounter -= deltaTime;
        }
        if (_lockFacingCounter > 0)
        {
            _lockFacingCounter -= deltaTime;
        }
        if (_offBalanceCounter > 0)
        {
            _offBalanceCounter -= deltaTime;
        }
    }

    public void SetLockFacing(float duration)
    {
        // The longer of the remaining and the new lock wins.
        _lockFacingCounter = Mathf.Max(_lockFacingCounter, duration);
    }

    protected void BreakAttackAnimation()
    {
        // The entry is cleared and the combo broken, the state goes back to the one before the
        // attack, and the attack track is emptied so its animation stops.
        _currentAttackEntry = null;
        ComboManager.BreakCombo();
        if (ActorState == ActorState.Attacking)
        {
            ActorState = _stateBeforeAttack;
        }
        if (SpineSkeletonAnimation != null && SpineSkeletonAnimation.state != null)
        {
            SpineSkeletonAnimation.state.ClearTrack(AttackTrack);
        }
    }

    /// <summary>The attack is over once its animation has completed or was replaced: the actor leaves Attacking.</summary>
    protected void UpdateAttackEnd()
    {
        if (ActorState != ActorState.Attacking)
        {
            return;
        }
        var entry = _currentAttackEntry;
        // The attack ends when its entry is missing, is complete, or is no longer the current
        // entry on its track because another animation replaced it.
        if (entry == null || entry.IsComplete || SpineSkeletonAnimation.state.GetCurrent(entry.TrackIndex) != entry)
        {
            _currentAttackEntry = null;
            ActorState = _stateBeforeAttack;
        }
    }

    protected void BreakDaze()
    {
        // Stun and off balance are cleared; lock facing is left as it is.
        _stunCounter = 0;
        IsStunned = false;
        _offBalanceCounter = 0;
    }

    protected void BreakTies()
    {
        _tripCounter = 0;
        IsTripped = false;
        _trippingMeActor = null;
        // Freeing the actor also returns every pending lost-control counter to its pool.
        while (_lostControlEffectsCounters.Count > 0)
        {
            _lostControlEffectsCounters.Pop().Return();
        }
    }

    protected void ResetLockFacing()
    {
        _lockFacingCounter = 0;
    }

    public void StopMovement()
    {
        Velocity = Vector3.zero;
        if (_unitFacade != null)
        {
            _unitFacade.Stop();
        }
    }

    public void Flee()
    {
        // This also pushes RunOut into every cached behavior tree.
        SetAndInitStateType(BehaviorStateType.RunOut);
    }
    #endregion

    #region Movement, facing and AI
    /// <summary>Moves by the velocity, kept inside the camera's horizontal view.</summary>
    public void CameraClampedMove(Vector3 velocity, float deltaTime)
    {
        Velocity = velocity;
        var delta = velocity * deltaTime;
        if (CharacterController != null)
        {
            // With a CharacterController the move respects collisions; otherwise the transform is
            // moved directly.
            CharacterController.Move(delta);
        }
        else
        {
            Transform.position += delta;
        }
        var position = Transform.position;
        // Only x is clamped, inset by Radius so the whole body stays inside. For example, bounds 0
        // and 20 with Radius 1 allow x from 1 to 19.
        position.x = Mathf.Clamp(position.x, GameGlobals.Global.ograniczenieLewe + Radius, GameGlobals.Global.ograniczeniePrawe - Radius);
        Transform.position = position;
    }

    public void Hide()
    {
        OnHideAction();
    }

    public void ExitHidingNow()
    {
        OnExitHideAction();
    }

    public void InvokeMultikillOrderEvent(int order)
    {
        // Only the order is stored; no event is raised here.
        MultikillOrder = order;
    }

    public void InvokeMultikillSummaryEvent()
    {
        ActorEventsHub.Invoke(this, new ActorEventsArgs(ActorEvents.MultikillCompleted));
    }

    /// <summary>A tied (needing rescue) human hit by an ally is freed.</summary>
    public void RescueFromTiedsIfNeeded(ActorBrain rescuer)
    {
        // Only a tied actor is freed, and only by a rescuer tied to some player: direct, berserk
        // or tranzitive.
        if (ActorState == ActorState.NeedRescue && rescuer != null && rescuer.GetActualPlayer() != null)
        {
            BreakTies();
            ActorState = ActorState.Active;
        }
    }

    public void SetDirectionalInput(Vector3 input)
    {
        // UpdateMovement reads this input on the next call.
        LastInput = input;
    }

    /// <summary>The actor a player possesses walks by its input (held while frozen, stunned, tripped or stopped, slowed
    /// by a slowdown).</summary>
    protected void UpdateMovement(float deltaTime)
    {
        // Only the actor its player possesses is moved here.
        if (Player == null || Player.Possessed != this)
        {
            return;
        }
        var velocity = LastInput * GetSpeed();
        // A blocked actor still goes through CameraClampedMove with zero velocity, so Velocity is
        // updated and the clamp is applied.
        if (StateChangeFrozen || IsStunned || IsTripped || LostControlCounter != null || StopMovementDuration > 0
            || (_stopMovementCounter != null && _stopMovementCounter.IsInEffect))
        {
            velocity = Vector3.zero;
        }
        else if (_slowdownMovementCounter != null && _slowdownMovementCounter.IsInEffect)
        {
            // The counter's value scales the velocity; for example, 0.5 halves it.
            velocity *= _slowdownMovementCounter.Value;
        }
        CameraClampedMove(velocity, deltaTime);
    }

    public void ForceLookAt(Transform target)
    {
        if (target == null || Locomotion == null)
        {
            return;
        }
        // This turns at once toward the target's position, while LookAt passes a duration.
        Locomotion.ForceLookAt(target.position);
    }

    public void LookAt(Transform target, float duration)
    {
        if (target != null)
        {
            LookAt(target.position, duration);
        }
    }

    public void LookAt(Vector3 position, float duration)
    {
        if (Locomotion != null)
        {
            Locomotion.LookAt(position, duration);
        }
    }

    /// <summary>
    /// Direction is locked only for an actor that has a LifeBrain and is dead.
    /// </summary>
    public bool DirectionLocked { get { return LifeBrain != null && !IsAlive(); } }

    public bool IsFacingLocked { get { return IsLocomotionFacingLocked || IsStunned || IsTripped; } }

    public bool IsAttacking()
    {
        return ActorState == ActorState.Attacking;
    }

    /// <summary>Whether the current attack has not reached its hit time yet.</summary>
    public bool IsBeforeAttackFrame()
    {
        // For example, AttackTime 0.3 and a TrackTime of 0.2 still count as before the hit.
        return IsAttacking() && _currentAttackEntry != null && _lastComboStep != null
            && _currentAttackEntry.TrackTime < _lastComboStep.AttackTime;
    }

    public float GetStartAttackDistance()
    {
        // Attacking starts within the reach plus the actor's own radius.
        return AttackRadius + Radius;
    }

    public float MinimalDistance()
    {
        return Radius;
    }

    public void ActionX(bool canCombo)
    {
        Act(ActionButton.Light, canCombo);
    }

    protected void OnTryAction(ActionButton button)
    {
        TriedAction.Invoke(this, button);
    }

    public void SetBehaviorStateType(BehaviorStateType stateType)
    {
        // This only records the state; SetAndInitStateType also writes it into the trees.
        _behaviorStateType = stateType;
    }

    public void SetAndInitStateType(BehaviorStateType stateType)
    {
        _behaviorStateType = stateType;
        // The loop uses _behaviorTrees as last filled by Disable or EnableBehaviorTrees, skipping
        // null entries.
        for (int i = 0; i < _behaviorTrees.Count; i++)
        {
            var tree = _behaviorTrees[i];
            if (tree != null)
            {
                tree.SetVariableValue("StateType", (int)stateType);
            }
        }
    }

    public BehaviorStateType BehaviorStateType { get { return _behaviorStateType; } }
    private BehaviorStateType _behaviorStateType = BehaviorStateType.Default;

    protected void DisableBehaviorTrees(int source)
    {
        // Each source is a bit. Any set bit keeps the trees off.
        _disabledAISources |= source;
        GetComponents(_behaviorTrees);
        for (int i = 0; i < _behaviorTrees.Count; i++)
        {
            _behaviorTrees[i].DisableBehavior();
        }
    }

    protected void EnableBehaviorTrees(int source)
    {
        // For example, sources 1 and 2 give a mask of 3. Releasing 1 leaves 2 and the trees stay
        // off; releasing 2 then gives 0 and turns them back on.
        _disabledAISources &= ~source;
        if (_disabledAISources != 0)
        {
            return;
        }
        GetComponents(_behaviorTrees);
        for (int i = 0; i < _behaviorTrees.Count; i++)
        {
            _behaviorTrees[i].EnableBehavior();
        }
    }

    private int _disabledAISources;

    protected void FreezePathfinding()
    {
        _pathfindingFrozen = true;
        if (_unitFacade != null)
        {
            _unitFacade.Stop();
        }
    }

    protected void TryUnFreezePathfinding()
    {
        // Pathfinding stays frozen while CanUnfreezePathfinding refuses.
        if (!CanUnfreezePathfinding())
        {
            return;
        }
        _pathfindingFrozen = false;
        if (_unitFacade != null)
        {
            _unitFacade.Resume();
        }
    }

    protected void AddSkeletonRef(int count = 1)
    {
        // This is a reference count. Adding a reference enables the skeleton, and removing one
        // only lowers the count, clamped at zero.
        _skeletonRefs += count;
        if (SpineSkeletonAnimation != null)
        {
            SpineSkeletonAnimation.enabled = true;
        }
    }

    protected void RemoveSkeletonRef()
    {
        _skeletonRefs = Mathf.Max(0, _skeletonRefs - 1);
    }

    protected IEnumerator DelayedRemoveSkeletonRef(float delay = 0f)
    {
        if (delay > 0)
        {
            // WaitForSeconds counts scaled time; without a delay, the reference goes after one
            // frame.
            yield return new WaitForSeconds(delay);
        }
        else
        {
            yield return null;
        }
        RemoveSkeletonRef();
    }

    protected IEnumerator SkipToWeakAnimationNextFrame()
    {
        yield return null;
        if (SpineSkeletonAnimation != null && !string.IsNullOrEmpty(IdleAnimation))
        {
            // Next frame, track 0 loops IdleAnimation, replacing whatever played there.
            SpineSkeletonAnimation.state.SetAnimation(0, IdleAnimation, true);
        }
    }

    protected void Update10()
    {
    }
    #endregion
}
