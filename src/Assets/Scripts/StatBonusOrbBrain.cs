/*
 * Non-flying pickup that applies a StatBonusEffect to a live, player-controlled actor touching it
 * on layer 23. Unlike the flying orbs, it does not turn away Mech actors.
 */
using UnityEngine;

public class StatBonusOrbBrain : PickupBehaviour
{
    [Header("Stat orb")]
    public StatBonusEffect StatBonusEffect;

    Vector3 startPos;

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

        if (actor.Player == null)
        {
            return;
        }

        if (!actor.IsAlive())
        {
            return;
        }

        actor.ApplyEffect(StatBonusEffect);

        actor.ActorEventsHub.Invoke(actor, new ActorEventsArgs(ActorEvents.PickUp));
        base.Pickup(picker);
    }

    public override void Drop()
    {
        base.Drop();

        startPos = transform.position;

        // The impulse comes after base.Drop has zeroed the velocity. It pushes the orb away from
        // the offset explosion point at full force, since the radius is 0.
        _rigidbody.AddExplosionForce(ExplosionForce + AdditionalExplosionForce, startPos + ExplosionRangeCalculated, 0, 0, ForceMode.Impulse);
    }
}
