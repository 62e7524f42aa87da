/*
 * Triggers SpawnEffect for a live, player-controlled, non-Mech actor touching the orb on layer 23,
 * passing StartingHPPercentage as the effect's float argument. It then raises PickUp and completes
 * the base pickup.
 */
using UnityEngine;

public class SpawnFollowerOrbBrain : FlyingPickupBehaviour
{
    public EffectDefinitionObject SpawnEffect;
    public float StartingHPPercentage;

    public override void Pickup(Collider picker)
    {
        // Returns at once if already collected, so one orb triggers the effect only once.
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

        EffectDefinition effectDef = SpawnEffect.Effect;

        GameGod.I.EffectTriggered(actor, null, effectDef, new EffectArgs { FloatValue = StartingHPPercentage });
        actor.ActorEventsHub.Invoke(actor, new ActorEventsArgs(ActorEvents.PickUp));
        base.Pickup(picker);
    }

    internal void SetSkin(ActorBrain _actor)
    {
    }
}
