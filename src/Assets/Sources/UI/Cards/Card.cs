/*
 * CardUI copies a card's image, title, description and trigger chance into two title layouts and
 * plays Animator triggers. Show adds the show animation on top of ShowImmediate. Each show
 * subscribes OnTriggered to the card's Triggered event, so a triggered card plays the use
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CardTitle
{
    [SerializeField]
    public Text Title;
    [SerializeField]
    public Text Chance;
}

public class CardUI : MonoBehaviour
{
    [SerializeField]
    public Image CardImage;
    [SerializeField]
    public CardTitle Title;
    [SerializeField]
    public CardTitle TitleSide;
    [SerializeField]
    public Text Description;

    public Animator Animator;
    public string TriggeredAnimationStateName;

    public Card Card { get; protected set; }


    private void Awake()
    {

    }

    private void OnTriggered(Card card, ActorBrain actor)
    {
        // TriggeredAnimationStateName only switches the animation on; the trigger fired is always
        // use.
        if (string.IsNullOrEmpty(TriggeredAnimationStateName))
        {
            return;
        }
        Animator.SetTrigger("use");
    }


    public void ShowImmediate(Card card)
    {       
        gameObject.SetActive(true);

        // Each call adds another subscription to the card's Triggered event.
        card.Triggered.Add(OnTriggered);
        // Chance is a fraction shown as a rounded-up percent, so 0.125 shows 13%; zero or less
        // shows nothing.
        if (card.Effect.Chance > 0.0f)
        {
            string text = string.Format("{0}%", Mathf.CeilToInt(card.Effect.Chance * 100.0f));
            Title.Chance.text = TitleSide.Chance.text = text;
        }
        else
        {
            Title.Chance.text = TitleSide.Chance.text = string.Empty;
        }
        CardImage.sprite = card.Image;
        Title.Title.text = TitleSide.Title.text = card.DisplayName;
        Description.text = card.Description;

    }

    public void Show(Card card)
    {
        ShowImmediate(card);
        Animator.SetTrigger("show");
    }
}
