/*
 * A glory orb whose experience is a fraction of all glory collected so far (Percentage times the
 * GameGod total), recomputed on drop and when taken from the pool. It moves itself in Update with
 * gravity, a speed clamp, a floor at y 0.15 with a 30% bounce, rest detection and jumps while
 * resting. FixedUpdate is emptied so no other physics step drives it. Pickup accepts only layer 23
 * hit boxes; player actors gain the experience, and other actors may be damaged or stunned by the
 * pulling actor.
 */
using System.Collections;
using UnityEngine;

public class TotalPercentageOrbBrain : orbBrain
{
[Header("TotalPercentageOrbBrain")]
public float Percentage;
/// <summary>
/// The next position, computed each frame and then written to the rigidbody.
/// </summary>
Vector3 newPos;
    // Velocity must be cached, since it's not easily accessible via Rigidbody,
    // because we need to simulate the behavior from Unity's physics engine.
    // Only with known velocity we can properly ricochet. Only velocity of type
    // Vector3 provides such possibility (can be multiplier to provide needed bouncing quality).
    Vector3 _velocity;
    bool _allowMove = false;



    /// <summary>
    /// Replaces the base setup without calling it. Pulling is enabled only for a positive
    /// PullRadius.
    /// </summary>
    protected override void Awake()
    {
        if (EventHub == null)
        {
            EventHub = new EventHub<PickupBehaviour, IEventHubArgument<PickupEvents>, PickupEvents>();
        }
        // Stored squared so it can be compared with sqrMagnitude; a MaxSpeed of 10 gives 100.
        _maxSpeedSquared = MaxSpeed * MaxSpeed;

        Transform = transform;
        _rigidbody = GetComponent<Rigidbody>();

        if (PullRadius > 0)
        {
            UpdatePullTargetAction = UpdatePullTarget;
            _doUpdatePull = true;
        }
        else
        {
            _pullTargetActor = null;
        }
    }
    /// <summary>
    /// There is no CanNPCGloryPickup check here: any actor without a Player takes the enemy branch,
    /// and such an actor never collects the orb.
    /// </summary>
    public override void Pickup(Collider picker)
    {
        if (_collected) return;

        var pickerObject = picker.gameObject;
        if (pickerObject.layer != 23) return;

        var hitBox = pickerObject.GetComponent<HitBox>();
        var actor = hitBox.Actor;
        if (!actor.IsAlive()) return;

        if (actor.Player == null)
        {
            if (_pullTargetActor != null)
            {
                // The damage is the product of the pulling actor's two Glory bonuses, rounded up;
                // 2.4 times 1.1 gives 2.64, which becomes 3. It is applied only when positive and
                // against an actor that is not friendly.
                var damage = _pullTargetActor.GetAdditiveBonus(Stat.Glory) * _pullTargetActor.GetMultiplicativeBonus(Stat.Glory);
                if (damage > 0 && !_pullTargetActor.IsFriendlyTowards(actor))
                {
                    var honorable = _pullTargetActor.IsItHonorableToKill(actor);

                    var dmgInfo = new DmgInfo();
                    dmgInfo.dmg = Mathf.CeilToInt(damage);
                    dmgInfo.gloriousDeath = honorable;
                    dmgInfo.damageSource = _pullTargetActor;
                    actor.DoDamage(dmgInfo);
                }
                if (_pullTargetActor.GetSkillTag(EffectTags.Viking_Glory_Stun))
                {
                    actor.Stun(StunDuration.Regular);
                }
            }
            return;
        }

        // Experience is truncated to an int; 12.7 gives 12.
        int exp = (int)experience;
        actor.AddExp(exp);
        actor.ActorEventsHub.Invoke(actor, new ActorEventsArgs(ActorEvents.CollectedGloryOrb));
        if (actor.GetSkillTag(EffectTags.GloryReplenishesLife))
        {
            actor.Heal(GameGod.I.BalancingData.HealthPerGlory, true);
        }
        // Marking the orb collected and turning off collisions makes later contacts and Update do
        // nothing.
        _collected = true;
        _rigidbody.detectCollisions = false;

        OnCollected();
        if (orbSound != null)
        {
            GameObject sfxObject = GameObjectPool.I.GetObjectForType("SFX", true);
            if (sfxObject != null)
            {
                sfxObject.transform.position = Transform.position;
                SoundEffectSFXClip playerClip = sfxObject.GetComponent<SoundEffectSFXClip>();
                playerClip.SFX = orbSound;
                playerClip.PlayAndReturn("SFX");
            }
        }
    }
    /// <summary>
    /// Applies gravity of 9.8 per second; with a delta of 0.02, y velocity 0 becomes -0.196.
    /// </summary>
    protected override void Update()
    {
        if (_collected)
            return;
        if (!GameStateWatchman.SingletonExists)
            return;
        _randomStrength = Random.Range(0.94f, 1.06f);
        float delta = Time.deltaTime / 1f;

        _velocity.y -= 9.8f * delta;

        // Clamp the velocity, since it can otherwise end up too large,
        // which can cause the object skip through other colliders.
        if (_velocity.sqrMagnitude > _maxSpeedSquared)
        {
            _velocity = Vector3.ClampMagnitude(_velocity, MaxSpeed);
        }

        Vector3 stepVelocity = _velocity * delta;
        newPos = Transform.position + stepVelocity;

        // A landing at y velocity -5 bounces up at 1.5. Only y is reflected; x and z are
        // untouched.
        if (newPos.y < .15f)
        {
            // Update position back to the surface if we intersected it.
            newPos.y = .15f;
            // Bounce back.
            _velocity.y = -_velocity.y * .3f;

            // The orb rests once its whole speed drops below about 0.316, since the squared limit
            // is 0.1.
            if (_velocity.sqrMagnitude < .1f)
            {
                _isRested = true;
            }
        }

        _rigidbody.position = newPos;

        if (_isRested)
        {
            UpdateJump();
        }
        else
        {

        }
    }

