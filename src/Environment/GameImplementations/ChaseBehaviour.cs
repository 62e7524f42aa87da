/*
 * Makes an Apex-steered unit chase a nearby actor and animates its walk from the resulting
 * velocity. Start caches the actor and unit facade and switches the humanoid speed component to
 * running. Each Update, while hp is positive, UpdateChaseState keeps a target and issues MoveTo,
 * then HandleMovementAnimation maps velocity to forward walk, backward walk or idle. The target is
 * cleared and searched again every _updateChaseEvery seconds. Animation speed follows speed over
 * base speed, clamped to 0..1. Subclasses replace the target search, destination, animation names
 * and rotations.
 */
using UnityEngine;
using Apex;
using Apex.Steering.Components;
using Apex.Steering;
using Spine;

public class ChaseBehaviour : MonoBehaviour
{
    protected ActorBrain _actor;
    protected Apex.Units.IUnitFacade _unit;

    protected WalkState _walkState;
    protected float _idleCounter;
    protected ActorBrain _target;
    protected float _updateChaseTimer;
    /// <summary>
    /// Seconds of paused chasing, counted down in UpdateChaseState. Zero or below means not frozen.
    /// </summary>
    protected float _freezeMovementDuration = -1.0f;

    /// <summary>
    /// Added to the target's predicted position. With IsOffsetAbsolute, it is tried on both sides
    /// and the nearer point wins.
    /// </summary>
    public Vector3 TargetOffset = new Vector3(6, 0, 0);
    public bool IsOffsetAbsolute = false;

    protected float delta = 0.1f;
    protected float _idleBuildUp = 0.1f;
    protected float _updateChaseEvery = 0.2f;

    protected virtual void Start()
    {
        _actor = GetComponent<ActorBrain>();
        _unit = this.GetUnitFacade();
        HumanoidSpeedComponent speedComponent = this.GetComponent<HumanoidSpeedComponent>();
        speedComponent.Run();

        _walkState = WalkState.Idle;
    }

    void Update()
    {
        if (_actor.LifeBrain.hp <= 0)
            return;

        UpdateChaseState();
        HandleMovementAnimation();
    }

    /// <summary>
    /// Uses a 0.1 threshold on velocity x and speed. For example, while moving right, x = -0.3
    /// switches to the backward state. x = 0.05 with speed 0.05 requests idle. Any other case only
    /// rescales the animation.
    /// </summary>
    protected virtual void HandleMovementAnimation()
    {
        if (_freezeMovementDuration > 0)
            return;
        

        if (_actor.AnimationFrozen)
            return;

        Vector3 velocity = _actor.Velocity;
        float currentSpeed = _actor.Velocity.magnitude;
        if (_walkState == WalkState.MovingRight)
        {
            if (velocity.x < -delta) // If is turning...
            {
                SetBackwardMovementState(currentSpeed);
            }
            else if (velocity.x < delta && currentSpeed < delta) // If not turning and stopped...
            {
                SetIdleState();
            }
            else
            {
                // With speed 3 and base speed 6, the time scale is 0.5. Anything at or above base
                // speed is capped at 1.
                SetMovementTimeScale(currentSpeed / _actor.GetBaseSpeed());
            }
        }
        else if (_walkState == WalkState.MovingLeft)
        {
            if (velocity.x > delta) // If is turning...
            {
                SetForwardMovementState(currentSpeed);
            }
            else if (velocity.x > -delta && currentSpeed < delta) // If not turning and stopped...
            {
                SetIdleState();
            }
            else
            {
                SetMovementTimeScale(currentSpeed / _actor.GetBaseSpeed());
            }
        }
        else
        {
            // Leaving idle needs speed above 0.1. Motion with a small x component defaults to the
            // forward state.
            if (velocity.x < -delta && currentSpeed > delta)
            {
                SetBackwardMovementState(currentSpeed);
            }
            else if (velocity.x > delta && currentSpeed > delta)
            {
                SetForwardMovementState(currentSpeed);
            }
            else
            {
                if (currentSpeed > delta)
                {
                    SetForwardMovementState(currentSpeed);
                }
            }
        }
    }

    protected void SetIdleState()
    {
        // Idle takes effect only after _idleBuildUp seconds of consecutive calls, so brief stops
        // between path updates do not flicker to idle.
        _idleCounter += Time.deltaTime;
        if (_idleCounter < _idleBuildUp)
        {
            return;
        }

        _idleCounter = 0;
        if (_walkState == WalkState.Idle)
        {
            SetMovementTimeScale(1.0f);
            return;
        }

        _walkState = WalkState.Idle;
        // Unlike BaseLocomotion, the idle animation is set directly, with no check for an empty
        // name.
        _actor.SpineSkeletonAnimation.state.SetAnimation(0, _actor.IdleAnimation, true);
        SetMovementTimeScale(1.0f);
    }

