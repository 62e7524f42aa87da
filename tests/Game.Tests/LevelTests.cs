using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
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
}
