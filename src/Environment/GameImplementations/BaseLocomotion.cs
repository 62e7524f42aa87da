/*
 * Drives a Spine-animated actor's walk, idle and facing animations from the ActorBrain on the same
 * GameObject. Awake caches the brain and its skeleton. Each Update, while the actor is alive and
 * time is passing, calls the overridable HandleMovementAnimation and then copies the resulting
 * walk state into the actor's stats. Subclasses decide when to call SetIdleState,
 * SetLeftMovementState and SetRightMovementState. Those methods replace track 0's looping
 * animation only when the walk state or walk mode changes; otherwise they just update the track's
 * time scale. Facing is a 0 or 180 degree Y rotation of the skeleton transform, which the LookAt
 * methods flip toward a point.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections;

public class BaseLocomotion : UnityEngine.MonoBehaviour
{
    protected ActorBrain _actor;
    public bool LockFacing;

    protected WalkState _walkState;
    protected SkeletonAnimation SpineSkeletonAnimation;
    /// <summary>
    /// Seconds of consecutive SetIdleState calls summed while berserking. Both movement-state
    /// methods reset it to zero.
    /// </summary>
    protected float _idleCounter;
    /// <summary>
    /// Walk mode at the last animation choice. If the current mode differs, the animation is chosen
    /// again even when the walk state is unchanged.
    /// </summary>
    protected WalkMode _previousWalkMode;

    public float MovementTimeScale = 1.0f;
    public bool UseMovementAnimationSpeedScaling = true;
    protected ModuleMovementType _moveMode = ModuleMovementType.FreeMove;

    protected float delta = 0.1f;
    /// <summary>
    /// Seconds of uninterrupted idle requests needed before idle is applied while berserking.
    /// </summary>
    protected float _idleBuildUp = 0.1f;

    void Awake()
    {
        // Requires an ActorBrain on the same GameObject. The skeleton reference is copied from it,
        // so it is only as valid as the actor's own field.
        _actor = GetComponent<ActorBrain>();
        _walkState = WalkState.Idle;
        SpineSkeletonAnimation = _actor.SpineSkeletonAnimation;
    }

    void Update()
    {
        if (!_actor.IsAlive())
            return;

        // Frames with zero elapsed time, such as those while Time.timeScale is 0, change neither
        // animation nor stats.
        if (Time.deltaTime == 0)
            return;

        HandleMovementAnimation();
        // Written every frame after the animation step, so Stats always reflects this frame's
        // decision.
        _actor.Stats.WalkState = _walkState;
    }

    public void ResetWalkState()
    {
        // Unknown matches none of the same-state shortcuts, so Locomotion's next update chooses
        // left, right or idle from scratch.
        _walkState = WalkState.Unknown;
    }

    /// <summary>
    /// Decides facing from the last input's x and the squared velocity against 0.1. For example,
    /// input x -0.5 turns left. Input x 0.05 with velSq 0.01 keeps the current facing. Input x 0.05
    /// with velSq 0.5 faces right.
    /// </summary>
    public virtual void HandleFacing()
    {
        if (LockFacing)
            return;

        float delta = 0.1f;
        Vector3 velocity = _actor.Velocity;
        float inputX = _actor.LastInput.x;
        float velSq = velocity.sqrMagnitude;

        if (inputX < -delta) // If is turning left...
        {
            SetFacingLeft();
        }
        else if (inputX < delta && velSq < delta) // If not turning and stopped...
        {
            // Do nothing (no reason to turn or to work)
        }
        else
        {
            SetFacingRight();
        }
    }

    protected virtual void HandleMovementAnimation()
    {
    }

    protected float DetermineMovementTimeScale(float velocityMagnitude)
    {
        // The velocity argument is not used; the result is always the public MovementTimeScale
        // field.
        return MovementTimeScale;
    }

    /// <summary>
    /// Affects only track 0 and applies the value unclamped. It is a no-op when there is no
    /// skeleton or no current entry.
    /// </summary>
    public void SetMovementTimeScale(float value)
    {
        if (SpineSkeletonAnimation == null)
            return;
        Spine.TrackEntry track = SpineSkeletonAnimation.state.GetCurrent(0);
        if (track != null)
            track.TimeScale = value;
    }

    /// <summary>
    /// While berserking, idle is applied only once the calls have added up to _idleBuildUp seconds.
    /// At 60 fps, 0.1 s takes about six consecutive frames. Any movement call in between resets the
    /// count.
    /// </summary>
    public virtual void SetIdleState()
    {
        if (_actor.Stats.ActorState == ActorState.Berserking)
        {
            _idleCounter += Time.deltaTime;
            if (_idleCounter < _idleBuildUp)
            {
                return;
            }

            _idleCounter = 0;
        }

        WalkMode currentWalkMode = _actor.AffectedStats.WalkMode;
        if (_walkState == WalkState.Idle && _previousWalkMode == currentWalkMode)
        {
            // Already idle in the same mode: the time scale is reset so idle plays at normal
            // speed, and the animation is not reapplied.
            SetMovementTimeScale(1.0f);
            return;
        }

        _walkState = WalkState.Idle;

        // Defensive Idle
        if (currentWalkMode == WalkMode.Defensive)
        {
            // Falls back to the plain idle animation when the actor has no defence idle.
            string animationToPlay = string.IsNullOrEmpty(_actor.DefenceIdle) ? _actor.IdleAnimation : _actor.DefenceIdle;
            SetWalkStateAnimation(0, animationToPlay, true);
        }
        else
        {
            SetWalkStateAnimation(0, _actor.IdleAnimation, true);
        }

        _previousWalkMode = currentWalkMode;
        SetMovementTimeScale(1.0f);
    }

    /// <summary>
    /// velocityMagnitude only feeds DetermineMovementTimeScale, and direction is the signed
    /// horizontal input. When the actor is already moving right in the same walk mode, it re-faces
    /// right only if FacingVector.x and direction have opposite signs outside Defensive mode. It
    /// then refreshes the time scale.
    /// </summary>
    protected virtual void SetRightMovementState(float velocityMagnitude, float direction)
    {
        _idleCounter = 0;
        if (_walkState == WalkState.MovingRight && _previousWalkMode == _actor.AffectedStats.WalkMode)
        {
            if (_previousWalkMode != WalkMode.Defensive && _actor.FacingVector.x * direction < 0.0f)
            {
                SetFacingRight();
            }

            SetMovementTimeScale(DetermineMovementTimeScale(velocityMagnitude));
            return;
        }

        _walkState = WalkState.MovingRight;

        // In free move the animation depends on walk mode. Defensive never turns the actor, so
        // moving right while facing left plays the backward walk. Aggressive and Attacks mode face
        // the movement direction. Any other mode keeps the current animation, but the state still
        // becomes MovingRight.
        if (_moveMode == ModuleMovementType.FreeMove)
        {
            if (_actor.AffectedStats.WalkMode == WalkMode.Defensive)
            {
                if (_actor.FacingVector.x > 0)
                {
                    string attackWalk = _actor.ActorState == ActorState.Berserking ? _actor.BerserkingFwdWalkAnim : _actor.ForwardWalkAnimation;
                    // A set DefenceForwardWalkAnimation takes priority. Otherwise the berserking
                    // or normal forward walk is used, depending on actor state.
                    string defensveForwardWalk = string.IsNullOrEmpty(_actor.DefenceForwardWalkAnimation) ? attackWalk : _actor.DefenceForwardWalkAnimation;
                    
                    SetWalkStateAnimation(0, defensveForwardWalk, true);
                }
                else
                {
                    SetWalkStateAnimation(0, _actor.BackwardWalkAnimation, true);
                }
            }
            else if (_actor.AffectedStats.WalkMode == WalkMode.Aggressive)
            {
                SetWalkStateAnimation(0, _actor.ForwardWalkAnimation, true);
                SetFacingRight();
            }
            else if (_actor.AffectedStats.WalkMode == WalkMode.Attacks)
            {
                SetWalkStateAnimation(0, _actor.ForwardWalkAnimation, true);
                SetFacingRight();
            }
        }
        else
        {
            // Other movement types choose by actor state. The default case leaves the current
            // animation playing.
            switch (_actor.ActorState)
            {
                case ActorState.Hitting:
                    SetWalkStateAnimation(0, _actor.ForwardWalkAnimation, true);
                    break;
                case ActorState.BowStance:
                    SetWalkStateAnimation(0, _actor.ForwardWalkAnimation, true);
                    break;
                case ActorState.Berserking:
                    SetWalkStateAnimation(0, _actor.BerserkingFwdWalkAnim, true);
                    break;
                default:
                    break;
            }
        }
        
        // Recorded after the choice so that the next call in the same mode takes the shortcut
        // above.
        _previousWalkMode = _actor.AffectedStats.WalkMode;
        SetMovementTimeScale(DetermineMovementTimeScale(velocityMagnitude));
    }

    protected virtual void SetFacingLeft()
    {
        // Left is a 180 degree turn about Y, which mirrors the skeleton; right is the identity
        // rotation.
        SpineSkeletonAnimation.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
    }

    protected virtual void SetFacingRight()
    {
        SpineSkeletonAnimation.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
    }

    /// <summary>
    /// Mirror of SetRightMovementState. Here, facing right in Defensive mode plays the backward
    /// walk, and facing left plays the defensive or forward walk.
    /// </summary>
    protected virtual void SetLeftMovementState(float velocityMagnitude, float direction)
    {
        _idleCounter = 0;
        if (_walkState == WalkState.MovingLeft && _previousWalkMode == _actor.AffectedStats.WalkMode)
        {
            SetMovementTimeScale(DetermineMovementTimeScale(velocityMagnitude));
           
            if (_previousWalkMode != WalkMode.Defensive && _actor.FacingVector.x * direction < 0.0f)
            {
                SetFacingLeft();
            }
            return;
        }

        _walkState = WalkState.MovingLeft;

        if (_moveMode == ModuleMovementType.FreeMove)
        {
            if (_actor.AffectedStats.WalkMode == WalkMode.Defensive)
            {
                if (_actor.FacingVector.x > 0)
                {
                    SetWalkStateAnimation(0, _actor.BackwardWalkAnimation, true);
                }
                else
                {
                    string attackWalk = _actor.ActorState == ActorState.Berserking ? _actor.BerserkingFwdWalkAnim : _actor.ForwardWalkAnimation;
                    string defensveForwardWalk = string.IsNullOrEmpty(_actor.DefenceForwardWalkAnimation) ? attackWalk : _actor.DefenceForwardWalkAnimation;
                    SetWalkStateAnimation(0, defensveForwardWalk, true);
                }
            }
            else if (_actor.AffectedStats.WalkMode == WalkMode.Aggressive)
            {
                SetWalkStateAnimation(0, _actor.ForwardWalkAnimation, true);
                SetFacingLeft();
            }
            else if (_actor.AffectedStats.WalkMode == WalkMode.Attacks)
            {
                SetWalkStateAnimation(0, _actor.ForwardWalkAnimation, true);
                SetFacingLeft();
            }
        }
        else
        {
            // In non-free movement, walking left uses the backward animations.
            switch (_actor.ActorState)
            {
                case ActorState.Hitting:
                    SetWalkStateAnimation(0, _actor.BackwardWalkAnimation, true);
                    break;
                case ActorState.BowStance:
                    SetWalkStateAnimation(0, _actor.BackwardWalkAnimation, true);
                    break;
                case ActorState.Berserking:
                    SetWalkStateAnimation(0, _actor.BerserkingBackWalkAnim, true);
                    break;
                default:
                    break;
            }
        }

        _previousWalkMode = _actor.AffectedStats.WalkMode;
        SetMovementTimeScale(DetermineMovementTimeScale(velocityMagnitude));
    }

    /// <summary>
    /// Logs a warning and returns for a null or empty name. Also returns when the same animation
    /// name is already current on the track, so a looping walk is not restarted from its first
    /// frame on every call.
    /// </summary>
    protected virtual void SetWalkStateAnimation(int track, string animation, bool loop)
    {
        if (string.IsNullOrEmpty(animation))
        {
            UnityEngine.Debug.LogWarningFormat("Trying to set null or empty animation in {0}.", this.name);
            return;
        }

        Spine.TrackEntry entry = SpineSkeletonAnimation.state.GetCurrent(track);

        if (entry != null && entry.Animation.Name == animation)
            return;

        SpineSkeletonAnimation.state.SetAnimation(track, animation, loop);
    }

    public void LookAt(Transform target, float duration)
    {
        Vector3 position = target.position;
        this.LookAt(position, duration);
    }

    /// <summary>
    /// A target x strictly greater than the actor's x means right, and an equal x counts as left.
    /// If the actor already faces that way, it returns without locking. Otherwise it flips and
    /// locks facing for the duration.
    /// </summary>
    public void LookAt(Vector3 targetPosition, float duration)
    {
        if (targetPosition.x > _actor.Transform.position.x)
        {
            if (_actor.FacingVector.x > 0.0f)
            {
                return;
            }
            SetFacingRight();
        }
        else
        {
            if (_actor.FacingVector.x < 0.0f)
            {
                return;
            }
            SetFacingLeft();
        }

        _actor.SetLockFacing(duration);
    }

    public void ForceLookAt(Transform target)
    {
        Vector3 position = target.position;
        this.ForceLookAt(position);
    }

    /// <summary>
    /// Same flip as LookAt, but no facing lock is set and the LockFacing flag is ignored.
    /// </summary>
    public void ForceLookAt(Vector3 targetPosition)
    {
        if (targetPosition.x > _actor.Transform.position.x)
        {
            if (_actor.FacingVector.x > 0.0f)
            {
                return;
            }
            SetFacingRight();
        }
        else
        {
            if (_actor.FacingVector.x < 0.0f)
            {
                return;
            }
            SetFacingLeft();
        }
    }

    public void DelayedLookAt(Transform target, float delay, float duration)
    {
        // LockFacing is checked only when scheduling. After the delay, LookAt runs even if facing
        // has become locked.
        if (LockFacing)
            return;

        StartCoroutine(_delayedLookAt(target, delay, duration));
    }

    private IEnumerator _delayedLookAt(Transform target, float delay, float duration)
    {
        yield return new WaitForSeconds(delay);
        LookAt(target, duration);
        yield break;
    }

    /// <summary>
    /// Releases the actor and skeleton references. The other methods that read them must not run
    /// afterwards.
    /// </summary>
    internal void Clear()
    {
        _actor = null;
        SpineSkeletonAnimation = null;
    }
}
