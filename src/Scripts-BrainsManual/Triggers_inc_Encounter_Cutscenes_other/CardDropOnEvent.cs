using UnityEngine;

/// <summary>On the event, rolls Chance and queues the unlock of the named card, once and only if it is not unlocked yet.</summary>
public class CardDropOnEvent<T1, T2, T3> : OnEventHandler<T1, T2, T3>
    where T1 : MonoBehaviour, IHaveEventHub<T1, T2, T3>
    where T2 : IEventHubArgument<T3>
{
    public string CardName;
    public float Chance = 1f;

    private bool _dropped;

    protected override void OnEvent(T1 actor, T2 args)
    {
        if (_dropped || GameGod.I == null || GameGod.I.CardManager == null)
            return;
        if (Random.value >= Chance)
            return;
        CardManager cards = GameGod.I.CardManager;
        for (int i = 0; i < cards.CardsActive.Count; i++)
        {
            if (cards.CardsActive[i].CardDefinition.Name == CardName)
                return;
        }
        _dropped = true;
        cards.QueueCardUnlock(CardName);
    }
}
