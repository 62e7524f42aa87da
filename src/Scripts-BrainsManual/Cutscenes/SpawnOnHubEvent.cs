using UnityEngine;

/// <summary>Spawns the prefab at the sender of the event (offset by Offset) when the event comes.</summary>
public class SpawnOnEvent<T1, T2, T3> : OnEventHandler<T1, T2, T3>
    where T1 : MonoBehaviour, IHaveEventHub<T1, T2, T3>
    where T2 : IEventHubArgument<T3>
{
    public GameObject Prefab;
    public Vector3 Offset = Vector3.zero;

    protected override void OnEvent(T1 actor, T2 args)
    {
        if (Prefab == null)
        {
            Debug.LogErrorFormat("SpawnOnEvent {0} was not assigned a Prefab", gameObject.name);
            return;
        }

        Vector3 position = actor != null ? actor.transform.position : transform.position;
        GameObject spawned = Instantiate(Prefab);
        spawned.transform.position = position + Offset;
    }
}
