/*
 * An enemy with two forms, walker and head. Each form has its own animation set, combo manager,
 * behavior tree, locomotion and sound object, and entering a form swaps all of them together. An
 * entry animation plays first, then that form's looping idle or walk animation is queued, and
 * _stateChangeFreezeTimer is set negative from the entry animation's length. Walker mode is
 * entered on every start or enable. Head mode is entered when the health-check step raises
 * Action6. Head mode returns to walker once health climbs from below half back to half or more,
 * raising Action99600 first. _updateMode holds the active form's per-frame hook.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DagonWorshipperBrain : EnemyBrain
{
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string EnterHeadModeAnimation;
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string EnterWalkerModeAnimation;

    public ActorModeAnimations HeadModeAnimations;
    public ActorModeAnimations WalkerModeAnimations;
    public ComboManager HeadModeComboManager;
    public ComboManager WalkerModeComboManager;
    public BehaviorDesigner.Runtime.BehaviorTree WalkerModeAI;
    public BehaviorDesigner.Runtime.BehaviorTree HeadModeAI;
    public BaseLocomotion WalkerLocomotion;
    public BaseLocomotion HeadModeLocomotion;
    public GameObject WalkerSounds;
    public GameObject HeadSounds;
    public float SpeedHeadForm = 0.01f;

    private Action _updateMode;
    private bool _isInHeadMode;
    private float prevHpPercent = 1f;

    protected override void WireUpBasics()
    {
        // The walker combo manager is assigned before base wiring, so base setup uses it. The
        // head-mode manager is initialized separately afterward.
        ComboManager = WalkerModeComboManager;
        base.WireUpBasics();

        HeadModeComboManager.Init(SpineSkeletonAnimation);
    }

    protected override void Start()
    {
        base.Start();
        timeOutCounter = attackCooldown;
    }

    public override void ResetActor()
    {
        base.ResetActor();
    }

    protected override void OnStartAndEnable()
    {
        base.OnStartAndEnable();
        _updateMode = WalkerModeUpdate;
        EnterWalkerMode();
    }

    protected override void BetterUpdate(bool isAlive, float deltaTime)
    {
        base.BetterUpdate(isAlive, deltaTime);
        // The mode hook runs after the base update on every frame, whether or not isAlive is true.
        if (_updateMode != null)
        {
            _updateMode();
        }
    }

    protected override void OnHealthCheckStep(ActorEvents e)
    {
        base.OnHealthCheckStep(e);
        if (e == ActorEvents.Action6)
        {
            EnterHeadMode();
        }
    }

    private void EnterHeadMode()
    {
        _updateMode = HeadModeUpdate;
        // Head form moves at SpeedHeadForm, which defaults to 0.01. Walker speed goes back to
        // baseSpeed only when the walker entry animation completes.
        speed = SpeedHeadForm;
        _isInHeadMode = true;
        HeadModeLocomotion.enabled = true;
        WalkerLocomotion.enabled = false;
        WalkerSounds.SetActive(false);
        HeadSounds.SetActive(true);
        Locomotion = HeadModeLocomotion;
        // The walker AI is disabled before the head AI is enabled. EnterWalkerMode does the
        // reverse.
        WalkerModeAI.DisableBehavior(true);
        HeadModeAI.EnableBehavior();
        BreakAttackAnimation();
        Locomotion.ResetWalkState();
        // The entry animation replaces track 0. The idle animation is queued behind it with zero
        // delay and loops once the entry animation ends.
        var tE = SpineSkeletonAnimation.state.SetAnimation(0, EnterHeadModeAnimation, false);
        // The handler removes itself the first time the entry track completes.
        tE.Complete += EnterHeadModeComplete;
		SpineSkeletonAnimation.state.AddAnimation(0, HeadModeAnimations.IdleAnimation, true, 0f);
		SetAnimations(HeadModeAnimations);
        ComboManager = HeadModeComboManager;
        // Reset to 1 so that head mode must first see health below 0.5 before a climb back counts.
        prevHpPercent = 1f;
        // Set to minus the entry track's end time, so a track ending at 1.2 s gives -1.2. Walker
        // mode subtracts 0.3 s less.
        this._stateChangeFreezeTimer = -tE.EndTime;
    }

    private void EnterHeadModeComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Looks up the track on the completed index and removes the handler from it.
        Spine.TrackEntry entry = state.GetCurrent(trackIndex);
        entry.Complete -= EnterHeadModeComplete;
    }

    protected override void OnActorDeath(DeathHandler handler)
    {
        base.OnActorDeath(handler);
        // Both AIs are disabled on death, whichever form is active.
        HeadModeAI.DisableBehavior(true);
        WalkerModeAI.DisableBehavior(true);
    }

    private void EnterWalkerMode()
    {
        _updateMode = WalkerModeUpdate;
        _isInHeadMode = false;
        HeadModeLocomotion.enabled = false;
        WalkerLocomotion.enabled = true;
        Locomotion = WalkerLocomotion;
        WalkerSounds.SetActive(true);
        HeadSounds.SetActive(false);
        HeadModeAI.DisableBehavior(true);
        WalkerModeAI.EnableBehavior();
        BreakAttackAnimation();
        var tE = SpineSkeletonAnimation.state.SetAnimation(0, EnterWalkerModeAnimation, false);
        tE.Complete += EnterWalkerModeComplete;

        SpineSkeletonAnimation.state.AddAnimation(0, WalkerModeAnimations.ForwardWalkAnimation, true, 0f);
        SetAnimations(WalkerModeAnimations);
        ComboManager = WalkerModeComboManager;
        // For an entry animation ending at 1.0 s, the timer becomes -0.7.
        this._stateChangeFreezeTimer = -(tE.EndTime - 0.3f);

        Locomotion.ResetWalkState();
    }

    private void EnterWalkerModeComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        Spine.TrackEntry entry = state.GetCurrent(trackIndex);
        entry.Complete -= EnterWalkerModeComplete;

        // If head mode was entered again before the walker entry animation finished, facing and
        // speed are left unchanged.
        if (_isInHeadMode)
            return;

        StartCoroutine(_handleFacing());
        speed = baseSpeed;
    }

    private IEnumerator _handleFacing()
    {
        // Waits one frame before turning toward the target.
        yield return null;

        if (CurrentTarget != null)
        {
            // The direction comes from the target's position and this actor's position. It is fed
            // in as directional input before the walk state is reset and facing is updated.
            var direction = MonsterMath.NoramalizeDirectionIgnoreY(CurrentTarget.Transform.position, Transform.position);
            SetDirectionalInput(direction);
        }

        Locomotion.ResetWalkState();
        Locomotion.HandleFacing();
    }

    private void HeadModeUpdate()
    {
        float hp = LifeBrain.HpPercent;
        // For example, prev 1.0 then hp 0.3 stores 0.3; a later reading of 0.55 triggers the event
        // and the switch to walker.
        if (prevHpPercent < 0.5f && hp >= 0.5f)
        {
            EventHub.Invoke(this, new ActorEventsArgs(ActorEvents.Action99600));
            EnterWalkerMode();
            return;
        }

        prevHpPercent = hp;
    }

    private void WalkerModeUpdate()
    {
    }

    protected override void GoBerserk()
    {
        // Clears the state, resumes pathfinding, enables only the current form's AI and ends by
        // starting SoothOutOfBerserk. The DestructibleBrain version does none of the last two.
        _currentState = null;
        TryUnFreezePathfinding();

        if (_isInHeadMode)
        {
            HeadModeAI.EnableBehavior();
        }
        else
        {
            WalkerModeAI.EnableBehavior();
        }

        DefendUp(true);

        if (!string.IsNullOrEmpty(GoIntoBerserkAnim))
        {
            SpineSkeletonAnimation.state.SetAnimation((int)spine_track.TRACK_EFFECTS, GoIntoBerserkAnim, false);
        }

        SetWalkStateAnimation((int)spine_track.TRACK_WALK, IdleAnimation, false);
        _walkState = WalkState.Berserking;

        LoseControl();

        ActorState = ActorState.Berserking;
        StartCoroutine(SoothOutOfBerserk());
    }

    /// <summary>
    /// Copies nine animation names. StartingAnimationDuration and the glorious-death, trip, ragdoll
    /// and berserking fields are not copied.
    /// </summary>
    protected void SetAnimations(ActorModeAnimations a)
    {
        WalkingBackAttackAnim = a.WalkingBackAttackAnim;
        ForwardWalkAnimation = a.ForwardWalkAnimation;
        DefenceForwardWalkAnimation = a.DefenceForwardWalkAnimation;
        DefenceIdle = a.DefenceIdle;
        IdleAnimation = a.IdleAnimation;
        BackwardWalkAnimation = a.BackwardWalkAnimation;
        DeathAnim = a.DeathAnim;
        StunAnimation = a.StunAnimation;
        BlockedAnimation = a.BlockedAnimation;
    }
}

/// <summary>
/// Serializable so that each form's animation set can be edited in the Inspector as a nested field.
/// </summary>
[System.Serializable]
public class ActorModeAnimations
{
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string WalkingBackAttackAnim;
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string ForwardWalkAnimation;
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string DefenceForwardWalkAnimation;
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string DefenceIdle;
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string IdleAnimation;
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string BackwardWalkAnimation;
    [Tooltip("0 means duration of StartingAnimation minus mix time to IdleAnimation")]
    public float StartingAnimationDuration = -1;
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string DeathAnim = "GoblinMeleeDeath";
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string DeathAnimGlorious;
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string TripAnimation = "fallBack";
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string TripAnimationForward = "fallFront";
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string DeathAnimAfterRagdollRested;
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string DeathAnimAfterRagdollRestedGlorious;
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string StunAnimation = "dazed";
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string BlockedAnimation = "blocked";
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string BerserkingFwdWalkAnim;
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string BerserkingBackWalkAnim;
}
