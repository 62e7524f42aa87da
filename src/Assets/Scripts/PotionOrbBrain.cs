/*
 * Applies the potion effect that PotionEffectManager maps to this orb to a live,
 * player-controlled, non-Mech actor touching it on layer 23, then completes the base pickup.
 */
using UnityEngine;

public class PotionOrbBrain : FlyingPickupBehaviour
{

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

        int potionId = PotionEffectManager.I.GetEffectID(this);

        // A negative ID means there is no mapping: an error is logged, but the orb is still
        // collected.
        if (potionId >= 0)
        {
            EffectDefinitionObject effectDefinitionObject = PotionEffectManager.I.GetEffectByID(potionId);
            EffectDefinition effectDef = effectDefinitionObject.Effect;
            EffectBehaviour eb = GameGod.I.EffectTriggered(actor, null, effectDef);
            // Effects that persist between scenes are stored on the actor by potion ID, together
            // with the running EffectBehaviour.
            if (effectDef.PersistsBetweenScenes)
            {
                actor.AddPersistentPotion(potionId, eb);
            }
        }
        else
        {
            Debug.LogErrorFormat("Effect for potion: {0} is not defined.", gameObject.name);
        }

        actor.ActorEventsHub.Invoke(actor, new ActorEventsArgs(ActorEvents.PickUp));
        base.Pickup(picker);
    }
}
