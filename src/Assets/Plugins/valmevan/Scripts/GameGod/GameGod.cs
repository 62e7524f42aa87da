using UnityEngine;
using System.Collections.Generic;
using MCStorage;
using Apex.DataStructures;
using System.Collections;
using System.Linq;
using Random = UnityEngine.Random;
using GameGlobals;
using System;
using Rewired;

public class GameGod : MonoBehaviour
{
    /// <summary>
    /// Read by GetBeardColor, which uses the first entry whose type matches the requested color
    /// type.
    /// </summary>
    public VikingColorHSV[] vikingBeardColors;

    public HPBarUIBoss bossHpBar;
	
	public UnityEngine.Color DefaultEnemyHpBarColor;
    public UnityEngine.Color DefaultChampionHpBarColor;
    public UnityEngine.Color DefaultUniqueHpBarColor;
    public UnityEngine.Color DefaultVikingHpBarColor;

    /// <summary>
    /// Awake replaces this with the entry from availableBalancingDatas whose difficultyName equals
    /// the profile's difficulty; if several match the last one wins, and if none match the
    /// inspector value stays.
    /// </summary>
    public BalancingData BalancingData;

    public BalancingData[] availableBalancingDatas;

    public float FromAttackerForceScaler = 1500;
    [Header("Death ragdoll stuff")]
    public Range3 BaseDeathForce;
    public Vector3 DeathForceApplyPointOffset;
    public string BoneName;
    [Tooltip("In seconds")]
    public float DeathMixDuration;
    [Tooltip("From what value should start smoothing (default 0)")]
    public float StartMixValue;
    public float RagdollDelay = 0.2f;

    public float AnimationFrozenTimeScale;

    public float DamagedMaterialDuration = 0.2f;

    [Header("Possession")]
    public float PossessionBaseTime;

    public float ValkyrieResurrectionBaseTime;

    public float InteractionBaseTime;

    public float PossessionRadius;

    [Header("Freeze")]
    public float AnimationFreezeDuration = 0.1f;
    public float ValkyrieResurrectionInfluenceFactor = 0.2f;

    public RandomTextScriptableObj rescueCry;

    public CardManager CardManager;
    public SkillRunesManager SkillRunesManager;
    public PollManager PollManager;
    public PollUI PollUI;

    public VikingSpawner VikingSpawner;
    public EnemySpawner EnemySpawner;

    public Level Level;

    public GameDirector GameDirector { get; protected set; }

    public HitSoundSystem HitSoundSystem;
    public HitSoundSystem KillSoundSystem;

    public ActorDropFile DropRedChampion;
    public ActorDropFile DropPurpleChampion;

    public AnimationCurve ScaleMovementCurve;

    [Header("OrbSize")]
    public int SmallOrbPoints = 100;
    public int BigOrgPoints = 500;
    public int HugeOrbPoints = 100000;

    [Header("Valkyrie coloring")]
    public List<string> ValkyrieSlotsToColor = new List<string>();

    [Header("Viking scaling")]
    public Vector3 CaptainScale = Vector3.one;
    public Vector3 TrooperScale = new Vector3(0.75f, 0.75f, 1);

    public float StrongAttackBonus = 0.2f;
    public float BackAttackMultiplier = 1.5f;
    public float MaxDef = 180f;
    public int MaxChaseCount = 2;

    public int HonorableDeathLevel = 1;
    [Tooltip("How many % of glory killer will gain for killing actor")]
    public float ActorKillPointsTakeover = 1;

    public float HeatPerAction = 0.1f;
    public float HeatPerShieldedAttack = 0.2f;
    public float EnemyHeatPerSecond = 0.05f;
    public float VikingBerserkDuration = 10;
    public float VikingBerserkFadeDuration = 0.2f;

	[Header("Enemy interaction")]
	public float PullRadius = 3f;

    public EffectDefinitionCollection EffectCollection;

	[Header("Kill bonus glory")]
	public float EnvironmentalKillBonus = 0.2f;
	public float KillStealBonus = 0.2f;
	public float TeamKillBonus = 0.2f;
	public float KillOrderBonus = 0.2f;

	[Header("Multikill")]
	public float MultikillFalloffTimer = 1f;
	public float LongMultikillFalloffTimer = 5f;
	[Tooltip("Bonus = Sum of Points for enemies * BonusMultiplier * Count of enemies")]
	public float MultikillBonusMultiplier = 0.1f;

	[Header("Soul sending")]
	public float RewardDelay = 5;

	public float MasteryRewardDelay = 0.1f;

	public ExtraModulesManager ExtraModulesManager;

	public GameObject EvilEnvironment;
	IActorBrain EvilEnvironmentActorBrain;

	public EffectDefinitionObject[] LevelFinishedEffects;

	public EncounterWallsManager EncounterWallsManager;

