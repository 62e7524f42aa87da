// Stand-in for Unity's audio mixer (UnityEngine.Audio): exposed parameters, snapshots blended over a transition time, groups.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal, UnscaledTime }

    /// <summary>
    /// Each exposed parameter has a base value; snapshots hold values for some of them. A transition blends from the values heard
    /// when it started to the weighted snapshots' values over its time. SetFloat overrides a parameter until ClearFloat.
    /// </summary>
    public class AudioMixer : Object
    {
        public AudioMixerUpdateMode updateMode;
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();
        readonly Dictionary<string, float> overrides = new Dictionary<string, float>();
        readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        Dictionary<string, float> blendFrom = new Dictionary<string, float>();
        AudioMixerSnapshot[] blendTo = new AudioMixerSnapshot[0];
        float[] blendWeights = new float[0];
        float blendStart, blendTime;
        AudioMixerSnapshot current;

        public AudioMixer() { }
        public AudioMixer(string name) { this.name = name; }

        /// <summary>Stand-in only: exposes a parameter with its base value.</summary>
        public void Expose(string parameter, float baseValue) { exposed[parameter] = baseValue; }
        /// <summary>Stand-in only: adds a snapshot; the first one added is the one heard at the start.</summary>
        public AudioMixerSnapshot AddSnapshot(string snapshotName)
        {
            var s = new AudioMixerSnapshot { name = snapshotName, audioMixer = this };
            snapshots.Add(s);
            if (current == null) { current = s; blendTo = new[] { s }; blendWeights = new[] { 1f }; }
            return s;
        }
        /// <summary>Stand-in only: adds a group ("Master/Music" style paths).</summary>
        public AudioMixerGroup AddGroup(string path)
        {
            var g = new AudioMixerGroup { name = path.Split('/').Last(), path = path, audioMixer = this };
            groups.Add(g);
            return g;
        }
        /// <summary>Stand-in only: the snapshot last transitioned to (the heaviest of a weighted transition).</summary>

        float Clock { get { return updateMode == AudioMixerUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time; } }

        /// <summary>Returns false (and changes nothing) for a parameter that isn't exposed.</summary>
        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name)) return false;
            overrides[name] = value;
            return true;
        }
        public bool ClearFloat(string name)
        {
            if (!exposed.ContainsKey(name)) return false;
            overrides.Remove(name);
            return true;
        }
        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            if (!exposed.ContainsKey(name)) return false;
            value = overrides.TryGetValue(name, out var v) ? v : Blended(name);
            return true;
        }

        float Target(string parameter)
        {
            float sum = 0f, weights = 0f;
            for (int i = 0; i < blendTo.Length; i++)
            {
                sum += blendWeights[i] * blendTo[i].ValueOf(parameter, exposed[parameter]);
                weights += blendWeights[i];
            }
            return weights > 0f ? sum / weights : exposed[parameter];
        }

        float Blended(string parameter)
        {
            float to = Target(parameter);
            if (!blendFrom.TryGetValue(parameter, out var from)) return to;
            // Every parameter blends linearly here, while Unity lets each snapshot parameter use
            // another transition curve, such as smoothstep.
            float t = blendTime > 0f ? Mathf.Clamp01((Clock - blendStart) / blendTime) : 1f;
            return Mathf.Lerp(from, to, t);
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.Where(g => string.IsNullOrEmpty(subPath) || g.path.Contains(subPath)).ToArray();
        }

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            var heard = exposed.Keys.ToDictionary(k => k, k => Blended(k));
            blendFrom = heard;
            blendTo = snapshots.ToArray();
            blendWeights = weights.ToArray();
            blendStart = Clock;
            blendTime = Mathf.Max(0f, timeToReach);
            int heaviest = 0;
            for (int i = 1; i < blendWeights.Length; i++) if (blendWeights[i] > blendWeights[heaviest]) heaviest = i;
            current = blendTo.Length > 0 ? blendTo[heaviest] : null;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }
        /// <summary>Stand-in only: the values this snapshot gives its mixer's exposed parameters (others keep their base value).</summary>
        public readonly Dictionary<string, float> Values = new Dictionary<string, float>();

        internal float ValueOf(string parameter, float baseValue) { return Values.TryGetValue(parameter, out var v) ? v : baseValue; }

        /// <summary>Makes this the mixer's snapshot, blending to it over timeToReach seconds.</summary>
        public void TransitionTo(float timeToReach)
        {
            if (audioMixer == null) { Debug.LogError("AudioMixerSnapshot " + name + " has no mixer"); return; }
            audioMixer.TransitionToSnapshots(new[] { this }, new[] { 1f }, timeToReach);
        }
    }

    public class AudioMixerGroup : Object
    {
        internal string path;
        public AudioMixer audioMixer { get; internal set; }
    }
}
