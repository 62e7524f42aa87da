/*
 * Adds its configured damage types to the caster's damage immunities when the caster is alive,
 * whatever the targeting setting, then ends itself through the base timed teardown.
 */
using System.Collections.Generic;
public class DamageTypeImmunityEffect : EffectBehaviour
{
    public List<DamageType> Immunities;

    public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, UnityEngine.Vector3? targetPosition = null, EffectArgs args = null)
    {
        base.Play(actor, target, effect, targetPosition, args);
        
        if (actor.IsAlive())
        {
            actor.DamageImmunities.AddRange(this.Immunities);
        }

        StartCoroutine(DelayedDestroy());
    }

    public override void Reset()
    {
        base.Reset();
    }
}
