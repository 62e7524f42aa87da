/*
 * Runs a character that players rescue and possess. BetterUpdate calls a per-frame state delegate,
 * which is either the need-rescue or the in-party update. In the need-rescue state, player
 * interaction fills a possession slider, and Seduce hands the actor to a player. Heat added
 * through AddHeat can push the actor into berserk. Berserk drops player control, switches to the
 * berserk behavior tree, and waits until heat falls to 0.01 or below; then ResetPossessibility
 * returns it to needing rescue. Experience and levels go through LevelManager: a level-up enables
 * the ultimate, and using the ultimate spends experience.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Guid = System.Guid;
using Spine;
using Spine.Unity;
using ModestTree;
using BehaviorDesigner.Runtime;

[RequireComponent(typeof(lifeBrain))]
public class PossessableActorBrain : ActorBrain, IInteractive
{
    public bool IsStoryActor;

    public string StoryActorName { get; private set; }

    /// <summary>
    /// Zero experience is ignored. The owning player gets the raw points even when the actor is
    /// dead, but only a living actor levels. The level manager gets experience scaled by the EXP
    /// stat bonus and rounded up: 10 with a bonus of 1.25 gives 12.5, which becomes 13. Points use
    /// the unscaled amount times the takeover factor. The ultimate is enabled only on a level-up
    /// that follows a call which did not level up.
    /// </summary>
    public override void AddExp(int exp)
    {
        if (exp == 0)
        {
            return;
        }
        var player = GetActualPlayer();
        if (player != null)
        {
            player.AddPoints(exp);
        }

        if (!IsAlive())
        {
            return;
        }

        var bonus = GetMultiplicativeBonus(Stat.EXP, null);
        var finalExp = Mathf.CeilToInt(exp * bonus);

        var lvlUp = this.LevelManager.AddExp(finalExp);
        points += (int)(exp * GameGod.I.ActorKillPointsTakeover);
        if (lvlUp && !_prevAbleToUlti)
        {
            SetAbleToUlti();
        }

        _prevAbleToUlti = lvlUp;
    }

    public void SetAbleToUlti()
    {
        this.ConditionManager.SetActorUlti(true);
        ActorEventsHub.Invoke(this, new ActorEventsArgs(ActorEvents.TayaVikingLevelUpTalk));
    }

    public HeatParticles HeatParticles { get; set; }

    protected override void OnStartAndEnable()
    {
        base.OnStartAndEnable();
    }

    #region INIT

    /// <summary>
    /// Each possession gets a new guid. Base stats come from the player profile only on the first
    /// possession; ResetActor sets that flag again.
    /// </summary>
    public void Init(VikingPlayer player)
    {

        ActorGuid = Guid.NewGuid();
        Player = player;
        BerserkPlayer = null;
        if (firstPossession)
        {
            firstPossession = false;
            if (LifeBrain == null)
            {
                LifeBrain = GetComponent<lifeBrain>();
            }

            SetBaseStats(player.PlayerProfile);
        }

        _stateChangeFreezeTimer = 0;
    }

    protected virtual void OnLevelUp(LevelDefinition level)
    {
        ActorEventsHub.Invoke(this, new ActorEventsArgs(ActorEvents.LevelUp));
        AddBonusStats(level);
    }

    #endregion

    #region DEATH

    /// <summary>
    /// Called on suicide. It clears possession state and effects and forces the actor back into
    /// NeedRescue.
    /// </summary>
    protected void OnDeath_PossessableActor()
    {
        BreakTies();
        BreakDaze();
        _canPossess.Clear();
        _canNotPossess.Clear();
        HidePossessionGUI();
        if (HasHeatParticles)
        {
            this.HeatParticles.SetIntensity(0);
        }
        this.EffectManager.Remove(_heatEffect);
        ResetPossessibility(true);
    }

    #endregion

    #region TREE HANDLING

    /// <summary>
    /// When the cached list is empty, it is filled from this object's components. Each tree
    /// component is destroyed, then the list is emptied.
    /// </summary>
    internal void DestroyTrees()
    {
        if (this._behaviorTrees == null || this._behaviorTrees.Count == 0)
        {
            this.GetComponents(_behaviorTrees);
        }
        if (this._behaviorTrees == null)
        {
            return;
        }
        for (int i = 0; i < this._behaviorTrees.Count; ++i)
        {
            var tree = this._behaviorTrees[i];
            Destroy(tree);
        }
        this._behaviorTrees.Clear();
    }

    #endregion

    #region FlowStates



    #region RESCUE STATE

    public void Rescue()
    {
        rescued = true;
    }

    /// <summary>
    /// Stops AI behavior, freezes pathfinding and turns off steering, so the actor no longer moves
    /// on its own. It then plays the stand-up transition and switches the per-frame delegate to the
    /// in-party update.
    /// </summary>
    public virtual void MarkAsPartyMember(Color? overwriteHair = null)
    {
        if (overwriteHair.HasValue)
        {
            SetHairColor(overwriteHair.Value);
        }

        SetAndInitStateType(BehaviorStateType.None);
        FreezePathfinding();
        var steerableUnitComponent = GetComponent<Apex.Steering.SteerableUnitComponent>();
        if (steerableUnitComponent != null)
        {
            steerableUnitComponent.enabled = false;
        }
        DefenceMode = false;
        TransitionToStandingPose();
        _stateChangeFreezeTimer = 0;
        _currentState = UpdateInPartyState;
        ActorState = ActorState.InParty;
        isPartyMemmber = true;
    }

    /// <summary>
    /// Does nothing when no transition animation is set. Otherwise idle is queued to loop from the
    /// transition's end time. The end handler either only resets locomotion or also sends the actor
    /// berserk.
    /// </summary>
    public void TransitionToStandingPose(bool berserkOnEnd = false)
    {
        if (!string.IsNullOrEmpty(TransitionToPossessedAnim))
        {
            var track = SpineSkeletonAnimation.state.SetAnimation(0, TransitionToPossessedAnim, false);
            if (!berserkOnEnd)
            {
                track.End += TransitionToPossessedAnim_End;
            }
            else
            {
                track.End += TransitionToPossessedAnim_EndWithBerserker;
            }
            SpineSkeletonAnimation.state.AddAnimation(0, IdleAnimation, true, track.EndTime);
        }
    }

    private void TransitionToPossessedAnim_EndWithBerserker(Spine.AnimationState state, int trackIndex)
    {
        // Unsubscribes itself from track 0 so it fires once per transition.
        state.GetCurrent(0).End -= TransitionToPossessedAnim_EndWithBerserker;
        BreakDaze();
        BreakTies();
        this.Locomotion.ResetWalkState();
        SetAndInitStateType(BehaviorStateType.Berserk);
    }

    /// <summary>
    /// This coroutine keeps the mesh hidden across three frames while behavior, tracks and bones
    /// are reset, so the reset poses are never drawn. The renderer is enabled again after the last
    /// yield.
    /// </summary>
    public IEnumerator MarkAsGodSent()
    {
        var meshRenderer = SpineSkeletonAnimation.GetComponent<MeshRenderer>();
        meshRenderer.enabled = false;

        yield return null;


        this.EventHub.Invoke(this, new ActorEventsArgs(ActorEvents.GodSent));
        if (this._behaviorTrees == null || this._behaviorTrees.Count == 0)
        {
            this.GetComponents(_behaviorTrees);
        }

        SetAndInitStateType(BehaviorStateType.None);
        BreakTies();
        _stateChangeFreezeTimer = 0;
        SpineSkeletonAnimation.state.ClearTracks();
        SpineSkeletonAnimation.skeleton.SetBonesToSetupPose();
        if (AfterBerserkBehavior != null)
        {
            AfterBerserkBehavior.DisableBehavior();
        }
        yield return null;


        DefenceMode = false;

        yield return null;
        meshRenderer.enabled = true;
    }

    /// <summary>
    /// Keeps pathfinding frozen while the actor is in a party.
    /// </summary>
    protected override bool CanUnfreezePathfinding()
    {
        return base.CanUnfreezePathfinding()
            && ActorState != ActorState.InParty;
    }

    #endregion

    #region SeduceGuiStates

    /// <summary>
    /// Holds the Valkyries currently able to possess this actor. As a set, it ignores duplicates.
    /// </summary>
    private HashSet<Valkyrie> _canPossess = new HashSet<Valkyrie>();
    private HashSet<Valkyrie> _canNotPossess = new HashSet<Valkyrie>();
    protected MaterialOverrideEffect _possessionHighlight;
    public UnityEngine.Material PossessionHighlightMaterial;
    public LevelManager LevelManager;

    /// <summary>
    /// Only the first Valkyrie to come into range adds the skeleton ref, shows hints and applies
    /// the highlight. Later ones only join the set.
    /// </summary>
    public void AddCanPossess(Valkyrie valkyrie)
    {
        if (_canPossess.Count == 0)
        {
            AddSkeletonRef(1);
            if (ActorPlayersGui != null)
            {
                ActorPlayersGui.ShowPossessionHints(valkyrie);
            }
            EffectManager.ApplyEffect(_possessionHighlight);
        }


        _canPossess.Add(valkyrie);
    }

    /// <summary>
    /// When the last Valkyrie leaves, the skeleton ref is released after a delay. This happens only
    /// if the object is active, since a coroutine can't be started on an inactive object.
    /// </summary>
    public void RemoveCanPossess(Valkyrie valkyrie)
    {
        _canPossess.Remove(valkyrie);
        if (_canPossess.Count == 0)
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(DelayedRemoveSkeletonRef());
            }
            HidePossessionGUI();
        }
    }

    /// <summary>
    /// Clears the whole set, so any Valkyries still recorded are dropped as well.
    /// </summary>
    protected virtual void HidePossessionGUI()
    {
        _canPossess.Clear();
        if (ActorPlayersGui != null)
        {
            ActorPlayersGui.Hide();
        }
        EffectManager.Remove(_possessionHighlight);
    }

    #endregion
    #endregion
    #region SKIN
    /// <summary>
    /// After a null check, it unsubscribes from track 0 and resets locomotion, daze and ties.
    /// </summary>
    protected void TransitionToPossessedAnim_End(Spine.AnimationState state, int trackIndex)
    {
        if (state == null)
        {
            Debug.LogError("PossessableActorBrain.TransitionToPossessedAnim_End Null animation state is reporting animation end. Woot?");
            return;
        }

        var track = state.GetCurrent(0);
        if (track != null)
        {
            track.End -= TransitionToPossessedAnim_End;
        }
        if (this.Locomotion != null)
        {
            this.Locomotion.ResetWalkState();
        }

        BreakDaze();
        BreakTies();
    }

    public Color? HairColor { get => _hairColor;}

    public void SetSkin(string skinName)
    {
        SpineSkeletonAnimation.Skeleton.SetSkin(skinName);
    }

    public void SetHairColor(Color color)
    {
        _hairColor = color;
        VikingSkeletonUtils.SetHairColor(SpineSkeletonAnimation, _hairColor.Value);
    }

    protected Color? _hairColor;
    #endregion SKIN

    protected override void Awake()
    {
        base.Awake();
        // The highlight effect is built once from the inspector material and reused by every apply
        // and remove.
        _possessionHighlight = new MaterialOverrideEffect(PossessionHighlightMaterial, 72000);
    }

    protected override void Start()
    {
        base.Start();
    }

    #region Actions for inherited classes

    /// <summary>
    /// The recorder is saved only if a player owned the actor when it died.
    /// </summary>
    protected override void OnActorDeath(DeathHandler handler)
    {
        base.OnActorDeath(handler);
        if (Player != null
            && RecorderAdder.Exist)
        {
            RecorderAdder.I.Save();
        }
        Player = null;
        _canPossess.Clear();
        _canNotPossess.Clear();
        HidePossessionGUI();
        if (HasHeatParticles)
        {
            this.HeatParticles.SetIntensity(0);
        }
        this.EffectManager.Remove(_heatEffect);
    }

    protected override void OnSuicide()
    {
        base.OnSuicide();
        OnDeath_PossessableActor();
    }
    #endregion

    #region Possession part

    public Fenlemex.NestedPrefab PlayerGuiSpawner;
    private ActorPlayersGui ActorPlayersGui;

    private PossessionSlider PossessionSlider;

    protected GameObject attackingEnemy;

    /// <summary>
    /// Clears ownership and re-initialises the slider with the reciprocal of the base possession
    /// time: a base time of 4 gives 0.25. The per-frame delegate always becomes the need-rescue
    /// update, but ActorState changes only when forced or when it is None. The return value says
    /// whether it changed.
    /// </summary>
    protected bool ResetPossessibility(bool force = false)
    {
        Player = null;
        BerserkPlayer = null;
        rescued = false;
        isPartyMemmber = false;
        if (PossessionSlider == null) // is it updating?
        {
        }
        else
        {
            PossessionSlider.Init(1.0f / GameGod.I.PossessionBaseTime, 1.0f);
        }

        _currentState = UpdateNeedRescueState;
        if (force || ActorState == ActorState.None)
        {
            ActorState = ActorState.NeedRescue;
            return true;
        }
        return false;
    }


    /// <summary>
    /// The level-up handler is removed before it is added, so repeated resets don't subscribe it
    /// twice.
    /// </summary>
    public override void ResetActor()
    {
        rescued = false;
        Player = null;
        BerserkPlayer = null;
        firstPossession = true;
        base.ResetActor();
        this.LevelManager.Init(this.SpineSkeletonAnimation);
        this.LevelManager.LevelUp.Remove(OnLevelUp);
        this.LevelManager.LevelUp.Add(OnLevelUp);
    }

    /// <summary>
    /// The GUI and slider are looked up once, from the spawned GUI instance. If the spawner has no
    /// instance yet, this returns early and skips ResetPossessibility.
    /// </summary>
    protected override void ResetStatsAndBalance()
    {
        base.ResetStatsAndBalance();

        if (PossessionSlider == null && PlayerGuiSpawner != null)
        {
            if (PlayerGuiSpawner.Instance == null)
            {
                return;
            }
            ActorPlayersGui = PlayerGuiSpawner.Instance.GetComponent<ActorPlayersGui>();
            if(ActorPlayersGui != null)
            {
                PossessionSlider = ActorPlayersGui.possessionSlider;
            }
        }

        ResetPossessibility();
    }
    #endregion Rescue



    #region Heat part
    public HeatMeter HeatMeter = new HeatMeter();
    protected virtual bool CanCoolHimselfDown() { return _canCoolHimself; }
    protected bool _canCoolHimself = true;
    public Material HeatMaterialOverrideGameGod;
	public bool HasHeatParticles;

	private MaterialOverrideEffect _heatEffect;

    /// <summary>
    /// Runs only while alive. Heat updates only when it is above zero and cooling is allowed.
    /// Particles follow heat only when the meter reports a change, and then the flag is cleared.
    /// The state delegate runs last; it is null during berserk.
    /// </summary>
    protected override void BetterUpdate(bool isAlive, float deltaTime)
    {
        base.BetterUpdate(isAlive, deltaTime);
        if (isAlive)
        {
			if (HeatMeter.Heat > 0 && CanCoolHimselfDown())
            {
                this.HeatMeter.Update(deltaTime);
            }
            if (this.HeatMeter.Changed)
            {
				if (HasHeatParticles)
				{
					this.HeatParticles.SetIntensity(this.HeatMeter.Heat);
				}
                this.HeatMeter.Changed = false;
            }

            if (_currentState != null)
            {
                _currentState(deltaTime);
            }
        }
	}
    #endregion Heat
    #region State updates

    /// <summary>
    /// Party members skip the rescue timer.
    /// </summary>
    protected void UpdateNeedRescueState(float deltaTime)
    {
        if (!isPartyMemmber)
        {
            UpdateRescueStatus(deltaTime);
        }
    }
    protected virtual void UpdateInPartyState(float deltaTime) {}

    protected virtual void UpdateBerserkState() { }


    #endregion State updates
    public override void HitParried()
    {
        if (Player != null)
        {
            Player.PlayerProfile.levelStatistics.successfullBlock++;
            GameProfileManager.Instance.globalProfile.achievementStats.UpdateStats(new DFVAchievements.AchievementStatsChangedArgs(DFVAchievements.AchievementReportType.ParryAttack, 1, 1));
        }
        base.HitParried();
    }

    public PossessableActorBrain()
    {
    }

    public int PossessionLevel;

    #region BerserkPart
    [Header("Viking Stats")]
    public int BerserkBonusAtk;
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")]
    public string GoIntoBerserkAnim;
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")]
    public string BerserkingAttackAnim;
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")]
    public string NeedRescueIdle;
    [SpineAnimation("", dataField: "SpineSkeletonAnimation")]
    public string TransitionToPossessedAnim;

    /// <summary>
    /// Always returns true. The skeleton ref is added before the switch to berserk.
    /// </summary>
    public bool TryGoBerserk()
    {
        AddSkeletonRef();
        GoBerserk();
        return true;
    }
	public BehaviorTree BerserkBehavior;
	public BehaviorTree AfterBerserkBehavior;

    public BehaviorTree GodSentBehavior;

    private bool _prevAbleToUlti;
    private bool rescued;
    private bool isPartyMemmber;

    /// <summary>
    /// Clears the state delegate so the rescue and party updates stop. It restarts the berserk tree
    /// after the other trees are disabled and pathfinding is unfrozen. Control is taken from the
    /// player before the state becomes Berserk, and the cooldown coroutine starts last.
    /// </summary>
    protected virtual void GoBerserk()
    {
        _currentState = null;
        DisableBehaviorTrees(1);
        TryUnFreezePathfinding();
        StopMovement();
        DefendUp(true);
        BerserkBehavior.EnableBehavior();
        BehaviorManager.instance.RestartBehavior(BerserkBehavior);
		if (AfterBerserkBehavior != null)
		{
			AfterBerserkBehavior.DisableBehavior();
		}
        _stateChangeFreezeTimer = 0;
        SpineSkeletonAnimation.state.SetAnimation(3, GoIntoBerserkAnim, loop: false);
        SpineSkeletonAnimation.state.SetAnimation(0, IdleAnimation, loop: false);
        _walkState = WalkState.Aggravated;
        LoseControl();
        ActorState = ActorState.Berserk;
        StartCoroutine(SoothOutOfBerserk());
    }

    /// <summary>
    /// Does nothing without a player. Otherwise it records that player as BerserkPlayer, clears
    /// ownership, and turns back on the steering that MarkAsPartyMember turned off.
    /// </summary>
    public void LoseControl()
    {
        if (Player != null)
        {
			Player.VibrateSentAway();
            Player.LostControlOver(this);
            BerserkPlayer = Player;
            Player = null;
            var steerableUnitComponent = GetComponent<Apex.Steering.SteerableUnitComponent>();
            if (steerableUnitComponent != null)
            {
                steerableUnitComponent.enabled = true;
            }
        }
    }

    /// <summary>
    /// Stops if the actor is dead at the start or after one frame. It then polls every frame until
    /// heat is at or below 0.01, and resets possessibility with force only if the actor is still
    /// alive.
    /// </summary>
    protected virtual IEnumerator SoothOutOfBerserk()
    {
        if (!IsAlive())
        {
            yield break;
        }
        yield return null;
        if (!IsAlive())
        {
            yield break;
        }
        while (HeatMeter.Heat > 0.01f)
        {
            yield return null;
        }
        if (IsAlive())
        {
            ResetPossessibility(true);
        }
    }
    #endregion

    #region IInteractive

    public Transform T
    {
        get
        {
            return Transform;
        }
    }

    public float InteractionValue
    {
        get
        {
            return this.PossessionSlider.Value;
        }
    }

    /// <summary>
    /// Only an actor that is alive, active and waiting for rescue can be interacted with.
    /// </summary>
    public bool CanInteract()
    {
        return IsAliveAndActive()
            && ActorState == ActorState.NeedRescue;
    }

    public bool TryInteract(VikingPlayer player)
    {
        return TrySeduce(player);
    }

    /// <summary>
    /// Dead actors refuse. The player's possession influence is added to the slider. When Add
    /// returns true, the actor goes to that player and the Valkyrie is told. Otherwise only a
    /// hold-progress event is raised.
    /// </summary>
    public bool TrySeduce(VikingPlayer player)
    {
        if (!IsAlive())
        {
            return false;
        }
        if (PossessionSlider.Add(player.GetSeduceInfluence(SeductionInteractions.Possession)))
        {
            Seduce(false, player);
            ActorEventsHub.Invoke(this, new ActorEventsArgs(ActorEvents.Seduced));
            player.Valkyrie.Seduced(this);
            return true;
        }
        player.Valkyrie.TrySeduce(this);
        ActorEventsHub.Invoke(this, new ActorEventsArgs(ActorEvents.HoldSeduce));
        return false;
    }

    /// <summary>
    /// Marks the actor rescued first, so the rescue timer stops. With no seducer given, it picks
    /// the nearest player whose viking count is below capacity. Example: players at distances 5
    /// (full) and 8 leads to the second. An earlier player wins ties, and if every player is full
    /// nobody takes the actor.
    /// </summary>
    public void Seduce(bool mastery, VikingPlayer seducer = null)
    {
        rescued = true;
        var players = GameplayPlayersManager.Instance.VikingPlayers;
        if (seducer == null)
        {
            VikingPlayer closestPlayer = null;
            float closestDistance = Single.MaxValue;

            for (int i = 0; i < players.Count; i++)
            {
                var player = players[i];

                if (player.VikingsCount >= player.VikingCapacity)
                {
                    continue;
                }
                var distance = Vector3.Distance(player.Valkyrie.transform.position, gameObject.transform.position);
                if (distance < closestDistance)
                {
                    closestPlayer = player;
                    closestDistance = distance;
                }
            }
            seducer = closestPlayer;
        }
        else
        {
            for(int i = 0; i < players.Count; i ++)
            {
                var player = players[i];
                if(player == seducer)
                {
                    continue;
                }
            }
        }
        // Hides the GUI, adds the actor to the seducer's party, grants brief immortality, and then
        // calls the subclass hook.
        if (seducer != null)
        {
            HidePossessionGUI();
            seducer.AddPossessed(this);
            MakeShortImmortal();
            OnSeduced(mastery, seducer);
        }
    }

    protected virtual void OnSeduced(bool mastery, VikingPlayer seducer)
    {

    }

    /// <summary>
    /// When the slider's own update reports completion before any rescue, the actor goes to the
    /// nearest player with room.
    /// </summary>
    private void UpdateRescueStatus(float deltaTime)
    {
        if (!rescued && PossessionSlider.Update(deltaTime))
        {
            Seduce(false);
        }
    }

    #endregion

    #region USE / Attack

    public override void ActionB(bool canCombo)
    {
        base.ActionB(canCombo);
        GameGod.I.StartVikingPoll();
    }

    /// <summary>
    /// Picks a weighted random action when chances are set, and otherwise the default AI attack. It
    /// faces the target only when an attack step actually started.
    /// </summary>
    public override bool Attack(Transform target)
    {
        ComboStep step = null;
        if (this.ComboManager.AIUseAttackChance.Count > 0)
        {
            var chance = this.ComboManager.AIUseAttackChance.GetRandomByChance<ActionButtonChance, ActionButton>();

            step = Act(chance.Item, this.ComboManager.CanAICombo, false);
        }
        else
        {
            step = Act(this.ComboManager.DefaultAIAttack, this.ComboManager.CanAICombo, false, true);
        }

        if (step != null)
        {
            ForceLookAt(target);
            LookAt(target, 0.1f);
            return true;
        }
        return false;
    }

    public override bool CanAttack()
    {
        return base.CanAttack();
    }
    #endregion

    #region Level mechanic

    #endregion

    #region REWORKED PARTY LOGIC
    #region Constants

    private bool firstPossession = true;
    #endregion Constants

    protected WalkState _walkState;
    protected EnemyBrain _berserkTarget;
    
    
    
    #region General Variables
    protected float _updateChaseTimer = 0;
    
    protected Vector3 _targetOffset = new Vector3(-3, 0);
    
    /// <summary>
    /// The per-frame state callback run by BetterUpdate. ResetPossessibility sets it to the
    /// need-rescue update, MarkAsPartyMember to the in-party update, and GoBerserk to null.
    /// </summary>
    protected Action<float> _currentState;

    #endregion GeneralVariables

    #region Helectis State
    
    #endregion Helectis State

    #region Party State

    public bool IsInParty
    {
        get
        {
            return ActorState == ActorState.InParty;
        }
    }
    
    protected float _updateChaseEvery = 1.2f;
    
    #endregion Party State
    #endregion REWORKED PARTY LOGIC

    /// <summary>
    /// Converts the zero-based level to one-based: 0 becomes 1.
    /// </summary>
    public override int GetLevel()
    {
        return this.LevelManager.CurrentLevel + 1;
    }

    public override void OnKilled(ActorBrain victim, bool isItGlorious)
    {
        base.OnKilled(victim, isItGlorious);
    }
    #region Action

    /// <summary>
    /// A frozen state blocks every action. A successful ultimate turns the ultimate off, spends
    /// experience and clears the level-up memory, so the next level-up can enable it again. The
    /// method returns the last combo step rather than the base result. A track-0 step with an
    /// attack entry gets an end handler that returns locomotion to idle.
    /// </summary>
    public override ComboStep Act(ActionButton a, bool canCombo, bool canActionGhost = true, bool isAI = false)
    {
        if (StateChangeFrozen)
        {
            return null;
        }
        var step = base.Act(a, canCombo, canActionGhost, isAI);
        if (a == ActionButton.Ultimate
            && step != null)
        {
            this.ConditionManager.SetActorUlti(false);
            if (LevelManager != null)
            {
                LevelManager.UseExp();
                _prevAbleToUlti = false;
            }
            GameProfileManager.Instance.globalProfile.achievementStats.UpdateStats(
                new DFVAchievements.AchievementStatsChangedArgs(DFVAchievements.AchievementReportType.PossessedActorAbilityUsed));
            ActorEventsHub.Invoke(this, new ActorEventsArgs(ActorEvents.UltiTauntExecuted));
            if (Player != null)
            {
                Player.VibrateUlti();
            }
            MakeShortImmortal();
        }
		if (_lastComboStep != null && _lastComboStep.AnimationTrack == 0 && _currentAttackEntry !=null)
		{
            _currentAttackEntry.End += _currentAtackEntry_End;
            _walkState = WalkState.Using;
        }
        return _lastComboStep;
    }

    private void _currentAtackEntry_End(Spine.AnimationState state, int trackIndex)
    {
        // Unsubscribes itself so it runs once per attack entry.
        state.GetCurrent(trackIndex).End -= _currentAtackEntry_End;
        if (this.Locomotion != null)
        {
            this.Locomotion.SetIdleState();
        }
    }
    #endregion Action

	/// <summary>
	/// While not berserk, heat that makes HeatMeter.AddHeat return true may send the actor berserk.
	/// Every other case, including an actor already berserk, raises the heat-full taunt. Vibration
	/// runs only when it is enabled, the actor is not berserk and a player owns it. Its strength
	/// comes from the current heat.
	/// </summary>
	public void AddHeat(float heat, bool canGoBerserk = true)
	{
		if (this.AffectedStats.ActorState != ActorState.Berserk && this.HeatMeter.AddHeat(heat))
		{
			float now = this.HeatMeter.Heat;
			if (canGoBerserk && TryGoBerserk())
            {
                ActorEventsHub.Invoke(this, new ActorEventsArgs(ActorEvents.BecomeBerserk));
            }
		}
        else
        {
            ActorEventsHub.Invoke(this, new ActorEventsArgs(ActorEvents.HeatFullTaunt));
        }

        if (GameGod.I.HeatVibrationFormula.Use
            && this.AffectedStats.ActorState != ActorState.Berserk
            && Player !=null)
		{
			_heatVibration.Duration = GameGod.I.HeatVibrationFormula.Duration;
			_heatVibration.LeftMotorSpeed = _heatVibration.RightMotorSpeed = GameGod.I.GetHeatVibrationForce(this.HeatMeter.Heat);
			LobbyPlayersManager.Instance.Vibrate(_heatVibration, Player._player);

		}

    }
    /// <summary>
    /// One setting object is reused, and its duration and motor speeds are overwritten on each
    /// call.
    /// </summary>
    private VibrationSetting _heatVibration = new VibrationSetting {Duration = .2f };

    public void SetStoryActorName(string name)
    {
        StoryActorName = name;
    }

    protected override void OnComboStep(ComboStep step)
    {
        base.OnComboStep(step);
    }

    protected void SetWalkStateAnimation(int track, string animation, bool loop)
    {
        var oldAnimationEntry = SpineSkeletonAnimation.state.GetCurrent(track);

        // Leaves a matching animation alone, so a looping walk cycle isn't restarted from its
        // first frame.
        if (oldAnimationEntry != null && oldAnimationEntry.Animation.Name == animation)
        {
            return;
        }

        SpineSkeletonAnimation.state.SetAnimation(track, animation, loop);
    }

    /// <summary>
    /// Clears and releases collections, effects and the state delegate before base teardown.
    /// </summary>
    protected override void OnDestroy()
    {
        this.LevelManager.Clear();
        this.LevelManager = null;
        _canPossess.Clear();
        _canPossess = null;
        _canNotPossess.Clear();
        _canNotPossess = null;
        _possessionHighlight = null;
        _currentState = null;
        HeatMeter = null;
        base.OnDestroy();
    }

    public override void Init()
    {
        base.Init();
    }
}
