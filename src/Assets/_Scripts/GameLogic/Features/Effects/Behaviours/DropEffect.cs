/*
 * Performs one drop from the configured drop file at the effect's own transform, passing the
 * effect value for the resolved profile, then schedules the base timed teardown.
 */
using UnityEngine;

public class DropEffect : EffectBehaviour
{
    public ActorDropFile DropFile;

    public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, UnityEngine.Vector3? targetPosition = null, EffectArgs args = null)
    {
        base.Play(actor, target, effect, targetPosition, args);

        this.DropFile.DoDrop(
            true,
            effect.GetValue(_playerProfile, null, 0),
            this.Transform,
            null,
            0f);

        StartCoroutine(DelayedDestroy());
    }

    public override void Reset()
    {
        base.Reset();
    }
}
