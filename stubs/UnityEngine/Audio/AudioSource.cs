// Stand-in for Unity's AudioSource and AudioListener (UnityEngine): what plays, its volume and playhead, timed on the audio clock (unscaled time, held while AudioListener.pause).
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>Audio runs on real time, not on Time.timeScale; AudioListener.pause holds it.</summary>
    static class AudioClock
    {
        static bool paused;
        static float pausedAt, pausedTotal, lastSeen;

        public static float Now
        {
            get
            {
                float real = Time.unscaledTime;
                if (real < lastSeen) { pausedTotal = 0f; pausedAt = real; }
                lastSeen = real;
                return real - pausedTotal - (paused ? real - pausedAt : 0f);
            }
        }

        public static bool Paused
        {
            get { return paused; }
            set
            {
                if (paused == value) return;
                float real = Time.unscaledTime;
                if (value) pausedAt = real; else pausedTotal += real - pausedAt;
                paused = value;
            }
        }
    }

    public class AudioListener : Behaviour
    {
        /// <summary>Holds every AudioSource's playback while true.</summary>
        public static bool pause { get { return AudioClock.Paused; } set { AudioClock.Paused = value; } }
        public static float volume = 1f;
    }

    /// <summary>
    /// Plays its clip from Play until the clip's length has passed (at its pitch) unless it loops. The host's frame loop doesn't call it,
    /// so it catches up when read: play on awake when its object is seen active, stop when seen inactive or disabled.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop, mute, playOnAwake = true;
        [SerializeField] float pitchValue = 1f;

        bool playing, paused, observedActive;
        float playhead, anchor;
        readonly List<float> oneShotEnds = new List<float>();

        public float pitch
        {
            get { return pitchValue; }
            set { Sync(); playhead = Position(); anchor = AudioClock.Now; pitchValue = value; }
        }

        /// <summary>Seconds into the clip (wrapped when looping); 0 before a delayed start.</summary>
        public float time
        {
            get
            {
                Sync();
                float p = Mathf.Max(0f, Position());
                return loop && clip != null && clip.length > 0f ? Mathf.Repeat(p, clip.length) : p;
            }
            set { Sync(); playhead = value; anchor = AudioClock.Now; }
        }

        public bool isPlaying
        {
            get
            {
                Sync();
                float now = AudioClock.Now;
                oneShotEnds.RemoveAll(end => end <= now);
                return (playing && !paused) || oneShotEnds.Count > 0;
            }
        }

        float Position() { return playing && !paused ? playhead + (AudioClock.Now - anchor) * pitchValue : playhead; }

        void Sync()
        {
            bool live = !destroyed && gameObject != null && isActiveAndEnabled;
            if (!live)
            {
                if (observedActive) Halt();
                observedActive = false;
                return;
            }
            if (!observedActive)
            {
                observedActive = true;
                if (playOnAwake && clip != null) Begin(0f);
            }
            if (playing && !paused && !loop && (clip == null || Position() >= clip.length)) { playing = false; playhead = 0f; }
        }

        void Begin(float delay)
        {
            playing = true;
            paused = false;
            playhead = 0f;
            anchor = AudioClock.Now + delay;
        }

        void Halt()
        {
            playing = paused = false;
            playhead = 0f;
            oneShotEnds.Clear();
        }

        /// <summary>Plays the clip from its start; a disabled source refuses with a warning, as Unity does.</summary>
        public void Play()
        {
            Sync();
            if (!observedActive) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            Begin(0f);
        }
        public void PlayDelayed(float delay)
        {
            Sync();
            if (!observedActive) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            Begin(Mathf.Max(0f, delay));
        }
        /// <summary>Plays a clip over whatever plays, without touching clip or time.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            Sync();
            if (clip == null || !observedActive) return;
            oneShotEnds.Add(AudioClock.Now + clip.length / Mathf.Max(0.01f, Mathf.Abs(pitchValue)));
        }
        public void Stop() { Sync(); Halt(); }
        public void Pause()
        {
            Sync();
            if (!playing || paused) return;
            playhead = Position();
            paused = true;
        }
        public void UnPause()
        {
            Sync();
            if (!paused) return;
            paused = false;
            anchor = AudioClock.Now;
        }
    }
}
