// Prints one line per notable event, with the simulated time, by subscribing to the game's own events.
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Narrator
{
    readonly TextWriter _out;
    bool _loadingShown;

    public bool Over { get; private set; }
    public string Result = "the level did not end";

    public Narrator(TextWriter output)
    {
        _out = output;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public void Say(string text)
    {
        _out.WriteLine($"[{Time.time:0.00}s] {text}");
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Say($"scene '{scene.name}' loaded ({mode})");
        if (scene.name == LevelScene.Name && LoadingManagerEventHub.I != null)
        {
            LoadingManagerEventHub.I.EventHub.Add((hub, args) => Say("loading manager: " + args.Event));
        }
        var level = GameGod.I != null ? GameGod.I.Level : null;
        if (scene.name == LevelScene.Name && level != null)
        {
            Say($"level '{level.name}' up: {level.ModulesCount()} module(s), current '{level.CurrentModule.name}'");
            level.ModuleChanged.Add((l, args) => Say($"module changed to '{l.CurrentModule.name}'"));
        }
    }

    /// <summary>Watches state the game keeps without an event.</summary>
    public void Tick()
    {
        bool loading = GameGlobals.Global.blockUserInputLoading;
        if (loading != _loadingShown) Say(loading ? "loading screen up (input blocked)" : "loading screen gone (input free)");
        _loadingShown = loading;
    }

    public void Outcome()
    {
        Say("outcome: " + Result);
    }
}
