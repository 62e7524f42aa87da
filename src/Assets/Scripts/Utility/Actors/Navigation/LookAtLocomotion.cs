/*
 * Walk-state logic for actors using the base locomotion, with a tighter dead zone and no
 * LockFacing or slowdown checks. It also overrides the three state setters. Idle is delayed while
 * charging. Each setter compares the stored walk state and walk mode with the current ones: a
 * repeat call only refreshes the animation time scale and corrects facing. A real change records
 * the new state and walk mode. Facing turns on entry only in FreeMove with Run or Sprint.
 */
using UnityEngine;


public class LookAtLocomotion : BaseLocomotion
{
    protected override void HandleMovementAnimation()
    {
        if (_actor.StateChangeFrozen)
            return;

        if (_actor.AnimationFrozen)
            return;

        // A dead zone of 0.1 becomes 0.01 after squaring. It is compared against both input.x and
        // the squared speed.
        float velocityEpsilon = 0.1f;	// if stopped at an obstacle and one of the values are between lastEpsilon and nextEplisilon, don't reset to idle state

        if (_actor.IsTripped)
            return;

        if (_actor.IsStunned)
            return;

        if (_actor.IsLocomotionFacingLocked)
            return;

        if (_actor.ActorState == ActorState.Charging || _actor.ActorState == ActorState.Attacking ||
            (_actor.ComboMovementCounter != null && _actor.ComboMovementCounter.IsInEffect))
        {
            // Raised to 0.2, which is 0.04 squared, during a charge, an attack or combo movement.
            velocityEpsilon = 0.2f;
        }

        if (_actor.StopMovementDuration > 0f)
        {
            return;
        }

        if (_actor.StopMovementCounter != null && _actor.StopMovementCounter.IsInEffect)
        {
            return;
        }

        bool isAttackFacingLocked = _actor.IsAttackFacingLocked;

        // apply square law
        velocityEpsilon *= velocityEpsilon;

        Vector3 velocity = _actor.Velocity;
        float horizontalVelocity = velocity.x;
        float velocityMagnitude = velocity.sqrMagnitude; // _actor.Velocity.magnitude doesn't use the sqrt()

        var input = _actor.LastInput;
        // The direction comes from the stick axis, replacing velocity.x. Example: input.x = 0.3 >
        // 0.01 with speed² 0.5 chooses right from idle.
        horizontalVelocity = input.x;

        // In OmniMove any left input beyond the dead zone goes left. Idle needs both input and
        // speed inside it, and everything else goes right.
        if (_walkState == WalkState.OmniMove)
        {
            if (horizontalVelocity < -velocityEpsilon)
            {
                SetLeftMovementState(velocityMagnitude, horizontalVelocity);
            }
            else if (horizontalVelocity < velocityEpsilon && velocityMagnitude < velocityEpsilon)
            {
                SetIdleState();
            }
            else
            {
                SetRightMovementState(velocityMagnitude, horizontalVelocity);
            }

            return; // OmniMove works differently from FreeMove and StrafeMove
        }
        else if (_walkState == WalkState.LockFacingLeft)
        {
            if (horizontalVelocity < -velocityEpsilon)
            {
                SetFacingLeft();
            }
            else if (horizontalVelocity < velocityEpsilon && velocityMagnitude < velocityEpsilon)
            {
            }
            else
            {
                SetFacingRight();
            }

            return;
        }


        // commit to the state we're currently in
        if (_walkState == WalkState.Right)
        {
            // Leaving Right needs left input plus real speed. Left input while nearly stopped
            // becomes idle. An attack facing lock returns with Right kept.
            if (horizontalVelocity < -velocityEpsilon && velocityMagnitude > velocityEpsilon)
            {
                if (isAttackFacingLocked)
                    return;
                SetLeftMovementState(velocityMagnitude, horizontalVelocity);
            }
            else if (horizontalVelocity < velocityEpsilon && velocityMagnitude < velocityEpsilon)
            {
                SetIdleState();
            }
            else
            {
                SetRightMovementState(velocityMagnitude, horizontalVelocity);
            }
        }
        else if (_walkState == WalkState.Left)
        {
            if (horizontalVelocity > velocityEpsilon && velocityMagnitude > velocityEpsilon)
            {
                if (isAttackFacingLocked)
                    return;
                SetRightMovementState(velocityMagnitude, horizontalVelocity);
            }
            else if (horizontalVelocity > -velocityEpsilon && velocityMagnitude < velocityEpsilon)
            {
                SetIdleState();
            }
            else
            {
                SetLeftMovementState(velocityMagnitude, horizontalVelocity);
            }
        }
        else
        {
            // From idle, a direction needs input and speed together. Under an attack facing lock,
            // turning away from the current facing is refused.
            if (horizontalVelocity < -velocityEpsilon && velocityMagnitude > velocityEpsilon)
            {
                if (isAttackFacingLocked && _actor.FacingVector.x > 0)
                    return;
                SetLeftMovementState(velocityMagnitude, horizontalVelocity);
            }
            else if (horizontalVelocity > velocityEpsilon && velocityMagnitude > velocityEpsilon)
            {
                if (isAttackFacingLocked && _actor.FacingVector.x < 0)
                    return;
                SetRightMovementState(velocityMagnitude, horizontalVelocity);
            }
            else if (velocityMagnitude > velocityEpsilon)
            {
                // if velocity is from outside controls, then horizontalVelocity will be zero.
                // if velocity is contributed from the controls, then velocity magnitude will be very low,
                // thus any velocity from the outside will flip the sprite. This will allow wind etc. to affect heading.
                if (isAttackFacingLocked && _actor.FacingVector.x < 0)
                    return;
                // The side comes from the current facing, so outside velocity without input
                // continues in the faced direction.
                if (_actor.FacingVector.x > 0)
                {
                    SetRightMovementState(velocityMagnitude, horizontalVelocity);
                }
                else
                {
                    SetLeftMovementState(velocityMagnitude, horizontalVelocity);
                }
            }
            else
            {
                SetIdleState();
            }
        }
    }

