/*
 * Collects the distinct actors whose hitboxes overlap a sphere of Radius on one physics layer,
 * always leaving out the owner. It then deals Damage of DamageType to each living one the owner is
 * not friendly towards; with no owner, every living actor found is hit.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Damages every hostile actor whose hitbox is within Radius of the action's position.</summary>
public class AOEdmgAction : EventAction
{
    public ActorBrain Owner;
    public float Radius = 2f;
    public int Damage = 1;
    public bool DamageDecreasedByDef = true;
    public DamageType DamageType = DamageType.Normal;

    private readonly Collider[] _colliders = new Collider[20];
    private readonly List<ActorBrain> _actorsHit = new List<ActorBrain>();

    protected override void Act(EventActionArgs args = null)
    {
        _actorsHit.Clear();
        // The mask 1 << 23 limits the query to one layer, and the 20-slot buffer caps how many
        // colliders are seen.
        int count = Physics.OverlapSphereNonAlloc(transform.position, Radius, _colliders, 1 << 23);
        for (int i = 0; i < count; i++)
        {
            HitBox hitBox = _colliders[i].GetComponent<HitBox>();
            if (hitBox == null || hitBox.Actor == null || hitBox.Actor == Owner || _actorsHit.Contains(hitBox.Actor))
                continue;
            _actorsHit.Add(hitBox.Actor);
        }

        for (int i = 0; i < _actorsHit.Count; i++)
        {
            ActorBrain actor = _actorsHit[i];
            if (!actor.IsAlive() || (Owner != null && Owner.IsFriendlyTowards(actor)))
                continue;
            // The honorable flag is set only when an owner exists and judges the kill honorable.
            var dmgInfo = new DmgInfo(Damage, false, Owner, Owner != null && Owner.IsItHonorableToKill(actor), false, DamageDecreasedByDef);
            dmgInfo.damageType = DamageType;
            actor.DoDamage(dmgInfo);
        }
    }
}
