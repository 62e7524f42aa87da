/*
 * Moves a projectile with hand-rolled physics and turns its trigger contacts into damage, spawned
 * effects and lifecycle events. Shoot resets the per-shot state and sets the starting velocity.
 * FixedUpdate then applies gravity and quadratic drag on each physics step, and Update counts down
 * the collision delay and the lifetime. OnTriggerEnter sends each contact by layer to the terrain,
 * block or hitbox handler, and those handlers end the flight through DelayedDestroy or the cleanup
 * queue. Listeners on EventHub hear ShootStarted, the collisions, hits, DestroyRequested and
 * ShootEnded, so Init or Awake must create the hub before any of these fire.
 */
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Exposes its own EventHub, so spawners such as pociskBrainMultiple can watch a projectile until
/// it asks to be destroyed.
/// </summary>
public class pociskBrain : ResetableMonoBehviour, IHaveEventHub<pociskBrain, ProjectileEventsArgs, ProjectileEvents>
{

    /// <summary>
    /// Copied into every DmgInfo this projectile deals.
    /// </summary>
    public AdditionalEffects AdditionalEffects;

    /// <summary>
    /// Each effect is triggered once, with senderActor as source, at the contact position after y
    /// has been snapped to groundOffset.
    /// </summary>
    public EffectDefinitionObject[] EffectsOnGroundCollision;
    public EffectDefinitionObject[] EffectsOnBlocksCollision;

    /// <summary>
    /// When false, ReturnToPool destroys the GameObject instead of pooling it; the multiple
    /// spawners also read this on a prefab to choose between a pool fetch and Instantiate.
    /// </summary>
    public bool UsePooling = true;

    /// <summary>
    /// Added to velocity each physics step, scaled by the fixed delta times TimeScale.
    /// </summary>
    public Vector3 gravity;
    /// <summary>
    /// Quadratic drag: speed 10, drag .01 and dt .02 remove 100 * .01 * .02 = .02 units/s of speed
    /// in one step, along the direction of motion.
    /// </summary>
    public float drag = .01f;
    /// <summary>
    /// Read by the multiple spawners as the spawn offset from the parent, with x mirrored by the
    /// sender's facing.
    /// </summary>
    public Vector3 StartingOffset;
    public FloatOptionalRange ZDirectionValue = new FloatOptionalRange();
    /// <summary>
    /// Cast to float and used in place of the caller's strength whenever senderActor.Player is
    /// null.
    /// </summary>
    public FloatOptionalRange AIStrength = new FloatOptionalRange() { Value = 1f };
    /// <summary>
    /// When false, the projectile keeps moving after a hit and can damage further hitboxes.
    /// </summary>
    public bool DestroyOnActorImpact = true;

    /// <summary>
    /// Update counts down only while the countdown is above 0, so 0 also means never; a positive
    /// value also normalizes damage falloff.
    /// </summary>
    [Tooltip("Time after which the projectile will behave as if it hit something. Less than 0 means never.")]
    public float Lifetime = -1f;

    /// <summary>
    /// True makes the z rotation follow the angle of motion; false only flips 180 degrees about y
    /// when the sign of x velocity changes.
    /// </summary>
    public bool RotateToTrajectory = true;

    /// <summary>
    /// Seconds between a destroy request and DestroyRequested plus ReturnToPool; 0, or an inactive
    /// object, makes the destroy immediate.
    /// </summary>
    [FormerlySerializedAs("DelayDeleteOnImpact")]
    public float DelayDestroy;

    /// <summary>
    /// Seconds after Shoot during which OnTriggerEnter drops every contact; any positive value also
    /// skips the block overlap check in Shoot.
    /// </summary>
    public float CollisionDetectionDelay;

    /// <summary>
    /// Y value the projectile is snapped to on terrain or block contact.
    /// </summary>
    public float groundOffset = .1f;

    /// <summary>
    /// Used by the multiple spawners for both x and y of launch speed, with x signed by facing.
    /// </summary>
    public float ammoSpeed = 9f;
    /// <summary>
    /// Scales only the physics step, so it speeds or slows flight but not the lifetime or the
    /// collision delay, which use Time.deltaTime.
    /// </summary>
    public float TimeScale = 1;

    /// <summary>
    /// Per-axis velocity scale at strength 0, with MaxDirectionalScale at strength 1. Shoot lerps
    /// between them, so the default z of 0 zeroes z velocity.
    /// </summary>
    public Vector3 DirectionalScale = new Vector3(2f, .5f, 0);
    public Vector3 MaxDirectionalScale = new Vector3(2f, .5f, 0);

