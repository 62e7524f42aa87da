/*
 * A destructible bush with the same per-frame update as other stationary destructibles when it is
 * not possessed. It also plays a reaction animation when a fast-moving possessable actor passes
 * through it. That check is throttled twice: by an attackCooldown timeout after each reaction and
 * by a 0.33 s polling interval. It is also skipped while the bush is not visible. A skeleton
 * reference is added for the reaction animation and handed to DelayedRemoveSkeletonRef with the
 * track's end time plus 0.1 s.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

public class BushBrain : DestructibleBrain
{
    [SpineAnimation("", "SpineSkeletonAnimation")]
    public string SomeoneMovedThroughAnimation;

    public float MoveThroughRadius = .5f;
    private float _frameCounter = 0f;
    private float CheckMovedThroughEverySeconds = 0.33f;
    private float timeOutCounter;

    public BushBrain()
    { }

    protected override void BetterUpdate(bool isAlive, float deltaTime)
    {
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

            // While the timeout is within attackCooldown, the method only adds time and returns.
            // That early return, like the ones below, skips UpdateAnimatonFreezeCountdown for that
            // frame.
            if (timeOutCounter <= attackCooldown)
            {
                timeOutCounter += deltaTime;
                return;
            }

            // Reached only once timeOutCounter has passed attackCooldown, because the block above
            // returns otherwise.
            if (timeOutCounter >= attackCooldown)
            {
                _frameCounter += deltaTime;

                // Polls once per CheckMovedThroughEverySeconds of accumulated time, which is 0.33
                // s.
                if (_frameCounter < CheckMovedThroughEverySeconds)
                    return;

                _frameCounter = 0;

                if (!IsVisible())
                    return;

                // Looks for the closest moving possessable actor within MoveThroughRadius, which
                // defaults to 0.5.
                var actorNear = cameraScript.I.GetClosestMovingPossesableGreedy(Transform, MoveThroughRadius);
                if (actorNear != null)
                {
                    // Comparing the squared magnitude with 1 tests for a speed above 1 without a
                    // square root.
                    if (actorNear.Velocity.sqrMagnitude > 1)
                    {
                        // Zeroing the timeout starts the attackCooldown wait again before the next
                        // reaction can play.
                        timeOutCounter = 0;

                        AddSkeletonRef();

                        var track = SpineSkeletonAnimation.state.SetAnimation(0, SomeoneMovedThroughAnimation, false);

                        StartCoroutine(DelayedRemoveSkeletonRef(track.EndTime + 0.1f));
                    }
                }
            }
        }

        UpdateAnimatonFreezeCountdown(deltaTime);
    }

    public override bool IsGrounded()
    {
        return true;
    }

    protected override void Start()
    {
        // Each bush gets a random phase between 0 and 0.33 s, so bushes placed together do not all
        // poll on the same frame.
        _frameCounter = UnityEngine.Random.Range(0, CheckMovedThroughEverySeconds);
        base.Start();
    }

    protected override void OnStartAndEnable()
    {
        base.OnStartAndEnable();
        // Called here without a delay argument, unlike the reaction path, which passes the track's
        // end time.
        StartCoroutine(DelayedRemoveSkeletonRef());
    }

    public override ComboStep Act(ActionButton a, bool canCombo, bool canActionGhost = true, bool isAI = false)
    {
        return base.Act(a, canCombo, canActionGhost, isAI);
    }
}
