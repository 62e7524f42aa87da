/*
 * Unlocks cards, shows them from fixed pools of CardUI and CardContainer, and hands them to
 * players. Update drains queued unlocks one at a time, spaced by the show animation plus one
 * second of unscaled time. Each unlocked card is shown animated and applied to all players after
 * CardShowAnimationDuration real seconds. Applied cards are remembered in _allPlayersCards, so
 * players who join later get them through OnPlayerJoined. CardUnlockImmediate skips both the queue
 * and the delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardManager : MonoBehaviour
{
    [SerializeField]
    private List<CardUI> CardsUIPool;

    [SerializeField]
    private List<CardContainer> CardContainersPool;

    [SerializeField]
    private GameObject BottomCardsPanel;

    [SerializeField]
    private float _pauseShownYPosition;

    [SerializeField]
    private float _pauseHiddenYPosition;

    /// <summary>
    /// Built from the serialized lists in Awake. Each shown card takes one CardUI and one
    /// CardContainer, and nothing here puts them back.
    /// </summary>
    private Queue<CardUI> _cardPool;

    private Queue<CardContainer> _cardContainerPool;

    public CardData CardCollection;

    public float CardShowAnimationDuration = 3f;

    public List<Card> CardsActive = new List<Card>();

    private Queue<Card> _cardUnlockQueue = new Queue<Card>();

    private float _timeCounterWaitForNextCard;

    /// <summary>
    /// Every card applied so far, replayed to late joiners and cleared in OnDestroy.
    /// </summary>
    private List<Card> _allPlayersCards = new List<Card>();

    private void Awake()
    {
        _cardPool = new Queue<CardUI>(CardsUIPool);
        _cardContainerPool = new Queue<CardContainer>(CardContainersPool);
    }

    private void Start()
    {
        GameplayPlayersManager.Instance.PlayerJoined.Add(OnPlayerJoined);
    }

    private void OnPlayerJoined(VikingPlayer player)
    {
        // Late joiners receive every card applied so far, in the order the cards were applied.
        for (int I = 0; I < _allPlayersCards.Count; I++)
        {
            ApplyToPlayer(_allPlayersCards[I], player);
        }
    }

    private void Update()
    {
        ProcessCardQueue();
    }

    private void ProcessCardQueue()
    {
        // Unscaled time keeps the queue moving even while the game's time scale is zero.
        if (_timeCounterWaitForNextCard > 0)
        {
            _timeCounterWaitForNextCard -= Time.unscaledDeltaTime;
            return;
        }

        if (_cardUnlockQueue.Count == 0)
        {
            return;
        }

        // Spacing example: with CardShowAnimationDuration 3, the next queued card is dequeued
        // about 4 unscaled seconds later.
        _timeCounterWaitForNextCard = CardShowAnimationDuration + 1;
        UnlockCard(_cardUnlockQueue.Dequeue());

    }

    private void UnlockCard(CardData cardCollection = null)
    {
        // A null deck falls back to CardCollection, and the card is drawn from it by GetRandom.
        CardData deck = cardCollection ?? CardCollection;

        Card card = DrawACard(deck);

        UnlockCard(card);

    }

    public void QueueCardUnlock(string name)
    {
        // The card is built now but only shown and applied when ProcessCardQueue reaches it.
        CardDefinition cardDefinition = CardCollection.GetCardByName(name);
        Card card = cardDefinition.GetCard();
        _cardUnlockQueue.Enqueue(card);
    }

    public void CardUnlockImmediate(string name)
    {
        CardDefinition cardDefinition = CardCollection.GetCardByName(name);
        Card card = cardDefinition.GetCard();
        CardsActive.Add(card);
        ShowCardImmediate(card);
        ApplyToAllPlayers(card);
    }

    public void QueueCardUnlock(Card card)
    {
        _cardUnlockQueue.Enqueue(card);
    }

    private void UnlockCard(Card card)
    {
        // The card counts as active at once, but players get it only after the show animation's
        // duration has passed.
        CardsActive.Add(card);

        ShowCard(card);

        StartCoroutine(DelayedApplyToAllPlayers(card));
    }

    private IEnumerator DelayedApplyToAllPlayers(Card card)
    {
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(CardShowAnimationDuration));
        ApplyToAllPlayers(card);
    }

    private void ApplyToAllPlayers(Card card)
    {
        // The card is recorded before the global check, so a global card is also passed to Watch
        // for players joining later.
        _allPlayersCards.Add(card);

        // DelayedApplicationGlobal cards trigger once through GameGod instead of being watched by
        // each player.
        if (card.Effect.EffectTriggerType == EffectTriggerType.DelayedApplicationGlobal)
        {
            GameGod.I.GlobalEffectTriggered(card.Effect);
            return;
        }

        List<VikingPlayer> players = GameplayPlayersManager.Instance.VikingPlayers;

        for (int I = 0; I < players.Count; I++)
        {
            ApplyToPlayer(card, players[I]);
        }
    }

    private void ApplyToPlayer(Card card, VikingPlayer player)
    {
        card.Watch(player);
    }


    private Card DrawACard(CardData cardCollection)
    {
        return cardCollection.GetRandom();
    }

    private void ShowCard(Card card)
    {
        // When the pool is empty, only an error is logged; the card stays active and is still
        // applied.
        if (_cardPool.Count > 0)
        {
            CardUI cardUI = _cardPool.Dequeue();
            cardUI.Show(card);
            CardContainer container = _cardContainerPool.Dequeue();
            container.AddCardDelayed(cardUI, CardShowAnimationDuration);
        }
        else
        {
            Debug.LogError("No more cards in the pool, limit reaced.");
        }
    }

    private void ShowCardImmediate(Card card)
    {
        if (_cardPool.Count > 0)
        {
            CardUI cardUI = _cardPool.Dequeue();
            cardUI.ShowImmediate(card);
            CardContainer container = _cardContainerPool.Dequeue();
            container.AddCardImmediate(cardUI);
        }
        else
        {
            Debug.LogError("No more cards in the pool, limit reaced.");
        }
    }

    /// <summary>
    /// Moves the bottom panel to the configured shown height, keeping its x and z.
    /// </summary>
    public void PauseTimeShow()
    {
        RectTransform rectTransform = BottomCardsPanel.GetComponent<RectTransform>();
        var pos = rectTransform.anchoredPosition3D;
        pos.y = _pauseShownYPosition;
        rectTransform.anchoredPosition3D = pos;
    }

    public void PauseTimeHide()
    {
        RectTransform rectTransform = BottomCardsPanel.GetComponent<RectTransform>();
        var pos = rectTransform.anchoredPosition3D;
        pos.y = _pauseHiddenYPosition;
        rectTransform.anchoredPosition3D = pos;
    }

    private void OnDestroy()
    {
        // Unsubscribes only if the players manager still exists at teardown.
        if (GameplayPlayersManager.Instance != null)
        {
            GameplayPlayersManager.Instance.PlayerJoined.Remove(OnPlayerJoined);
        }
        _allPlayersCards.Clear();
    }
}
