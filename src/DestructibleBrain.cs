/*
 * Base for stationary destructible props that can be possessed. It marks the actor as stationary
 * and always grounded, ignores stuns, trips, blocked animations and threat updates, and registers
 * with the camera as a destructible. Death and suicide flag stats for one reset. Cleanup makes the
 * mesh blink, waits five or six seconds and destroys the object, and a flag prevents it from
 * running twice at once. A kill by an actor that has the environmental-kill skill tag and an
 * actual player gets a bonus multiplier and raises environment-kill events.
 */
using BehaviorDesigner.Runtime;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestructibleBrain : PossessableActorBrain
{
    public List<BehaviorTree> BehaviorsToTurnOffWhenPossessed;
    private bool firedThisFrame_Killer_Environmental;
    private float _firedEnvironmentalKiller_Frame;
    private bool _cleaningUp;
    protected bool _needStatReset = true;

    public override bool IsMovingFast
    {
        get { return false; }
    }

    public override bool IsFacing(Vector3 position)
    {
        return true;
    }

    public override void MarkAsPartyMember(Color? overwriteHair = null)
    {
        base.MarkAsPartyMember(overwriteHair);
        if (BehaviorsToTurnOffWhenPossessed != null)
        {
            // When possessed, each listed behavior tree is disabled. A null list is skipped.
            foreach (var bt in BehaviorsToTurnOffWhenPossessed)
            {
                bt.DisableBehavior();
            }
        }
    }

    protected override void OnSuicide()
    {
        _needStatReset = true;
        // The hp value from just before zeroing is passed as both numeric DeathHandler arguments.
        int maxHp = LifeBrain.hp;
        LifeBrain.hp = 0;
        Died.Invoke(this, new DeathHandler(LifeBrain, null, maxHp, maxHp, true, true, false));

        ActorEventsHub.Invoke(this, new ActorEventsArgs(ActorEvents.Suicide));

        if (DeadMaterial != null)
        {
            EffectManager.ApplyEffect(_deadEffect);
        }

        MarkMyTarget(null, true);

        if (actorShadow != null)
        {
            actorShadow.HideShadow();
        }

        OnDeath_PossessableActor();

        // Cleanup is queued two seconds after the suicide.
        StartCoroutine(_suicideAnimationFinished());
    }

    private IEnumerator _suicideAnimationFinished()
    {
        yield return new WaitForSeconds(2);

        EnqueueForCleanup();
    }

    protected override void Awake()
    {
        base.Awake();
        IsStationary = true;
        ActorType = ActorType.Destructible;
    }

    public override ComboStep Act(ActionButton a, bool canCombo, bool canActionGhost = true, bool isAI = false)
    {
        return base.Act(a, canCombo, canActionGhost, isAI);
    }

    protected override void SetupStaminaMager()
    {
        StaminaManager = new DestructiblesStaminaManager();
    }

    protected override void GoBerserk()
    {
        _currentState = null;
        EnableBehaviorTrees((int)DisabledAISource.Berserk);
        DefendUp(true);

        if (!string.IsNullOrEmpty(GoIntoBerserkAnim))
        {
            SpineSkeletonAnimation.state.SetAnimation((int)spine_track.TRACK_EFFECTS, GoIntoBerserkAnim, false);
        }

        SetWalkStateAnimation((int)spine_track.TRACK_WALK, IdleAnimation, false);
        _walkState = WalkState.Berserking;

        LoseControl();

        ActorState = ActorState.Berserking;
    }

    public override HitResult DoDamage(DmgInfo dmgInfo)
    {
        VikingPlayer player = null;

        if (dmgInfo.damageSource != null)
        {
            player = dmgInfo.damageSource.GetActualPlayer();
        }

        TranzitiveKillPlayer = player;
        return base.DoDamage(dmgInfo);
    }

    protected override void EnqueueForCleanup()
    {
        // Calls made while cleanup is under way return at once. The flag is cleared just before
        // the object is destroyed.
        if (_cleaningUp)
            return;

        _cleaningUp = true;

        base.EnqueueForCleanup();
        StartCoroutine(DelayedEnqueueForCleanup());
    }

    private IEnumerator DelayedEnqueueForCleanup()
    {
        yield return null;

        if (vikingMesh != null)
        {
            // Seven toggles 0.25 s apart flip visibility over 1.75 s and leave the mesh in the
            // opposite state from where it started.
            for (int i = 0; i < 7; i++)
            {
                vikingMesh.enabled = !vikingMesh.enabled;

                // Each pooled wait is returned under the same duration it was taken with.
                WaitForSeconds w = WaitForSecondsPool.New(0.25f);
                yield return w;
                WaitForSecondsPool.Store(w, 0.25f);
            }
        }

        // Random.Range with int arguments excludes the maximum, so this adds 0 or 1 and the wait
        // is 5 or 6 seconds.
        float waitDur = 5f + Random.Range(0, 2);
        WaitForSeconds w5 = WaitForSecondsPool.New(waitDur);
        yield return w5;
        WaitForSecondsPool.Store(w5, waitDur);

        _cleaningUp = false;

        if (gameObject != null)
            Destroy(gameObject);
    }

    protected override bool CanCoolHimselfDown()
    {
        // A killed destructible can no longer cool itself down.
        return !(ActorState == ActorState.StateKilled);
    }

    protected override void ResetStatsAndBalance()
    {
        // The base reset runs once per death or suicide. The flag starts true, so the first call
        // goes through.
        if (!_needStatReset)
        {
            return;
        }

        _needStatReset = false;

        base.ResetStatsAndBalance();
    }

    protected override float GetBonusesForKilling(ActorBrain killed)
    {
        float bonus = 1f;

        // The bonus applies only when the killer has the tag and GetActualPlayer returns a player.
        if (GetSkillTag(EffectTags.HaveEnviroKillBonus) && GetActualPlayer() != null)
        {
            float time = Time.time;
            // The EnviromentKill event and the recorder save run at most once per 0.5 s. The
            // KilledByEnvironment event and the bonus apply on every qualifying kill.
            if (time > _firedEnvironmentalKiller_Frame + 0.5f)
            {
                _firedEnvironmentalKiller_Frame = time;

                EventHub.Invoke(this, new ActorEventsArgs(ActorEvents.EnviromentKill));
                if (RecorderAdder.Exist)
                {
                    RecorderAdder.I.Save();
                }
            }

            killed.EventHub.Invoke(killed, new ActorEventsArgs(ActorEvents.KilledByEnvironment));
            // With EnvironmentalKillBonus at 0.5, the base bonus is multiplied by 1.5.
            bonus = 1f + GameGod.I.EnvironmentalKillBonus;
        }

        return base.GetBonusesForKilling(killed) * bonus;
    }

    public override void Stun(StunDuration duration)
    {
    }

    public override void TripBy(ActorBrain source)
    {
    }

    public override void PlayBlockedAnimation()
    {
    }

    protected override void UpdateThreatEngine()
    {
    }

    protected override void RegisterInCamera()
    {
        cameraScript.I.RegisterDestructible(this);
    }

    protected override void UnregisterFromCamera()
    {
        if (cameraScript.I != null)
        {
            cameraScript.I.UnRegisterDestructible(this);
        }
    }

    protected override void OnActorDeath(DeathHandler handler)
    {
        _needStatReset = true;

        base.OnActorDeath(handler);
        if (cameraScript.I != null)
        {
            // Unregisters on death as well as through UnregisterFromCamera, with the same null
            // check on the camera singleton.
            cameraScript.I.UnRegisterDestructible(this);
        }
    }

    public override bool IsGrounded()
    {
        return true;
    }
}
