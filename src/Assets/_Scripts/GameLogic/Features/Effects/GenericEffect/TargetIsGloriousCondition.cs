/*
 * Passes when a target is given and it is flagged as a kill-order target. A null target fails.
 */
using UnityEngine;

public class TargetIsGloriousCondition : GenericEffectCondition
{
    public override bool IsConditionMet(ActorBrain sender, ActorBrain target, EffectDefinition effect)
    {
        if (target == null)
            return false;

        return target.IsKillOrderTarget;
    }
}
