using UnityEngine;

/// <summary>Drops the items of a drop file at the sender of the event.</summary>
public class DropOnEvent<T1, T2, T3> : OnEventHandler<T1, T2, T3>
    where T1 : MonoBehaviour, IHaveEventHub<T1, T2, T3>
    where T2 : IEventHubArgument<T3>
{
    public ActorDropFile DropFile;

    protected override void OnEvent(T1 actor, T2 args)
    {
        Transform at = actor != null ? actor.transform : transform;
        DropFile.DoDrop(Random.value < 0.5f, startTransform: at);
    }
}
