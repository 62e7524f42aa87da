/*
 * Passes when a sender is given and its current attack is flagged as running. A null sender fails.
 */
using UnityEngine;

public class LastAttackWasRunningCondition : GenericEffectCondition
{
    public override bool IsConditionMet(ActorBrain sender, ActorBrain target, EffectDefinition effect)
    {
        if (sender == null)
            return false;

        return sender.IsCurrentAttackRunning;
    }
}
