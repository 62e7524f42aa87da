// The start: does Unity's part. It registers the scenes the game loads by name, creates the boot scene's objects
// (LoadStartupScene, HandleCmdArgs) and runs the frame loop on the engine stand-in, printing what happens.
// Arguments: the game's own command-line switches (-godMode, -levelUnlocking, -valkiriaTimeout, -recording)
// and --seconds N, the simulated time to run (default 3).
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = 3f;
        int at = Array.IndexOf(args, "--seconds");
        if (at >= 0 && at + 1 < args.Length) seconds = float.Parse(args[at + 1], CultureInfo.InvariantCulture);

        Scenes.Register();
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"[{Time.time:0.00}s] scene '{scene.name}' loaded ({mode})");
        Host.Build(Scenes.Boot);

        string shown = "";
        for (float t = 0; t < seconds && !Application.QuitRequested; t += Host.DefaultFrame)
        {
            Host.Step();
            var labels = string.Join(", ", GUI.Labels);
            if (labels != shown) Console.WriteLine($"[{Time.time:0.00}s] on screen: {labels}");
            shown = labels;
        }
        Console.WriteLine($"[{Time.time:0.00}s] cheats: godMode={GameGlobals.Cheats.godMode} levelUnlocking={GameGlobals.Cheats.levelUnlocking} valkiriaTimeoutMode={GameGlobals.Cheats.valkiriaTimeoutMode} recording={GameGlobals.Cheats.recording}");
        return 0;
    }
}
