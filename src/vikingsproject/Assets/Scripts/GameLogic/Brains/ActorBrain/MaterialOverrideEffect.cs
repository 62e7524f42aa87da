/*
 * Applies a material override to an actor for a set time by pushing the material with its end time
 * and popping it on removal. A new override with an equal material merges into the existing one by
 * adding time, and any other effect is kept alongside it.
 */
using UnityEngine;

/// <summary>
/// Temporarily overrides the actor's material
/// </summary>
public class MaterialOverrideEffect : Effect
{
    protected Material _material;

    public MaterialOverrideEffect(Material material, float duration)
    {
        Duration = duration;
        _material = material;
    }

    /// <summary>
    /// Fixed to AddTime, and assignments are ignored, so repeat overrides always extend the running
    /// timer.
    /// </summary>
    public override EffectMergeStrategies MergeStrategy
    {
        get { return EffectMergeStrategies.AddTime; }
        set { }
    }

    public override IEffectTimer ApplyTo(ActorBrain actor, float startTime, float bonusDuration)
    {
        // The actor receives the absolute end time on the manager's clock, and EffectTimer gets
        // the same window as StartTime plus duration.
        float endTime = startTime + Duration + bonusDuration;
        actor.PushMaterialOverwrite(_material, endTime);
        return new EffectTimer(startTime, Duration + bonusDuration, this);
    }

    public override void RemoveFrom(ActorBrain actor)
    {
        actor.PopOrRemoveMaterialOverwrite(_material);
    }

    public override EffectMergeStrategies EffectMergeStrategy(IEffect effect)
    {
        var other = effect as MaterialOverrideEffect;
        if (other == null)
            return EffectMergeStrategies.KeepBoth;

        // Two null materials count as the same override. A null against a real material keeps
        // both.
        if (other._material == null)
        {
            if (_material == null)
                return MergeStrategy;
            return EffectMergeStrategies.KeepBoth;
        }

        // Equal materials merge with AddTime. Anything else stands beside the existing override.
        return other._material.Equals(_material) ? MergeStrategy : EffectMergeStrategies.KeepBoth;
    }
}
