/*
 * Passes only when all of these hold: the camera singleton exists, it counts no DefOrb pickup, the
 * players' DefOrb pickup count is not too high, and the chosen actor lacks the DefOrb power-up.
 */
using UnityEngine;

public class ActorDoesNotHaveDefOrbCondition : GenericEffectCondition
{
    public EffectTargeting EffectTargeting;

    public override bool IsConditionMet(ActorBrain sender, ActorBrain target, EffectDefinition effect)
    {
        //obets se ze zaden aktor nie ma
        if (cameraScript.I == null)
            return false;
        if (cameraScript.I.PickupsCount((Stat)StatType.DefOrb) > 0)
            return false;
        if (cameraScript.I.PlayersPickupCountIsTooMuch((Stat)StatType.DefOrb))
            return false;

        // Actor targeting checks the sender. Target and every other setting check the target.
        switch (EffectTargeting)
        {
            case EffectTargeting.Actor:
                return !sender.powerUpManager.HasPowerUp((Stat)StatType.DefOrb);
            default:
                return !target.powerUpManager.HasPowerUp((Stat)StatType.DefOrb);
        }
    }
}
