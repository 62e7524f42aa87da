/*
 * A chaser that holds to one side of its target, walks with the backward animation and never
 * rotates. It attacks when the target is ahead of it and within XAttackRange. Start stretches idle
 * build-up to 0.5 s, and every animation step is copied into the actor's stats. UpdateChaseState
 * periodically re-picks the nearest player-owned target within 30 units. ChaseAndAttackTarget then
 * either attacks and freezes for AttackFreezeDuration or moves to a held position clamped to the
 * left limit. The empty SetMovementTimeScale leaves the walk speed unchanged.
 */
using UnityEngine;
using Apex.Steering.Components;
using Apex.Steering;
using Spine;

public class ChaseClosestEnemyWalkBackOnly : ChaseBehaviour
{
    protected override void Start()
    {
        base.Start();
        _idleBuildUp = 0.5f;
    }

    protected override void HandleMovementAnimation()
    {
        base.HandleMovementAnimation();
        _actor.Stats.WalkState = this._walkState;
    }

    protected override void UpdateChaseState()
    {
        // There is no AnimationFrozen check here. The timer keeps growing through a freeze, and
        // only one period is subtracted per frame. After a 2 s freeze, the periodic branch
        // therefore runs on roughly the next ten frames.
        _updateChaseTimer += Time.deltaTime;

        if (_freezeMovementDuration > 0)
        {
            _freezeMovementDuration -= Time.deltaTime;
            return;
        }

        if (_updateChaseTimer > _updateChaseEvery)
        {
            _updateChaseTimer -= _updateChaseEvery;

            // The periodic branch only acts when a target already exists. It switches to the
            // nearest player-owned actor, which may be null, and then chases or attacks.
            if (_target != null)
            {
                if (_target.LifeBrain.hp <= 0)
                {
                    this._target = null;
                }

                ActorBrain closest = cameraScript.I.GetClosestViking(this.transform, 30.0f, this.BelongsToAPlayer);
                if (_target != closest)
                    _target = closest;

                if (_target != null)
                {
                    this.ChaseAndAttackTarget();
                }
            }
        }
        
        if (_target == null || _target.LifeBrain.hp <= 0)
        {
            // Prefers player-owned actors and falls back to any actor within 30 units.
            _target = cameraScript.I.GetClosestViking(this.transform, 30.0f, this.BelongsToAPlayer);
            if (_target == null)
                _target = cameraScript.I.GetClosestViking(this.transform, 30.0f);
            _updateChaseTimer = 0;
            if (_target == null)
                return;

            Vector3 velocity = _target.Velocity;
            // The lead ignores horizontal target velocity; only y and z are predicted.
            velocity.x = 0f;
            Vector3 targetMoveToPos = _target.transform.position + (velocity * _updateChaseEvery) + TargetOffset;
            // Keeps the destination at least 5 units right of the global left limit.
            if (targetMoveToPos.x < GameGlobals.Global.ograniczenieLewe + 5.0f)
            {
                targetMoveToPos.x = GameGlobals.Global.ograniczenieLewe + 5.0f;
            }
            _unit.MoveTo(targetMoveToPos, false);
        }
    }

    private void ChaseAndAttackTarget()
    {
        Vector3 targetPos = _target.transform.position;

        // Attacks only when the target is both ahead and in range. It then stops, plays idle and
        // sets a freeze that UpdateChaseState counts down.
        if (this.IsInFrontOfMe(_target, targetPos, 30.0f))
        {
            if (this.IsInAttackRange(_target, targetPos, 30.0f))
            {
                _unit.Stop();
                _actor.ActionX(true);
                _actor.SpineSkeletonAnimation.state.SetAnimation(0, _actor.IdleAnimation, true);
                _actor.Stats.WalkState = this._walkState = WalkState.Idle;

                _freezeMovementDuration = AttackFreezeDuration;
            }
            else
            {
                Vector3 pos = this.transform.position;
                pos.z = targetPos.z;

                // The destination x is the larger of the current x and target x + offset + lead,
                // so this path never moves the unit left. At x 20 with the target at 8 and offset
                // 6, 14 < 20, so it stays at x 20 and only matches the target's z.
                float posirionningTarget = targetPos.x + TargetOffset.x + (_target.Velocity.x * _updateChaseEvery);
                if (posirionningTarget > pos.x)
                    pos.x = posirionningTarget;

                if (pos.x < GameGlobals.Global.ograniczenieLewe + 5.0f)
                {
                    pos.x = GameGlobals.Global.ograniczenieLewe + 5.0f;
                }
                _unit.MoveTo(pos, false);
            }
        }
        else
        {
            Vector3 pos = this.transform.position;
            pos.z = targetPos.z;

            float posirionningTarget = targetPos.x + TargetOffset.x + (_target.Velocity.x * _updateChaseEvery);
            if (posirionningTarget > pos.x)
                pos.x = posirionningTarget;

            if (pos.x < GameGlobals.Global.ograniczenieLewe + 5.0f)
            {
                pos.x = GameGlobals.Global.ograniczenieLewe + 5.0f;
            }
            _unit.MoveTo(pos, false);
        }
    }

    protected override void SetMovementTimeScale(float value)
    {
    }

    private bool IsInFrontOfMe(ActorBrain actor, Vector3 actorPosition, float sightAngle)
    {
        // The target must be at least 1 unit to the left. It must also lie within sightAngle
        // degrees of this transform's negative right axis.
        if (actorPosition.x + 1.0f > this.transform.position.x)
            return false;

        Vector3 forward = -this.transform.right;
        Vector3 playerToEnemy = actorPosition - this.transform.position;
        float angle = Vector3.Angle(playerToEnemy, forward);
        if (sightAngle > angle)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Both walk names return the backward walk, and both rotations below are identity, so the
    /// actor never turns around.
    /// </summary>
    protected override string GetBackwardWalknimation()
    {
        return _actor.BackwardWalkAnimation;
    }

    protected override string GetForwardWalknimation()
    {
        return _actor.BackwardWalkAnimation;
    }

    protected override Quaternion BackwardMovementRotation()
    {
        return Quaternion.Euler(0.0f, 0.0f, 0.0f);
    }

    protected override Quaternion ForwardMovementRotation()
    {
        return Quaternion.Euler(0.0f, 0.0f, 0.0f);
    }

    public Range XAttackRange;
    public float AttackFreezeDuration = 2.0f;

    private bool IsInAttackRange(ActorBrain actor, Vector3 actorPosition, float sightAngle)
    {
        // Signed distance, negative when the target is to the left. The angle parameter is not
        // consulted.
        float distance = actorPosition.x - this.transform.position.x;

        if (XAttackRange.IsWithin(distance))
        {
            return true;
        }
        return false;
    }

    private bool IsBehindMe(ActorBrain actor, Vector3 actorPosition)
    {
        if (actorPosition.x > this.transform.position.x)
            return true;
        return false;
    }
}
