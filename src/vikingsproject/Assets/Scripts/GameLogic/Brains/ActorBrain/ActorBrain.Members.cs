/*
 * Declares the fighter's extra inspector settings and runtime state: Spine animation names picked
 * from the skeleton, movement and timing settings, immunity lists, events, and the counters behind
 * stun, trip, facing lock, movement and lost control. Several read-only properties are computed
 * from this state rather than stored, so their values follow the counters that BetterUpdate and
 * the hook methods change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using Apex.Units;

public partial class ActorBrain
{
    #region Inspector (animations, materials, movement)
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")] public string ForwardWalkAnimation;
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")] public string DefenceForwardWalkAnimation;
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")] public string DefenceIdle;
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")] public string BerserkingFwdWalkAnim;
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")] public string BerserkingBackWalkAnim;
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")] public string WalkingBackAttackAnim;
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")] public string DeathAnim;
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")] public string GloriousDeathAnim;
    public Material DeadMaterial;
    public float baseSpeed = 3f;
    public float speed = 3f;
    public float rng = 10f;
    /// <summary>
    /// MakeShortImmortal uses this duration.
    /// </summary>
    public float ShortImmortalDuration = 1f;
    /// <summary>
    /// The window after an attack starts during which StateChangeFrozen holds and Act refuses
    /// input.
    /// </summary>
    public float StateChangeFreezeDuration = 0.3f;
    public float StopMovementDuration;
    public bool CanNPCGloryPickup;
    public bool ReportsTryActionEvents;
    public ShadowForActor actorShadow;
    #endregion

    #region Runtime members used by the game
    public List<DamageType> DamageImmunities = new List<DamageType>();
    public List<EffectType> EffectImmunities = new List<EffectType>();
    public List<int> potionIDs = new List<int>();
    public List<EffectBehaviour> potionEffects = new List<EffectBehaviour>();
    public PowerUpManager powerUpManager;
    public SkillEffectManager StatEffectManager { get; protected set; }
    public messagesBrain MessageBrain { get; set; }
    public CharacterController CharacterController { get; set; }
    public int MultikillOrder { get; protected set; }
    public IUnitFacade UnitFacade { get { return _unitFacade; } }
    public float OutsideBoundariesCounter { get; set; }
    public bool IsStationary { get; set; }
    /// <summary>
    /// Locomotion facing stays locked while the lock counter is above zero.
    /// </summary>
    public bool IsLocomotionFacingLocked { get { return _lockFacingCounter > 0; } }
    /// <summary>
    /// Facing is locked to the attack while the actor is Attacking and a step has started.
    /// </summary>
    public bool IsAttackFacingLocked { get { return _lastComboStep != null && ActorState == ActorState.Attacking; } }
    public bool IsCurrentAttackStrong { get { return _lastComboStep != null && _lastComboStep.IsStrong; } }
    public bool IsCurrentAttackRunning { get; protected set; }
    public float AnimationTimeAtWhichCurrentAttackHappened { get; protected set; }
    public bool IsStunned { get; protected set; }
    public bool IsTripped { get; protected set; }
    public bool IsStunnedThisFrame { get; protected set; }
    public bool IsTrippedThisFrame { get; protected set; }
    public List<IEffectTimer> ActiveTimers = new List<IEffectTimer>();
    public IEffectCounter StopMovementCounter { get { return _stopMovementCounter; } }
    public IEffectCounter SlowdownMovementCounter { get { return _slowdownMovementCounter; } }
    /// <summary>
    /// Only the most recently pushed movement effect counter is exposed; this is null when the
    /// stack is empty.
    /// </summary>
    public IEffectCounter ComboMovementCounter { get { return _movementEffectsCounters.Count > 0 ? _movementEffectsCounters.Peek() : null; } }
    /// <summary>
    /// Likewise, this is the most recently pushed lost-control counter, or null when there is none.
    /// </summary>
    public IEffectCounter LostControlCounter { get { return _lostControlEffectsCounters.Count > 0 ? _lostControlEffectsCounters.Peek() : null; } }

    public GenericEvent<ActorBrain, IEffectTimer> EffectApplied = new GenericEvent<ActorBrain, IEffectTimer>();
    public GenericEvent OnHpReset = new GenericEvent();
    public GenericEvent OnNewPowerUpGenericEvent = new GenericEvent();
    public GenericEvent<ActorBrain> OnActorEnabled = new GenericEvent<ActorBrain>();
    public GenericEvent<ActorBrain> OnReset = new GenericEvent<ActorBrain>();
    public GenericEvent<ActorBrain> NoLongerAThreat = new GenericEvent<ActorBrain>();
    public GenericEvent<ActorBrain, ActionButton> TriedAction = new GenericEvent<ActorBrain, ActionButton>();
    #endregion

    #region Protected members used by subclasses
    protected IUnitFacade _unitFacade;
    private Apex.Steering.SteerableUnitComponent _steerable;
    protected Spine.Unity.Modules.SkeletonRagdoll _ragdoll;
    protected int _ragdollCounter;
    protected int _ragdollColliderLayer = 17;
    protected MaterialOverrideEffect _deadEffect;
    protected bool _fixRotation = true;
    protected ActorBrain _trippingMeActor;
    protected EffectCounter<float> _stopMovementCounter;
    protected EffectCounter<float> _slowdownMovementCounter;
    protected Stack<EffectCounter<Vector3>> _movementEffectsCounters = new Stack<EffectCounter<Vector3>>();
    protected Stack<EffectCounter<Vector3>> _lostControlEffectsCounters = new Stack<EffectCounter<Vector3>>();
    protected List<Vector3> _movementEffects = new List<Vector3>();
    protected int _update10Counter;
    protected float _update500msCounter;
    protected int _resetParentFramesCounter = -1;
    protected float _lockFacingCounter;
    protected float _buttonGhostingCounter;
    protected float _offBalanceCounter;
    protected bool _shortImmortalActive;
    /// <summary>
    /// Starting at -1 means no frame number matches before the first stun or trip, so the
    /// this-frame flags stay false.
    /// </summary>
    protected int _stunnedFrame = -1;
    protected int _trippedFrame = -1;
    /// <summary>
    /// Seconds of stun and trip left; BetterUpdate counts them down while they are positive.
    /// </summary>
    protected float _stunCounter;
    protected float _tripCounter;
    private readonly HashSet<string> _skills = new HashSet<string>();
    private readonly List<ActorBrain> _friends = new List<ActorBrain>();
    private bool _pathfindingFrozen;
    #endregion
}