    protected void SetForwardMovementState(float velocityMagnitude)
    {
        _idleCounter = 0;
        if (_walkState == WalkState.MovingRight)
        {
            SetMovementTimeScale(velocityMagnitude / _actor.GetBaseSpeed());
            return;
        }

        _actor.SpineSkeletonAnimation.state.SetAnimation(0, this.GetForwardWalknimation(), true);
        _walkState = WalkState.MovingRight;
        _actor.SpineSkeletonAnimation.transform.localRotation = this.ForwardMovementRotation();
        SetMovementTimeScale(velocityMagnitude / _actor.GetBaseSpeed());
    }

    protected virtual void SetMovementTimeScale(float value)
    {
        // Clamping to 0..1 means moving faster than base speed never plays the walk faster than
        // normal.
        value = Mathf.Clamp01(value);
        Spine.TrackEntry track = _actor.SpineSkeletonAnimation.state.GetCurrent(0);
        if (track != null)
            track.TimeScale = value;
    }

    protected void SetBackwardMovementState(float velocityMagnitude)
    {
        _idleCounter = 0;
        if (_walkState == WalkState.MovingLeft)
        {
            SetMovementTimeScale(velocityMagnitude / _actor.GetBaseSpeed());
            return;
        }
        
        _actor.SpineSkeletonAnimation.state.SetAnimation(0, this.GetBackwardWalknimation(), true);
        _walkState = WalkState.MovingLeft;
        _actor.SpineSkeletonAnimation.transform.localRotation = this.BackwardMovementRotation();
        SetMovementTimeScale(velocityMagnitude / _actor.GetBaseSpeed());
    }

    protected virtual string GetBackwardWalknimation()
    {
        return _actor.BackwardWalkAnimation;
    }

    protected virtual string GetForwardWalknimation()
    {
        return _actor.ForwardWalkAnimation;
    }

    protected virtual Quaternion BackwardMovementRotation()
    {
        return Quaternion.Euler(0.0f, 180.0f, 0.0f);
    }

    protected virtual Quaternion ForwardMovementRotation()
    {
        return Quaternion.Euler(0.0f, 0.0f, 0.0f);
    }

    protected virtual void UpdateChaseState()
    {
        // The timer advances before any early return, including while frozen.
        _updateChaseTimer += Time.deltaTime;

        if (_actor.AnimationFrozen)
        {
            // While the animation is frozen, the unit is halted every frame but the target is
            // kept. The Resume call below restarts it.
            _unit.Stop();
            _unit.Wait(null);
            return;
        }

        if (_freezeMovementDuration > 0)
        {
            _freezeMovementDuration -= Time.deltaTime;
            return;
        }

        // When the period elapses, one period is subtracted and the target is cleared. This forces
        // a fresh search and MoveTo below, roughly every 0.2 s.
        if (_updateChaseTimer > _updateChaseEvery)
        {
            _updateChaseTimer -= _updateChaseEvery;
            _target = null;
        }

        if (_target == null || _target.LifeBrain.hp <= 0)
        {
            _target = this.FindTarget();
            // After a successful search the timer restarts. If nothing is found, the search
            // repeats on every frame.
            _updateChaseTimer = 0;
            if (_target == null)
                return;

            Vector3 target = GetMoveToPosition(_target);
            _unit.Resume();
            _unit.MoveTo(target, false);
        }
    }

    protected virtual ActorBrain FindTarget()
    {
        ActorBrain targetActor = cameraScript.I.GetClosestViking(this.transform, 20.0f);
        return targetActor;
    }

    protected virtual Vector3 GetMoveToPosition(ActorBrain target)
    {
        Vector3 targetPosition = target.transform.position;
        // Leads the destination by the current target's velocity over one update period. A target
        // at x 10 moving 5 units/s gives 10 + 1 + 6 = 17.
        Vector3 compensation = _target.Velocity * _updateChaseEvery;
        Vector3 offset = targetPosition + compensation + TargetOffset;
        if (!IsOffsetAbsolute)
            return offset;

        // Mirror point on the other side. From x 0 with the target at 10, the candidates are 16
        // and 4, so 4 is chosen.
        Vector3 other = (targetPosition + compensation) - TargetOffset;
        Vector3 closest = this.GetClosest(offset, other);
        return closest;
    }

    protected Vector3 GetClosest(Vector3 first, Vector3 second)
    {
        Vector3 myPos = this.transform.position;
        float dis1 = Vector3.Distance(myPos, first);
        float dis2 = Vector3.Distance(myPos, second);

        // Ties return the first point.
        if (dis1 > dis2)
            return second;
        return first;
    }

    protected bool BelongsToAPlayer(ActorBrain actor, Vector3 actorPosition)
    {
        // The cast requires every candidate to be a PossessableActorBrain; otherwise it throws
        // InvalidCastException.
        return ((PossessableActorBrain)actor).Player != null;
    }
}
