using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// This checks the conditions every frame, if the actor is not current Active it s as if the condition was not met
/// it is possible for this to not do anything
/// </summary>
public class StatBonusWhenLowHP : StatBonusSpiritBased
{
    public float HPThreshold = 0.2f;

    public override bool AreConditionsMet(ActorBrain actor, StatEffectArgs args = null)
    {
        
        // Strictly below the fraction: with the default 0.2 and maxHp 50, hp must be under 10.
        return actor.IsAlive() &&actor.LifeBrain.hp < actor.LifeBrain.maxHp * HPThreshold;
        
    }
}
