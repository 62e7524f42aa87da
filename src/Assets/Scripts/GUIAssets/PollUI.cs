/*
 * Shows a poll's choices as buttons. Bind hides every button, binds and reveals one button per
 * poll choice in order, then subscribes to the poll's Finished and Decided callbacks. Decided
 * hides only the button for the decided choice, and Finished hides all buttons and the panel
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PollUI : MonoBehaviour {

    public List<PollChoiceUI> PollChoices;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void Bind(Poll poll)
    {
        foreach(PollChoiceUI button in PollChoices)
        {
            button.gameObject.SetActive(false);
        }

        var choices = poll.Choices;

        // PollChoices must hold at least as many buttons as the poll has choices; any extra
        // buttons stay hidden.
        for (int i = 0; i < choices.Count; i++)
        {
            PollChoices[i].Bind(choices[i]);
            PollChoices[i].gameObject.SetActive(true);
        }

        poll.Finished.Add(PollFinished);
        poll.Decided.Add(PollDecided);
    }

    void PollFinished(Poll poll, PollChoice choice)
    {
        foreach (PollChoiceUI button in PollChoices)
        {
            button.gameObject.SetActive(false);
        }

        gameObject.SetActive(false);
    }

    void PollDecided(Poll poll, PollChoice choice)
    {
        foreach (PollChoiceUI button in PollChoices)
        {
            if (button.Choice == choice)
            {
                button.gameObject.SetActive(false);
            }
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
}
