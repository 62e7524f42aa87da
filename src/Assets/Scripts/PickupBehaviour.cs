/*
 * Base behaviour for collectible pickups that are dropped into the world, settle, and then hop and
 * drift toward a nearby actor until collected. Drop clears state, starts a no-pickup timer and
 * starts a coroutine that calls OnRested once horizontal motion has stopped. Only rested pickups
 * jump and are pulled in Update. Pickup marks the object collected and raises Picked through the
 * EventHub; after DelayDestroy seconds it raises AboutToDestroy and returns the object to the
 * pool. Resting pickups ignore collisions with the camera script's left and right boundaries, and
 * Drop turns those collisions back on.
 */
using System;
using System.Collections;
using UnityEngine;

public class PickupBehaviour : ResetableMonoBehviour, IHaveEventHub<PickupBehaviour, IEventHubArgument<PickupEvents>, PickupEvents>
{
    public float DelayDestroy;
    public SFXClip orbSound;

    #region Jump
    public Range JumpFrequency = new Range(3, 5);
    public Range JumpForce = new Range(3, 5);
    public Vector3 SpawnOffset = new Vector3(0, 1f, 0);

    /// <summary>
    /// Stays at -1 until Start rolls a delay; UpdateJump only counts down while this is positive.
    /// </summary>
    protected float _jumpCounter = -1;
    #endregion

    #region Pull
    /// <summary>
    /// Seconds until the next pull target search. It is reset to 1 after each search, so targets
    /// are re-chosen about once per second.
    /// </summary>
    private float _pullTargetUpdateCounter = 1.0f;
    protected bool _collected = false;
    protected Rigidbody _rigidbody;
    protected Collider _collider;
    protected bool _isRested = false;
    public Transform Transform;
    private Transform _pullTargetTransform;
    protected ActorBrain _pullTargetActor;
    protected float _maxSpeedSquared;
    public float MaxSpeed = 6;
    public float PullRadius = 4;
    public float PullForce = 4;
    public float NoPickupTime = .5f;
    /// <summary>
    /// Counts down after Drop; CanBePickedUp stays false while it is above zero.
    /// </summary>
    protected float _noPickupTimer;

    /// <summary>
    /// Re-rolled between 0.94 and 1.06 on each Update that passes its early checks, and used to
    /// vary pull and flight strength slightly.
    /// </summary>
    protected float _randomStrength = 1.0f;

    /// <summary>
    /// Points to UpdatePullTarget when pulling is enabled; null means no target searches run.
    /// </summary>
    protected Action UpdatePullTargetAction = null;

    protected bool _doUpdatePull = false;
    #endregion

    #region Sounds
    public SFXClip BounceSound;
    public SFXClip FirstBounceSound;
    #endregion

    #region Explosion source
    [Header("Explosion source")]
    public Vector2 ExplosionRangeX;
    public Vector2 ExplosionRangeY;
    public Vector2 ExplosionRangeZ;
    public float ExplosionForce;
    public float Mass;
    /// <summary>
    /// Filled by CalculateExplosionVector and used by the Drop overrides as the offset of the
    /// explosion point from the pickup.
    /// </summary>
    public Vector3 ExplosionRangeCalculated;

    #endregion

    public EventHub<PickupBehaviour, IEventHubArgument<PickupEvents>, PickupEvents> EventHub
    {
        get; protected set;
    }
    public bool Collected
    {
        get
        {
            return _collected;
        }
    }
    public bool CanBePickedUp
    {
        get
        {
            return (_noPickupTimer <= 0);
        }
    }
    /// <summary>
    /// Toggled each Update, so the Update body runs only on every second frame.
    /// </summary>
    protected bool _flipUpdate = false;

    /// <summary>
    /// True until the first visible collision after a Drop or Pickup; it picks FirstBounceSound
    /// over BounceSound.
    /// </summary>
    protected bool _firstBounce = true;

