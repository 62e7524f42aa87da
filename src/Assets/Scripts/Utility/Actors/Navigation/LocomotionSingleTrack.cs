/*
 * Picks the walk state for a side-view actor each frame from its last stick input and its physical
 * speed. It then hands the result to the base class's SetLeft/SetRight/SetIdle methods. Frozen,
 * tripped, stunned, stopped or locked actors keep their current state. The current state decides
 * how much evidence a change needs, which stops single-frame flicker between left, right and idle.
 * OmniMove and LockFacingLeft use their own simpler rules and return early.
 */
using UnityEngine;

public class LocomotionSingleTrack : BaseLocomotion
{
    protected override void HandleMovementAnimation()
    {
        if (LockFacing)
        {
            return;
        }

        if (_actor.StateChangeFrozen)
            return;

        if (_actor.AnimationFrozen)
            return;

        // Both thresholds are squared below, so 0.3 becomes 0.09. The same 0.09 is used against
        // the raw input axis and against the squared speed.
        float velocityEpsilon = 0.3f;	// if stopped at an obstacle and one of the values are between lastEpsilon and nextEplisilon, don't reset to idle state

        if (_actor.IsTripped)
            return;

        if (_actor.IsStunned)
            return;

        if (_actor.IsLocomotionFacingLocked)
            return;

        // During a charge, an attack or combo movement the dead zone widens to 0.5, which is 0.25
        // after squaring. Small drift in those actions then does not change direction.
        if (_actor.ActorState == ActorState.Charging || _actor.ActorState == ActorState.Attacking ||
            (_actor.ComboMovementCounter != null && _actor.ComboMovementCounter.IsInEffect))
        {
            velocityEpsilon = 0.5f;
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

        // A slowdown with more than 0.033 s left resets the walk state and skips all direction
        // logic for this frame.
        if (_actor.SlowdownMovementCounter != null && _actor.SlowdownMovementCounter.IsInEffect &&
            _actor.SlowdownMovementCounter.TimeLeft > 0.033f)
        {
            ResetWalkState();
            return;
        }

        Vector3 velocity = _actor.Velocity;
        float horizontalVelocity = velocity.x;
        float velocityMagnitude = velocity.sqrMagnitude; // _actor.Velocity.magnitude doesn't use the sqrt()

        var input = _actor.LastInput;
        // The direction comes from input.x, replacing velocity.x, while the idle test still uses
        // the squared physical speed. Example: input.x = -0.5 < -0.09 chooses left. Input 0.05
        // with sqrMagnitude 0.04 chooses idle.
        horizontalVelocity = input.x;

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
            // Switching from Right to Left needs left input and a squared speed above the
            // threshold. Left input while nearly stopped falls to idle instead. An attack facing
            // lock keeps Right without any call.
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
            // From idle or any other state, each direction needs both input and movement. With an
            // attack facing lock, turning away from the current facing is refused and nothing is
            // set.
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
                // The current facing picks the side, so velocity without matching input keeps
                // moving the actor in the direction it already faces.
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
}
