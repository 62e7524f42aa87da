/*
 * Grants a PowerUp to a live, player-controlled, non-Mech actor whose hitbox on layer 23 touches
 * the orb, then finishes the base pickup. Dropping the orb registers it with the camera script.
 * Picking it up or returning it to the pool unregisters it, so only orbs in play stay registered.
 */
using UnityEngine;

public class PickupEffectOrbBrain : FlyingPickupBehaviour
{
    [Header("Stat orb")]
    public PowerUp powerUp;

    public override void Pickup(Collider picker)
    {
        // Ignores repeat triggers once collected, so the power-up is added only once.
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

        actor.AddPowerUp(powerUp);

        actor.ActorEventsHub.Invoke(actor, new ActorEventsArgs(ActorEvents.PickUp));

        if (cameraScript.I != null)
        {
            cameraScript.I.UnRegisterPowerUpOrb(this);
        }

        base.Pickup(picker);
    }

    public override void ReturnToPool()
    {
        if (cameraScript.I != null)
        {
            cameraScript.I.UnRegisterPowerUpOrb(this);
        }
        base.ReturnToPool();
    }
    public override void Drop()
    {
        if (cameraScript.I != null)
        {
            cameraScript.I.RegisterPowerUpOrb(this);
        }
        base.Drop();
    }
}