    protected virtual void Awake()
    {
        // The EventHub is created here or in Init, whichever runs first, so Reset and the event
        // calls find it.
        if (EventHub == null)
        {
            EventHub = new EventHub<PickupBehaviour, IEventHubArgument<PickupEvents>, PickupEvents>();
        }

        _maxSpeedSquared = MaxSpeed * MaxSpeed;

        Transform = transform;
        _rigidbody = GetComponent<Rigidbody>();
        // Mass overrides whatever mass the Rigidbody was set up with.
        _rigidbody.mass = Mass;

        _collider = GetComponent<Collider>();

        // A PullRadius of zero or less leaves UpdatePullTargetAction null, so no pull target
        // search is started later for this pickup.
        if (PullRadius > 0)
        {
            UpdatePullTargetAction = UpdatePullTarget;
            _doUpdatePull = true;
        }
        else
        {
            _pullTargetTransform = null;
            _pullTargetActor = null;
        }
    }
    protected virtual void Start()
    {
        // A pickup placed at start counts as already resting and gets its first jump delay.
        OnRested();
        _jumpCounter = JumpFrequency.RandomValue;
    }
    protected virtual void Update()
    {
        if (_collected)
        {
            return;
        }

        // The checks below this toggle run on alternate frames only.
        _flipUpdate = !_flipUpdate;
        if (_flipUpdate)
        {
            return;
        }
        if (!GameStateWatchman.SingletonExists)
        {
            return;
        }

        _randomStrength = UnityEngine.Random.Range(0.94f, 1.06f);

        if (_noPickupTimer > 0)
        {
            _noPickupTimer -= Time.deltaTime;
        }

        if (UpdatePullTargetAction != null)
        {
            UpdatePullTargetAction();
        }

        // Jumps and pull apply only after OnRested, so a just-dropped pickup moves freely until it
        // settles.
        if (_isRested)
        {
            UpdateJump();
            if (_doUpdatePull)
            {
                UpdatePull();
            }
        }
    }

    protected virtual void FixedUpdate()
    {
        if (_collected)
        {
            return;
        }
        // Caps speed at MaxSpeed. Velocity (8,0,6) has magnitude 10, so with MaxSpeed 6 it becomes
        // (4.8,0,3.6).
        Vector3 velocity = _rigidbody.velocity;
        if (velocity.sqrMagnitude > _maxSpeedSquared)
        {
            _rigidbody.velocity = Vector3.ClampMagnitude(velocity, MaxSpeed);
        }
    }

