/*
 * Drives several AudioSource components on one GameObject as the parallel tracks of a single
 * piece, so stems can be started, stopped and cross-faded independently. AssignClips loads a
 * MultiTrackSound into the sources by index, and Play starts every source that holds a clip. The
 * fade methods run one coroutine per source and record its controller in _coroutines, so
 * StopFading can cancel all fades still running. Fade-in targets come from the private
 * currentTrack, which both AssignClips and SetCurrentTrack update, while the public CurrentTrack
 * changes only through SetCurrentTrack. The sources must be gathered in Awake before any other
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiAudioSource : MonoBehaviour
{
    /// <summary>
    /// Filled once in Awake from every AudioSource on this GameObject; the array index is the track
    /// index used by every method here.
    /// </summary>
    private AudioSource[] audioSources;
    /// <summary>
    /// Read by FadeInCR for each track's target volume and for the number of defined tracks.
    /// </summary>
    private MultiTrackSound currentTrack;

    public MultiTrackSound CurrentTrack { get; private set; }

    public bool PlayOnStart = true;
    public bool Loop = true;

    /// <summary>
    /// Controllers of the fade coroutines started here; StopFading stops them and then empties the
    /// list.
    /// </summary>
    List<CoroutineController> _coroutines = new List<CoroutineController>();

    /// <summary>
    /// True when at least one source both holds a clip and is playing.
    /// </summary>
    public bool isPlaying
    {
        get
        {
            var result = false;
            for (int i = 0; i < audioSources.Length; i++)
            {
                if (audioSources[i].clip != null && audioSources[i].isPlaying)
                {
                    result = true;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Counts sources that currently hold a clip, which is not the length of audioSources.
    /// </summary>
    public int TracksCount
    {
        get
        {
            var result = 0;
            for (int i = 0; i < audioSources.Length; i++)
            {
                if (audioSources[i].clip != null)
                {
                    result++;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// When PlayOnStart is set, Play runs here, but only sources that already hold a clip start.
    /// </summary>
    public void Awake()
    {
        audioSources = GetComponents<AudioSource>();
        if (PlayOnStart)
        {
            Play();
        }
    }

    /// <summary>
    /// A track of -1 fades every source. Each started coroutine invokes result when it finishes, so
    /// with -1 the callback runs once per source.
    /// </summary>
    public void FadeOut(int track, float time, Action result)
    {
        for (int i = 0; i < audioSources.Length; i++)
        {
            if (i == track || track == -1)
            {
                CoroutineController controoler = null;
                this.StartCoroutineEx(FadeOutCR(i, time, () => { result?.Invoke(); }), ref controoler);
                _coroutines.Add(controoler);
            }
        }
    }

    public void FadeIn(int track, float time, Action result)
    {
        for (int i = 0; i < audioSources.Length; i++)
        {
            if (i == track || track == -1)
            {
                CoroutineController controoler = null;
                this.StartCoroutineEx(FadeInCR(i, time, () => { result?.Invoke(); }), ref controoler);
                _coroutines.Add(controoler);
            }
        }
    }

    /// <summary>
    /// Updates the public CurrentTrack, which MainSoundPlayer compares against to skip repeated
    /// requests, and also the fade-in source.
    /// </summary>
    public void SetCurrentTrack(MultiTrackSound tracks)
    {
        CurrentTrack = tracks;
        currentTrack = tracks;
    }

    public void FadeOutAll(float time)
    {
        for (int i = 0; i < audioSources.Length; i++)
        {
            CoroutineController controoler = null;
            this.StartCoroutineEx(FadeOutCR(i, time, null), ref controoler);
            _coroutines.Add(controoler);
        }
    }

    /// <summary>
    /// Eases from the current volume to 0. A time of 2 adds about 0.008 to t in a 16 ms frame, so
    /// the fade takes about 125 frames. The closing assignment sets exactly 0 even when the last
    /// step overshoots t = 1.
    /// </summary>
    private IEnumerator FadeOutCR(int track, float time, Action result)
    {
        float t = 0;
        float step = 1f / time;
        var startVolume = audioSources[track].volume;
        while (t < 1f)
        {
            t += Time.deltaTime * step;
            audioSources[track].volume = LeanTween.easeInOutQuart(startVolume, 0, t);
            yield return null;
        }

        audioSources[track].volume = 0;
        result?.Invoke();
    }

    private IEnumerator FadeInCR(int track, float time, Action result)
    {
        // Tracks beyond the loaded definition have no target volume, so the callback fires at once
        // and nothing fades.
        if (track >= currentTrack.clips.Count)
        {
            result?.Invoke();
            yield break;
        }

        float t = 0;
        float step = 1f / time;
        var startVolume = audioSources[track].volume;
        while (t < 1f)
        {
            t += Time.deltaTime * step;
            audioSources[track].volume = LeanTween.easeInOutQuart(startVolume, currentTrack.clips[track].volume, t);
            yield return null;
        }

        // Pins the clip's configured volume once t passes 1.
        audioSources[track].volume = currentTrack.clips[track].volume;
        result?.Invoke();
    }

    public void StopFading()
    {
        for (var i = 0; i < _coroutines.Count; i++)
        {
            var controoler = _coroutines[i];
            // Only controllers that are still running or paused are stopped. The whole list is
            // cleared afterwards either way.
            if (controoler.state == CoroutineState.Running || controoler.state == CoroutineState.Paused)
                controoler.Stop();
        }

        _coroutines.Clear();
    }

    /// <summary>
    /// A trackId of -1 stops every source that holds a clip.
    /// </summary>
    public void Stop(int trackId = -1)
    {
        for (int i = 0; i < audioSources.Length; i++)
        {
            if (i == trackId || trackId == -1)
            {
                if (audioSources[i].clip != null)
                {
                    audioSources[i].Stop();
                }
            }
        }
    }

    public void VolumeTrack(int track, float volume)
    {
        audioSources[track].volume = volume;
    }

    /// <summary>
    /// Clears every source, so tracks the next definition does not fill keep no earlier clip.
    /// </summary>
    public void Clean()
    {
        foreach (var src in audioSources)
        {
            src.clip = null;
        }
    }

    /// <summary>
    /// Index i of cs.clips goes to source i, so the definition can have at most as many clips as
    /// there are AudioSources. Each source starts at startVolume, and fading in later moves it to
    /// volume.
    /// </summary>
    public void AssignClips(MultiTrackSound cs)
    {
        Clean();
        for (int i = 0; i < cs.clips.Count; i++)
        {
            audioSources[i].clip = cs.clips[i].clip;
            audioSources[i].volume = cs.clips[i].startVolume;
            audioSources[i].loop = Loop;
        }

        currentTrack = cs;
    }

    public void Play(int trackId = -1)
    {
        for (int i = 0; i < audioSources.Length; i++)
        {
            if (i == trackId || trackId == -1)
            {
                if (audioSources[i].clip != null)
                {
                    audioSources[i].Play();
                }
            }
        }
    }

    /// <summary>
    /// Inspector test: cross-fades from track 0 to track 1 over one second.
    /// </summary>
    [ContextMenu("Enable bebny")]
    public void Test()
    {
        CrossfadeTrack(0, 1, 1f);
    }

    [ContextMenu("Disable bebny")]
    public void Test2()
    {
        CrossfadeTrack(1, 0, 1f);
    }

    public void CrossfadeTrack(int fadeOutTrack, int fadeInTrack, float time)
    {
        FadeOut(fadeOutTrack, time, null);
        FadeIn(fadeInTrack, time, null);
    }

    /// <summary>
    /// Returns without fading when fewer than two sources hold clips. Every out-fade starts before
    /// any in-fade.
    /// </summary>
    public void CrossfadeTrack(int[] fadeOutTrack, int[] fadeInTrack, float time)
    {
        if (TracksCount < 2)
            return;

        for (var i = 0; i < fadeOutTrack.Length; i++)
        {
            FadeOut(fadeOutTrack[i], time, null);
        }

        for (var i = 0; i < fadeInTrack.Length; i++)
        {
            FadeIn(fadeInTrack[i], time, null);
        }
    }
}
