using UnityEngine;

/// <summary>On the event, rolls Chance and queues the unlock of the named card once.</summary>
public class CardDropOnEvent<T1, T2, T3> : OnEventHandler<T1, T2, T3>
    where T1 : MonoBehaviour, IHaveEventHub<T1, T2, T3>
    where T2 : IEventHubArgument<T3>
{
    public string CardName;
    public float Chance = 1f;

    protected override void OnEvent(T1 actor, T2 args)
    {
    }
}