    /// <summary>
    /// Holds actors handed over through EnqueueForCleanUp; initialised in Awake and emptied in
    /// OnDestroy.
    /// </summary>
    public CleanUpQueue CleanUpQueue = new CleanUpQueue();

    /// <summary>
    /// Projectiles use a queue separate from the actors' queue, with its own limits set here.
    /// </summary>
    protected CleanUpQueueBase<pociskBrain> CleanUpQueueProjectiles = new CleanUpQueueBase<pociskBrain>() { Limit = 100, SwitchLimit = 50 };

    /// <summary>
    /// Cached sum of glory collected by all viking players; -1 marks it as not yet computed.
    /// </summary>
    float _totalCollectedGlory = -1;

	public KillOrder KillOrderEnemies = new KillOrder();
    public SkillEffectManager StatEffectManager = new SkillEffectManager();

    Ground Ground;

    [Range(0, 1)]
    public float DefenceModeMultipier = 0.75f;

    public float BaseStaminaRegenTime = 1.75f;
    public int MaxStamina = 6;

    public float DefenceModeParryTime = 0.3f;
    public float ActionGhostingDuration = 0.2f;

    public float ComboTimeRangeAdjustment = -0.05f;

    public float RunningSpeedMultipier = 1.3f;
    public float RunningActivationTime = 1.5f;
    public float WalkingSpeedMultipier = 0.5f;

    public bool NormalizeMovement = true;
    public bool ScaleMovementAnimationTimescale = true;

    public float LevelTimeout = 10;

    /// <summary>
    /// Viking types already returned by GetNextViking since the last time every type had been
    /// handed out.
    /// </summary>
    private List<VikingTypes> usedVikings = new List<VikingTypes>();

    /// <summary>
    /// used by followers
    /// </summary>
    public HashSet<FollowerBrain> LivingFollowers = new HashSet<FollowerBrain>();
    /// <summary>
    /// Trackers of pending distributed reinforcement waves in call order; a wave only starts
    /// spawning once its tracker reaches the head.
    /// </summary>
    Queue<ReinforcementsCallingTracker> _trackerQueue = new Queue<ReinforcementsCallingTracker>();

    public int ThrottleEnemyCount = 4;
    public int SwitchThrottleEnemyCount = 4;

    /// <summary>
    /// Max-priority queue keyed by spawn delay and shared by all waves; it is cleared when a wave
    /// starts, so it only ever holds the coroutines of the wave currently distributing.
    /// </summary>
    FloatPriorityQueue<Coroutine> queue = new FloatPriorityQueue<Coroutine>(16, QueueType.Max);

    /// <summary>
    /// Frame countdown before the next kill order refresh: a positive value counts down once per
    /// Update and triggers a refresh when it reaches zero, while zero or -1 means nothing is
    /// pending.
    /// </summary>
    int _triggerKillOrderUpdateNextFrame = -1;

    [Tooltip("(S * heat + A)^B + C, clamped to 0-1")]
    public HeatVibrationFormula HeatVibrationFormula;

    public Material HeatMaterial;
    public Color HeatStartColor;
    public Color HeatEndColor;
    public CurveValue HeatCurve;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only when it still points to this instance.
    /// </summary>
    public static GameGod I { get; private set; }

    /// <summary>
    /// Sums collectedGlorry over every viking player and caches the result; a sum of zero is not
    /// cached, so it is recomputed on each call until some glory exists.
    /// </summary>
    internal float GetTotalCollectedGlory()
    {
        if (_totalCollectedGlory > 0)
        {
            return _totalCollectedGlory;
        }
        float summary = 0;
        foreach (VikingPlayer viking in GameplayPlayersManager.Instance.VikingPlayers)
        {
            summary += viking.PlayerProfile.levelStatistics.collectedGlorry;
        }
        _totalCollectedGlory = summary;
        return summary;
    }

    public bool OverwriteFriendlyFire { get; set; }

	public ComboMovement TripComboMovement { get; protected set; }
	public ComboMovement StunComboMovement { get; protected set; }

    /// <summary>
    /// OverwriteFriendlyFire forces friendly fire on regardless of the balancing data.
    /// </summary>
    public bool IsFriendlyFireOn()
    {
        if (OverwriteFriendlyFire)
        {
            return true;
        }
        return BalancingData.IsVikingFriendlyFireOn;
    }

    /// <summary>
    /// OverwriteFriendlyFire also forces death match on; otherwise any missing profile manager,
    /// profile or death match profile yields false.
    /// </summary>
    public bool IsDeathMatch()
    {
        if (OverwriteFriendlyFire)
        {
            return true;
        }

        var profileManager = GameProfileManager.Instance;

        if (profileManager == null)
        {
            return false;
        }

        var profile = profileManager.gameProfile;

        if (profile == null)
        {
            return false;
        }

        if (profile.deathMatchProfile == null)
        {
            return false;
        }

        return profile.deathMatchProfile.isDeathMatch;
    }

