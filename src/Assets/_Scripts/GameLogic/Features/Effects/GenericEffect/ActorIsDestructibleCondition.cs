/*
 * Passes when the sender is a destructible actor. The target is not checked.
 */
using UnityEngine;

public class ActorIsDestructibleCondition : GenericEffectCondition
{
    public override bool IsConditionMet(ActorBrain sender, ActorBrain target, EffectDefinition effect)
    {
        return sender.ActorType == ActorType.Destructible;
    }
}
