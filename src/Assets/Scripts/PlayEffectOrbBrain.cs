/*
 * Runs each configured effect on the actor that picks the orb up. It first makes the same
 * collected, layer 23, non-Mech, player and alive checks as the other flying orbs, then raises
 * PickUp and finishes the base pickup.
 */
using UnityEngine;

public class PlayEffectOrbBrain : FlyingPickupBehaviour
{
    public EffectDefinitionObject[] Effects;

    public override void Pickup(Collider picker)
    {
        if (_collected)
        {
            return;
        }

        GameObject target = picker.gameObject;
        if (target.layer != 23)
        {
            return;
        }
        HitBox hitbox = target.GetComponent<HitBox>();
        ActorBrain actor = hitbox.Actor;

        if (actor.ActorType == ActorType.Mech)
        {
            return;
        }

        if (actor.Player == null)
        {
            return;
        }

        if (!actor.IsAlive())
        {
            return;
        }

        // A null Effects array still uses up the orb, only without any effects.
        if(Effects != null)
        {
            for (int i = 0; i < Effects.Length; i++)
            {
                EffectDefinition effectDef = Effects[i].Effect;

                GameGod.I.EffectTriggered(actor, null, effectDef);
            }
        }

        actor.ActorEventsHub.Invoke(actor, new ActorEventsArgs(ActorEvents.PickUp));
        base.Pickup(picker);
    }
}
