/*
 * Fills a title, subtitle and optional graphic from introduction data and raises Started on its
 * event hub. It does not halt gameplay or wait for input. Awake makes the newest instance the
 * static singleton, creates the hub and registers with the localization dictionary, which can
 * later call UpdateLocalization to translate the stored data's texts again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an introduction's title, subtitle and graphic.
/// It is used to introduce enemies/visual new element/new gameplay mecanics.
/// </summary>
public class BerserkIntroductionManager : MonoBehaviour, IHaveEventHub<BerserkIntroductionManager, EventHubArgument<IntroductionEvents>, IntroductionEvents>, IHaveTranslation
{
    /// <summary>
    /// Set in Awake; a second instance logs an error but still replaces the first.
    /// </summary>
    public static BerserkIntroductionManager I { get; protected set; }

    public TextMeshProUGUI Title;

    public TextMeshProUGUI SubTitle;

    public Image Graphic;

    public float HideAnimationDuration = 2.0f;

    public EventHub<BerserkIntroductionManager, EventHubArgument<IntroductionEvents>, IntroductionEvents> EventHub { get; protected set; }

    float showSkipButtonDelayCounter;

    void Awake()
    {
        if (I != null)
        {
            Debug.LogError("More than one IntroductionManager in the scene.");
        }

        I = this;
        EventHub = new EventHub<BerserkIntroductionManager, EventHubArgument<IntroductionEvents>, IntroductionEvents>();

        LocalizationDictionary.I.Register(this);
    }

    IIntroductionData currentData;

    /// <summary>
    /// The data is stored before the title check, so UpdateLocalization still translates it even
    /// when an empty title ends the call before anything is shown or announced.
    /// </summary>
    public void PlayIntroduction(IIntroductionData data)
    {
        currentData = data;

        if (string.IsNullOrEmpty(data.Title))
            return;

        Title.text = LocalizationDictionary.I.Get(data.Title);
        SubTitle.text = LocalizationDictionary.I.Get(data.SubTitle);
        if (Graphic != null)
        {
            Graphic.sprite = data.Graphic;
        }

        EventHub.Invoke(this, new EventHubArgument<IntroductionEvents>(IntroductionEvents.Started));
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
