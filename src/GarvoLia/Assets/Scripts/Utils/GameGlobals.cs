/*
 * Static, game-wide state: command-line cheat flags, input blocks, camera bounds and hair colours.
 * It also holds a scene loader that goes through the loading screen and a random-pick extension.
 * These values live for the whole process and are shared by every scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameGlobals
{
    /// <summary>The cheat flags that HandleCmdArgs sets from the command line.</summary>
    public static class Cheats
    {
        public static bool valkiriaTimeoutMode;
        public static bool godMode;
        public static bool levelUnlocking;
        public static bool recording;
    }

    /// <summary>Game-wide state: input blocks, the camera's view bounds (set by cameraScript), hair colours.</summary>
    public static class Global
    {
        public static bool blockUserInput;
        public static bool blockUserInputCinematic;
        public static bool blockUserInputLoading;
        public static bool blockUserInputPause;
        public static bool GlobalProfileDamaged;
        public static bool runesLoadingStarted;
        public static int maxLevel = 10;

        public static Vector3 cameraSpeed;
        public static Vector3 ActualCameraPosition;
        public static float ActualCameraWidth;
        public static float ActualCameraHalfWidth;
        public static float ograniczenieLewe;
        public static float ograniczeniePrawe;
        /// <summary>
        /// The top and bottom bounds start fully open until something sets them.
        /// </summary>
        public static float ograniczenieGorne = float.MaxValue;
        public static float ograniczenieDolne = float.MinValue;

        public static List<Color> hairColors = new List<Color>
        {
            new Color(0.55f, 0.27f, 0.07f),
            new Color(0.85f, 0.65f, 0.13f),
            new Color(0.65f, 0.16f, 0.16f),
            new Color(0.2f, 0.2f, 0.2f),
        };

        /// <summary>Whether a world position lies within the camera's horizontal view, widened by the margin.</summary>
        public static bool IsVisible(Vector3 position, float margin = 0f)
        {
            // Only x is tested, and the margin widens both sides, e.g. bounds -10 and 10 with a
            // margin of 2 accept x from -12 to 12.
            return position.x >= ograniczenieLewe - margin && position.x <= ograniczeniePrawe + margin;
        }
    }

    /// <summary>Loads a scene behind the loading screen, which reads levelToLoadWithLoading.</summary>
    public static class CustomSceneManager
    {
        public const string LoadingScene = "Loading";

        public static string levelToLoadWithLoading;

        public static void LoadWithLoading(string sceneName, bool fromGameplay = false)
        {
            // Stored before loading so the loading scene can read which scene comes next.
            levelToLoadWithLoading = sceneName;
            if (fromGameplay)
            {
                MCTime.PauseTimeScale = 1f;
            }
            SceneManager.LoadScene(LoadingScene);
        }
    }

    public static class EnumerableExtension
    {
        public static T PickRandom<T>(this IEnumerable<T> source)
        {
            // Lists are used as they are; other sequences are copied once so that counting and
            // index access work.
            var list = source as IList<T> ?? new List<T>(source);
            if (list.Count == 0)
            {
                // An empty source gives the type's default, e.g. null for reference types.
                return default(T);
            }
            // The int overload of Random.Range excludes its upper bound, so every index from 0 to
            // Count - 1 can be picked.
            return list[Random.Range(0, list.Count)];
        }
    }
}
