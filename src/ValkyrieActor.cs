/*
 * Player-controlled Valkyrie body built on ActorBrain. Init binds it to a player and scales its
 * base stats from the player's profile and level. Several inherited hooks are overridden with
 * empty bodies. A victory request is remembered, so it still plays if the object was inactive when
 * asked. CleanUpEffects strips active effects, movement counters and stun or trip flags when the
 * Valkyrie takes on a Viking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Apex.Steering;
using MideRel;
using MCStorage;


public class ValkyrieActor : ActorBrain
{
    private bool _victoryAnimationRequested;
    
    public ValkyrieActor()
    {

    }
  
    public void Init(VikingPlayer player)
    {
        Player = player;
        _victoryAnimationRequested = false;
        SetBaseStats(player.PlayerProfile);
    }

    /// <summary>
    /// Each stat rises by ceil(stat × ratio). Level 5 gives a bonus of 50; with attack 20 and ratio
    /// 0.01, modAttack is 0.7, so atk 10 becomes 10 + ceil(7) = 17. Defence and spirit get no level
    /// bonus. The current values are raised, so each call scales them again. Current HP keeps its
    /// fraction: 50 of 100 with a new max of 150 becomes 75.
    /// </summary>
    protected override void SetBaseStats(PlayerProfile profile)
    {
        int playerLevel = profile.GetPlayerLevel();
        float bonus = playerLevel * 10f;
        
        float mod = GameGod.I.BalancingData.RunesStatBonusRatio;
        float healthMod = GameGod.I.BalancingData.RunesStatBonusRatioHealth;

        float modAttack = (profile.stats.attack + bonus) * mod;
        float modHp     = (profile.stats.hp + bonus) * healthMod;
        float modDef    = profile.stats.defence * mod;
        float modSpirit = profile.stats.spirit * mod;

        atk     = atk + Mathf.CeilToInt(atk * modAttack);
        def     = def + Mathf.CeilToInt(def * modDef);
        spirit  = spirit + Mathf.CeilToInt(spirit * modSpirit);
        hp      = hp + Mathf.CeilToInt(hp * modHp);
        stamina = stamina + profile.stats.stamina;
        StaminaManager.Init(stamina, GameGod.I.BaseStaminaRegenTime, this);
        if (LifeBrain != null)
        {
            float oldHP = LifeBrain.hp;
            float oldMaxHP = LifeBrain.maxHp;
            float hpRatio = oldHP / oldMaxHP;
            float newHP = hp * hpRatio;
            LifeBrain.hp = (int)newHP;
            LifeBrain.maxHp = hp;
            LifeBrain.def = def;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        ActorType = ActorType.Player;
    }

    protected override void Start()
    {
        base.Start();
        ActorState = ActorState.Friendly;
    }

    protected override void OnDisable()
    {

    }

    protected override void ResetParent()
    {

    }

    /// <summary>
    /// Camera following stops on death only when resurrection is off in the death match profile.
    /// </summary>
    protected override void OnActorDeath(DeathHandler handler)
    {
        base.OnActorDeath(handler);
        if (!GameProfileManager.Instance.gameProfile.deathMatchProfile.IsResurrectionOn && Player != null)
        {
            Player.StopCameraFollowing();
        }
    }

    protected override void EnqueueForCleanup()
    {

    }

    public override void TripBy(ActorBrain source)
    {

    }

    public override void PlayBlockedAnimation()
    {

    }

    public override void Stun(StunDuration duration)
    {
        base.Stun(duration);
    }

   
    protected override void OnStartAndEnable()
    {

    }
   
    /// <summary>
    /// The flag lets OnEnable start the routine later, because an inactive object can't run
    /// coroutines.
    /// </summary>
    public void PlayVictoryAnimation()
    {
        _victoryAnimationRequested = true;
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        StartCoroutine(VictoryAnimationRoutine());
    }

    public override void OnEnable()
    {
        base.OnEnable();
        if (_victoryAnimationRequested)
        {
            StartCoroutine(VictoryAnimationRoutine());
        }
    }

    /// <summary>
    /// After two seconds, re-enables steering, resets the walk state, stops camera following and
    /// loops the idle animation.
    /// </summary>
    protected IEnumerator VictoryAnimationRoutine()
    {
        yield return new WaitForSeconds(2.0f);
        SteerableUnitComponent steerable = GetComponent<SteerableUnitComponent>();
        if(steerable != null)
        {
            steerable.enabled = true;
        }
        if (Locomotion != null)
        {
            Locomotion.ResetWalkState();
        }
        if (Player != null)
        {
            Player.StopCameraFollowing();
        }
        SpineSkeletonAnimation.state.SetAnimation(0, IdleAnimation, true);
    }

    /// <summary>
    /// ActiveTimers is copied first because RemoveEffect changes that collection during the loop.
    /// Each stored counter gets Return before its reference or stack is cleared.
    /// </summary>
    internal void CleanUpEffects()
    {
        IEffectTimer[] activeTimers = this.ActiveTimers.ToArray();
        foreach (IEffectTimer t in activeTimers)
        {
            this.RemoveEffect(t.Effect);
        }

        _movementEffects.Clear();
        _currentAttackEntry = null;
        if (_stopMovementCounter != null)
        {
            _stopMovementCounter.Return();
            _stopMovementCounter = null;
        }
        if(_slowdownMovementCounter != null)
        {
            _slowdownMovementCounter.Return();
            _slowdownMovementCounter = null;
        }
        while (_movementEffectsCounters.Count > 0)
        {
            EffectCounter<Vector3> counter = _movementEffectsCounters.Pop();
            counter.Return();
        }

        _movementEffectsCounters.Clear();

        while (_lostControlEffectsCounters.Count > 0)
        {
            EffectCounter<Vector3> counter = _lostControlEffectsCounters.Pop();
            counter.Return();
        }
        _lostControlEffectsCounters.Clear();

        ResetLockFacing();//reset facing
        BreakDaze(); //reset daze
        IsStunned = false;
        IsStunnedThisFrame = false;
        IsTripped = false;
        IsTrippedThisFrame = false;
    }
}
