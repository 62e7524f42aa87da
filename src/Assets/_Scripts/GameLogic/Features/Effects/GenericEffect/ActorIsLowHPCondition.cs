/*
 * Passes when the sender is alive with hp strictly below the threshold fraction of its max. At max
 * 200 and 0.25, hp 49 passes and hp 50 fails.
 */
using UnityEngine;

public class ActorIsLowHPCondition : GenericEffectCondition
{
    public float HPThreshold = 0.25f;
    public override bool IsConditionMet(ActorBrain sender, ActorBrain target, EffectDefinition effect)
    {
        return sender.IsAlive() && sender.LifeBrain.hp < sender.LifeBrain.maxHp * HPThreshold;
    }
}
