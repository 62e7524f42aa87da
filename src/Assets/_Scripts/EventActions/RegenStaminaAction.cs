/*
 * Regenerates the owner's stamina, falling back to the invoking actor when no owner is set.
 */
using UnityEngine;

public class RegenStaminaAction : EventAction
{
    [Tooltip("If left empty it will try to pull the information from the action trigger")]
    public ActorBrain Owner;
    protected override void Act(EventActionArgs args = null)
    {
        if (Owner == null && args != null)
        {
            // The fallback is stored, so later invocations reuse this first actor.
            Owner = args.Actor as ActorBrain;
        }

        Owner.StaminaManager.RegenStamina();
    }
}
