using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Com.LuisPedroFonseca.ProCamera2D;
using Xunit;

// J3 level bootstrap and module chain, J4 scene presentation, J20 encounters, J21 waves and spawners, J22 module conditions, J27 balancing data.
[Collection("Host")]
public class LevelTests
{
    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    // J4: the screen fades out and in, darkness deepens the vignette and lifts, rain darkens the screen and stops.
    [Fact]
    public void FadeDarknessAndRainRunOverTime()
    {
        Host.Reset();
        EnvironmentManager env = null;
        FadeTools fade = null;
        Host.Build(() =>
        {
            env = Make<EnvironmentManager>("Environment");
            env.Vignete = env.gameObject.AddComponent<VignetteAndChromaticAberration>();
            env.DarkVigneteMaxIntensity = 0.8f;
            var rain = env.RainManager = Make<RainManager>("Rain", env.transform);
            rain.RainParticles = Make<ParticleSystem>("Drops", rain.transform);
            rain.RainGroundParticles = Make<ParticleSystem>("Splashes", rain.transform);
            rain.LightningParticles = Make<ParticleSystem>("Lightning", rain.transform);
            rain.DarkScreen = Make<SpriteRenderer>("Dark", rain.transform);
            rain.DarkScreenColorOn = new Color(0, 0, 0.2f, 0.6f);
            rain.DarkScreenColorOff = new Color(0, 0, 0, 0);
            rain.ColorLerpDuration = 1f;

            fade = Make<FadeTools>("Fade");
            fade.FadeOutImage = Make<Image>("FadeOut", fade.transform);
            fade.FadeOutTween = fade.FadeOutImage.gameObject.AddComponent<LeanTweenColor>();
            fade.FadeOutTween.To = Color.black;
            fade.FadeInImage = Make<Image>("FadeIn", fade.transform);
            fade.FadeInTween = fade.FadeInImage.gameObject.AddComponent<LeanTweenColor>();
            fade.FadeInTween.From = Color.black;
            fade.FadeInTween.To = new Color(0, 0, 0, 0);
        });
        Host.Step(0.02f);

        var faded = false;
        fade.FadeOut(() => faded = true, 0.5f);
        env.EnterDarkness(1f, 2f);
        env.StartRaining();
        Host.Run(1.2f);

        Assert.True(faded);
        Assert.Equal(1f, fade.FadeOutImage.color.a, 2);
        Assert.True(env.Vignete.enabled);
        Assert.Equal(0.8f, env.Vignete.intensity, 2);
        Assert.Equal(env.RainManager.DarkScreenColorOn, env.RainManager.DarkScreen.color);
        Assert.True(env.RainManager.RainParticles.isPlaying);

        fade.FadeIn();
        env.ExitDarkness(2f);
        env.StopRaining();
        Host.Run(1.2f);

        Assert.False(fade.FadeInImage.gameObject.activeSelf);
        Assert.False(env.Vignete.enabled);
        Assert.False(env.RainManager.DarkScreen.gameObject.activeSelf);
    }

    // J21 rule: a caller waits its delay, then calls its waves one interval apart (Duration spread over the waves).
    [Fact]
    public void ReinforcementsCallerBlackBoxCallsWavesOnTheirTimers()
    {
        var calls = new System.Collections.Generic.List<float>();
        var time = 0f;
        var box = new ReinforcementsCallerBlackBox { Delay = 1f, Waves = 3, Duration = 2f, Callback = () => calls.Add(time) };
        box.Start();
        for (var i = 0; i < 50; i++)
        {
            time += 0.1f;
            box.Update(0.1f);
        }

        Assert.Equal(3, calls.Count);
        Assert.Equal(1f, calls[0], 1);
        Assert.Equal(2f, calls[1], 1);
        Assert.Equal(3f, calls[2], 1);
    }

    // J22 rules: a distance condition needs the camera past it for more than 3 frames; an OR finishes on its first child
    // and turns the others off; a finish delay holds the Finished event back.
    [Fact]
    public void DistanceOrAndDelayedConditionsFinishOnTheirRules()
    {
        Host.Reset();
        ProCamera2D camera = null;
        DistanceCondition near = null, far = null;
        OrModuleCondition or = null;
        Host.Build(() =>
        {
            camera = Make<ProCamera2D>("Camera");
            near = Make<DistanceCondition>("Near");
            near.TriggerDistance = 5f;
            near.FinishEventDelay = 0.5f;
            far = Make<DistanceCondition>("Far");
            far.TriggerDistance = 50f;
            or = Make<OrModuleCondition>("Or");
            or.Conditions.Add(near);
            or.Conditions.Add(far);
        });
        ModuleCondition finished = null;
        or.Finished.Add(c => finished = c);
        var nearFinishedAt = -1f;
        near.Finished.Add(c => nearFinishedAt = Time.time);

        camera.transform.position = new Vector3(6, 0, 0);
        Host.Step(0.1f);
        camera.transform.position = new Vector3(4, 0, 0);
        Host.Step(0.1f);
        camera.transform.position = new Vector3(6, 0, 0);
        Host.Step(0.1f); Host.Step(0.1f); Host.Step(0.1f);
        Assert.False(near.IsFinished);

        Host.Step(0.1f);
        Assert.True(near.IsFinished);
        Assert.Null(finished);

        Host.Run(0.6f);
        Assert.Same(or, finished);
        Assert.True(nearFinishedAt >= 0.5f + 0.6f - 0.01f);
        Assert.False(far.enabled);
        Assert.False(far.IsFinished);
    }
}