    private static float distanceModifier(ActorBrain actor, float distance)
    {
        float modifier = 1.0f / actor.GetMultiplicativeBonus(Stat.magnet);

        return distance * modifier;
    }
    protected void UpdatePullTarget()
    {
        _pullTargetUpdateCounter -= Time.deltaTime;

        if (_pullTargetUpdateCounter > 0)
        {
            return;
        }

        _pullTargetUpdateCounter = 1.0f;

        // Setting PullRadius to zero at runtime turns pulling off for good, because the action
        // clears itself and nothing here sets it again.
        if (PullRadius <= 0)
        {
            _pullTargetTransform = null;
            _pullTargetActor = null;
            UpdatePullTargetAction = null;
            _doUpdatePull = false;
            return;
        }

        // Searches both kinds of actor within PullRadius and keeps whichever the camera script
        // reports as closer. If neither is found, the target is cleared.
        ActorBrain actorA = cameraScript.I.GetClosestPossesableGreedy(Transform, PullRadius);
        ActorBrain actorB = cameraScript.I.GetClosestValkyrieActor(Transform, PullRadius);

        ActorBrain closestActor = actorA ?? actorB;

        if (closestActor != null)
        {
            if (cameraScript.I.IsACloserThanB(Transform, actorA, actorB))
            {
                _pullTargetTransform = actorA.Transform;
                _pullTargetActor = actorA;
            }
            else
            {
                _pullTargetTransform = actorB.Transform;
                _pullTargetActor = actorB;
            }
        }
        else
        {
            _pullTargetTransform = null;
            _pullTargetActor = null;
        }
    }
    protected void UpdatePull()
    {
        if (_pullTargetTransform != null)
        {
            // Magnet bonuses above 1 keep a fifth of their excess: a multiplier of 2 becomes 1.2
            // and 3 becomes 1.4. Values of 1 or less are used as they are.
            float multiplier = _pullTargetActor.GetMultiplicativeBonus(Stat.magnet);
            if (multiplier > 1)
            {
                multiplier = 1 + (multiplier - 1) * 0.2f;
            }

            // Unit direction to the target times PullForce, the magnet multiplier and strength,
            // added with the default ForceMode.Force on each UpdatePull call.
            Vector3 force = (_pullTargetTransform.position - Transform.position).normalized * PullForce * multiplier * _randomStrength;

            _rigidbody.AddForce(force);
        }
    }
    protected virtual void UpdateJump()
    {
        // Subtracts Time.fixedDeltaTime per call. When the counter reaches zero the pickup jumps
        // and a new delay is rolled from JumpFrequency.
        if (_jumpCounter > 0)
        {
            _jumpCounter -= Time.fixedDeltaTime;
            if (_jumpCounter <= 0)
            {
                Jump();
                _jumpCounter = JumpFrequency.RandomValue;
            }
        }
    }
    protected virtual void Jump()
    {
        // Off-screen pickups (outside a 0.25 margin) skip the jump, but the caller still rolls the
        // next delay.
        if (!IsVisible(0.25f))
        {
            return;
        }
        _rigidbody.AddForce(new Vector3(0, JumpForce.RandomValue, 0), ForceMode.Impulse);
    }
    public void CalculateExplosionVector(bool explodeLeft)
    {
        // Example: ExplosionRangeX (1,2) gives an x between 1 and 2, or between -2 and -1 when
        // explodeLeft is set. y and z are rolled from their own ranges with no sign change.
        float valX = UnityEngine.Random.Range(ExplosionRangeX.x, ExplosionRangeX.y);
        if (explodeLeft)
        {
            valX *= -1;
        }
        ExplosionRangeCalculated = new Vector3(
            valX,
            UnityEngine.Random.Range(ExplosionRangeY.x, ExplosionRangeY.y),
            UnityEngine.Random.Range(ExplosionRangeZ.x, ExplosionRangeZ.y));
    }
    public float AdditionalExplosionForce { get; set; }
    protected virtual void PickedBonus_ButNot()
    {
        // Raises PickFail on the EventHub; subclasses add feedback on top of this.
        EventHub.Invoke(this, new EventHubArgument<PickupEvents>(PickupEvents.PickFail));
    }
    public virtual void Pickup(Collider picker)
    {
        // Collected stops the Update and FixedUpdate work, and with collisions off the body no
        // longer bounces while it waits to be destroyed.
        _collected = true;
        _rigidbody.detectCollisions = false;
        _firstBounce = true;

        // The collected handling and the delayed return run before the sound checks, so a missing
        // sound or an empty pool only skips the audio.
        OnCollected();

        if (orbSound == null)
        {
            return;
        }
        GameObject go = GameObjectPool.I.GetObjectForType("SFX", true);
        if (go == null)
        {
            return;
        }

        go.transform.position = Transform.position;

        SoundEffectSFXClip SFX = go.GetComponent<SoundEffectSFXClip>();
        SFX.SFX = orbSound;
        SFX.PlayAndReturn("SFX");
    }
    protected virtual void OnCollected()
    {
        EventHub.Invoke(this, new EventHubArgument<PickupEvents>(PickupEvents.Picked));
        DelayedDestroy(DelayDestroy);
    }
    protected void DelayedDestroy(float delay)
    {
        StartCoroutine(_delayedDestroy(delay));
    }
    protected IEnumerator _delayedDestroy(float delay)
    {
        // With a delay of zero or less nothing is yielded, so AboutToDestroy and ReturnToPool run
        // at once inside the StartCoroutine call.
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        EventHub.Invoke(this, new EventHubArgument<PickupEvents>(PickupEvents.AboutToDestroy));
        ReturnToPool();
    }

