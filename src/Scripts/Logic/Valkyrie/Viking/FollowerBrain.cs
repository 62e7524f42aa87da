/*
 * Drives a follower actor: it scales health by region, attacks on a cooldown timer, takes threat
 * from nearby enemies, and registers in the living followers list and with the camera. A victory
 * routine plays a Spine animation, then walks the follower off to the right of the screen while
 * moving the player's valkyrie along with it. Becoming a party member sets a flag that
 * BetterUpdate turns into a coroutine, which fires the possession effects and then kills the
 * follower. Cleanup blinks the mesh before destroying the object, and Serialize stores the
 * follower's level, health fraction and skin.
 */
using System.Collections;
using Apex.Steering;
using Apex.Steering.Components;
using Spine;
using Spine.Unity;
using UnityEngine;

public class FollowerBrain : PossessableActorBrain 
{
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string Victory;	
    /// <summary>
    /// Seconds since the last successful attack; CanAttack requires this value to reach
    /// attackCooldown.
    /// </summary>
    protected float timeOutCounter = 0f;	
    [UnityEngine.Serialization.FormerlySerializedAs("Effects")]
    public EffectDefinitionObject[] AttackEffects;
    public EffectDefinitionObject[] PossessionEffects;
    private Rigidbody _rigidbody;
    private ActorBrain Friend;

    /// <summary>
    /// Kept so OnDestroy can stop a running victory routine.
    /// </summary>
    private Coroutine _victoryAnimationRoutine;
    /// <summary>
    /// Set while the blink-and-destroy coroutine runs, so cleanup starts only once.
    /// </summary>
    private bool _cleaningUp = false;

    /// <summary>
    /// Set by MarkAsPartyMember and consumed on the next BetterUpdate while the follower is alive.
    /// </summary>
    private bool _markForDestruction = false;

    public FollowerBrain()
    {

    }

    /*----------*\
    |    INIT    |
    \*----------*/

    protected override void Awake()
    {
        base.Awake();
        _ragdollColliderLayer = 17;
        ActorType = ActorType.FOLLOWER;
    }

    public void PlayVictoryAnimation()
    {
        if(!string.IsNullOrEmpty(Victory))
        {
            // Nothing plays when no Victory animation is assigned.
            _victoryAnimationRoutine = StartCoroutine(VictoryAnimationRoutine());
        }
    }

    protected override void ResetStatsAndBalance()
    {
        base.ResetStatsAndBalance();

        // Without GameGod, the base stats are kept unscaled.
        if (GameGod.I == null)
            return;

        BalancingData data = GameGod.I.BalancingData;
        float healthScaling = data.GetFollowerHealthScaling(GameGod.I.Level.RegionName);	

        // Health is rounded up: hp 10 with a scaling of 1.25 gives 12.5, stored as 13.
        hp = Mathf.CeilToInt(hp * healthScaling);

        ResetHealthStats();
    }

    protected IEnumerator VictoryAnimationRoutine()
    {
        // A follower still in the rescue idle pose first stands up and gets 0.9 s for that
        // transition.
        if (SpineSkeletonAnimation.AnimationName == NeedRescueIdle)
        {
            TransitionToStandingPose(false);

            WaitForSeconds wait = WaitForSecondsPool.New(0.9f);
            yield return wait;
            // Each pooled wait is stored back under the same duration it was taken with.
            WaitForSecondsPool.Store(wait, 0.9f);
        }

        TrackEntry track = SpineSkeletonAnimation.state.SetAnimation(0, Victory, true);
        track.TimeScale = 1f;

        WaitForSeconds endOfLevelWait = WaitForSecondsPool.New(1.9f);
        yield return endOfLevelWait;
        WaitForSecondsPool.Store(endOfLevelWait, 1.9f);

        Locomotion.ResetWalkState();

        // A random delay of 0.1 to 0.5 s makes followers that start this routine together leave at
        // slightly different times.
        float waitTime = UnityEngine.Random.Range(0.1f, 0.5f);
        WaitForSeconds wait2 = WaitForSecondsPool.New(waitTime);
        yield return wait2;
        WaitForSecondsPool.Store(wait2, waitTime);

        if (Player != null)
        {
            Player.StopCameraFollowing();
        }       

        SteerableUnitComponent steerable = GetComponent<SteerableUnitComponent>();
        if (steerable != null)
        {
            steerable.enabled = true;
        }

        if (_unitFacade == null)
        {
            _unitFacade = this.GetUnitFacade();
        }        

        if (_unitFacade != null)
        {            
            _unitFacade.Resume();
            SeekOrder so = new SeekOrder();
            so.Initialize(this);
            // The target is 35 units to the right of the camera's x position, at the follower's
            // own z.
            so.Seek(new Vector3(GameGlobals.Global.ActualCameraPosition.x, 0f, 0f) + new Vector3(35f, 0f, 0f) + new Vector3(0f, 0f, Transform.position.z));

            // Steps the seek order once per frame for as long as IsVisible(2f) holds, moving the
            // player's valkyrie to follow this transform.
            while (IsVisible(2f))
            {
                so.Update();
                if (Player != null)
                {
                    Player.Valkyrie.MoveToFollow(Transform, FacingVector);
                }
                yield return null;
            }
        }
        else
        {
            Debug.LogErrorFormat("VikingBrain.VictoryAnimationRoutine() unitFacade is null and could not be found on actor: {0}", gameObject.name);
        }
    }

    public override bool CanAttack()
    {
        return base.CanAttack() && timeOutCounter >= attackCooldown;
    }

