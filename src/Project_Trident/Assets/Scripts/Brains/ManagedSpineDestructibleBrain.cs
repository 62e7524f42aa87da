/*
 * Destructible that, unless a player possesses it, runs its own lighter per-frame loop in place of
 * the base update: effects, throttled periodic updates, rotation and height correction, and the
 * current state delegate. Enabling starts DelayedRemoveSkeletonRef, and it always counts as
 * grounded.
 */
using UnityEngine;
using Spine;

public class ManagedSpineDestructibleBrain : DestructibleBrain
{
    protected override void Start()
    {
        base.Start();
    }

    protected override void OnStartAndEnable()
    {
        base.OnStartAndEnable();

        StartCoroutine(DelayedRemoveSkeletonRef());
    }

    protected override void GoBerserk()
    {
        base.GoBerserk();
    }

    public override bool IsGrounded()
    {
        return true; // A destructibleActor is'nt a GroundedSpineDestructibleActor
    }

    protected override void AddTurnOffSkeletonWhenInvisible()
    {
        //baseclass
    }

    protected override void BetterUpdate(bool isAlive, float deltaTime)
    {
        // With a player attached the full base update runs instead.
        if (Player != null)
        {
            base.BetterUpdate(isAlive, deltaTime);
            return;
        }

        EffectManager.Update(deltaTime);

        if (isAlive)
        {
            if (IsGrounded())
                AffectedStats.GroundedMode = GroundedMode.Grounded;
            else
                AffectedStats.GroundedMode = GroundedMode.InTheAir;



            // Periodic updates wait until the parent reset has happened: a positive counter counts
            // down, zero triggers ResetParent and moves to -1. Update10 then first fires on the
            // 11th frame and every 10 frames after; Update500ms fires once accumulated time passes
            // 0.5 s, keeping the remainder.
            if (_resetParentFramesCounter < 0)
            {
                _update10Counter++;
                if (_update10Counter > 10)
                {
                    _update10Counter -= 10;
                    Update10();
                }

                _update500msCounter += deltaTime;
                if (_update500msCounter > 0.5f)
                {
                    _update500msCounter -= 0.5f;
                    Update500ms();
                }
            }
            else if (_resetParentFramesCounter == 0)
            {
                ResetParent();
                _resetParentFramesCounter--;
            }
            else if (_resetParentFramesCounter > 0)
            {
                _resetParentFramesCounter--;
            }

            var position = Transform.position;
            if (_stateChangeFreezeTimer < StateChangeFreezeDuration)
            {
                _stateChangeFreezeTimer += deltaTime;
            }

            if (_fixRotation)
            {
                if (Transform.rotation != Quaternion.identity)
                    Transform.rotation = Quaternion.identity; // Fix rotation
            }

            // Any height below -0.01 or above 0.4 is snapped to 0.01, holding the object on the
            // floor.
            if (position.y < -0.01f)                          // We're going through the floor
            {
                position.y = 0.01f;                           // Set to floor level
                Transform.position = position;
            }
            else if (position.y > 0.4f)                       // We're going in the air
            {
                position.y = 0.01f;                           // Set to floor level
                Transform.position = position;
            } 

            if (_currentState != null)
            {
                _currentState(deltaTime);    // Execute current state
            }
        }

        // Runs for dead actors too, so animation freezes still expire.
        UpdateAnimatonFreezeCountdown(deltaTime);
    }
}
