using UnityEngine;

/// <summary>What an event argument or an effect needs of an actor: its object, name, skeleton and material overrides.</summary>
public interface IActorBrain
{
    Transform Transform { get; }

    GameObject GameObject { get; }

    string Name { get; }

    Spine.Unity.SkeletonAnimation Spine { get; }

    void PushMaterialOverwrite(Material material, float priority);

    void PopOrRemoveMaterialOverwrite(Material material = null);

    float GetDropChanceModificator();
}