    public override void Init()
    {
        if (EventHub == null)
        {
            EventHub = new EventHub<PickupBehaviour, IEventHubArgument<PickupEvents>, PickupEvents>();
        }
    }
    public override void Reset()
    {
        // Clears the collected state and motion so a pooled pickup can be used again. The EventHub
        // must already exist from Awake or Init.
        _collected = false;
        if (_rigidbody != null)
        {
            _rigidbody.velocity = Vector3.zero;
            _rigidbody.detectCollisions = true;
        }

        EventHub.Invoke(this, new EventHubArgument<PickupEvents>(PickupEvents.Reset));
        base.Reset();
    }
    public virtual void Drop()
    {
        // Returns the pickup to a free, uncollected state: the pull target is cleared, mass is
        // reapplied, collisions are on and the no-pickup timer starts. The rested flag is cleared,
        // so no jumps or pull happen until it settles.
        _collected = false;
        _firstBounce = true;

        _pullTargetTransform = null;
        _pullTargetActor = null;

        _rigidbody.mass = Mass;

        _rigidbody.detectCollisions = true;

        _noPickupTimer = NoPickupTime;

        _isRested = false;
        EventHub.Invoke(this, new EventHubArgument<PickupEvents>(PickupEvents.Dropped));
        // Velocity is zeroed after the Dropped event, and the subclasses add their explosion force
        // after base.Drop, so that force starts from rest.
        _rigidbody.velocity = Vector3.zero;

        // Without a camera script the pickup stays unrested, because the coroutine that would call
        // OnRested is not started.
        if (cameraScript.I == null)
        {
            return;
        }

        cameraScript camera = cameraScript.I;

        Physics.IgnoreCollision(camera.LeftBoundary, _collider, false);
        Physics.IgnoreCollision(camera.RightBoundary, _collider, false);

        StartCoroutine(WaitUntilStopped(OnRested));
    }
    protected virtual void OnRested()
    {
        _isRested = true;

        if (cameraScript.I == null)
        {
            return;
        }

        cameraScript camera = cameraScript.I;

        // Resting pickups pass through the screen boundaries; Drop turns these collisions back on.
        Physics.IgnoreCollision(camera.LeftBoundary, _collider);
        Physics.IgnoreCollision(camera.RightBoundary, _collider);
    }
    protected virtual void OnEnable()
    {
        // Re-applies the boundary ignores when a rested pickup is enabled again.
        if (_isRested)
        {
            if (cameraScript.I == null)
            {
                return;
            }

            cameraScript camera = cameraScript.I;

            Physics.IgnoreCollision(camera.LeftBoundary, _collider);
            Physics.IgnoreCollision(camera.RightBoundary, _collider);
        }
    }
    protected virtual IEnumerator WaitUntilStopped(Action callback)
    {
        float timer = 0;
        // Needs 0.5 s in a row of horizontal speed at or below 0.09. Any faster frame restarts the
        // count, and vertical speed is ignored, so a pickup still bouncing in place can count as
        // stopped.
        while (timer < 0.5f)
        {
            Vector3 velocity = _rigidbody.velocity;
            velocity.y = 0;
            if (velocity.magnitude > 0.09f)
            {
                timer = 0;
            }
            else
            {
                timer += Time.deltaTime;
            }
            yield return null;
        }

        // If the no-pickup timer is still running, waits one more frame before the callback.
        if (!CanBePickedUp)
        {
            yield return null;
        }

        callback();
    }
    public bool IsVisible(float margin)
    {
        if (Transform == null)
        {
            return false;
        }
        Vector3 viewPortPos = Transform.position;
        // The world position is passed on with the margin; a null Transform, as before Awake,
        // counts as not visible.
        return GameGlobals.Global.IsVisible(viewPortPos, margin);
    }
    protected virtual void OnCollisionEnter(Collision collision)
    {
        // Collisions of off-screen pickups play nothing and leave _firstBounce unchanged.
        if (!IsVisible(0.25f))
        {
            return;
        }

        if (FirstBounceSound != null && _firstBounce)
        {
            // The flag clears on the first visible collision even when it is too soft (relative
            // speed 0.25 or less) to play a sound.
            _firstBounce = false;
            if (collision.relativeVelocity.magnitude > 0.25f)
            {
                GameObject go = GameObjectPool.I.GetObjectForType("SFX", true);
                if (go == null)
                {
                    return;
                }

                go.transform.position = Transform.position;

                SoundEffectSFXClip SFX = go.GetComponent<SoundEffectSFXClip>();
                SFX.SFX = FirstBounceSound;
                SFX.PlayAndReturn("SFX");
            }
        }
        else if (BounceSound != null)
        {
            // Later bounces, or all bounces when FirstBounceSound is unset, need a relative speed
            // above 1.25 to play.
            if (collision.relativeVelocity.magnitude > 1.25f)
            {
                GameObject go = GameObjectPool.I.GetObjectForType("SFX", true);
                if (go == null)
                {
                    return;
                }

                go.transform.position = Transform.position;

                SoundEffectSFXClip SFX = go.GetComponent<SoundEffectSFXClip>();
                SFX.SFX = BounceSound;
                SFX.PlayAndReturn("SFX");
            }
        }
    }

    public void OnDrawGizmos()
    {
    }
}
