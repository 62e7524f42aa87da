/*
 * Collects the distinct actors whose hitboxes overlap a sphere of Radius on one physics layer. It
 * then heals each living one that is the owner or friendly to it, or every living one when no
 * owner is set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Heals by HealOverride every actor friendly to the owner whose hitbox is within Radius of the action's position.</summary>
public class AOEHealAction : EventAction
{
    public ActorBrain Owner;
    public float Radius = 2f;
    public int HealOverride = 1;
    public bool ApplyToSelf = true;

    /// <summary>
    /// Reused query buffer; overlaps beyond its 20 slots are not reported.
    /// </summary>
    private readonly Collider[] _colliders = new Collider[20];
    private readonly List<ActorBrain> _actorsHit = new List<ActorBrain>();

    protected override void Act(EventActionArgs args = null)
    {
        _actorsHit.Clear();
        int count = Physics.OverlapSphereNonAlloc(transform.position, Radius, _colliders, 1 << 23);
        for (int i = 0; i < count; i++)
        {
            HitBox hitBox = _colliders[i].GetComponent<HitBox>();
            if (hitBox == null || hitBox.Actor == null || _actorsHit.Contains(hitBox.Actor))
                continue;
            // With ApplyToSelf off, the owner is skipped before collection, so it is never healed.
            if (!ApplyToSelf && hitBox.Actor == Owner)
                continue;
            _actorsHit.Add(hitBox.Actor);
        }

        for (int i = 0; i < _actorsHit.Count; i++)
        {
            ActorBrain actor = _actorsHit[i];
            if (actor.IsAlive() && (Owner == null || actor == Owner || Owner.IsFriendlyTowards(actor)))
            {
                actor.Heal(HealOverride);
            }
        }
    }
}
