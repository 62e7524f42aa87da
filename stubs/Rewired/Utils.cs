// Stand-in for Rewired (Rewired.Utils): the frame-by-frame value history every button/axis read is computed from.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired.Utils
{
    /// <summary>One input value over frames. A value set during frame N counts from frame N+1 (input is sampled at the
    /// start of a frame), so reads at frame F see the value of F and of F-1 (the "previous" value).</summary>
    public sealed class InputChannel
    {
        readonly List<KeyValuePair<int, float>> history = new List<KeyValuePair<int, float>>();

        public void Set(float value)
        {
            int frame = Time.frameCount;
            if (history.Count > 0 && history[history.Count - 1].Key > frame) history.Clear();
            if (history.Count > 0 && history[history.Count - 1].Key == frame) history[history.Count - 1] = new KeyValuePair<int, float>(frame, value);
            else history.Add(new KeyValuePair<int, float>(frame, value));
            if (history.Count > 3) history.RemoveAt(0);
        }

        /// <summary>The value in effect during the given frame.</summary>
        public float At(int frame)
        {
            for (int i = history.Count - 1; i >= 0; i--)
                if (history[i].Key < frame) return history[i].Value;
            return 0f;
        }

        /// <summary>The value last set (in effect from the next frame).</summary>
        public float Latest { get { return history.Count == 0 ? 0f : history[history.Count - 1].Value; } }
    }
}
