// The scenes the game loads by name, each built from the first commit's components as its scene file would hold them.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    public const string Startup = "Startup";

    public static void Register()
    {
        SceneManager.RegisterScene(Startup, () => { });
    }

    /// <summary>The first scene: starts the startup scene and reads the command line.</summary>
    public static void Boot()
    {
        var boot = new GameObject("Boot");
        boot.AddComponent<LoadStartupScene>().startupScene = new SceneField(Startup);
        boot.AddComponent<HandleCmdArgs>();
    }
}