    /// <summary>
    /// Left empty so that the motion in Update is the only movement.
    /// </summary>
    protected override void FixedUpdate()
    {
    }

    /// <summary>
    /// Adds a random upward push from JumpForce and leaves the resting state so gravity applies
    /// again.
    /// </summary>
    protected override void Jump()
    {
        _velocity += new Vector3(0, JumpForce.RandomValue, 0);
        _isRested = false;
    }
    
    /// <summary>
    /// Recomputes experience from the current glory total, then resets collection, pull, collisions
    /// and the pickup delay. It starts falling at full MaxSpeed and does not call the base Drop.
    /// </summary>
    public override void Drop()
    {
        float TotalCollectedGlory = GameGod.I.GetTotalCollectedGlory();
        experience = TotalCollectedGlory * Percentage;
		_collected = false;
		_pullTargetActor = null;
		_rigidbody.detectCollisions = true;
		_noPickupTimer = NoPickupTime;
		_isRested = false;


        newPos = Transform.position;
        _allowMove = false;
        _velocity.y = -MaxSpeed;
		EventHub.Invoke(this, new EventHubArgument<PickupEvents>(PickupEvents.Dropped));
    }
    /// <summary>
    /// Experience is set from the current glory total before the base handling runs.
    /// </summary>
    public override void OnTakenFromPool()
    {
        float TotalCollectedGlory = GameGod.I.GetTotalCollectedGlory();
        experience = TotalCollectedGlory * Percentage;
        newPos = Transform.position;
        base.OnTakenFromPool();
        StartCoroutine(_nextFrameAfterTakenFromPool());
    }
    /// <summary>
    /// After three frames it picks a downward speed between 30% and 100% of MaxSpeed; with a
    /// MaxSpeed of 10, that is 3 to 10.
    /// </summary>
    IEnumerator _nextFrameAfterTakenFromPool()
    {
        // To allow time for recalculating hit boxes if needed.
        yield return null;
        yield return null;
        yield return null;
        _velocity.y = -(MaxSpeed * 0.3f + Random.value * MaxSpeed * 0.7f);
        newPos = Transform.position;
        _rigidbody.position = newPos;
        _isRested = false;
        _allowMove = true;
    }

    /// <summary>
    /// Fires Reset before the base reset runs.
    /// </summary>
    public override void Reset()
    {
        _collected = false;
        newPos = Transform.position;
        _allowMove = false;

        EventHub.Invoke(this, new EventHubArgument<PickupEvents>(PickupEvents.Reset));
        base.Reset();
    }

    protected override void OnRested()
    {
        _isRested = true;
    }
    /// <summary>
    /// Syncs the cached position with the transform and does not call the base OnEnable.
    /// </summary>
    protected override void OnEnable()
    {
        newPos = Transform.position;
    }
}
