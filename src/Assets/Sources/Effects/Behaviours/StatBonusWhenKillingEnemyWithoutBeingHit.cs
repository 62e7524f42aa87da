/*
 * Fixed stat bonus that applies only when the actor is alive and, according to its
 * DamageTableActors, the other actor named in the arguments has never hit it.
 */
using UnityEngine;

public class StatBonusWhenKillingEnemyWithoutBeingHit : StatBonus
{

    public override bool AreConditionsMet(ActorBrain actor, StatEffectArgs args = null)
    {
        if(!actor.IsAlive())
        {
            return false;
        }
        // Without arguments there is no other actor to check, so the bonus is withheld.
        if(args == null)
        {
            return false;
        }

        return !actor.DamageTableActors.EverHitMe(args.OtherActor);
    }
}
