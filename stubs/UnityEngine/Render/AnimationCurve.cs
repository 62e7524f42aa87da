// Stand-in for Unity's AnimationCurve and Keyframe (UnityEngine): keys sorted by time, cubic Hermite evaluation with the keys' tangents, wrap modes outside the keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    [Serializable]
    public struct Keyframe
    {
        /// <summary>
        /// Unlike Unity's Keyframe, this one holds no tangent weights or weighted mode, so Evaluate
        /// treats every segment as an unweighted cubic Hermite.
        /// </summary>
        [SerializeField] float m_Time, m_Value, m_InTangent, m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> m_Curve = new List<Keyframe>();
        public WrapMode preWrapMode = WrapMode.Clamp, postWrapMode = WrapMode.Clamp;

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>A copy of the keys; setting replaces them (sorted by time).</summary>
        public Keyframe[] keys
        {
            get { return m_Curve.ToArray(); }
            set { m_Curve = new List<Keyframe>(value ?? new Keyframe[0]); m_Curve.Sort((a, b) => a.time.CompareTo(b.time)); }
        }
        public int length { get { return m_Curve.Count; } }

        /// <summary>Inserts a key in time order; returns its index, or -1 when a key already sits at that time.</summary>
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Curve.Count && m_Curve[i].time < key.time) i++;
            if (i < m_Curve.Count && m_Curve[i].time == key.time) return -1;
            m_Curve.Insert(i, key);
            return i;
        }
        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

        public float Evaluate(float time)
        {
            int n = m_Curve.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_Curve[0].value;
            float start = m_Curve[0].time, end = m_Curve[n - 1].time, span = end - start;
            if (time < start) time = Wrap(time, start, span, preWrapMode);
            else if (time > end) time = Wrap(time, start, span, postWrapMode);
            if (time <= start) return m_Curve[0].value;
            if (time >= end) return m_Curve[n - 1].value;

            int i = 1;
            while (m_Curve[i].time < time) i++;
            var k0 = m_Curve[i - 1];
            var k1 = m_Curve[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            // An infinite tangent makes a step: the value holds until the next key.
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
        }

        static float Wrap(float time, float start, float span, WrapMode mode)
        {
            if (span <= 0f) return start;
            if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, span);
            if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, span);
            return time;
        }

        /// <summary>A straight line between two keys.</summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
        /// <summary>Flat tangents at both ends: slow in, slow out.</summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return Linear(timeStart, value, timeEnd, value);
        }
    }
}
