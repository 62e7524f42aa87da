/*
 * Applies the DefOrb variant's checks to a configurable Stat. No pickup of that Stat may be
 * counted by the camera singleton, the players' count must not be too high, and the chosen actor
 * must not hold that power-up.
 */
using UnityEngine;

public class ActorDoesNotHaveOrbCondition : GenericEffectCondition
{
    public EffectTargeting EffectTargeting;
    public Stat Stat;

    public override bool IsConditionMet(ActorBrain sender, ActorBrain target, EffectDefinition effect)
    {
        //obets se ze zaden aktor nie ma
        if (cameraScript.I == null)
            return false;
        if (cameraScript.I.PickupsCount(this.Stat) > 0)
            return false;
        if (cameraScript.I.PlayersPickupCountIsTooMuch(this.Stat))
            return false;

        // The sender is checked for Actor targeting, and the target otherwise.
        switch (EffectTargeting)
        {
            case EffectTargeting.Actor:
                return !sender.powerUpManager.HasPowerUp(this.Stat);
            default:
                return !target.powerUpManager.HasPowerUp(this.Stat);
        }
    }
}
