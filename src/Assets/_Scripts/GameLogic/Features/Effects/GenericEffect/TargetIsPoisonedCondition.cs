/*
 * Passes when a target is given and it is affected by EffectType.Poison. A null target fails.
 */
using UnityEngine;

public class TargetIsPoisonedCondition : GenericEffectCondition
{
    public override bool IsConditionMet(ActorBrain sender, ActorBrain target, EffectDefinition effect)
    {
        if (target == null)
            return false;

        return target.IsAffectedBy(EffectType.Poison);
    }
}