    /// <summary>
    /// Walks the same profile chain as IsDeathMatch, with no override flag, and returns false as
    /// soon as a link is missing.
    /// </summary>
    public bool IsResurrectionOn()
    {
        var profileManager = GameProfileManager.Instance;

        if (profileManager == null)
        {
            return false;
        }

        var profile = profileManager.gameProfile;

        if (profile == null)
        {
            return false;
        }

        if (profile.deathMatchProfile == null)
        {
            return false;
        }

        return profile.deathMatchProfile.IsResurrectionOn;
    }

    public int GetThrottleEnemyCount()
    {
        return ThrottleEnemyCount;
    }

    /// <summary>
    /// Looks up the IActorBrain on EvilEnvironment once and caches it; the result is null when the
    /// cached brain is not a T.
    /// </summary>
    public T GetEvilEnvironment<T>() where T : class, IActorBrain
    {
        if (EvilEnvironmentActorBrain == null)
        {
            EvilEnvironmentActorBrain = EvilEnvironment.GetComponent<IActorBrain>();
        }
        return EvilEnvironmentActorBrain as T;
    }

    /// <summary>
    /// Takes a pooled object named by the effect's pool name, resets the behaviour so state left
    /// over from its previous use is cleared, then plays it with no explicit position; it logs and
    /// returns null when the pool gives nothing or the object has no EffectBehaviour.
    /// </summary>
    public EffectBehaviour EffectTriggered(ActorBrain actor, ActorBrain target, EffectDefinition effect, EffectArgs args = null)
    {
        var newEffectObject = GameObjectPool.I.GetObjectForType(effect.EffectPoolName, false);
        if (newEffectObject == null) { Debug.LogErrorFormat("EffectObject for triggering: {0} was null", effect.EffectPoolName); return null; }
        var behaviour = newEffectObject.GetComponent<EffectBehaviour>();
        if (behaviour == null) { Debug.LogErrorFormat("GameGod.EffectTriggered, EffectBehaviour not found in EffectObject: {0}", effect.EffectPoolName); return null; }
        behaviour.Reset();
        behaviour.Play(actor, target, effect, null, args);
        return behaviour;
    }

	public void CallGloryDwarf(List<ActorBrain> reinforcements, Action<ActorBrain, DeathHandler> onDeathCallback)
	{
		var tracker = new ReinforcementsCallingTracker();
		// Starts a single "dwarfGlory1" spawn after five seconds, with no threat and no throttle;
		// its tracker is not placed in _trackerQueue, so it does not wait behind queued waves.
		StartCoroutine(_callForEnemy(new Reinforcement() { Name = "dwarfGlory1" }, null, tracker, 1, 5f, reinforcements, onDeathCallback));
	}

    /// <summary>
    /// Follows the same pooled path as EffectTriggered but passes an explicit world position to
    /// Play.
    /// </summary>
    public EffectBehaviour EffectTriggeredAtPosition(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3 position, EffectArgs args = null)
    {
        var newEffectObject = GameObjectPool.I.GetObjectForType(effect.EffectPoolName, false);
        if (newEffectObject == null) { Debug.LogErrorFormat("EffectObject for triggering: {0} was null", effect.EffectPoolName); return null; }
        var behaviour = newEffectObject.GetComponent<EffectBehaviour>();
        behaviour.Reset();
        behaviour.Play(actor, target, effect, position, args);
        return behaviour;
    }

    public SkillRune ApplyRandomEnemyRune(ActorBrain actor)
    {
        return SkillRunesManager.ApplyRandomRuneToActor(actor, SkillRunesManager.EnemiesSkillsCollection);
    }

    /// <summary>
    /// Takes the effect from the pool the same way, then plays it globally with no actor or target.
    /// </summary>
    public EffectBehaviour GlobalEffectTriggered(EffectDefinition effect)
    {
        var newEffectObject = GameObjectPool.I.GetObjectForType(effect.EffectPoolName, false);
        if (newEffectObject == null) { Debug.LogErrorFormat("EffectObject for triggering: {0} was null", effect.EffectPoolName); return null; }
        var behaviour = newEffectObject.GetComponent<EffectBehaviour>();
        behaviour.Reset();
        behaviour.PlayGlobal(effect);
        return behaviour;
    }

    /// <summary>
    /// Clears the glory cache before recomputing it so the total reflects the level just finished,
    /// then plays each level-finished effect at the horizontal middle of the current module, with
    /// the evil environment as the acting brain; for a module at x 40 with length 20 the effects
    /// play at x 50, with y and z at zero.
    /// </summary>
    internal void PlayLevelFinishedEffect()
    {
        _totalCollectedGlory = -1;
        _totalCollectedGlory = GetTotalCollectedGlory();

        Vector3 position = new Vector3(Level.CurrentModule.transform.position.x + Level.CurrentModule.Length * 0.5f, 0f, 0f);

        foreach (var effect in LevelFinishedEffects)
        {
            EffectTriggeredAtPosition(GetEvilEnvironment<ActorBrain>(), null, effect.Effect, position);
        }
    }