    /// <summary>
    /// Flat damage, used only when UseDmg is set; otherwise GetAtk supplies the damage.
    /// </summary>
    public int dmg = 10;

    /// <summary>
    /// True routes the impact through DelayedDestroy; false hands the projectile to
    /// EnqueueForCleanup.
    /// </summary>
    public bool DestroyOnGroundImpact;
    public bool DestroyOnBlockImpact;

    /// <summary>
    /// When set, damage is multiplied by FallofCurve at the time since the shot;
    /// LifetimeNormalizeFallof divides that time by Lifetime first.
    /// </summary>
    public bool UseFallof;
    public AnimationCurve FallofCurve;
    public bool LifetimeNormalizeFallof = true;
    /// <summary>
    /// Reset to 0 by Shoot; grows in Update only while moving.
    /// </summary>
    protected float _timeSinceShoot = 0f;

    protected float _lifeTimeCoundDown = 0;

    /// <summary>
    /// OnTriggerEnter ignores all contacts while this is null, so it must be set before the
    /// projectile can hit anything.
    /// </summary>
    [HideInInspector]
    public GameObject sender;


    private ActorBrain _senderActor;
    /// <summary>
    /// Hits on this actor are skipped just like hits on the sender.
    /// </summary>
    private ActorBrain _senderValkyrie;
    [HideInInspector]
    public ActorBrain senderActor
    {
        get { return _senderActor; }
        // Reads value.Player, so a null value throws.
        set 
        {
            _senderActor = value; 
            if (value.Player != null && value.Player.Valkyrie != null)
            {
                _senderValkyrie = value.Player.Valkyrie.Actor;
            }
        }
    }

    /// <summary>
    /// True from Shoot until a terrain or block contact or a destroying actor hit; it gates
    /// movement, the shot timer and all trigger handling.
    /// </summary>
    [HideInInspector]
    public bool moving = false;

    /// <summary>
    /// Written through GetAtk's out parameter and copied into DmgInfo.
    /// </summary>
    [HideInInspector]
    public bool isCrit;

    /// <summary>
    /// Units per second; set in Shoot and integrated in FixedUpdate.
    /// </summary>
    [HideInInspector]
    protected Vector3 velocity;
    protected Rigidbody _rigidbody;
    protected float _collisionDetectionDelayCounter;

    protected Transform Transform;
    public bool UseDmg = false;
    /// <summary>
    /// Last x sign used for flipping; it starts at 1, so the first leftward shot flips to 180
    /// degrees.
    /// </summary>
    protected float _facing = 1.0f;
    public bool CollidesWithTerrain = true;
    public bool CollidesWithBlocks = false;
    public DamageType DamageType;

    private TrailRenderer _trailRenderer;
    /// <summary>
    /// Keeps ReportAttackConnected to once per shot even when the projectile passes through several
    /// actors.
    /// </summary>
    private bool _attackReported = false;
    /// <summary>
    /// Set by DelayedDestroy to stop repeat destroys and further hitbox damage; cleared by Shoot
    /// and Reset.
    /// </summary>
    protected bool _destroyRequested;

    public EventHub<pociskBrain, ProjectileEventsArgs, ProjectileEvents> EventHub
    {
        get; 
        protected set;
    }

    /// <summary>
    /// Creates the hub only if it is missing, and hides and clears the trail, searching inactive
    /// children too.
    /// </summary>
    public override void Init()
    {
        if (EventHub == null)
        {
            EventHub = new EventHub<pociskBrain, ProjectileEventsArgs, ProjectileEvents>(new ProjectileEventsEventsComparer());
        }

        if (_trailRenderer == null)
        {
            _trailRenderer = GetComponentInChildren<TrailRenderer>(true);
        }
        if (_trailRenderer != null)
        {
            _trailRenderer.enabled = false;
            _trailRenderer.Clear();
        }
    }

