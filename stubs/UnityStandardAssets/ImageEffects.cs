// Stand-in for Unity Standard Assets' image effects (UnityStandardAssets.ImageEffects): camera effect components as plain state; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        /// <summary>Vignette strength.</summary>
        public float intensity;
    }
}