    /// <summary>
    /// Takes a pooled effect the same way and plays it on the given player.
    /// </summary>
    public EffectBehaviour PlayerEffectApplied(EffectDefinition effect, VikingPlayer player)
    {
        var newEffectObject = GameObjectPool.I.GetObjectForType(effect.EffectPoolName, false);
        if (newEffectObject == null) { Debug.LogErrorFormat("EffectObject for triggering: {0} was null", effect.EffectPoolName); return null; }
        var behaviour = newEffectObject.GetComponent<EffectBehaviour>();
        behaviour.Reset();
        behaviour.PlayOnPlayer(effect, player);
        return behaviour;
    }

    // create singleton
    void Awake()
    {
        // A second instance only logs an error; the newest instance still takes over I.
        if (I != null)
        {
            Debug.LogError("More than one GameGod instance.");
        }
        I = this;

        CleanUpQueue.Init();
        CleanUpQueueProjectiles.Init();

        Ground = GetComponent<Ground>();

        PollManager = new PollManager();

        // Reads the BalancingData assigned in the inspector, since the difficulty match below runs
        // afterwards.
        TripComboMovement = new TripComboMovement(BalancingData.TripDuration);

        GameDirector = new GameDirector();
        GameDirector.Init();

        // Matches each balancing data's difficulty name against the current profile; the loop does
        // not stop at the first hit.
        for (int i = 0; i < availableBalancingDatas.Length; i++)
        {
            if (availableBalancingDatas[i].difficultyName == GameProfileManager.Instance.gameProfile.difficultyLevel)
            {
                BalancingData = availableBalancingDatas[i];
            }
        }
    }

    void Start()
    {
        // Runs in Start rather than Awake so Level and the other scene objects have finished their
        // own Awake before the subscription.
        I.Level.ModuleChanged.Add(OnModuleChanged);

        PollManager.Init(Ground.GetTransformedZRange());

        // order enemies
        KillOrderEnemies.Init(cameraScript.I.GetAllEnemies);
        KillOrderEnemies.TriggerUpdate();

        if (I.CardManager != null)
        {
            // Card restoration is delayed by a coroutine and only runs when a CardManager is
            // assigned.
            StartCoroutine(UnlockPreviousCards());
        }

        // Lets the profile manager ask for the active cards when it saves; OnDestroy removes this
        // hook again.
        GameProfileManager.Instance.SerializeCardsRequest.Add(SerializeCards);
    }

    /// <summary>
    /// Overwrites the profile's unlockedCards with the names of the currently active cards, so
    /// cards that are no longer active drop out of the saved list; nothing changes when no
    /// CardManager is assigned.
    /// </summary>
    public void SerializeCards()
    {
        if (I.CardManager != null)
        {
            List<string> activeCardsDefinitions = new List<string>();
            List<Card> activeCards = I.CardManager.CardsActive;
            for (var i = 0; i < activeCards.Count; i++)
            {
                activeCardsDefinitions.Add(activeCards[i].CardDefinition.Name);
            }

            GameProfileManager.Instance.gameProfile.unlockedCards = activeCardsDefinitions.ToArray();
        }
    }

    IEnumerator UnlockPreviousCards()
    {
        // Waits one second before unlocking; a null saved array means there is nothing to restore.
        yield return new WaitForSeconds(1);

        string[] cardNames = GameProfileManager.Instance.gameProfile.unlockedCards;
        if (cardNames == null)
        {
            yield break;
        }

        for (int i = 0; i < cardNames.Length; i++)
        {
            this.CardManager.CardUnlockImmediate(cardNames[i]);
        }
    }

    void OnModuleChanged(Level level, ModuleChangedArgs args)
    {
        // After a module change the kill order refresh is pushed 28 frames ahead through the
        // Update countdown.
        _triggerKillOrderUpdateNextFrame = 28;
    }

    public VikingDefinition GetRandomViking()
    {
        return ClanManager.Instance.GetRandomViking();
    }

    /// <summary>
    /// Deals out clan viking types without repeats until each has been used once. It gathers the
    /// distinct types in the clan, clears the used list once it is as long as that set, removes the
    /// used types and picks randomly among the rest. With archer, warrior and berserk, the first
    /// three calls return each type once in random order and the fourth call starts a new round.
    /// The definition is always requested as male.
    /// </summary>
    public VikingDefinition GetNextViking()
    {
        HashSet<VikingTypes> types = new HashSet<VikingTypes>();
        List<VikingDefinition> vikings = ClanManager.Instance.GetClanVikings();

        for (int vikingIndex = 0; vikingIndex < vikings.Count; vikingIndex++)
        {
            types.Add(vikings[vikingIndex].Type);
        }

        if (this.usedVikings.Count == types.Count)
        {
            this.usedVikings.Clear();
        }

        for (int typeIndex = 0; typeIndex < this.usedVikings.Count; typeIndex++)
        {
            types.Remove(this.usedVikings[typeIndex]);
        }

        VikingTypes type = types.PickRandom();
        this.usedVikings.Add(type);

        return ClanManager.Instance.GetSpecificViking(type, VikingSex.male);
    }

