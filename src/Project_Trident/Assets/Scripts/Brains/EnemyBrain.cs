/*
 * Drives a pooled enemy actor. On every start or enable it restores its base cooldown and
 * attack-reset flag, scales hp, attack and points by effect tags and player count, clears any
 * special status left from a previous use, and re-hooks its death and damage handlers. Damage,
 * deaths and threat deaths spread aggro through PullFriends to enemies near both the victim and
 * the attacker, while UpdateThreatEngine weighs valkyries, vikings and followers before the threat
 * table update. Champion and unique promotion stacks balancing, random runes, a highlight and a
 * shorter cooldown. On death, specials drop items, and cleanup blinks the mesh before queueing the
 * actor for the pool.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine;
using UnityEngine;

public class EnemyBrain : PossessableActorBrain
{
    public bool CanBeSpecial = true;
    [HideInInspector]
    public List<Sprite> specialSkillsIcons = new List<Sprite>();

    /// <summary>
    /// Raised after a promotion adds its runes and after CleanUpSpecial returns the enemy to
    /// Normal; listeners are dropped in OnDestroy.
    /// </summary>
    public GenericEvent<EnemyBrain> SpecialTypeChanged = new GenericEvent<EnemyBrain>();

    /// <summary>
    /// Seconds since the last successful Attack. CanAttack needs it to reach attackCooldown, and it
    /// stops growing once past the cooldown, so starting it at the cooldown lets a fresh enemy
    /// attack at once.
    /// </summary>
    protected float timeOutCounter;
    /// <summary>
    /// Inspector values captured in Awake, so each reuse from the pool can undo what MakeSpecial
    /// changed.
    /// </summary>
    private bool    _baseCanMyAttacksBeReset;
    protected float _baseAttackCooldown;

    /// <summary>
    /// Health-check events still able to pay out points; only created for enemies that demand a
    /// boss health bar, and each event is removed after paying once.
    /// </summary>
    protected HashSet<ActorEvents> _healthMilestones;

    /// <summary>
    /// Reused buffer for GetClosestEnemies, so PullFriends does not allocate on every call.
    /// </summary>
    private List<ActorBrain> _pullFriends = new List<ActorBrain>(6);

    /// <summary>
    /// Countdown to the next off-grid check; it starts at zero, so the first check runs on the
    /// first stationary off-grid frame.
    /// </summary>
    private float _offGridCheck;
    private float CheckEveryXSecondsGrid   = 3f;
    /// <summary>
    /// Failed checks still allowed; reset to 5 whenever the enemy is back on the grid or free to
    /// move.
    /// </summary>
    private int   _gridChecksBeforeDisable = 5;

    protected MaterialOverrideEffect _championHiglight;
    public    Material               ChampionHighlightMaterial;

    protected MaterialOverrideEffect _uniqueHighlight;
    public    Material               UniqueHighlightMaterial;

    /// <summary>
    /// Normal unless MakeChampion or MakeUnique ran; both promotions and both hint methods refuse
    /// to act when it is anything else.
    /// </summary>
    private SpecialType _isSpecial;

    protected List<SkillRune> Skills;

    public override bool IsMovingFast { get { return false; } }

    protected override void Awake()
    {
        base.Awake();
        _baseCanMyAttacksBeReset = CanMyAttacksBeReset;
        _baseAttackCooldown      = attackCooldown;
        ActorType                = ActorType.Enemy;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SpecialTypeChanged.Clear();
    }

    public override void OnTakenFromPool()
    {
        base.OnTakenFromPool();
        // Releases any pathfinding freeze before the enemy is reused.
        TryUnFreezePathfinding();
    }

    /// <summary>
    /// Destroys the object outright when no pool exists; otherwise detaches the death-animation
    /// handler from the current track 0 entry and leaves the cleanup queue so it is not processed
    /// again once pooled.
    /// </summary>
    public override void ReturnToPool()
    {
        // Unity's overloaded equality makes this true for an already destroyed component.
        if (this == null)
            return;
        if (GameObjectPool.I == null)
        {
            Destroy(gameObject);
            return;
        }

        TrackEntry animation = SpineSkeletonAnimation.state.GetCurrent(0);
        if (animation != null) animation.Complete -= OnDeathAnimationFinished;
        if (GameGod.I != null)
            GameGod.I.CleanUpQueue.Remove(this);

        GameObjectPool.I.PoolObject(ObjectPoolName, gameObject, this);
    }

    protected override void EnqueueForCleanup()
    {
        base.EnqueueForCleanup();
        StartCoroutine(DelayedEnqueueForCleanup());
    }

    /// <summary>
    /// Waits a frame, then toggles the mesh seven times at 0.1 s intervals, about 0.7 s of
    /// blinking; the odd count leaves the mesh in the opposite state from where it began. Each wait
    /// object is borrowed from and returned to its pool.
    /// </summary>
    private IEnumerator DelayedEnqueueForCleanup()
    {
        yield return null;
        if (vikingMesh != null)
        {
            for (int i = 0; i < 7; i++)
            {
                vikingMesh.enabled = !vikingMesh.enabled;
                var wait = WaitForSecondsPool.New(0.1f);
                yield return wait;
                WaitForSecondsPool.Store(wait, 0.1f);
            }
        }
        // The game god can go away during the blink, in which case nothing is enqueued.
        if (GameGod.I == null)
            yield break;
        GameGod.I.EnqueueForCleanUp(this);
    }


    /// <summary>
    /// Only acts with two or more players. Health grows linearly, attack grows with diminishing
    /// returns for two to four players and stays unchanged for any other count, and points use the
    /// data's multiplier. Example: three players, BonusHealthPerPlayer 0.5, BonusAtkPerPlayer 0.25,
    /// diminishing 0.5: hp 100 becomes 200 and atk 8 becomes 8 × 1.375 = 11.
    /// </summary>
    protected virtual void Balance()
    {
        //If it's time, scale enemies life up
        if (GameplayPlayersManager.Instance != null)
        {
            int num = GameplayPlayersManager.Instance.VikingPlayers.Count;
            BalancingData bd = GameGod.I.BalancingData;
            if (num > 1)
            {
                float hpMult = (1 + (num - 1) * bd.BonusHealthPerPlayer);
                hp = Mathf.CeilToInt(hp * hpMult);

                float atkMult = 1;
                if (bd.BonusAtkPerPlayer > 0)
                {
                    if (num == 2)
                    {
                        atkMult += bd.BonusAtkPerPlayer;
                    }
                    else if (num == 3)
                    {
                        atkMult += bd.BonusAtkPerPlayer;
                        atkMult += bd.BonusAtkPerPlayer * bd.BonusAtkPerPlayerDimnishingReturns;
                    }
                    else if (num == 4)
                    {
                        atkMult += bd.BonusAtkPerPlayer;
                        atkMult += bd.BonusAtkPerPlayer * bd.BonusAtkPerPlayerDimnishingReturns;
                        atkMult += bd.BonusAtkPerPlayer * bd.BonusAtkPerPlayerDimnishingReturns * bd.BonusAtkPerPlayerDimnishingReturns;
                    }
                    atk = Mathf.CeilToInt(atk * atkMult);
                }

                float pointsMult = bd.GetPointsMultiplier(num);
                points = Mathf.CeilToInt(points * pointsMult);

                // Called after scaling so the health stats pick up the new hp.
                ResetHealthStats();
            }
        }
    }

    protected override void OnStartAndEnable()
    {
        base.OnStartAndEnable();

        if (GameGod.I == null)
            return;

        timeOutCounter = attackCooldown;

        // Applied before Balance, so player-count multipliers stack on the boosted values, e.g. hp
        // 100 becomes 150 and then 300 with a ×2 player multiplier.
        if (GameGod.I.StatEffectManager.IsTagSet(this, EffectTags.Vixen_StrongerEnemies))
        {
            atk    = Mathf.CeilToInt(atk * 1.5f);
            hp     = Mathf.CeilToInt(hp * 1.5f);
            points = Mathf.CeilToInt(points * 2f);
        }
        Balance();
        //we do this here, because time froze, and actual numbers can be buffed by Vixen here
        CleanUpSpecial();

        // Undoes the cooldown and reset changes MakeSpecial made in a previous pooled life.
        CanMyAttacksBeReset = _baseCanMyAttacksBeReset;
        attackCooldown      = _baseAttackCooldown;

        // Removing first keeps repeated enables from registering a handler twice; death uses a
        // one-time subscription.
        LifeBrain.Died.Remove(OnDeath_Enemy);
        LifeBrain.Died.AddOneTime(OnDeath_Enemy);

        LifeBrain.Damaged.Remove(OnDamaged_Enemy);
        LifeBrain.Damaged.Add(OnDamaged_Enemy);

        LifeBrain.parrying = 0;

        if (LifeBrain.DemandBossHpBar)
        {
            // Copies the shared milestone set, so this enemy's payouts don't consume another
            // enemy's entries.
            _healthMilestones = new HashSet<ActorEvents>(ActorBrain._healthCheckEvents);
        }

        // Boss registration only happens once the level is loaded; a boss whose bar is shown by a
        // cutscene skips attaching here but is still registered with the director.
        if (GameGod.I.Level.IsLoaded)
        {
            if (LifeBrain.DemandBossHpBar)
            {
                if (!LifeBrain.WillActivateHpBarInCutscene)
                    GameGod.I.bossHpBar.AttachToBrain(this, StoryActorName);
                GameGod.I.GameDirector.RegisterBossEnemy(this);
            }
            else
            {
                if (_isSpecial == SpecialType.Normal)
                    return;
                GameGod.I.GameDirector.IamSpecial(this);
            }
        }
    }

    /// <summary>
    /// For boss-bar enemies each milestone event pays once: it drops a twentieth of the current
    /// points to the threat and deducts them, e.g. 400 points drops 20 and leaves 380; below 20
    /// points the integer division drops nothing.
    /// </summary>
    protected override void OnHealthCheckStep(ActorEvents e)
    {
        base.OnHealthCheckStep(e);

        if (LifeBrain != null && LifeBrain.DemandBossHpBar && _healthMilestones != null && _healthMilestones.Contains(e))
        {
            _healthMilestones.Remove(e);
            int number = points / 20;

            points -= number;
            LifeBrain.DropPoints(number, Threat);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// Does nothing for Normal enemies; otherwise cleans each rune, empties skills and icons and
    /// announces the return to Normal.
    /// </summary>
    private void CleanUpSpecial()
    {
        if (_isSpecial != SpecialType.Normal)
        {
            foreach (SkillRune r in Skills)
            {
                r.CleanUp();
            }
            Skills.Clear();
            _isSpecial = SpecialType.Normal;
            specialSkillsIcons.Clear();
            SpecialTypeChanged.Invoke(this);
        }
    }

    //inherited control stuff
    protected override void RegisterInCamera()
    {
        cameraScript.I.RegisterEnemy(this);
    }
    protected override void UnregisterFromCamera()
    {
        cameraScript.I.UnRegisterEnemy(this);
    }

    /// <summary>
    /// Hits from a missing or hiding source do not spread aggro.
    /// </summary>
    private void OnDamaged_Enemy(DamageHandler handler)
    {
        if (handler == null)
            return;
        
        if (handler.DamageSource == null)
            return;

        if (handler.DamageSource.IsHiding)
            return;

        PullFriends(handler.DamageSource);
    }

    /// <summary>
    /// Highlights are removed on every death, including disabling; item drops, the champion event
    /// and the recorder save need a real death of a special, and aggro spreads only when the death
    /// has a source.
    /// </summary>
    protected virtual void OnDeath_Enemy(DeathHandler handler)
    {
        LifeBrain.Damaged.Remove(OnDamaged_Enemy);

        this.EffectManager.Remove(_uniqueHighlight);
        this.EffectManager.Remove(_championHiglight);

        if (handler.ThroughDisabling)
            return;

        if (_isSpecial != SpecialType.Normal)
        {
            LifeBrain.DropChampionItems(this, _isSpecial);
            EventHub.Invoke(this, new ActorEventsArgs(ActorEvents.Death_Champion));
            if (RecorderAdder.Exist)
                RecorderAdder.I.Save();
        }

        if (handler.DamageSource == null)
            return;

        PullFriends(handler.DamageSource);
    }

    /// <summary>
    /// Adds one threat toward the attacker to every enemy within PullRadius of this enemy, then
    /// again to those within PullRadius of the attacker, so an enemy near both gains two.
    /// Possessable enemies without a controlling player cause no pull. The buffer is cleared before
    /// each query.
    /// </summary>
    public void PullFriends(ActorBrain threat)
    {
        if (Transform == null)
            return;

        if (threat == null)
            return;

        if (threat.Transform == null)
            return;
        
        if (threat.AffectedStats.CreatureType == CreatureType.PossessableEnemy && threat.Player == null)
            return;

        _pullFriends.Clear();
        if (cameraScript.I.GetClosestEnemies(Transform, GameGod.I.PullRadius, _pullFriends) > 0)
        {
            for (int i = 0; i < _pullFriends.Count; i++)
            {
                ActorBrain a = _pullFriends[i];
                a.AddThreat(threat, 1);
            }
        }

        _pullFriends.Clear();
        if (cameraScript.I.GetClosestEnemies(threat.Transform, GameGod.I.PullRadius, _pullFriends) > 0)
        {
            for (int i = 0; i < _pullFriends.Count; i++)
            {
                ActorBrain a = _pullFriends[i];
                a.AddThreat(threat, 1);
            }
        }
    }

    /// <summary>
    /// Deaths caused by disabling are ignored entirely, not even passed to the base. After the base
    /// handles the death, a threat that is still alive pulls nearby friends onto it.
    /// </summary>
    protected override void _threatDied(ActorBrain threat, DeathHandler handler)
    {
        if (handler.ThroughDisabling)
            return;

        base._threatDied(threat, handler);

        if (Threat != null && Threat.IsAlive())
        {
            PullFriends(Threat);
        }
    }

    protected override void BetterUpdate(bool isAlive, float deltaTime)
    {
        base.BetterUpdate(isAlive, deltaTime);

        if (!isAlive)
            return;

        if (AffectedStats.ActorState == ActorState.Attacking)
        {
            // Heat builds at EnemyHeatPerSecond scaled by frame time while attacking, and
            // CanCoolHimselfDown blocks cooling in that same state.
            AddHeat((GameGod.I.EnemyHeatPerSecond * Time.deltaTime), true);
        }

        GridCheck();

        // Stops accumulating once past the cooldown, which keeps the value bounded while idle.
        if (timeOutCounter <= attackCooldown)
        {
            timeOutCounter += Time.deltaTime;
        }
    }

    protected override void SetupStaminaMager()
    {
        StaminaManager = new DestructiblesStaminaManager();
    }
    /// <summary>
    /// Disables an enemy that stays stationary outside the playable band (visible, z between 0.5
    /// and 9, y between -0.15 and 1.5) in a module the player has entered. Checks run every 3
    /// seconds from a counter of 5; since the first runs at once, six failed checks in a row, about
    /// 15 seconds, disable it.
    /// </summary>
    private void GridCheck()
    {
        float z = Transform.position.z;
        float y = Transform.position.y;

        bool enemiesCanMove =
            GameGod.I.Level.CurrentModule.PlayerEnteredThisModule && 
            Transform.parent == null && Velocity.sqrMagnitude <= 0.01f;

        bool isStillOnGrid = IsVisible(-0.25f) && z > 0.5f && z < 9f && y > -0.15f && y < 1.5f;

        //Only count down while the enemy stands still off the grid in an entered module
        if (!enemiesCanMove || isStillOnGrid)
        {
            _gridChecksBeforeDisable = 5;
            return;
        }

        _offGridCheck -= Time.deltaTime;
        if (_offGridCheck <= 0)
        {
            _offGridCheck = CheckEveryXSecondsGrid;
            // The deciding check uses the camera boundaries rather than visibility with a margin.
            if (cameraScript.I.IsOutsideBoundaries(this) || z <= 0.5f || z >= 9f || y <= -0.15f || y >= 1.5f)
            {
                _gridChecksBeforeDisable--;
                if (_gridChecksBeforeDisable < 0)
                {
                    Debug.LogWarningFormat("Enemy is off grid for more than 15 seconds. Disabling: {0}", gameObject.name);
                    gameObject.SetActive(false);
                }
            }
            else
            {
                _gridChecksBeforeDisable = 5;
            }
        }
    }

    protected override bool CanCoolHimselfDown()
    {
        return ActorState != ActorState.Attacking;
    }

    /// <summary>
    /// Clears the current state, restores pathfinding and behavior trees, raises defence, plays the
    /// berserk animation on track 3 when one is set and idle on track 0, then stuns the walk state,
    /// drops control and starts SoothOutOfBerserk.
    /// </summary>
    protected override void GoBerserk()
    {
        _currentState = null;
        TryUnFreezePathfinding();
        EnableBehaviorTrees(1);
        DefendUp(true);
        if (!string.IsNullOrEmpty(GoIntoBerserkAnim))
            SpineSkeletonAnimation.state.SetAnimation(3, GoIntoBerserkAnim, false);
        SetWalkStateAnimation(0, IdleAnimation, false);
        _walkState = WalkState.Stunned;
        LoseControl();
        ActorState = ActorState.Ult_InTransit;
        base.StartCoroutine(SoothOutOfBerserk());
    }

    public SpecialType IsSpecial {get {return _isSpecial;}}

    /// <summary>
    /// Hints reach the director only for a Normal enemy and a non-Normal requested type.
    /// </summary>
    public override void HintSpecial(SpecialType specialType, bool force)
    {
        if (_isSpecial != SpecialType.Normal)
            return;
        if (specialType == SpecialType.Normal)
            return;
        GameGod.I.GameDirector.HintSpecial(this, specialType, force);
    }
    public override void DelayedHintSpecial(SpecialType specialType, bool force)
    {
        if (_isSpecial != SpecialType.Normal)
            return;
        if (specialType == SpecialType.Normal)
            return;
        StartCoroutine(_delayedHintSpecial(specialType, force));
    }
    /// <summary>
    /// Waits three frames before hinting; the guards were checked only at the time of the call.
    /// </summary>
    private IEnumerator _delayedHintSpecial(SpecialType specialType, bool force)
    {
        yield return null;
        yield return null;
        yield return null;
        GameGod.I.GameDirector.HintSpecial(this, specialType, force);
    }

    /// <summary>
    /// Promotion only starts from Normal. The highlight effect is created on first use and reused
    /// on later pooled lives; stats are balanced with champion data before health is reset and
    /// runes are added.
    /// </summary>
    public virtual void MakeChampion()
    {
        if (_isSpecial != SpecialType.Normal)
            return;
        _isSpecial = SpecialType.Champion;

        if (_championHiglight == null)
            _championHiglight = new MaterialOverrideEffect(ChampionHighlightMaterial, 72000);
        this.EffectManager.ApplyEffect(_championHiglight);

        GameGod.I.BalanceStats(this, GameGod.I.BalancingData.Champions);
        ResetHealthStats();
        MakeSpecial(GameGod.I.BalancingData.ChampionSkillsCount);
    }

    /// <summary>
    /// Same sequence as MakeChampion, using the unique material, balancing data and rune count.
    /// </summary>
    public virtual void MakeUnique()
    {
        if (_isSpecial != SpecialType.Normal)
            return;
        _isSpecial = SpecialType.Unique;

        if (_uniqueHighlight == null)
            _uniqueHighlight = new MaterialOverrideEffect(UniqueHighlightMaterial, 72000);
        this.EffectManager.ApplyEffect(_uniqueHighlight);

        GameGod.I.BalanceStats(this, GameGod.I.BalancingData.Uniques);
        ResetHealthStats();
        MakeSpecial(GameGod.I.BalancingData.UniquesSkillsCount);
    }

    /// <summary>
    /// Starts a fresh rune list, applies the given number of random runes with their icons,
    /// disables attack resets and cuts the cooldown to 90% of base, e.g. 2 s becomes 1.8 s.
    /// Listeners are notified before the cooldown changes.
    /// </summary>
    protected virtual void MakeSpecial(int howMuchSpecial)
    {
        Skills = new List<SkillRune>();
        for (int i = 0; i < howMuchSpecial; i++)
        {
            SkillRune rune;
            rune = GameGod.I.ApplyRandomEnemyRune(this);
            specialSkillsIcons.Add(rune.SkillDefinition.RuneIcon);
            Skills.Add(rune);
        }
        CanMyAttacksBeReset = false;
        SpecialTypeChanged.Invoke(this);

        attackCooldown = _baseAttackCooldown * 0.9f;
    }

    /// <summary>
    /// On top of the base, the nearest valkyrie gets 3 threat and the nearest visible follower 5.
    /// The nearest visible viking gets 1, plus another 1 that goes to the same viking if it has
    /// room for a flanker, or else to the nearest visible viking in flanking range. The table is
    /// only updated after all additions.
    /// </summary>
    protected override void UpdateThreatEngine()
    {
        base.UpdateThreatEngine();

        ActorBrain a = cameraScript.I.GetClosestValkyrieActor(Transform, ThreatRange);
        if (a != null)
        {
            AddThreat(a, 3);
        }

        //Viking threat check
        ActorBrain vikingTarget = cameraScript.I.GetClosestViking(Transform, ThreatRange);
        if (vikingTarget != null && vikingTarget.IsVisible())
        {
            AddThreat(vikingTarget, 1);

            // Check if this enemy has room to flank
            if (ActorSearch.HasRoomForFlanker(this, vikingTarget))
            {
                AddThreat(vikingTarget, 1); // Double threat
            }
            else
            {
                // Otherwise look for a viking in flanking range
                vikingTarget = cameraScript.I.GetClosestViking(Transform, ThreatRange, null, ActorSearchConditions.IsInFlankingRange);
                if (vikingTarget != null && vikingTarget.IsVisible())
                {
                    AddThreat(vikingTarget, 1);
                }
            }
        }
		
		//Follower threat check
        FollowerBrain followerTarget = cameraScript.I.GetClosestFollower(Transform, ThreatRange);
        if (followerTarget != null && followerTarget.IsVisible())
        {
            AddThreat(followerTarget, 5);
        }

        UpdateThreatFromTable();
    }

    public override bool Attack(Transform target)
    {
        if (base.Attack(target))
        {
            // Only a successful attack restarts the cooldown timer.
            timeOutCounter = 0;
            return true;
        }
        return false;
    }

    public override bool CanAttack()
    {
        return base.CanAttack() && timeOutCounter >= attackCooldown;
    }

    protected override void OnActorDeath(DeathHandler handler)
    {
        base.OnActorDeath(handler);
        // The camera may already be gone when the enemy dies, so it is checked first.
        if (cameraScript.I != null)
            cameraScript.I.UnRegisterEnemy(this);
    }

    public override void MakeShortImmortal()
    {
        //do nothing
    }
}
