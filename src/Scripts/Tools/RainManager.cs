/*
 * Switches rain on and off: particle systems for rain, ground splashes and lightning, plus a
 * tinted DarkScreen sprite. Each switch cancels the running transition and starts a coroutine that
 * lerps the sprite color in HSB space from its current color. New requests therefore continue from
 * wherever the previous transition stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RainManager : MonoBehaviour
{
    public ParticleSystem RainParticles;
    public ParticleSystem RainGroundParticles;
    public ParticleSystem LightningParticles;
    public SpriteRenderer DarkScreen;

    public Color DarkScreenColorOn;
    public Color DarkScreenColorOff;

    private float _intensity;
    private float _targetIntensity;

    private Coroutine _coroutine;

    public float ColorLerpDuration = 2;

    public void StartRaining()
    {
        if (_coroutine != null)
            StopCoroutine(_coroutine);

        _coroutine = StartCoroutine(_colorLerp(ColorLerpDuration, DarkScreenColorOn, true));
    }

    // Use this for initialization
    void Start()
    {
        // Everything starts hidden until StartRaining.
        DarkScreen.gameObject.SetActive(false);
        RainParticles.gameObject.SetActive(false);
        RainGroundParticles.gameObject.SetActive(false);
        LightningParticles.gameObject.SetActive(false);
    }

    IEnumerator _colorLerp(float duration, Color targetColor, bool activate)
    {
        // A duration of 2 gives step 0.5, so t reaches 1 after about two seconds.
        float step = 1 / duration;
        // Turning rain on shows and plays everything before the color fade. Turning it off only
        // stops emission, so existing particles can finish.
        if (activate)
        {
            DarkScreen.gameObject.SetActive(activate);
            RainParticles.gameObject.SetActive(activate);
            RainGroundParticles.gameObject.SetActive(activate);
            LightningParticles.gameObject.SetActive(activate);

            RainParticles.Play(true);
            RainGroundParticles.Play(true);
            LightningParticles.Play(true);
        }
        else
        {
            RainParticles.Stop(true);
            RainGroundParticles.Stop(true);
            LightningParticles.Stop(true);
        }

        HSBColor from = HSBColor.FromColor(DarkScreen.color);
        HSBColor target = HSBColor.FromColor(targetColor);
        float t = 0;
        while (t < 1)
        {
            t += step * Time.deltaTime;

            DarkScreen.color = HSBColor.Lerp(from, target, t).ToColor();
            yield return null;
        }
        // Sets the exact target, because t can overshoot 1 on the last frame.
        DarkScreen.color = targetColor;

        // Objects are hidden only after a complete off-fade. An interrupted one leaves them
        // active.
        if (!activate)
        {
            DarkScreen.gameObject.SetActive(activate);
            RainParticles.gameObject.SetActive(activate);
            RainGroundParticles.gameObject.SetActive(activate);
            LightningParticles.gameObject.SetActive(activate);
        }
    }

    public void StopRaining()
    {
        if (_coroutine != null)
            StopCoroutine(_coroutine);

        _coroutine = StartCoroutine(_colorLerp(ColorLerpDuration, DarkScreenColorOff, false));
    }
}
