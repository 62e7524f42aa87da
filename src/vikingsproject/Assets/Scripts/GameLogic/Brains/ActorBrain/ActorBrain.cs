/*
 * Core of the fighter class. Awake builds the actor's managers and damage tables and records the
 * base stats, and Update then drives all per-frame timers through BetterUpdate using
 * Time.deltaTime. While the actor is dead, only the animation freeze and effects advance; while it
 * is alive, stamina, the state-change freeze, short immortality, stun, trip, the threat engine
 * every 0.5 s, movement and attack end are also updated. ActorState is written to both Stats and
 * AffectedStats so both report the same state. OnEnable re-subscribes to the lifeBrain's death
 * event, and Start runs once before the shared enable work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>Base of every fighter: stats, life, combos, stun/trip/push, threat, effects and the actor's events.</summary>
public partial class ActorBrain : ResetableMonoBehviour, IHaveEventHub<ActorBrain, ActorEventsArgs, ActorEvents>, IActorBrain, IDamageable, IAttackAgent
{
    public static readonly ActorEvents[] _healthCheckEvents =
    {
        ActorEvents.Action1, ActorEvents.Action2, ActorEvents.Action3, ActorEvents.Action4, ActorEvents.Action5,
        ActorEvents.Action6, ActorEvents.Action7, ActorEvents.Action8, ActorEvents.Action9,
    };

    protected const int AttackTrack = 1;
    /// <summary>
    /// Blocked reactions play on this track, apart from track 0, where stun, trip and death
    /// animations play.
    /// </summary>
    protected const int WoundTrack = 2;

    #region Inspector
    [Header("Stats")]
    public int atk;
    public int def;
    public int hp;
    public int spirit;
    public int stamina;
    public int points;
    public float staminaRegenTime = 1f;
    public float startingHpPercentage = 1f;
    public float defenceAgainsSmall;
    public float defenceAgainsMedium;
    public float defenceAgainsLarge;
    public float attackCooldown = 1f;
    public float aiAtkTime = 1f;
    public float turnToCloserEnemy = 0.5f;
    public float ThreatRange = 10f;
    public float Radius = 0.5f;
    public float AttackRadius = 1f;
    public float DefenceModeParryTime = 0.2f;
    public bool CanMyAttacksBeReset = true;
    public bool IgnoreForKillOrder;
    public bool IsLeader;
    public bool Swarm;
    public Stats Stats = new Stats();
    public ComboManager ComboManager = new ComboManager();
    public Material DamagedMaterial;
    public SkeletonAnimation SpineSkeletonAnimation;
    public MeshRenderer vikingMesh;

    [SpineAnimation("", dataField: "SpineSkeletonAnimation")]
    public string IdleAnimation;
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")]
    public string BackwardWalkAnimation;
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")]
    public string DeathAnimation;
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")]
    public string StunAnimation;
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")]
    public string TripAnimation;
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")]
    public string BlockedAnimation;
    #endregion

    #region Runtime state
    /// <summary>
    /// Copies of the inspector stats taken in Awake, so the starting values remain available after
    /// the live fields change.
    /// </summary>
    [HideInInspector] public int baseAtk;
    [HideInInspector] public int baseDef;
    [HideInInspector] public int baseHp;
    [HideInInspector] public int baseSpirit;
    [HideInInspector] public int baseStamina;
    [HideInInspector] public int basePoints;
    [HideInInspector] public int enemiesKilledByThisChar;
    [HideInInspector] public bool IsKillOrderTarget;
    [HideInInspector] public int ChasingMeCount;

    public Guid ActorGuid { get; set; }
    public Transform Transform { get; protected set; }
    public lifeBrain LifeBrain { get; set; }
    public AffectedStats AffectedStats { get; set; }
    public ConditionManager ConditionManager { get; set; }
    public EffectManager EffectManager { get; protected set; }
    public IStaminaManagerActorBrainAware StaminaManager { get; protected set; }
    public DamageTableActor DamageTableActors { get; protected set; }
    public DamageTablePlayer DamageTablePlayers { get; protected set; }
    public BaseLocomotion Locomotion { get; protected set; }
    public WalkModeMachine WalkModeMachine = new WalkModeMachine();
    public VikingPlayer Player { get; set; }
    public VikingPlayer OriginPlayer { get; set; }
    public VikingPlayer BerserkPlayer { get; set; }
    public VikingPlayer TranzitiveKillPlayer { get; set; }
    public ActorType ActorType { get; set; }
    public CombatType CombatType { get; set; }
    public ActorBrain CurrentTarget { get; set; }
    public ActorBrain Threat { get; protected set; }
    public bool HadTargetEver { get; protected set; }
    public bool WasEverVisible { get; protected set; }
    public bool IsHiding { get; protected set; }
    public bool DefenceMode { get; set; }
    /// <summary>
    /// True until _stateChangeFreezeTimer, which is reset to 0 when an attack starts, has counted
    /// up to StateChangeFreezeDuration.
    /// </summary>
    public bool StateChangeFrozen { get { return _stateChangeFreezeTimer < StateChangeFreezeDuration; } }
    public bool AnimationFrozen { get { return _animationFreezeCounter > 0; } }
    public float AnimationFrozenTimeLeft { get { return _animationFreezeCounter; } }
    public bool IsAtDeathsDoor { get; protected set; }
    public bool UseDeathsDoor { get; set; }
    public Vector3 Velocity { get; set; }
    public Vector3 LastInput { get; set; }
    public ComboStep LastSuccessfulComboStep { get; protected set; }

    /// <summary>
    /// Reads prefer AffectedStats once Awake has created it, and writes go to both objects so they
    /// stay in step.
    /// </summary>
    public ActorState ActorState
    {
        get { return AffectedStats != null ? AffectedStats.ActorState : Stats.ActorState; }
        set
        {
            Stats.ActorState = value;
            if (AffectedStats != null)
            {
                AffectedStats.ActorState = value;
            }
        }
    }
    #endregion

    #region Events
    public GenericEvent<ActorBrain, DeathHandler> Died = new GenericEvent<ActorBrain, DeathHandler>();
    public GenericEvent<ActorBrain, ActorBrain> OnHit = new GenericEvent<ActorBrain, ActorBrain>();
    public GenericEvent<ActorBrain, ActorBrain> OnBeingHit = new GenericEvent<ActorBrain, ActorBrain>();
    public EventHub<ActorBrain, ActorEventsArgs, ActorEvents> ActorEventsHub = new EventHub<ActorBrain, ActorEventsArgs, ActorEvents>(new ActorEventsComparer());

    public virtual EventHub<ActorBrain, ActorEventsArgs, ActorEvents> EventHub
    {
        get { return ActorEventsHub; }
    }
    #endregion

    #region Protected state
    protected bool _hasStarted;
    protected bool _isDead;
    protected float _animationFreezeCounter;
    protected float _stateChangeFreezeTimer;
    protected float _shortImmortalCounter;
    protected float _threatEngineTimer;
    protected MaterialOverrideEffect _damagedEffect;
    protected ComboStep _lastComboStep;
    protected TrackEntry _currentAttackEntry;
    private List<BehaviorDesigner.Runtime.BehaviorTree> _trees = new List<BehaviorDesigner.Runtime.BehaviorTree>();
    /// <summary>The actor's trees; never null (dropping them, as DestroyTrees does, leaves an empty list to fill again).</summary>
    protected List<BehaviorDesigner.Runtime.BehaviorTree> _behaviorTrees
    {
        get { return _trees; }
        set { _trees = value ?? new List<BehaviorDesigner.Runtime.BehaviorTree>(); }
    }
    protected Dictionary<ActorBrain, int> _threats = new Dictionary<ActorBrain, int>();
    protected int _healthCheckStep;
    protected int _skeletonRefs;
    protected ActorState _startingActorState;
    protected ActorState _stateBeforeAttack = ActorState.Active;
    #endregion

    #region Unity lifecycle
    /// <summary>
    /// Sets up the per-actor managers before anything else uses them. AffectedStats must be
    /// initialized from Stats before ConditionManager is built on it, and the base stats are copied
    /// before anything can change them.
    /// </summary>
    protected virtual void Awake()
    {
        Transform = transform;
        if (LifeBrain == null)
        {
            LifeBrain = GetComponent<lifeBrain>();
        }
        if (SpineSkeletonAnimation == null)
        {
            SpineSkeletonAnimation = GetComponentInChildren<SkeletonAnimation>(true);
        }
        Locomotion = GetComponent<BaseLocomotion>();
        _unitFacade = this.GetUnitFacade();
        _steerable = GetComponent<Apex.Steering.SteerableUnitComponent>();
        EffectManager = new EffectManager();
        EffectManager.Actor = this;
        StatEffectManager = new SkillEffectManager();
        AffectedStats = new AffectedStats();
        AffectedStats.Init(Stats);
        _startingActorState = Stats.ActorState;
        ConditionManager = new ConditionManager(AffectedStats);
        DamageTableActors = new DamageTableActor();
        DamageTablePlayers = new DamageTablePlayer();
        baseAtk = atk;
        baseDef = def;
        baseHp = hp;
        baseSpirit = spirit;
        baseStamina = stamina;
        basePoints = points;
        powerUpManager = new PowerUpManager(this);
        SetupStaminaMager();
        WireUpBasics();
    }

    /// <summary>
    /// _hasStarted is set first so later OnEnable calls run OnStartAndEnable. The first OnEnable
    /// comes before Start, so Start runs that work itself after ResetActor.
    /// </summary>
    protected virtual void Start()
    {
        _hasStarted = true;
        if (GlobalActorEventsHub.I != null)
        {
            GlobalActorEventsHub.I.Subscribe(this);
        }
        WalkModeMachine.Start(this);
        ResetActor();
        OnStartAndEnable();
    }

    public virtual void OnEnable()
    {
        if (LifeBrain != null)
        {
            // Removing before adding keeps a single subscription across repeated enables.
            LifeBrain.Died.Remove(OnLifeBrainDied);
            LifeBrain.Died.Add(OnLifeBrainDied);
        }
        if (_hasStarted)
        {
            OnStartAndEnable();
        }
        OnActorEnabled.Invoke(this);
    }

    protected virtual void OnStartAndEnable()
    {
        _isDead = false;
        RegisterInCamera();
    }

    protected virtual void OnDisable()
    {
        UnregisterFromCamera();
    }

    protected virtual void Update()
    {
        // Visibility is polled each frame until the actor has been seen once.
        if (!WasEverVisible)
        {
            IsVisible();
        }
        BetterUpdate(IsAlive(), Time.deltaTime);
    }

    /// <summary>
    /// Drops all listeners and clears the stamina and effect managers, so nothing keeps calling
    /// into a destroyed actor through them.
    /// </summary>
    protected virtual void OnDestroy()
    {
        Died.Clear();
        OnHit.Clear();
        OnBeingHit.Clear();
        ActorEventsHub.Clear();
        if (StaminaManager != null)
        {
            StaminaManager.Clear();
        }
        if (EffectManager != null)
        {
            EffectManager.Clear();
        }
    }

    public virtual void OnTriggerEnter(Collider coll)
    {
    }

    /// <summary>
    /// The animation freeze and effects are updated before the isAlive return, so they keep running
    /// on a dead actor.
    /// </summary>
    protected virtual void BetterUpdate(bool isAlive, float deltaTime)
    {
        UpdateAnimatonFreezeCountdown(deltaTime);
        if (EffectManager != null)
        {
            EffectManager.Update(deltaTime);
        }
        if (!isAlive)
        {
            return;
        }
        if (StaminaManager != null)
        {
            StaminaManager.Update(deltaTime, this);
        }
        // The timer counts up only until the freeze ends, so it stops at or just past
        // StateChangeFreezeDuration.
        if (_stateChangeFreezeTimer < StateChangeFreezeDuration)
        {
            _stateChangeFreezeTimer += deltaTime;
        }
        // Short immortality ends on the first frame its counter is at or below zero while it is
        // active.
        _shortImmortalCounter -= deltaTime;
        if (_shortImmortalCounter <= 0 && LifeBrain != null && _shortImmortalActive)
        {
            ResetShortImmortal();
        }
        // The this-frame flags last only for the frame in which Stun or TripBy set them.
        if (_stunnedFrame != Time.frameCount)
        {
            IsStunnedThisFrame = false;
        }
        if (_trippedFrame != Time.frameCount)
        {
            IsTrippedThisFrame = false;
        }
        // For example, 0.3 s left and a 0.5 s frame leave -0.2, which clears IsStunned. The
        // counter stays negative until the next stun's Mathf.Max replaces it.
        if (_stunCounter > 0)
        {
            _stunCounter -= deltaTime;
            IsStunned = _stunCounter > 0;
        }
        if (_tripCounter > 0)
        {
            _tripCounter -= deltaTime;
            IsTripped = _tripCounter > 0;
        }
        // The threat engine is throttled to every 0.5 s; since the timer starts at 0, it first
        // runs on the first live frame.
        _threatEngineTimer -= deltaTime;
        if (_threatEngineTimer <= 0)
        {
            _threatEngineTimer = 0.5f;
            UpdateThreatEngine();
        }
        // The counter resets to zero rather than subtracting 0.5, so any time past 0.5 s is
        // dropped.
        _update500msCounter += deltaTime;
        if (_update500msCounter >= 0.5f)
        {
            _update500msCounter = 0;
            Update500ms();
        }
        UpdateMovementFreezeCountdown(deltaTime);
        UpdateComboMovement(deltaTime);
        UpdateLostControlCounter(deltaTime);
        UpdateButtonGhosting(deltaTime);
        // Runs every frame, and also from the attack animation's Complete callback.
        UpdateAttackEnd();
        // While the steering component is active, its velocity replaces Velocity before movement
        // and the running check use it.
        if (_steerable != null && _steerable.isActiveAndEnabled)
        {
            Velocity = _steerable.velocity;
        }
        UpdateMovement(deltaTime);
        UpdateRunningCheck(Velocity, LastInput, deltaTime);
    }

    protected virtual void Update500ms()
    {
    }
    #endregion
}
