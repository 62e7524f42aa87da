/*
 * Passes for a living sender whose damage table has no record of the target ever hitting it.
 */
using UnityEngine;

public class NeverHitMeCondition : GenericEffectCondition
{
    public override bool IsConditionMet(ActorBrain sender, ActorBrain target, EffectDefinition effect)
    {
        if (!sender.IsAlive())
            return false;

        return !sender.DamageTableActors.EverHitMe(target);
    }
}
