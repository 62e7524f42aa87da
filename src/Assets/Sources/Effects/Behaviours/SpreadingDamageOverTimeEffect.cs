/*
 * Damage-over-time effect that, on each per-second damage tick, also hits actors near the effect
 * position. Each tick gathers unique actors from a sphere of Radius around the effect, skipping
 * the owner and, when the owner belongs to a player, actors of that same player. An actor is only
 * hit if it was also gathered on the previous tick, which is tracked in _warm. ReturnToPool clears
 * that state so a reused instance starts cold.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpreadingDamageOverTimeEffect : DamageOverTimeEffect
{
    public float Radius;
    public List<AOEProjector> Projectors;
    /// <summary>
    /// Fixed ten-slot buffer for OverlapSphereNonAlloc, so any colliders past the tenth in range
    /// are not seen on that tick.
    /// </summary>
    private Collider[] _colliders = new Collider[10];
    private List<ActorBrain> _actorsHit = new List<ActorBrain>();

    // need to track objects in range while being "warmed up"
    private HashSet<ActorBrain> _warm = new HashSet<ActorBrain>();

    protected override void OnAfterValuesInit()
    {
        base.OnAfterValuesInit();


        // Copies Radius into each projector's Size so the projectors match the area Explode
        // searches.
        for (int i = 0; i < Projectors.Count; i++)
        {
            Projectors[i].Size = Radius;
        }
    }

    protected override void Tick(float timeSinceLastTick, float dps)
    {
        base.Tick(timeSinceLastTick, dps);
    }


    protected override void DamageTickEverySecond(float dps)
    {
        base.DamageTickEverySecond(dps);

        // The sphere is centred on GetEffectPosition in both cases. The chosen actor only decides
        // who is excluded as self or same-player friend. Other targeting values skip the spread.
        switch (EffectTargeting)
        {
            case EffectTargeting.Actor:
                Explode(_actor, Radius);
                break;
            case EffectTargeting.Target:
                Explode(_target, Radius);
                break;
            default:
                break;
        }
    }

    private void Explode(ActorBrain owner, float radius)
    {
        _actorsHit.Clear();


        Vector3 worldPos = GetEffectPosition();

        // When the position is not visible, nothing is hit and _warm is left as it was, so warmed
        // actors stay warm until the next visible tick.
        if (!GameGlobals.Global.IsVisible(worldPos))
        {
            return;
        }

        int length =
            Physics.OverlapSphereNonAlloc(GetEffectPosition(), radius, _colliders, 8388608);

        for (int i = 0; i < length; i++)
        {
            HitBox result = _colliders[i].GetComponent<HitBox>();
            if (result == null)
            {
                continue;
            }

            if (result.Actor == owner)
            {
                continue;
            }

            if(_actorsHit.Contains(result.Actor))
            {
                continue;
            }

            // Cannot hit friends that are players
            if (owner.Player != null && owner.Player == result.Actor.Player)
            {
                continue;
            }

            _actorsHit.Add(result.Actor);
        }

        for (int i = 0; i < _actorsHit.Count; i++)
        {
            ActorBrain hit = _actorsHit[i];
            if (hit.LifeBrain.IsDodging)
            {
                continue;
            }

            if (!hit.IsAlive())
            {
                continue;
            }

            if (_effect.IgnoreDestructibles)
            {
                if (hit.ActorType == ActorType.Destructible)
                {
                    continue;
                }
            }
            // Warm-up rule: an actor found in range for the first time is only recorded, and it is
            // hit on the next tick if it is still in range. Example: an actor enters at tick 1 and
            // is recorded, is still in range at tick 2 and is hit, leaves at tick 3, and returns
            // at tick 4, where it is recorded again but not hit.
            if (_warm.Contains(hit))
            {
                GameGod.I.EffectTriggered(owner, hit, _effect);
            }
        }

        // _warm becomes exactly this tick's gathered actors, including those skipped above for
        // dodging, being dead or being destructible.
        _warm.Clear();

        for (int i = 0; i < _actorsHit.Count; i++)
        {
            _warm.Add(_actorsHit[i]);
        }
    }

    public override void ReturnToPool()
    {
        _warm.Clear();
        _actorsHit.Clear();
        for (int i = 0; i < _colliders.Length; i++)
        {
            _colliders[i] = null;
        }
        base.ReturnToPool();
    }
}
