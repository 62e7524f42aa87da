/*
 * Routes events from each registered Encounter to EncounterUI and remembers the encounter that
 * last started. Register subscribes OnEncounterEvent to the encounter's hub, and two frames later
 * it asks the UI to load the glyphs that encounter's texts need. A Failure event ends the game
 * before the UI reacts, and Finished unsubscribes from that encounter. The instance is reached
 * through I, and OnDestroy detaches from every registered encounter.
 */
using System.Collections;
using System.Collections.Generic;
using RTSCam;
using UnityEngine;
using Random = UnityEngine.Random;

public class EncounterManager : MonoBehaviour
{
    public static EncounterManager I { get; protected set; }

    /// <summary>
    /// Last encounter that raised Started; it is not cleared when that encounter finishes.
    /// </summary>
    public Encounter Encounter { get; protected set; }

    public EncounterUI EncounterUI;

    private List<Encounter> _encounters = new List<Encounter>();

    void Awake()
    {
        if (I != null)
        {
            Debug.LogError("More than one instance of EncounterManager in the scene.");
            return;
        }

        I = this;
    }

    public void Register(Encounter encounter)
    {
        _encounters.Add(encounter);
        encounter.EventHub.Add(OnEncounterEvent);
        StartCoroutine(_requestFont(encounter));
    }

    private IEnumerator _requestFont(Encounter e)
    {
        yield return null;
        yield return null;
        EncounterUI.RequestFont(e);
    }

    void OnEncounterEvent(Encounter e, IEventHubArgument<EncounterEvents> args)
    {
        switch (args.Event)
        {
            case EncounterEvents.None:
                break;
            case EncounterEvents.Success:
            case EncounterEvents.PerfectSuccess:
                EncounterUI.Success(e);
                break;
            case EncounterEvents.Failure:
                GameStateWatchman.Instance.GameOver();
                EncounterUI.Failure(e);
                break;
            case EncounterEvents.Started:
                Encounter = e;
                EncounterUI.Started(e);
                break;
            case EncounterEvents.WaveFinished:
                EncounterUI.WaveFinished(e);
                break;
            case EncounterEvents.Finished:
                e.EventHub.Remove(OnEncounterEvent);
                EncounterUI.Finished(e);
                break;
            case EncounterEvents.OptionalFailed:
                EncounterUI.OptionalFailed(e);
                break;
            default:
                break;
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }

    void OnDestroy()
    {
        if (I == this)
        {
            I = null;
        }

        foreach (var e in _encounters)
        {
            e.EventHub.Remove(OnEncounterEvent);
        }

        _encounters.Clear();
    }
}
