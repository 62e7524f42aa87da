using UnityEngine;

/// <summary>The game's time scale, the product of the pause and the introduction scales.</summary>
public static class MCTime
{
    private static float _pauseTimeScale = 1f;
    private static float _introductionTimeScale = 1f;

    public static float PauseTimeScale
    {
        get { return _pauseTimeScale; }
        set { _pauseTimeScale = value; Apply(); }
    }

    public static float IntroductionTimeScale
    {
        get { return _introductionTimeScale; }
        set { _introductionTimeScale = value; Apply(); }
    }

    private static void Apply()
    {
        Time.timeScale = _pauseTimeScale * _introductionTimeScale;
    }
}