    public VikingDefinition GetSpecificViking(VikingTypes type, VikingSex sex)
    {
        return ClanManager.Instance.GetSpecificViking(type, sex);

    }

    public VikingDefinition GetRandomViking(VikingTypes except)
    {
        return ClanManager.Instance.GetRandomViking(except);
    }

    public void LoadRunes()
    {
        // Raises the global flag before loading the upgrade screen through the loading scene.
        Global.runesLoadingStarted = true;
        GameGlobals.CustomSceneManager.LoadWithLoading("UpgradeScreen", true);
    }

    void Update()
    {
        // Poll timers advance by the frame time on each frame.
        PollManager.Update(Time.deltaTime);

        if (_triggerKillOrderUpdateNextFrame > 0)
        {
            _triggerKillOrderUpdateNextFrame--;
            if (_triggerKillOrderUpdateNextFrame <= 0)
            {
                KillOrderEnemies.TriggerUpdate();
            }
        }

        // While the kill order has no current target and no refresh is pending, a refresh is
        // scheduled 10 frames ahead, so with no enemies present the kill order is rebuilt every 10
        // frames.
        if (KillOrderEnemies.Current == null && _triggerKillOrderUpdateNextFrame <= 0)
        {
            _triggerKillOrderUpdateNextFrame = 10;
        }
    }

    /// <summary>
    /// Builds an exclusive poll of three viking choices, each with a random hair color from the
    /// global list, starts it and shows it through PollUI; the decision handler is attached for one
    /// call only.
    /// </summary>
    public void StartVikingPoll()
    {
        Poll poll = new Poll(PollMode.Exclusive);

        PollResult archer = new PollResultViking()
        {
            VikingType = "archer",
            HairColor = Global.hairColors.PickRandom()
        };

        PollResult soldier = new PollResultViking()
        {
            VikingType = "warrior",
            HairColor = Global.hairColors.PickRandom()
        };

        PollResult raider = new PollResultViking()
        {
            VikingType = "berserk",
            HairColor = Global.hairColors.PickRandom()
        };

        PollChoice choice1 = new PollChoice(10, archer);
        PollChoice choice2 = new PollChoice(10, soldier);
        PollChoice choice3 = new PollChoice(10, raider);

        poll.AddChoice(choice1);
        poll.AddChoice(choice2);
        poll.AddChoice(choice3);

        poll.Decided.AddOneTime(VikingPollFinished);

        PollManager.StartPoll(poll);


        PollUI.Bind(poll);
        PollUI.Show();
    }

    void VikingPollFinished(Poll poll, PollChoice choice)
    {
        // The chosen result applies itself, with this GameGod passed as its context.
        choice.Result.ApplyResult(this);
    }

    /// <summary>
    /// The spawned viking arrives through the container once the spawner's coroutine ends; this
    /// overload passes a position and no spawn side, and logs and stops when no VikingSpawner is
    /// assigned.
    /// </summary>
    public IEnumerator SpawnViking(SimpleContainer<PossessableActorBrain> viking, VikingTypes type, VikingSex sex, Color hairColor, Vector3? position = null)
    {
        if (VikingSpawner == null)
        {
            Debug.LogErrorFormat("Gamegod.SpawnViking: VikingSpawner is null.");
            yield break;
        }

        yield return StartCoroutine(VikingSpawner.RequestSpawn(viking, type, sex, hairColor, position, null, true));
    }

    /// <summary>
    /// Uses a spawn side instead of a position; the remaining arguments differ from the position
    /// overload only in the last flag.
    /// </summary>
    public IEnumerator SpawnViking(SimpleContainer<PossessableActorBrain> viking, VikingTypes type, VikingSex sex, Color hairColor, SpawnSide side)
    {
        if (VikingSpawner == null)
        {
            Debug.LogErrorFormat("Gamegod.SpawnViking: VikingSpawner is null.");
            yield break;
        }

        yield return StartCoroutine(VikingSpawner.RequestSpawn(viking, type, sex, hairColor, null, side, false));
    }

    /// <summary>
    /// Spawns without waiting: the container is not returned, so the caller never sees the spawned
    /// object.
    /// </summary>
    public void SpawnEnemy(string enemyType)
    {
        SimpleContainer<GameObject> container = new SimpleContainer<GameObject>();
        StartCoroutine(EnemySpawner.RequestSpawn(container, enemyType, false));
    }