    public override void SetIdleState()
    {
        // HACK: this idleState will be called in the Locomotion call,
        // and might interrupt the animation to charge, attack etc.
        // thus we prefer to grow the idle state naturally.
        // since the Locomotion class calls HandleMovementAnimation each frame, 
        // we execute the SetMovementTimeScale as well...
        if (_actor.Stats.ActorState == ActorState.Charging)
        {
            // While charging, each idle request adds the frame time, and idle only proceeds once
            // the total reaches _idleBuildUp. The counter is then cleared. Any left or right
            // movement call in between sets it back to zero.
            _idleCounter += Time.deltaTime;
            if (_idleCounter < _idleBuildUp)
            {
                return;
            }
            _idleCounter = 0f;
        }

        WalkMode walkMode = _actor.AffectedStats.WalkMode;
        // Already idle in the same walk mode, so only the animation time scale returns to 1. A
        // walk-mode change counts as a new idle entry and is recorded.
        if (_walkState == WalkState.Idle && _previousWalkMode == walkMode)
        {
            SetMovementTimeScale(1);
            return;
        }

        _walkState = WalkState.Idle;
        _previousWalkMode = walkMode;
        SetMovementTimeScale(1);
    }

    protected override void SetRightMovementState(float velocityMagnitude, float direction)
    {
        // Movement restarts the charging idle build-up from zero.
        _idleCounter = 0f;

        // Staying Right in the same walk mode: facing is corrected when facing x and direction
        // have opposite signs, unless the mode is Set. Example: facing -1 times direction 0.5
        // gives -0.5 < 0, so the actor turns right.
        if (_walkState == WalkState.Right && _previousWalkMode == _actor.AffectedStats.WalkMode)
        {
            if (_previousWalkMode != WalkMode.Set)
            {
                if (_actor.FacingVector.x * direction < 0)
                {
                    SetFacingRight();
                }
            }
            // The squared speed from HandleMovementAnimation is what DetermineMovementTimeScale
            // receives.
            SetMovementTimeScale(DetermineMovementTimeScale(velocityMagnitude));
            return;
        }

        _walkState = WalkState.Right;
        // On entering Right, facing turns only in FreeMove with Run or Sprint. Other move types
        // and walk modes keep the current facing.
        if (_moveMode == ModuleMovementType.FreeMove)
        {
            if (_actor.AffectedStats.WalkMode != WalkMode.Set)
            {
                if (_actor.AffectedStats.WalkMode == WalkMode.Run)
                {
                    SetFacingRight();
                }
                else if (_actor.AffectedStats.WalkMode == WalkMode.Sprint)
                {
                    SetFacingRight();
                }
            }
        }

        // Stored so the next call can tell whether the walk mode changed and the state must be
        // entered again.
        _previousWalkMode = _actor.AffectedStats.WalkMode;
        SetMovementTimeScale(DetermineMovementTimeScale(velocityMagnitude));
    }

    protected override void SetLeftMovementState(float velocityMagnitude, float direction)
    {
        _idleCounter = 0f;
        // Mirrors the right-side logic. Here the time scale is set before the facing correction.
        if (_walkState == WalkState.Left && _previousWalkMode == _actor.AffectedStats.WalkMode)
        {
            SetMovementTimeScale(DetermineMovementTimeScale(velocityMagnitude));
            if (_previousWalkMode != WalkMode.Set)
            {
                if (_actor.FacingVector.x * direction < 0)
                {
                    SetFacingLeft();
                }
            }
            return;
        }

        _walkState = WalkState.Left;
        if (_moveMode == ModuleMovementType.FreeMove)
        {
            if (_actor.AffectedStats.WalkMode != WalkMode.Set)
            {
                if (_actor.AffectedStats.WalkMode == WalkMode.Run)
                {
                    SetFacingLeft();
                }
                else if (_actor.AffectedStats.WalkMode == WalkMode.Sprint)
                {
                    SetFacingLeft();
                }
            }
        }

        _previousWalkMode = _actor.AffectedStats.WalkMode;
        SetMovementTimeScale(DetermineMovementTimeScale(velocityMagnitude));
    }
}
