/*
 * Persistent owner of the Music and Ambient multi-track players and of audio mixer snapshot
 * changes. Every DelayChecking seconds it reads the enemy list from cameraScript.I and, when
 * combat starts or ends, cross-fades music track 0 and track 1. SetMusic and SetAmbient replace a
 * player's content through the _setAudio coroutine, which fades out, swaps clips, plays and fades
 * track 0 in. Starting a new swap first cancels the previous one and its fades.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class MainSoundPlayer : MonoBehaviour
{
    public MultiAudioSource Music;
    public MultiAudioSource Ambient;

    [HideInInspector]
    public AudioMixerSnapshot currentSnapshot;

    [HideInInspector]
    public AudioMixerSnapshot previousSnapshot;

    float _timeCounter = 0;

    Coroutine _setMusicCoroutine;
    Coroutine _setAmbientCoroutine;

    public static MainSoundPlayer Instance { get; set; }

    /// <summary>
    /// Starts true, so the first check that finds a living enemy fades toward music track 1.
    /// </summary>
    bool _allEnemiesAreDead = true;

    private List<ActorBrain> _enemiesCache = new List<ActorBrain>(64);

    private void Awake()
    {
        if (Instance != null)
        {
            Debug.Log("Another MainSoundPlayer instance on scene");
            return;
        }

        Instance = this;
        // A second instance keeps the first in Instance and only logs a message.
        DontDestroyOnLoad(this);
    }

    private void Update()
    {
        if (cameraScript.I == null)
            return;

        // Time accumulates until it reaches DelayChecking, and the check runs on the next frame.
        // With the default of 5 the enemy list is read roughly every five seconds.
        if (_timeCounter < DelayChecking)
        {
            _timeCounter += Time.deltaTime;
            return;
        }

        _timeCounter = 0;

        _enemiesCache.Clear();
        cameraScript.I.GetAllEnemiesNoAlloc(false, _enemiesCache);

        if (_allEnemiesAreDead)
        {
            if (!AreAllDead(_enemiesCache))
            {
                _allEnemiesAreDead = false;
                Music.CrossfadeTrack(0, 1, 2f);
            }
        }
        else
        {
            if (AreAllDead(_enemiesCache))
            {
                _allEnemiesAreDead = true;
                Music.CrossfadeTrack(1, 0, 2f);
            }
        }
    }

    public float DelayChecking = 5;

    /// <summary>
    /// Asking for the tracks already set does nothing, and so does asking for null when nothing is
    /// set.
    /// </summary>
    public void SetMusic(MultiTrackSound tracks, float fadeOut = 2.0f, float fadeIn = 3.0f)
    {
        if (Music.CurrentTrack == tracks)
            return;

        if (_setMusicCoroutine != null)
        {
            StopCoroutine(_setMusicCoroutine);
            Music.StopFading();
        }

        _setMusicCoroutine = StartCoroutine(_setAudio(Music, tracks, fadeOut, fadeIn));
    }

    IEnumerator _setAudio(MultiAudioSource source, MultiTrackSound tracks, float fadeOut, float fadeIn)
    {
        // Sets CurrentTrack before the fade, so a repeated request during the swap is ignored.
        source.SetCurrentTrack(tracks);
        var isPlaying = source.isPlaying;
        if (isPlaying)
        {
            // fadeout current track
            source.FadeOutAll(fadeOut);

            // wait while fading happening
            var w = WaitForSecondsPool.New(fadeOut);
            yield return w;
            WaitForSecondsPool.Store(w, fadeOut);
        }
        else
        {
            // A silent player is dropped to volume 0 at once, followed by a short pause.
            source.FadeOutAll(0);

            // wait while fading happening
            const float delay = 0.1f;
            var w = WaitForSecondsPool.New(delay);
            yield return w;
            WaitForSecondsPool.Store(w, delay);
        }

        // Null leaves the player faded out with its old clips.
        if (tracks == null)
            yield break;

        // set new track
        source.AssignClips(tracks);

        // play new track
        source.Play();

        // fade in main track
        source.FadeIn(0, fadeIn, null);
    }

    public void SetAmbient(MultiTrackSound tracks, float fadeOut = 2.0f, float fadeIn = 3.0f)
    {
        if (Ambient.CurrentTrack == tracks)
            return;

        if (_setAmbientCoroutine != null)
        {
            StopCoroutine(_setAmbientCoroutine);
            Ambient.StopFading();
        }

        _setAmbientCoroutine = StartCoroutine(_setAudio(Ambient, tracks, fadeOut, fadeIn));
    }

    public void SnapshotTransmit(AudioMixerSnapshot snapshot, float time)
    {
        if (snapshot == currentSnapshot)
            return;

        previousSnapshot = currentSnapshot;
        currentSnapshot = snapshot;
        currentSnapshot.TransitionTo(time);
    }

    /// <summary>
    /// Clears the remembered snapshot afterwards, so a second call does nothing until another
    /// SnapshotTransmit.
    /// </summary>
    public void GetBackToPreviousSnapshot(float time)
    {
        if (previousSnapshot != null)
        {
            SnapshotTransmit(previousSnapshot, time);
            previousSnapshot = null;
        }
    }

    /// <summary>
    /// Null entries are skipped, and an empty array counts as all dead.
    /// </summary>
    private bool AreAllDead(ActorBrain[] actors)
    {
        for (var index = 0; index < actors.Length; index++)
        {
            var actorBrain = actors[index];
            if (actorBrain != null && actorBrain.IsAlive())
            {
                return false;
            }
        }

        return true;
    }

    private bool AreAllDead(List<ActorBrain> actors)
    {
        // An unfinished encounter counts as enemies being alive, even when the list is empty.
        if (EncounterManager.I != null && EncounterManager.I.Encounter != null && !EncounterManager.I.Encounter.IsFinished)
            return false;

        for (var index = 0; index < actors.Count; index++)
        {
            var actorBrain = actors[index];
            if (actorBrain != null && actorBrain.IsAlive())
            {
                return false;
            }
        }

        return true;
    }
}
