/*
 * Moves a body each physics step in four stages. It clamps speed to MaxSpeed, counts down and
 * fires random jumps, steers horizontal velocity toward the direction set by SetDirection, and
 * applies the vertical flight forces from FlightPhysicsForceData. Only the steering stage depends
 * on outside input; with no direction set, it brakes the body horizontally toward a stop.
 */
using UnityEngine;

public class PullMovement : MonoBehaviour
{
    public PhysicsForceData FlightPhysicsForceData;

    #region Jump
    public Range JumpFrequency = new Range(3, 5);
    public Range JumpForce = new Range(3, 5);
    #endregion

    #region Pull
    protected Rigidbody _rigidbody;
    protected Collider _collider;
    protected bool _isRested = false;

    protected Transform Transform;
    private Transform _pullTargetTransform;
    protected ActorBrain _pullTargetActor;
    public float MaxSpeed = 6;
    private float _maxSpeedSquared;
    public float PullRadius = 4;
    public float PullForce = 4;
    public float maxVelocityChange = 10;

    
    /// <summary>
    /// Set only through SetDirection; its length scales the target speed before the MaxSpeed clamp.
    /// </summary>
    private Vector3 Direction;

    /// <summary>
    /// Stays 1.0 within this class, since nothing here re-rolls it.
    /// </summary>
    protected float _randomStrength = 1.0f;

    #endregion




    protected virtual void Awake()
    {
        _maxSpeedSquared = MaxSpeed * MaxSpeed;

        Transform = transform;
        _rigidbody = GetComponent<Rigidbody>();

        _collider = GetComponent<Collider>();

        // Rolling the first delay here starts the jump cycle; at -1, UpdateJump would not count
        // down.
        _jumpCounter = JumpFrequency.RandomValue;
    }

    private static float distanceModifier(ActorBrain actor, float distance)
    {
        float modifier = 1.0f / actor.GetMultiplicativeBonus(Stat.magnet);

        return distance * modifier;
    }

    protected virtual void FixedUpdate()
    {
        Vector3 velocity = _rigidbody.velocity;
        if (velocity.sqrMagnitude > _maxSpeedSquared)
        {
            _rigidbody.velocity = Vector3.ClampMagnitude(velocity, MaxSpeed);
        }

        UpdateJump();

        UpdatePull();

        UpdateFly();

    }

    public void SetDirection(Vector3 direction)
    {
        Direction = direction;
    }

    protected void UpdatePull()
    {
        Vector3 targetVelocity = Direction * PullForce * _randomStrength;
        targetVelocity = Vector3.ClampMagnitude(targetVelocity, MaxSpeed);

        Vector3 velocity = _rigidbody.velocity;

        // Example: Direction (1,0,0), PullForce 4, strength 1 and velocity (-10,0,0) give a target
        // of (4,0,0) and a change of (14,0,0), which is clamped on x to a maxVelocityChange of 10.
        Vector3 velocityChange = targetVelocity - velocity;
        velocityChange.x = Mathf.Clamp(velocityChange.x, -maxVelocityChange, maxVelocityChange);
        velocityChange.z = Mathf.Clamp(velocityChange.z, -maxVelocityChange, maxVelocityChange);
        // Vertical change is dropped, so steering leaves vertical motion to jumps, gravity and the
        // flight forces.
        velocityChange.y = 0;
        _rigidbody.AddForce(velocityChange, ForceMode.VelocityChange);
    }
    protected virtual void UpdateJump()
    {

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

    private float _jumpCounter = -1;
    protected void Jump()
    {
        // Unlike the pickup jump, this one fires whether or not the body is visible.
        _rigidbody.AddForce(new Vector3(0, JumpForce.RandomValue, 0), ForceMode.Impulse);
    }


    protected void UpdateFly()
    {
        if (FlightPhysicsForceData == null)
        {
            return;
        }
        Vector3 startPosition = Transform.position;
        startPosition.y = FlightPhysicsForceData.Position.y;
        // The direction is the vertical offset to FlightPhysicsForceData.Position.y: at y = 3 with
        // a target of 5 it is (0,2,0).
        Vector3 direction = startPosition - Transform.position;
        Vector3 normalizedDir = (startPosition - Transform.position).normalized;

        FlightPhysicsForceData.ApplyForces(_rigidbody, direction, _randomStrength);
        FlightPhysicsForceData.ApplyNormalizedForces(_rigidbody, direction, _randomStrength);
    }
}
