/*
 * Shows an introduction while gameplay is halted, waits for a player's button or a timeout, then
 * plays a hide phase and resumes. PlayIntroduction fills the texts, sets the introduction time
 * scale to zero, blocks user input and starts a coroutine. That coroutine waits out the
 * skip-button delay, polls every lobby player each frame, and finally runs Skip. Every wait uses
 * unscaled time, so it keeps running while the time scale is zero. Hub listeners receive Started,
 * ShowSkipButton, PlayHideAnimation and Finished, in that order.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an introduction's title, subtitle and graphic while gameplay is halted.
/// It is used to introduce enemies/visual new element/new gameplay mecanics.
/// </summary>
public class IntroductionManager : MonoBehaviour, IHaveEventHub<IntroductionManager, EventHubArgument<IntroductionEvents>, IntroductionEvents>, IHaveTranslation
{
    public static IntroductionManager I { get; protected set; }

    public TextMeshProUGUI Title;

    public TextMeshProUGUI SubTitle;

    public Image Graphic;

    public float ShowSkipButtonDelay = 2.0f;

    public float HideAnimationDuration = 2.0f;

    public EventHub<IntroductionManager, EventHubArgument<IntroductionEvents>, IntroductionEvents> EventHub { get; protected set; }

    float showSkipButtonDelayCounter;

    void Awake()
    {
        if (I != null)
        {
            Debug.LogError("More than one IntroductionManager in the scene.");
        }

        I = this;
        EventHub = new EventHub<IntroductionManager, EventHubArgument<IntroductionEvents>, IntroductionEvents>();

        LocalizationDictionary.I.Register(this);
    }

    /// <summary>
    /// Kept so UpdateLocalization can translate again after a language change; set even when the
    /// title is empty.
    /// </summary>
    IIntroductionData currentData;

    public void PlayIntroduction(IIntroductionData data)
    {
        currentData = data;

        // A null or empty title skips the whole introduction: no time freeze, no input block and
        // no events.
        if (string.IsNullOrEmpty(data.Title))
            return;

        Title.text = LocalizationDictionary.I.Get(data.Title);
        SubTitle.text = LocalizationDictionary.I.Get(data.SubTitle);
        Graphic.sprite = data.Graphic;

        MCTime.IntroductionTimeScale = 0.0f;
        GameGlobals.Global.blockUserInputCinematic = true;
        showSkipButtonDelayCounter = ShowSkipButtonDelay;

        EventHub.Invoke(this, new EventHubArgument<IntroductionEvents>(IntroductionEvents.Started));

        StartCoroutine(_playIntroduction(data.Timeout));
    }

    IEnumerator _playIntroduction(float timeout)
    {
        while (showSkipButtonDelayCounter > 0.0f)
        {
            showSkipButtonDelayCounter -= Time.unscaledDeltaTime;
            yield return null;
        }

        EventHub.Invoke(this, new EventHubArgument<IntroductionEvents>(IntroductionEvents.ShowSkipButton));

        bool waiting = true;
        float timeoutCounter = 0.0f;

        while (waiting)
        {
            // Time is counted before the pause check, so a timeout can expire while the pause menu
            // is open and end the wait on the first unpaused frame; button presses are ignored
            // while paused.
            timeoutCounter += Time.unscaledDeltaTime;

            if (PauseMenuScript.Instance.gameIsPaused)
            {
                yield return null;
                continue;
            }

            foreach (LobbyPlayer p in LobbyPlayersManager.Instance.LobbyPlayers)
            {
                if (p.InputPlayer.GetButtonDown(0))
                {
                    waiting = false;
                    break;
                }
            }

            // Example: with a timeout of 5, the wait ends on the first frame after five real
            // seconds of polling; a timeout of zero or below waits only for a button.
            if (timeout > 0.0f && timeoutCounter > timeout)
            {
                waiting = false;
                break;
            }

            yield return null;
        }

        yield return StartCoroutine(Skip());
    }

    public IEnumerator Skip()
    {
        EventHub.Invoke(this, new EventHubArgument<IntroductionEvents>(IntroductionEvents.PlayHideAnimation));

        float skipAnimCounter = HideAnimationDuration;
        while (skipAnimCounter > 0.0f)
        {
            skipAnimCounter -= Time.unscaledDeltaTime;

            yield return null;
        }

        // One extra frame passes after the hide phase before Finished is raised.
        yield return null;

        EventHub.Invoke(this, new EventHubArgument<IntroductionEvents>(IntroductionEvents.Finished));
        MCTime.IntroductionTimeScale = 1.0f;

        // Input is unblocked only if the global time scale is above zero; otherwise it stays
        // blocked.
        if (Time.timeScale > 0.0f)
        {
            GameGlobals.Global.blockUserInputCinematic = false;
        }
    }

    public void UpdateLocalization()
    {
        if (currentData != null)
        {
            Title.text = LocalizationDictionary.I.Get(currentData.Title);
            SubTitle.text = LocalizationDictionary.I.Get(currentData.SubTitle);
        }
    }
}