    protected override void EnqueueForCleanup()
    {
        if (_cleaningUp)
            return;

        _cleaningUp = true;

        base.EnqueueForCleanup();

        StartCoroutine(DelayedEnqueueForCleanup());
    }

    private IEnumerator DelayedEnqueueForCleanup()
    {
        // Waits one frame before the blinking starts.
        yield return null;

        if (vikingMesh != null)
        {
            // Seven toggles 0.25 s apart blink the mesh for 1.75 s; starting from enabled, the
            // mesh ends disabled.
            for (int i = 0; i < 7; i++)
            {
                vikingMesh.enabled = !vikingMesh.enabled;

                WaitForSeconds w = WaitForSecondsPool.New(0.25f);
                yield return w;
                WaitForSecondsPool.Store(w, 0.25f);
            }
        }

        _cleaningUp = false;

        Destroy(gameObject);
    }

    public MCStorage.StoredFollower Serialize()
    {
        // Unity's overloaded equality reports a destroyed object as null, so this check catches
        // calls on a destroyed follower.
        if (this == null)
        {
            Debug.LogError("Trying serialize follower where THIS is null");
            return MCStorage.StoredFollower.Empty;
        }
        if (LevelManager == null)
        {
            Debug.LogError("Trying serialize follower where LevelManager is null");
            return MCStorage.StoredFollower.Empty;
        }
        if (IsAlive() == false)
        {
            Debug.LogError("Trying serialize follower where IsAlive() is false");
            return MCStorage.StoredFollower.Empty;
        }

        Debug.Log("Serializing follower " + ObjectPoolName);

        MCStorage.StoredFollower follower = new MCStorage.StoredFollower();
        // Health is stored as a fraction: hp 30 of maxHp 40 gives 0.75.
        follower.SetStored(ObjectPoolName
                           , LevelManager.CurrentLevel
                           , (float)LifeBrain.hp / LifeBrain.maxHp
                           , SpineSkeletonAnimation.Skeleton.Skin.Name
                          );

        return follower;
    }

    public override void MarkAsPartyMember(Color? overwriteHair = null)
    {
        base.MarkAsPartyMember(overwriteHair);
        _markForDestruction = true;
    }

    protected override void Start()
    {
        base.Start();
        GameGod.I.LivingFollowers.Add(this);
    }

    public override bool Attack(Transform target)
    {
        if(base.Attack(target))
        {
			timeOutCounter = 0f;
            return true;
        }
        return false;
    }

    protected override void BetterUpdate(bool isAlive, float deltaTime)
    {
        base.BetterUpdate(isAlive, deltaTime);

        if (!isAlive)
            return;

        // The counter stops growing once it passes attackCooldown, and Attack resets it to 0 after
        // a successful attack.
        if (timeOutCounter <= attackCooldown)
            timeOutCounter += deltaTime;

        if(_markForDestruction)
        {
            _markForDestruction = false;
            StartCoroutine(MarkForDestruction());
        }
    }

    protected IEnumerator MarkForDestruction()
    {
        // Waits a frame, then fires each possession effect from this follower at the player's
        // valkyrie actor; two frames later the follower kills itself. Player must be set for this
        // routine.
        yield return null;

        if(PossessionEffects == null)
        {
            Debug.LogError($"FollowerBrain.MarkForDestruction PossessionEffects are null in {gameObject.name}");
            yield break;
        }

        foreach (EffectDefinitionObject effect in PossessionEffects)
        {
            EffectDefinition definition = effect.Effect;
            GameGod.I.EffectTriggered(this, Player.Valkyrie.Actor, definition, null);
        }

        yield return null;
        yield return null;

        OnSuicide();
    }

    /// <summary>
    /// An empty override with no base call, so tripping has no effect on followers.
    /// </summary>
    public override void TripBy(ActorBrain source)
    {
    }

    protected override void OnDestroy()
    {
        if(_victoryAnimationRoutine != null)
        {
            // Stops the victory routine before base teardown runs.
            StopCoroutine(_victoryAnimationRoutine);
            _victoryAnimationRoutine = null;
        }
        base.OnDestroy();
    }

    protected override void UpdateThreatEngine()
    {
        base.UpdateThreatEngine();

        // Adds one threat to the closest on-screen enemy within 30 units and one to the closest
        // enemy in that range regardless of screen; both can be the same enemy.
        EnemyBrain target = cameraScript.I.GetClosestEnemy(transform, 30f, null, ActorSearchConditions.OnScreen, true);
        if (target != null)
            AddThreat(target, 1, true);

        target = cameraScript.I.GetClosestEnemy(transform, 30f, null, ActorSearchConditions.None, true);
        if (target != null)
            AddThreat(target, 1, true);
    }

    protected override void OnActorDeath(DeathHandler handler)
    {
        base.OnActorDeath(handler);
        // Followers that die through disabling stay in LivingFollowers, while the camera
        // registration is dropped either way.
        if (!handler.ThroughDisabling && GameGod.I != null)
        {
            GameGod.I.LivingFollowers.Remove(this);
        }
        if(cameraScript.I != null)
        {
            cameraScript.I.UnRegisterFollower(this);
        }
    }

    protected override void OnStartAndEnable()
    {
        base.OnStartAndEnable();
        if(GameGod.I != null)
        {
            GameGod.I.LivingFollowers.Add(this);
        }
        else
        {
            Debug.LogError("GameGod is null while adding livingFollowers");
        }
    }


    protected override void RegisterInCamera()
    {
        cameraScript.I.RegisterFollower(this);
    }

    protected override void UnregisterFromCamera()
    {
        cameraScript.I.UnRegisterFollower(this);
    }
}
