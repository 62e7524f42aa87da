/*
 * Fades a vignette effect in and out to darken the scene, and forwards rain requests to
 * RainManager. _darknessness is the current darkness from 0 to 1 and is mapped onto vignette
 * intensity between 0 and DarkVigneteMaxIntensity. Update moves it toward _targetDarkness at
 * _darknessVelocity per second. Calls to EnterDarkness push a setting onto a stack and calls to
 * ExitDarkness pop one, so nested darkness returns to the outer level. The manager also runs in
 * edit mode.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class EnvironmentManager : MonoBehaviour
{
    public GameObject RainContainer;

    public UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration Vignete;
    public float DarkVigneteMaxIntensity;

    [SerializeField]
    private bool Darkness;

    [SerializeField, Range(0, 1)]
    private float _targetDarkness;
    /// <summary>
    /// Current darkness, eased toward _targetDarkness each frame.
    /// </summary>
    private float _darknessness;

    public RainManager RainManager;

    private float _darknessVelocity = 1;

    public static EnvironmentManager I { get; private set; }

    /// <summary>
    /// Active darkness requests; the top entry decides the target after an exit.
    /// </summary>
    private Stack< DarknessSetting> _darknessSettings = new Stack<DarknessSetting>();

    void Awake()
    {
        if (I != null)
        {
            Debug.LogError("More than one EnvironmentManager in the scene.");
            return;
        }

        I = this;
        
    }

    void Update()
    {
        UpdateDarkness();
    }

    void UpdateDarkness()
    {
        var time = Time.deltaTime;
        if (Darkness)
        {
            // A lower target is approached downward, and Max keeps the value from passing the
            // target.
            if (_darknessness > _targetDarkness)
            {
                _darknessness = Mathf.Max(_darknessness - time * _darknessVelocity, _targetDarkness);
                Vignete.intensity = Mathf.Lerp(0f, DarkVigneteMaxIntensity, _darknessness);
                return;
            }

            // A target of 0 in dark mode switches the vignette off once the value has reached it.
            if (_targetDarkness == 0)
            {
                if (Vignete.enabled == true)
                    Vignete.enabled = false;
            }
            else
            {
                if (Vignete.enabled == false)
                    Vignete.enabled = true;

                // Example: velocity 1, target 0.5, frames of 0.02 s reach the target after 25
                // frames.
                _darknessness += time * _darknessVelocity;
                _darknessness = Mathf.Clamp(_darknessness, 0, _targetDarkness);
                Vignete.intensity = Mathf.Lerp(0f, DarkVigneteMaxIntensity, _darknessness);
            }
        }
        else
        {
            // Outside darkness the value only falls. Reaching 0 or below forces intensity to 0 and
            // turns the vignette off.
            if (_darknessness > _targetDarkness)
            {
                _darknessness -= time * _darknessVelocity;
                Vignete.intensity = Mathf.Lerp(0f, DarkVigneteMaxIntensity, _darknessness);
                if (_darknessness <= 0)
                {
                    Vignete.intensity = 0;
                    Vignete.enabled = false;
                }
            }
        }
    }

    public void EnterDarkness(float intensity, float velocity)
    {
        var darknessSetting = new DarknessSetting() { Darkness = true, Intensity = intensity, DarknessVelocity = velocity };
        _darknessSettings.Push(darknessSetting);

        Darkness = true;
        _targetDarkness = intensity;
        _darknessVelocity = velocity;
    }

    /// <summary>
    /// Restores the intensity and flag of the request below, but uses the velocity passed here
    /// rather than the stored one.
    /// </summary>
    public void ExitDarkness(float velocity)
    {
        if (_darknessSettings.Count > 0)
        {
            _darknessSettings.Pop();
        }

        if (_darknessSettings.Count > 0)
        {
            var setting = _darknessSettings.Peek();
            Darkness = setting.Darkness;
            _targetDarkness = setting.Intensity;
        }
        else
        {
            Darkness = false;
            _targetDarkness = 0;
        }

        
        _darknessVelocity = velocity;
    }

    public void StartRaining()
    {
        RainManager.StartRaining();
    }

    public void StopRaining()
    {
        RainManager.StopRaining();
    }

    void OnDestroy()
    {
        if (I == this)
        {
            I = null;
        }
    }

    class DarknessSetting
    {
        public float Intensity;
        public bool Darkness;
        public float DarknessVelocity = 1f;
    }
}
