using System.Collections;
using UnityEngine;

public static class CoroutineUtil
{
    /// <summary>Waits in real time, so that it runs on while the game is paused (timeScale 0).</summary>
    public static IEnumerator WaitForRealSeconds(float time)
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }
}