    /// <summary>
    /// Waits for the spawner's coroutine, so the container holds the result once this coroutine
    /// ends.
    /// </summary>
    public IEnumerator SpawnEnemy(SimpleContainer<GameObject> enemy, string enemyType, SpawnSide side)
    {
        yield return StartCoroutine(EnemySpawner.RequestSpawn(enemy, enemyType, false, side));
    }
	
	/// <summary>
	/// Returns the tracker at once while the wave runs in the background; the distributing
	/// coroutine is added to the tracker so StopCoroutines can cancel it along with the spawns it
	/// starts.
	/// </summary>
	public ReinforcementsCallingTracker CallForReinforcmentsDistributed(ReinforcementData reinforcementData, ActorBrain threat, List<ActorBrain> reinforcements = null, Action<ActorBrain, DeathHandler> onDeathCallback = null, Func<bool> throttle = null)
	{
		var tracker = new ReinforcementsCallingTracker();
		tracker.Coroutines.Add(StartCoroutine(_callForReinforcmentsDistributed(reinforcementData, threat, tracker, reinforcements, onDeathCallback, throttle)));
		return tracker;
	}

	/// <summary>
	/// Spawns count enemies of one reinforcement entry. After the initial delay, each unit waits a
	/// frame and any throttle, stops the whole tracker if the summary screen is up, staggers units
	/// by a random 0.1 to 0.8 seconds when more than one is requested, then spawns and wires up the
	/// new actor.
	/// </summary>
	private IEnumerator _callForEnemy(Reinforcement reinforcment, ActorBrain threat, ReinforcementsCallingTracker tracker, int count, float delay, List<ActorBrain> reinforcements = null, Action<ActorBrain, DeathHandler> onDeathCallback = null, Func<bool> throttle = null)
	{
		if (reinforcment == null)
		{
			Debug.LogErrorFormat("GameGod._callForEnemy reinforcment is null");
			yield break;
		}
		if (delay > 0)
		{
            // The wait object comes from a pool and goes back once the wait is over.
            var w = WaitForSecondsPool.New(delay);
            yield return w;
            WaitForSecondsPool.Store(w, delay);
		}

		string enemyName = reinforcment.Name;
		for (int i = 0; i < count; i++)
		{
			yield return null;

			if (throttle != null)
			{
                while (throttle())
				{
					yield return null;
				}
			}

            // A shown summary stops every coroutine in the tracker, this one included.
            if (GameStateWatchman.Instance.SummaryShown)
            {
                tracker.IsFinished = true;
                tracker.StopCoroutines();
                yield break;
            }

			// Swarm entries do not touch AboutToSummon; other entries count a unit as pending from
			// here until it is fully wired up below.
			if (!reinforcment.Swarm && tracker != null)
			{
				tracker.AboutToSummon++;
            }

            if (count > 1)
            {
                float waitTime = UnityEngine.Random.Range(0.1f, 0.8f);
                var w = WaitForSecondsPool.New(waitTime);
                yield return w;
                WaitForSecondsPool.Store(w, waitTime);
            }

			GameObject go = null;
		    SimpleContainer<GameObject> container = new SimpleContainer<GameObject>();
			yield return StartCoroutine(SpawnEnemy(container, enemyName, reinforcment.SpawnSide));

		    go = container.Value;

			if (go == null)
			{
				Debug.LogErrorFormat("CallForReinforcments reinforcment: {0} was null. Check if spawner has required object added.", reinforcment.Name);
				yield break;
			}

		    var actor = go.GetComponent<ActorBrain>();
		    // New enemies always enter in the RunIn state.
		    actor.SetAndInitStateType(BehaviorStateType.RunIn);

	        if (BerserkDirector.Exist)
	        {
	            var berserkDirector = BerserkDirector.I;
	            
                // Enemies spawned while berserk mode is active receive the berserk event straight
                // away.
                if (berserkDirector.BerserkModeActivated)
	            {
	                berserkDirector.ApplyEventToEnemy(actor);
	            }
	        }

		    if (actor == null)
			{
				Debug.LogErrorFormat("CallForReinforcments reinforcment: {0} actor was null. Check if the object is an actor.", reinforcment.Name);
				yield break;
			}
			if (reinforcements != null)
			{
				reinforcements.Add(actor);
			}

			if (threat != null)
			{
                actor.DelayedSetThreat(threat);
			}

			if (onDeathCallback != null)
			{
				actor.Died.AddOneTime(onDeathCallback);
			}

            actor.DelayedHintSpecial(reinforcment.SpecialType, true);

			if (!reinforcment.Swarm && tracker != null)
			{
				tracker.AboutToSummon--;
			}
		}
	}

