// Stand-in for Unity's Animator, RuntimeAnimatorController and AnimatorStateInfo (UnityEngine): parameters, the current state and its time, trigger and exit-time transitions, advanced from Time.time when read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The states an Animator can be in and the transitions between them (authored by the start or a test).</summary>
    public class RuntimeAnimatorController : Object
    {
        [Serializable]
        public class State
        {
            public string name;
            public float length = 1f;
            public bool loop;
        }

        /// <summary>From <see cref="from"/> (null: any state) to <see cref="to"/> when <see cref="trigger"/> is set and/or, with hasExitTime, once the state has played through.</summary>
        [Serializable]
        public class Transition
        {
            public string from, to, trigger;
            public bool hasExitTime;
        }

        public string defaultState;
        public List<State> states = new List<State>();
        public List<Transition> transitions = new List<Transition>();

        internal State Find(string stateName)
        {
            foreach (var s in states) if (s.name == stateName) return s;
            return null;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        internal float time, stateLength, stateSpeed;
        internal bool looping;

        public bool IsName(string name) { return this.name == name || "Base Layer." + this.name == name; }
        /// <summary>Played time over the state's length: the integer part counts the loops.</summary>
        public float normalizedTime { get { return stateLength > 0f ? time / stateLength : 0f; } }
        public float length { get { return stateLength; } }
        public float speed { get { return stateSpeed; } }
        public bool loop { get { return looping; } }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        float speedValue = 1f;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly HashSet<string> triggers = new HashSet<string>();
        string state;
        float stateTime, lastTime;
        int lastFrame = -1;
        bool observedActive;

        public float speed { get { Sync(); return speedValue; } set { Sync(); speedValue = value; } }

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }

        /// <summary>Catches up with the time passed since it was last read: reset on (re)activation, the state's time advanced, transitions taken once a frame.</summary>
        void Sync()
        {
            bool active = gameObject != null && gameObject.activeInHierarchy;
            if (!active) { observedActive = false; return; }
            if (!observedActive)
            {
                observedActive = true;
                parameters.Clear();
                triggers.Clear();
                state = runtimeAnimatorController != null ? runtimeAnimatorController.defaultState : null;
                stateTime = 0f;
                lastTime = Time.time;
                lastFrame = Time.frameCount;
                return;
            }
            if (enabled) stateTime += (Time.time - lastTime) * speedValue;
            lastTime = Time.time;
            if (lastFrame == Time.frameCount || !enabled) return;
            lastFrame = Time.frameCount;
            for (int guard = 0; guard < 32; guard++)
            {
                var t = NextTransition();
                if (t == null) break;
                float carry = t.hasExitTime ? Mathf.Max(0f, stateTime - StateLength(state)) : 0f;
                if (t.trigger != null) triggers.Remove(t.trigger);
                Enter(t.to, carry);
            }
        }

        RuntimeAnimatorController.Transition NextTransition()
        {
            if (runtimeAnimatorController == null) return null;
            foreach (var t in runtimeAnimatorController.transitions)
            {
                if (t.from != null && t.from != state) continue;
                if (t.trigger == null && !t.hasExitTime) continue;
                if (t.trigger != null && !triggers.Contains(t.trigger)) continue;
                if (t.hasExitTime && stateTime < StateLength(state)) continue;
                return t;
            }
            return null;
        }

        float StateLength(string name)
        {
            var s = runtimeAnimatorController != null ? runtimeAnimatorController.Find(name) : null;
            return s != null ? s.length : 1f;
        }

        void Enter(string name, float time)
        {
            state = name;
            stateTime = time;
        }

        /// <summary>Goes to the state; a state not in the controller is refused with a warning, as Unity does.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Sync();
            if (!observedActive) return;
            if (runtimeAnimatorController != null && runtimeAnimatorController.states.Count > 0 && runtimeAnimatorController.Find(stateName) == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            if (float.IsNegativeInfinity(normalizedTime)) { if (state != stateName) Enter(stateName, 0f); }
            else Enter(stateName, normalizedTime * StateLength(stateName));
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            var s = runtimeAnimatorController != null ? runtimeAnimatorController.Find(state) : null;
            return new AnimatorStateInfo { name = state, time = stateTime, stateLength = StateLength(state), stateSpeed = speedValue, looping = s != null && s.loop };
        }

        public void SetTrigger(string name) { Sync(); triggers.Add(name); }
        public void SetFloat(string name, float value) { Sync(); parameters[name] = value; }
        public float GetFloat(string name) { Sync(); return parameters.TryGetValue(name, out var v) && v is float f ? f : 0f; }
    }
}
