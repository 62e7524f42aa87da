/*
 * Gives the power-up held by a pickup orb to either the invoking actor or the event's target, as
 * chosen by EffectTargeting, and only if that actor is alive.
 */
using UnityEngine;

public class PowerUpAction : EventAction
{
    public PickupEffectOrbBrain PowerUp;

    public EffectTargeting EffectTargeting;

    protected override void Act(EventActionArgs args = null)
    {
        switch (EffectTargeting)
        {
            case EffectTargeting.Actor:
                {
                    // This is a direct cast: an Actor that is not an ActorBrain throws here.
                    ActorBrain actor = (ActorBrain)args.Actor;
                    if (actor.IsAlive())
                    {
                        actor.AddPowerUp(PowerUp.powerUp);
                    }
                    break;
                }
            case EffectTargeting.Target:
                {
                    ActorBrain actor = (ActorBrain)args.Target;
                    if (actor.IsAlive())
                    {
                        actor.AddPowerUp(PowerUp.powerUp);
                    }
                    break;
                }
            // Any other targeting value grants nothing.
            default:
                break;
        }
    }
}