	/// <summary>
	/// Spawns count vikings after the delay, either random clan vikings or a fixed type and sex,
	/// each with a random hair color; every one is set to RunIn, gets the one-time death callback
	/// and is added to the caller's list.
	/// </summary>
	private IEnumerator _callForViking(VikingReinforcement reinforcement, int count, float delay, List<ActorBrain> reinforcements = null, Action<ActorBrain, DeathHandler> onDeathCallback = null)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		for (int i = 0; i < count; i++)
		{
            ActorBrain actor = null;
		    yield return null;
			if (reinforcement.RandomViking)
			{
				var v = GetRandomViking();
				var hair = Global.hairColors.PickRandom();

			    var container = new SimpleContainer<PossessableActorBrain>();
				yield return StartCoroutine(SpawnViking(container, v.Type, v.Sex, hair, reinforcement.SpawnSide));
			    actor = container.Value;
			}
			else
			{
                var container = new SimpleContainer<PossessableActorBrain>();
                yield return StartCoroutine(SpawnViking(container, reinforcement.Type, reinforcement.Sex, Global.hairColors.PickRandom(), reinforcement.SpawnSide));
                actor = container.Value;
            }

			if (actor == null)
			{
				Debug.LogErrorFormat("CallForReinforcments Viking reinforcement: {0} was null. Check if spawner has required object added.", reinforcement.Type);
				yield break;
			}

			if (onDeathCallback != null)
			{
				actor.Died.AddOneTime(onDeathCallback);
			}
			actor.SetAndInitStateType(BehaviorStateType.RunIn);
			if (reinforcements != null)
			{
				reinforcements.Add(actor);
			}
		}
	}

	/// <summary>
	/// Runs one wave. It enqueues its tracker and waits each frame until the tracker is at the head
	/// of _trackerQueue, then starts one spawn coroutine per enemy entry and per viking entry, one
	/// frame apart, and waits for the entry with the largest delay. It then dequeues its tracker so
	/// the next waiting wave can proceed.
	/// </summary>
	IEnumerator _callForReinforcmentsDistributed(ReinforcementData reinforcementData, ActorBrain threat, ReinforcementsCallingTracker tracker, List<ActorBrain> reinforcements = null, Action<ActorBrain, DeathHandler> onDeathCallback = null, Func<bool> throttle = null)
	{
		_trackerQueue.Enqueue(tracker);
		tracker.IsFinished = false;
		while (_trackerQueue.Count > 0 && _trackerQueue.Peek() != tracker)
		{
			yield return null;
		}

		// The queue can only be empty here if another wave cleared it when the summary screen
		// appeared, so this wave ends without spawning.
		if (_trackerQueue.Count == 0)
		{
			yield break;
		}

		// Drops the coroutines left from the previous wave so the maximum below covers only this
		// wave.
		queue.Clear();

        // maybe we added tracker after loc change
		yield return null;

        if (GameStateWatchman.Instance.SummaryShown)
        {
            tracker.IsFinished = true;
            tracker.StopCoroutines();
            _trackerQueue.Clear();
            yield break;
        }

		// precalculation
		if (reinforcements != null)
		{
			// The caller's list is emptied so it ends up holding only this wave's actors.
			reinforcements.Clear();
		}

		var reinforcments = reinforcementData.Reinforcments;
		for (int i = 0; i < reinforcments.Count; i++)
		{
		    float timeSpentThrottled = 0;
            if (throttle != null)
            {
                while (throttle())
                {
                    yield return null;
                    // hack for others waiting for throttling
	                timeSpentThrottled += Time.deltaTime;
                }
            }

            if (GameStateWatchman.Instance.SummaryShown)
            {
                tracker.IsFinished = true;
                tracker.StopCoroutines();
                _trackerQueue.Clear();
                yield break;
            }

			var reinforcment = reinforcments[i];
			// The entry computes its own count from the number of viking players and the
			// difficulty's encounter multiplier.
			var count = reinforcment.TotalCount(GameplayPlayersManager.Instance.VikingPlayers.Count, BalancingData.EncounterCountMultiplier);

			var delay = reinforcment.Delay;
		    delay = Mathf.Max(0, delay - timeSpentThrottled);
			var co = StartCoroutine(_callForEnemy(reinforcment, threat, tracker, count, delay, reinforcements, onDeathCallback, throttle));
			// Each coroutine is keyed by its delay so the max-queue can hand back the
			// longest-delayed entry.
			queue.Enqueue(co, delay);
			tracker.Coroutines.Add(co);

			yield return null;
		}

		var vikingList = reinforcementData.Vikings;
		for (int i = 0; i < vikingList.Count; i++)
		{
			var reinforcement = vikingList[i];
			// The count grows with players: Count 1 plus CountPerPlayer 2 with 3 players gives 7
			// vikings.
			var count = reinforcement.Count + reinforcement.CountPerPlayer * GameplayPlayersManager.Instance.VikingPlayers.Count;
			var delay = (float)reinforcement.Delay;
			var co = StartCoroutine(_callForViking(reinforcement, count, delay, reinforcements, onDeathCallback));
			queue.Enqueue(co, delay);
			tracker.Coroutines.Add(co);
			yield return null;
		}

		// Dequeue returns the coroutine with the largest delay; yielding it waits until that
		// entry's coroutine ends, which need not be the last entry of the wave to finish.
		var maxDelay = queue.Dequeue();

		yield return maxDelay;

		// The head is checked again because another wave may have changed the queue while this one
		// waited.
		if (_trackerQueue.Peek() != tracker)
		{
			Debug.LogErrorFormat("GameGod._callForReinforcmentsDistributed(...) trackers mismatch in the queue.");

			tracker.IsFinished = true;
			tracker.Coroutines.Clear();
			yield break;
		}
		// Removing the tracker here is what releases the next wave waiting in the loop at the top.
		_trackerQueue.Dequeue();

		tracker.IsFinished = true;
		tracker.Coroutines.Clear();
	}

    public float GetHeatVibrationForce(float heat)
    {
        // The heat value is mapped through the formula's vibration curve.
        return HeatVibrationFormula.VibrationCurve.GetValue(heat);
    }

    public void EnqueueForCleanUp(ActorBrain actor)
    {
        CleanUpQueue.Enqueue(actor);
    }

    public void EnqueueForCleanUp(pociskBrain projectile)
    {
        CleanUpQueueProjectiles.Enqueue(projectile);
    }

    void OnDestroy()
    {
        // Only this instance clears I, so a duplicate being destroyed leaves the active singleton
        // in place.
        if (I == this)
        {
            I = null;
        }

	    if (GameProfileManager.Instance != null)
	    {
            GameProfileManager.Instance.SerializeCardsRequest.Remove(SerializeCards);
	    }

        // Stops pending spawns and card restoration before the shared collections are emptied.
        StopAllCoroutines();
        StatEffectManager.Clear();
        KillOrderEnemies.CleanUp();
        CleanUpQueue.CleanUp();
        CleanUpQueueProjectiles.CleanUp();
        LivingFollowers.Clear();
    }

    /// <summary>
    /// Picks the stat set for the actor's type and applies it; Unique, Special and Artificial
    /// actors share the Destructibles set. An unknown type logs an error and leaves the stats
    /// unchanged, and nothing happens when no balancing data is present.
    /// </summary>
    public void BalanceStats(ActorBrain actor)
    {
        StatSet statSet = null;


        if (BalancingData == null)
        {
            return;
        }

        switch (actor.ActorType)
        {
            case ActorType.Enemy:
            {
                statSet = BalancingData.Enemies;
                break;
            }
            case ActorType.Valkyrie:
            {
                statSet = BalancingData.Valkyries;
                break;
            }
            case ActorType.Viking:
            {
                statSet = BalancingData.Vikings;
                break;
            }
            case ActorType.Destructible:
            {
                statSet = BalancingData.Destructibles;
                break;
            }
            case ActorType.Unique:
            {
                statSet = BalancingData.Destructibles;
                break;
            }
            case ActorType.Special:
            {
                statSet = BalancingData.Destructibles;
                break;
            }
            case ActorType.Artificial:
            {
                statSet = BalancingData.Destructibles;
                break;
            }
            case ActorType.Follower:
            {
                statSet = BalancingData.Followers;
                break;
            }
            default:
            {
                Debug.LogErrorFormat("No ActorType set for: {0}. Please use more specific brain (EnemyBrain, DestructibleBrain, etc.", actor.gameObject.name);
                return;
            }
        }

        BalanceStats(actor, statSet);


    }

    /// <summary>
    /// Multiplies each stat by its factor and rounds up, so atk 10 with a factor of 1.25 becomes
    /// 13; points change only for actors with a LifeBrain. Every call multiplies the current values
    /// again, so applying it twice compounds the factors.
    /// </summary>
    public void BalanceStats(ActorBrain actor, StatSet statSet)
    {
        if (actor.LifeBrain != null)
        {
            actor.points = (int)Mathf.Ceil(actor.points * statSet.Points);
        }
        actor.atk = (int)Mathf.Ceil(actor.atk * statSet.Atk);
        actor.def = (int)Mathf.Ceil(actor.def * statSet.Def);
        actor.hp = (int)Mathf.Ceil(actor.hp * statSet.Hp);
        actor.spirit = (int)Mathf.Ceil(actor.spirit * statSet.Spirit);

    }

    /// <summary>
    /// Returns a random color drawn inside the hue, saturation and brightness ranges of the first
    /// entry matching the color type, or black when no entry matches.
    /// </summary>
    public Color GetBeardColor(PlayerColorType colorType)
    {
        VikingColorHSV vc;
        for (var i = 0; i < vikingBeardColors.Length; i++)
        {
            vc = vikingBeardColors[i];

            if (vc.type == colorType)
            {
                return Random.ColorHSV(vc.H.Min, vc.H.Max, vc.S.Min, vc.S.Max, vc.B.Min, vc.B.Max);
            }
        }

        return Color.black;
    }
}
