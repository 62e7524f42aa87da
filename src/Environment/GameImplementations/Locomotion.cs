/*
 * Chooses walk, idle and facing each frame for an actor driven by input and velocity. It returns
 * early while facing is locked, state or animation is frozen, the actor is tripped, stunned or
 * locomotion-facing-locked, or movement is stopped. Horizontal direction comes from LastInput.x
 * unless user input is globally blocked, in which case velocity x is used. Both are compared
 * against the squared threshold. The current walk state selects the branch that moves between
 * left, right and idle through the base methods. While attack facing is locked, reversing
 * direction is suppressed.
 */
using UnityEngine;

public class Locomotion : BaseLocomotion
{
    protected override void HandleMovementAnimation()
    {
        if (LockFacing)
            return;

        if (_actor.StateChangeFrozen)
            return;
        
        if (_actor.AnimationFrozen)
            return;

        float delta = 0.1f;
        if (_actor.IsTripped)
        {
            return;
        }

        if (_actor.IsStunned)
        {
            return;
        }

        if (_actor.IsLocomotionFacingLocked)
            return;

        if (_actor.ActorState == ActorState.Berserking || _actor.ActorState == ActorState.Hitting || (_actor.ComboMovementCounter != null && _actor.ComboMovementCounter.IsInEffect))
        {
            // A larger threshold during berserking, hitting or an active combo makes changes of
            // direction need stronger input.
            delta = 0.2f;
        }
        if (_actor.StopMovementDuration > 0)
        {
            return;
        }
        if (_actor.StopMovementCounter != null && _actor.StopMovementCounter.IsInEffect)
        {
            return;
        }
        bool isStopped = _actor.IsAttackFacingLocked;

        // The threshold is squared and applied to both input x and velSq. 0.1 becomes 0.01 and 0.2
        // becomes 0.04, so input x -0.02 still counts as left in the normal case.
        delta = delta * delta;
        Vector3 velocity = _actor.Velocity;

        float inputX = velocity.x;
        float velSq = velocity.sqrMagnitude;

        if(!GameGlobals.Global.blockUserInput)
        {
            inputX = _actor.LastInput.x;
        }

        if (_walkState == WalkState.Unknown)
        {
            if (inputX < -delta) // If is turning left...
            {
                this.SetLeftMovementState(velSq, inputX);
            }
            else if (inputX < delta && velSq < delta) // If not turning and stopped...
            {
                this.SetIdleState();
            }
            else
            {
                this.SetRightMovementState(velSq, inputX);
            }
        }
        else if (_walkState == WalkState.Standing)
        {
            // Standing only flips facing and never changes the animation.
            if (inputX < -delta) // If is turning left...
            {
                this.SetFacingLeft();
            }
            else if (inputX < delta && velSq < delta) // If not turning and stopped...
            {
                // Do nothing (no reason to turn or to work)
            }
            else
            {
                this.SetFacingRight();
            }
        }
        else if (_walkState == WalkState.MovingRight)
        {
            if (inputX < -delta && velSq > delta) // If is turning left...
            {
                // While attack facing is locked, a reversal is ignored for this frame and the
                // current state is kept.
                if (isStopped)
                    return;
                this.SetLeftMovementState(velSq, inputX);
            }
            else if (inputX < delta && velSq < delta) // If not turning and stopped...
            {
                this.SetIdleState();
            }
            else
            {
                this.SetRightMovementState(velSq, inputX);
            }
        }
        else  if (_walkState == WalkState.MovingLeft)
        {
            if (inputX > delta && velSq > delta) // If is turning right...
            {
                if (isStopped)
                    return;
                this.SetRightMovementState(velSq, inputX);
            }
            else if (inputX > -delta && velSq < delta) // If not turning and stopped...
            {
                this.SetIdleState();
            }
            else
            {
                this.SetLeftMovementState(velSq, inputX);
            }
        }

        else
        {
            // Leaving idle or another state needs both input and velSq past the threshold. When
            // there is motion but no clear input, the current facing picks the direction.
            if (inputX < -delta && velSq > delta)
            {
                if (isStopped)
                {
                    if (_actor.FacingVector.x > 0)
                        return;
                }
                this.SetLeftMovementState(velSq, inputX);
            }
            else if (inputX > delta && velSq > delta)
            {
                if (isStopped)
                {
                    if (_actor.FacingVector.x < 0)
                        return;
                }
                this.SetRightMovementState(velSq, inputX);
            }
            else
            {
                if (velSq > delta)
                {
                    if (isStopped)
                    {
                        // With attack facing locked, an actor facing left and moving without clear
                        // input is left unchanged here.
                        if (_actor.FacingVector.x < 0)
                            return;
                    }
                    if (_actor.FacingVector.x > 0)
                        this.SetRightMovementState(velSq, inputX);
                    else
                        this.SetLeftMovementState(velSq, inputX);
                }
                else
                {
                    this.SetIdleState();
                }
            }
        }
    }
}
