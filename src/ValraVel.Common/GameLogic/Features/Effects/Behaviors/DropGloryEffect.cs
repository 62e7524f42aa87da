/*
 * Makes the caster or the target drop points, chosen by EffectTargeting, then ends through the
 * timed teardown. Other targeting values drop nothing.
 */
using UnityEngine;

public class DropGloryEffect : EffectBehaviour
{
    public float AdditionalDropForce;

    public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, UnityEngine.Vector3? targetPosition = null, EffectArgs args = null)
    {
        base.Play(actor, target, effect, targetPosition, args);

        switch(this.EffectTargeting)
        {
            case EffectTargeting.Actor:
                {
                    // The amount is the effect value rounded up, so 2.1 gives 3. The other party
                    // and the extra force are passed along to DropPoints.
                    actor.LifeBrain.DropPoints(Mathf.CeilToInt(effect.GetValue(_playerProfile, null, 0)), target, AdditionalDropForce);
                }
                break;
            case EffectTargeting.Target:
                {
                    target.LifeBrain.DropPoints(Mathf.CeilToInt(effect.GetValue(_playerProfile, null, 0)), actor, AdditionalDropForce);
                }
                break;
            default:
                break;
        }
        
        StartCoroutine(DelayedDestroy());
    }

    public override void Reset()
    {
        base.Reset();
    }
}
