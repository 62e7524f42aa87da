/*
 * Binds a button to one poll choice. Bind stores the choice and sets the fixed label, Update
 * redraws the vote count and fill bar every frame, and a click votes through the choice, which
 * forwards to its poll.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>One poll button: shows its choice and its votes; clicking votes for it.</summary>
public class PollChoiceUI : MonoBehaviour
{
    public Text Label;
    public Text VotesLabel;
    public Image Progress;
    public Button Button;

    public PollChoice Choice { get; private set; }

    void Awake()
    {
        if (Button != null)
        {
            Button.onClick.AddListener(OnClick);
        }
    }

    public void Bind(PollChoice choice)
    {
        Choice = choice;
        if (Label != null)
        {
            Label.text = choice.Label;
        }
        Refresh();
    }

    void Update()
    {
        Refresh();
    }

    private void Refresh()
    {
        if (Choice == null)
        {
            return;
        }
        if (VotesLabel != null)
        {
            VotesLabel.text = Choice.Votes + "/" + Choice.VotesNeeded;
        }
        if (Progress != null)
        {
            // For example, 3 of 4 votes fills 0.75; the fill stays at 1 once votes pass the need,
            // and is 0 when none are needed, so there is no division by zero.
            Progress.fillAmount = Choice.VotesNeeded > 0 ? Mathf.Clamp01((float)Choice.Votes / Choice.VotesNeeded) : 0f;
        }
    }

    public void OnClick()
    {
        if (Choice != null)
        {
            Choice.Vote();
        }
    }
}
