/*
 * Adds its configured effect types to the caster's effect immunities when the caster is alive,
 * regardless of targeting, then ends itself through the base timed teardown.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectTypeImmunityEffect : EffectBehaviour
{
    public List<EffectType> Immunities;

    public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
    {
        base.Play(actor, target, effect, targetPosition, args);

        if (actor.IsAlive())
        {
            actor.EffectImmunities.AddRange(this.Immunities);
        }

        StartCoroutine(DelayedDestroy());
    }

    public override void Reset()
    {
        base.Reset();
    }
}
