/*
 * Passes when a target is given and it was tripped or stunned in the current frame. A null target
 * fails.
 */
using UnityEngine;

public class TargetIsTrippedOrStunnedThisFrame : GenericEffectCondition
{
    public override bool IsConditionMet(ActorBrain sender, ActorBrain target, EffectDefinition effect)
    {
        if (target == null)
            return false;

        return target.IsTrippedThisFrame || target.IsStunnedThisFrame;
    }
}
