using UnityEngine;

/// <summary>Unlocks (drops) the named card through the level's CardManager when the event comes.</summary>
public class CardDropOnEvent<T1, T2, T3> : OnEventHandler<T1, T2, T3>
    where T1 : MonoBehaviour, IHaveEventHub<T1, T2, T3>
    where T2 : IEventHubArgument<T3>
{
    public string CardName;

    protected override void OnEvent(T1 actor, T2 args)
    {
        if (GameGod.I == null || GameGod.I.CardManager == null)
        {
            Debug.LogErrorFormat("CardDropOnEvent {0}: no CardManager to drop {1}", gameObject.name, CardName);
            return;
        }

        GameGod.I.CardManager.QueueCardUnlock(CardName);
    }
}
