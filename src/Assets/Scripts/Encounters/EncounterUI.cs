/*
 * Turns encounter lifecycle calls into on-screen titles and hub events. Started, WaveFinished,
 * Success, Finished and Failure each raise the matching EncounterEvents value through EventHub,
 * and most of them also set the title shown on Title and OnScreenTimer. A wave report stays up for
 * two seconds, then a coroutine puts back the encounter's localized title. Only one such coroutine
 * is tracked in _waveReportCoroutine, and Started, Success, Finished and OnDestroy stop it so a
 * stale report cannot overwrite a newer title. Awake has to run before any of these calls, because
 * it creates the hub they invoke.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using UnityEngine;
using UnityEngine.UI;

public class EncounterUI : MonoBehaviour, IHaveEventHub<EncounterUI, IEventHubArgument<EncounterEvents>, EncounterEvents>
{
    public EventHub<EncounterUI, IEventHubArgument<EncounterEvents>, EncounterEvents> EventHub { get; protected set; }

    [SerializeField]
    public Text Title;


    protected void Awake()
    {
        // The hub is built only if none is assigned yet, so one set earlier through the protected
        // setter is kept.
        if (EventHub == null)
        {
            EventHub = new EventHub<EncounterUI, IEventHubArgument<EncounterEvents>, EncounterEvents>(new EncounterEventsComparer());
        }
        StartCoroutine(_requestYeahFont());
    }

    private IEnumerator _requestYeahFont()
    {
        // Waits two frames before reading LocalizationDictionary.I and Title, then adds the
        // success text's glyphs to the font texture before Success shows it.
        yield return null;
        yield return null;
        string yeah = LocalizationDictionary.I.Get("encounters.yeah");
        Title.font.RequestCharactersInTexture(yeah);
    }

    /// <summary>
    /// Adds the localized title and the wave report text to the font texture before either is
    /// displayed.
    /// </summary>
    internal void RequestFont(Encounter e)
    {
        string title = LocalizationDictionary.I.Get(e.Title);
        string waveReport = e.GetWaveFinishedText();

        if (Title != null)
        {
            Title.font.RequestCharactersInTexture(title);
            Title.font.RequestCharactersInTexture(waveReport);
        }
    }

    private void ShowTitle(string title, float duration)
    {
        if (Title != null)
        {
            Title.text = title;
        }

        // OnScreenTimer gets the title even when Title is unassigned; every caller passes -1
        // except Success, which passes 2.
        OnScreenTimer.Instance.ShowTitle(title, duration);
    }

    internal void WaveFinished(Encounter e)
    {
        EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished));

        if (e.IsReportingWaveFinished())
        {
            ShowTitle(e.GetWaveFinishedText(), -1);
            // Restarting the counter means two quick waves leave one timer, counted from the
            // latest wave.
            if (_waveReportCoroutine != null)
            {
                StopCoroutine(_waveReportCoroutine);
                _waveReportCoroutine = null;
            }
            _waveReportCoroutine = StartCoroutine(_waveReportCounter(e, 2));
        }
    }

    internal void OptionalFailed(Encounter e)
    {
        OnScreenTimer.Instance.HideTitle();
    }

    Coroutine _waveReportCoroutine;

    private IEnumerator _waveReportCounter(Encounter e, float duration)
    {
        var w = WaitForSecondsPool.New(duration);
        yield return w;
        WaitForSecondsPool.Store(w, duration);

        // Nothing is restored if the encounter finished during the wait or has no title, so the
        // wave report stays up.
        if (!e.IsFinished && !string.IsNullOrEmpty(e.Title))
        {
            string title = LocalizationDictionary.I.Get(e.Title);
            ShowTitle(title, -1);
        }
    }

    internal void Finished(Encounter e)
    {
        if (_waveReportCoroutine != null)
        {
            StopCoroutine(_waveReportCoroutine);
            _waveReportCoroutine = null;
        }
        EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.Finished));
    }

    internal void Started(Encounter e)
    {
        if (_waveReportCoroutine != null)
        {
            StopCoroutine(_waveReportCoroutine);
            _waveReportCoroutine = null;
        }

        if (!string.IsNullOrEmpty(e.Title))
        {
            string title = LocalizationDictionary.I.Get(e.Title);
            ShowTitle(title, -1);
        }

        EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.Started));
    }


    internal void Success(Encounter e)
    {
        if (_waveReportCoroutine != null)
        {
            StopCoroutine(_waveReportCoroutine);
            _waveReportCoroutine = null;
        }

        // Clears any title on screen before the optional success text appears.
        OnScreenTimer.Instance.HideTitle();
        if (e.ShowYeah)
        {
            ShowTitle(LocalizationDictionary.I.Get("encounters.yeah"), 2);
        }
        EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.Success));
    }

    internal void Failure(Encounter e)
    {
        EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.Failure));
    }

    void OnDestroy()
    {
        // Drops the pending wave report counter together with this component.
        if (_waveReportCoroutine != null)
        {
            StopCoroutine(_waveReportCoroutine);
            _waveReportCoroutine = null;
        }
    }
}
