/*
 * A destructible that always counts as grounded and calls RemoveSkeletonRef after each start or
 * enable. When no Player possesses it, it runs its own per-frame update instead of the base one.
 * That update ticks effects and, while alive, does three things: it runs the throttled Update10
 * and Update500ms callbacks or counts down a pending parent reset, snaps its height back to 0.01
 * when it leaves the band from -0.01 to 0.4, and runs the current state delegate.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

public class BarrelBrain : DestructibleBrain
{
    public BarrelBrain()
    { }

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnStartAndEnable()
    {
        base.OnStartAndEnable();

        RemoveSkeletonRef();
    }

    protected override void GoBerserk()
    {
        base.GoBerserk();
    }

    public override bool IsGrounded()
    {
        return true;
    }

    protected override void AddTurnOffSkeletonWhenInvisible()
    {
    }

    protected override void BetterUpdate(bool isAlive, float deltaTime)
    {
        // A possessed barrel uses the full base update.
        if (Player != null)
        {
            base.BetterUpdate(isAlive, deltaTime);
            return;
        }

        EffectManager.Update(deltaTime);
        if (isAlive)
        {
            if (IsGrounded())
            {
                AffectedStats.GroundedMode = GroundedMode.Grounded;
            }
            else
            {
                AffectedStats.GroundedMode = GroundedMode.NonGrounded;
            }

            // A negative counter means no parent reset is pending. At zero, ResetParent runs once
            // and the counter moves to -1. Positive values count down by one per frame.
            if (_resetParentFramesCounter < 0)
            {
                _update10Counter++;
                // Update10 fires once every ten frames: the counter rises to 11, fires, and drops
                // back to 1.
                if (_update10Counter > 10)
                {
                    _update10Counter -= 10;
                    Update10();
                }

                _update500msCounter += deltaTime;
                if (_update500msCounter > 0.5f)
                {
                    // Subtracting instead of zeroing keeps the leftover time, so 0.52 becomes
                    // 0.02.
                    _update500msCounter -= .5f;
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

            Vector3 pos = Transform.position;
            if (_fixRotation && Transform.rotation != Quaternion.identity)
            {
                Transform.rotation = Quaternion.identity;
            }

            // Both out-of-range cases snap to 0.01, so a barrel at y 0.5 or y -0.2 ends up at
            // 0.01.
            if (pos.y < -0.01f)
            {
                pos.y = 0.01f;
                Transform.position = pos;
            }
            else if (pos.y > .4f)
            {
                pos.y = 0.01f;
                Transform.position = pos;
            }

            if (_currentState != null)
            {
                _currentState(deltaTime);
            }
        }

        UpdateAnimatonFreezeCountdown(deltaTime);
    }
}