    /// <summary>
    /// Requires the hub to exist; it raises ShootEnded before clearing the destroy flag and the
    /// trail.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        EventHub.Invoke(this, new ProjectileEventsArgs(ProjectileEvents.ShootEnded));
        _destroyRequested = false;
        if (_trailRenderer != null)
        {
            _trailRenderer.enabled = false;
            _trailRenderer.Clear();
        }
    }

    /// <summary>
    /// Does the same setup as Init and caches Transform and the Rigidbody; here the trail search
    /// skips inactive children.
    /// </summary>
    protected virtual void Awake()
    {
        if (EventHub == null)
        {
            EventHub = new EventHub<pociskBrain, ProjectileEventsArgs, ProjectileEvents>(new ProjectileEventsEventsComparer());
        }

        Transform = transform;
        _rigidbody = GetComponent<Rigidbody>();
        if (_trailRenderer == null)
        {
            _trailRenderer = GetComponentInChildren<TrailRenderer>();
        }
        if (_trailRenderer != null)
        {
            _trailRenderer.enabled = false;
            _trailRenderer.Clear();
        }
    }

    private void Start()
    {
        // Looks only on this GameObject, not on its children.
        var trail = GetComponent<TrailRenderer>();
        if (trail != null)
        {
            trail.sortingLayerName = "Default";
        }
    }

    /// <summary>
    /// The flags are reset first, so the immediate overlap check below can register a block hit; if
    /// it does, moving is already false afterwards, and ShootStarted still fires while the
    /// projectile never flies.
    /// </summary>
    public void Shoot(Vector3 v, float strength, Vector3 directionalScale, Vector3 maxDirectionalScale)
    {
           
        _collisionDetectionDelayCounter = CollisionDetectionDelay;
        _attackReported = false;
        moving = true;

        _destroyRequested = false; 

        if (_collisionDetectionDelayCounter <= 0 && CollidesWithBlocks)
        {
            // Checks a unit box on the layer-15 mask into the shared buffer; only the first
            // overlap is handled.
            int numOverlaps = Physics.OverlapBoxNonAlloc(Transform.position, new Vector3(.5f, .5f, .5f), _boxOverlap, Quaternion.identity, 1 << 15);
            if (numOverlaps > 0)
            {
                BlocksCollision(_boxOverlap[0]);
            }
        }

        _lifeTimeCoundDown = Lifetime;
        // Example: scales (1,1,0) and (3,1,0) at strength .5 give (2,1,0), so v (9,9,0) becomes
        // velocity (18,9,0); Vector3.Lerp clamps strength to 0..1.
        Vector3 specialScale = Vector3.Lerp(directionalScale, maxDirectionalScale, strength);
        velocity = Vector3.Scale(v, specialScale);
        Vector3 vel = velocity;

        if (Transform == null)
        {
            Debug.LogErrorFormat("pociskBrain.Shoot called before Awake, Transform is not set. Is the prefab GameObject not active? {0}", gameObject.name);
            Transform = transform;
        }

        if (RotateToTrajectory)
        {
            var angle = Mathf.Atan2(vel.y, vel.x) * Mathf.Rad2Deg;
            Transform.rotation = Quaternion.Euler(0, 0, angle);
        }
        else
        {
            // Mathf.Sign returns 1 for 0, so zero x velocity counts as facing right.
            var s = Mathf.Sign(velocity.x);
            if (s*_facing < 0)
            {
                _facing = s;
                if (_facing > 0)
                {
                    Transform.rotation = Quaternion.Euler(0, 0, 0);
                }
                else
                {
                    Transform.rotation = Quaternion.Euler(0, 180, 0);
                }
                
            }
        }
        // Cleared before being enabled, so a pooled trail does not draw from its previous
        // position.
        if (_trailRenderer != null)
        {
            _trailRenderer.Clear();
            _trailRenderer.enabled = true;
        }
        _timeSinceShoot = 0f;

        EventHub.Invoke(this, new ProjectileEventsArgs(ProjectileEvents.ShootStarted));
    }

    public virtual void Shoot(Vector3 v, float strength)
    {
        // senderActor must be set before this overload is called.
        if (senderActor.Player == null)
        {
            strength = (float)AIStrength;
        }
        Shoot(v, strength, DirectionalScale, MaxDirectionalScale);
    }

    protected virtual void TerrainCollision(Collider coll)
    {
        if (!CollidesWithTerrain)
        {
            return;
        }

        // ignore multiple hits
        if (!moving)
        {
            return;
        }
        // protection against 'NullReferenceException'
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        // ignore obvious hits with any hitbox
        moving = false;


        // The snap puts the effects, and any delayed destroy, on the ground plane wherever the
        // contact happened.
        Vector3 pos = transform.position;
        pos.y = groundOffset;
        transform.position = pos;

        if (EffectsOnGroundCollision != null)
        {
            for (int i = 0; i < EffectsOnGroundCollision.Length; i++)
            {
                GameGod.I.EffectTriggeredAtPosition(senderActor, null, EffectsOnGroundCollision[i].Effect, pos, null);
            }
        }

        EventHub.Invoke(this, new ProjectileEventsArgs(ProjectileEvents.CollideWithGround));

        if (DestroyOnGroundImpact)      // if it has a hitbox that means some enable/disable logic should happen.
        {
            DelayedDestroy(DelayDestroy);
        }
        else
        {
            EnqueueForCleanup();
        }
    }

    protected virtual void BlocksCollision(Collider coll)
    {
        if (!CollidesWithBlocks)
        {
            return;
        }

        // ignore multiple hits
        if (!moving)
        {
            return;
        }
        // protection against 'NullReferenceException'
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        // ignore obvious hits with any hitbox
        moving = false;


        // Block contacts are snapped to groundOffset just like terrain contacts.
        Vector3 pos = transform.position;
        pos.y = groundOffset;
        transform.position = pos;

        if (EffectsOnBlocksCollision != null)
        {
            for (int i = 0; i < EffectsOnBlocksCollision.Length; i++)
            {
                GameGod.I.EffectTriggeredAtPosition(senderActor, null, EffectsOnBlocksCollision[i].Effect, pos, null);
            }
        }

        EventHub.Invoke(this, new ProjectileEventsArgs(ProjectileEvents.CollideWithBlockingObstacle));

        if (DestroyOnBlockImpact)      // if it has a hitbox that means some enable/disable logic should happen.
        {
            DelayedDestroy(DelayDestroy);
        }
        else
        {
            EnqueueForCleanup();
        }
    }

    protected virtual void HitboxColiision(Collider coll)
    {

        // ignore multiple hits
        if (!moving)
        {
            return;
        }
        // protection against 'NullReferenceException'
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (_destroyRequested)
        {
            return;
        }
        var hb = coll.GetComponent<HitBox>();
        if (hb != null)
        {
            var yd = hb.Actor;

            if (yd == this)
            {
                return;
            }

            // Skips the sender, the sender's Valkyrie actor and actors never seen.
            if (yd == senderActor)
            {
                return;
            }

            if (yd == _senderValkyrie)
            {
                return;
            }


            if (!yd.WasEverVisible)
            {
                return;
            }

            // Runs before the friendliness check, so friendly humans are rescued too.
            if (yd.Stats.CreatureType == CreatureType.Human)
            {
                yd.RescueFromTiedsIfNeeded(senderActor);
            }

            if (senderActor.IsFriendlyTowards(yd))
            {
                return;
            }

            var gloriousDeath = senderActor.IsItHonorableToKill(yd);
            int damageDealt = (UseDmg ? dmg : senderActor.GetAtk(out isCrit, yd, true, true));

            // Example: Lifetime 2 and .5s elapsed give t .25; a curve value of .8 on 10 damage
            // gives CeilToInt(8) = 8. When normalizing with Lifetime <= 0, an error is logged and
            // t stays 0.
            if (UseFallof)
            {
                float t = 0f;
                if (LifetimeNormalizeFallof)
                {
                    if (Lifetime > 0)
                    {
                        t = _timeSinceShoot / Lifetime;
                    }
                    else
                    {
                        Debug.LogErrorFormat("pociskBrain Fallof set to Normalize but Lifetime is not set to a value > 0 in : {0}", gameObject.name);
                    }
                }
                else
                {
                    t = _timeSinceShoot;
                }
                damageDealt = Mathf.CeilToInt(FallofCurve.Evaluate(t) * damageDealt);
            }

            DmgInfo info = new DmgInfo();
            info.dmg = damageDealt;
            info.isCrit = isCrit;
            info.gloriousDeath = gloriousDeath;
            info.damageSource = senderActor;
            info.FromCombo = false;
            info.AdditionalEffects = AdditionalEffects;
            info.damageType = DamageType;

            // Zero damage leaves before DoDamage, so there is no report, no event and no destroy.
            if (damageDealt == 0)
            {
                return;
            }

            var result = yd.DoDamage(info);
            // A dodge leaves the projectile flying.
            if (result == HitResult.Dodged)
            {
                return;
            }

            // Hits on MissileProjectile actors are never reported.
            if (!_attackReported && yd.ActorType != ActorType.MissileProjectile)
            {
                senderActor.ReportAttackConnected(yd);
                _attackReported = true;
            }

            if (result == HitResult.Parried)
            {
                EventHub.Invoke(this, new ProjectileEventsArgs(ProjectileEvents.HitboxParried));
            }
            else
            {
                EventHub.Invoke(this, new ProjectileEventsArgs(ProjectileEvents.HitboxHit));
            }

            // Otherwise moving stays true and later contacts can still hit.
            if (DestroyOnActorImpact)
            {
                moving = false;
                DelayedDestroy(DelayDestroy);
            }
        }
    }

	private void OnTriggerEnter(Collider coll)
	{
        if (!moving)
        {
            return;
        }

        if (coll.gameObject == null)
        {
            return;
        }
        if (sender == null)
        {
            return;
        }

        // Contacts during the delay are dropped, not deferred; OnTriggerEnter fires only on entry,
        // so a collider already inside when the delay ends is never handled.
        if (_collisionDetectionDelayCounter > 0)
        {
            return;
        }

        // Other layers are ignored.
        if (coll.gameObject.layer == 14)
        {
            TerrainCollision(coll);
        }
        else if (coll.gameObject.layer == 23)      // hitbox
        {
            HitboxColiision(coll);
        }
        else if (coll.gameObject.layer == 15)
        {
            BlocksCollision(coll);
        }
    }

    // sometimes destroying this asap cause weird bugs
    protected void DelayedDestroy(float delay)
    {
        if (this == null)
        {
            return;
        }
        if (gameObject == null)
        {
            return;
        }
        // The flag makes every later request a no-op until Shoot or Reset clears it.
        if (_destroyRequested)
        {
            //huh, something tries to destroy twice?
            return;
        }
        _destroyRequested = true;

        // A coroutine is used only when there is a delay and the object is active; otherwise the
        // event and the return happen at once.
        if (delay > 0 && gameObject.activeSelf)
        {
            StartCoroutine(_delayedDestroy(delay));
        }
        else
        {
            EventHub.Invoke(this, new ProjectileEventsArgs(ProjectileEvents.DestroyRequested));
            ReturnToPool();
        }
    }

    protected System.Collections.IEnumerator _delayedDestroy(float delay)
    {
        yield return new WaitForSeconds(delay);
        EventHub.Invoke(this, new ProjectileEventsArgs(ProjectileEvents.DestroyRequested));
        ReturnToPool();
    }

    protected void EnqueueForCleanup()
    {
        // Gives the projectile to GameGod's cleanup queue without going through DelayedDestroy.
        GameGod.I.EnqueueForCleanUp(this);
    }

    protected virtual void Update()
    {
        // Unscaled by TimeScale, so the countdowns run in plain game time.
        float dt = Time.deltaTime;

        if (moving)
        {
            _timeSinceShoot += dt;
        }

        if (_collisionDetectionDelayCounter > 0)
        {
            _collisionDetectionDelayCounter -= dt;
        }

        if (_lifeTimeCoundDown > 0)
        {
            _lifeTimeCoundDown -= dt;
            if (_lifeTimeCoundDown <= 0)
            {
                // If a destroy is already pending, the lifetime event is not raised.
                if (_destroyRequested)
                {
                    return;
                }
                EventHub.Invoke(this, new ProjectileEventsArgs(ProjectileEvents.AutoDestructedUponLifetime));
                DelayedDestroy(DelayDestroy);
            }
        }
    }

    protected virtual void FixedUpdate()
    {
        if (!moving)
        {
            return;
        }

        // TimeScale 2 doubles both the gravity and drag step and the distance moved.
        float dt = Time.fixedDeltaTime * TimeScale;

        velocity += gravity * dt;

        // Drag of speed squared times drag times dt is removed along the current direction of
        // motion.
        velocity -= velocity.sqrMagnitude * drag * velocity.normalized * dt;

        Vector3 change = velocity * dt;

        if (RotateToTrajectory)
        {
            // only do it when traveling
            var angle = Mathf.Atan2(change.y, change.x) * Mathf.Rad2Deg;
            Transform.rotation = Quaternion.Euler(0, 0, angle);
        }
        else
        {
            var s = Mathf.Sign(velocity.x);
            if (s * _facing < 0)
            {
                _facing = s;
                if (_facing > 0)
                {
                    Transform.rotation = Quaternion.Euler(0, 0, 0);
                }
                else
                {
                    Transform.rotation = Quaternion.Euler(0, 180, 0);
                }

            }
        }

        // Moves the Transform directly rather than through the cached Rigidbody.
        Transform.position = Transform.position + change;
    }

    public override void ReturnToPool()
    {
        if (UsePooling)
        {
            // The trail is disabled after the base pooling logic runs.
            base.ReturnToPool();
            if (_trailRenderer != null)
            {
                _trailRenderer.enabled = false;
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Static, so all instances share this buffer of 10 entries.
    /// </summary>
    protected static Collider[] _boxOverlap = new Collider[10];
}
