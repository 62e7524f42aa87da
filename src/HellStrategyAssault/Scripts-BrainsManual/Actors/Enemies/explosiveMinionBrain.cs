/*
 * Runs this enemy's self-destruct death. OnSuicide zeroes its hit points, raises the Died and
 * enemy death events, and drops its target, shadow, stun and trip state, behaviour trees,
 * pathfinding and movement slowdown. It then starts a coroutine that stops its Spine animation
 * and, two seconds later, queues it for cleanup. The enemy treats every other actor as hostile,
 * and its attack timer starts at the full cooldown.
 */
using System.Collections;
using UnityEngine;

public class explosiveMinionBrain : EnemyBrain
{
    protected override void Start()
    {
        base.Start();
        timeOutCounter = this.attackCooldown;
    }

    protected override void OnSuicide()
    {
        // The hp is read before zeroing so the death record can carry it. With 30 hp left, both hp
        // arguments are 30.
        int hp = LifeBrain.hp;
        LifeBrain.hp = 0;
        Died.Invoke(this, new DeathHandler(LifeBrain, null, hp, hp, true, true, false));

        this.ActorEventsHub.Invoke(
            this,
            new ActorEventsArgs(ActorEvents.EnemyDeath, null));

        if (this.DeadMaterial != null)
        {
            this.EffectManager.ApplyEffect(this._deadEffect);
        }

        // A null target passed with true clears whatever this actor had marked.
        MarkMyTarget(null, true);
        if (this.actorShadow != null)
        {
            this.actorShadow.HideShadow();
        }
        this.OnDeath_PossessableActor();
        if (this.Player != null)
        {
            this.Player.VibrateDeath();
        }

        this.ActorEventsHub.Invoke(
            this,
            new ActorEventsArgs(ActorEvents.EnemyAfterDeath));

        this.IsStunned = false;
        this.IsStunnedThisFrame = false;
        this.IsTripped = false;
        this.IsTrippedThisFrame = false;

        this._trippingMeActor = null;
        this.OnActorDeath(default(DeathHandler));
        this.SetThreat();

        if (this.WalkModeMachine.Initialized())
        {
            this.WalkModeMachine.OnDeath(this);
        }
        this.DisableBehaviorTrees(-1);
        this.FreezePathfinding();
        if (this._slowdownMovementCounter != null)
        {
            this._slowdownMovementCounter.Return();
            this._slowdownMovementCounter = null;
        }
        base.StartCoroutine(_suicideAnimationFinished());
    }

    public override bool IsFriendlyTowards(ActorBrain otherActor)
    {
        return false;
    }

    private IEnumerator _suicideAnimationFinished()
    {
        // The skeleton keeps updating for two more frames after OnSuicide returns.
        yield return null;
        yield return null;

        this.SpineSkeletonAnimation.enabled = false;

        yield return new WaitForSeconds(2f);

        // GameGod can be gone by the end of the two-second wait. In that case cleanup is skipped.
        if (GameGod.I == null)
        {
            yield break;
        }
        
        GameGod.I.EnqueueForCleanUp(this);
    }
}
