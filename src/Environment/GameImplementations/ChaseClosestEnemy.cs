/*
 * Chases only player-owned actors within 20 units, and uses the forward walk for both directions,
 * so the two directions differ only in rotation.
 */
using UnityEngine;
using Apex.Steering.Components;
using Apex.Steering;
using Spine;

public class ChaseClosestEnemy : ChaseBehaviour
{
    protected override ActorBrain FindTarget()
    {
        ActorBrain targetActor = cameraScript.I.GetClosestViking(this.transform, 20.0f, this.BelongsToAPlayer);
        return targetActor;
    }

    protected override string GetBackwardWalknimation()
    {
        return _actor.ForwardWalkAnimation;
    }

    protected override string GetForwardWalknimation()
    {
        return _actor.ForwardWalkAnimation;
    }
}
