// Stand-in for ProCamera2D's shake extension (Com.LuisPedroFonseca.ProCamera2D): keeps the shakes asked for; the view does not move.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2DShake : MonoBehaviour
    {
        /// <summary>Stand-in only: the preset names asked for, in order.</summary>
        public readonly List<string> ShakesRequested = new List<string>();

        public void ShakeUsingPreset(string presetName) { ShakesRequested.Add(presetName); }
    }
}
