/*
 * Grants the inherited stat bonus only while the actor is alive and every listed condition holds.
 * The other actor from the arguments serves as the condition target.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatBonusWhenConditionsAreMet : StatBonus
{
    public List<GenericEffectCondition> Conditions = new List<GenericEffectCondition>();

    private bool AreConditionsMet(ActorBrain actor, ActorBrain target, EffectDefinition effect)
    {
        for (int i = 0; i < Conditions.Count; i++)
        {
            if (!Conditions[i].IsConditionMet(actor, target, effect))
            {
                return false;
            }
        }

        return true;
    }

    public override bool AreConditionsMet(ActorBrain actor, StatEffectArgs args = null)
    {
        // args must be non-null here because OtherActor is read from it.
        return actor.IsAlive() && AreConditionsMet(actor, args.OtherActor, _effect);
    }
}
