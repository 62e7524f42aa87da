/*
 * Nested-prefab wrapper for an ActorBrain. After the base post-processing it applies the
 * configured behaviour state type, and Start runs this on the held item.
 */
using UnityEngine;

using Fenlemex;
using Fenlemex.PlatformFramework;

public class NestedPrefabActor : GenericNestedPrefab<ActorBrain>
{
    public BehaviorStateType BehaviorStateType;

    void Start()
    {
        PostProcess(_item);
    }

    protected override void PostProcess(ActorBrain item)
    {
        base.PostProcess(item);
        item.SetBehaviorStateType(BehaviorStateType);
    }
}
