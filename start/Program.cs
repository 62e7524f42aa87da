// The start: registers the scenes, boots the game, runs the frame loop and plays as a person would (Pilot, Narrator).
// Arguments: the game's switches (-godMode, -levelUnlocking, -valkiriaTimeout, -recording), --seconds N (default 3), --log,
// --play Deathmatch|Challenge (two players press that menu button instead of New Game; one with --alone).
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = 3f;
        int at = Array.IndexOf(args, "--seconds");
        if (at >= 0 && at + 1 < args.Length) seconds = float.Parse(args[at + 1], CultureInfo.InvariantCulture);
        int play = Array.IndexOf(args, "--play");
        var output = Console.Out;
        GameLog.Install(output, Array.IndexOf(args, "--log") >= 0);

        var dataPath = Path.Combine(Path.GetTempPath(), "vikings-start-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = dataPath;
        try
        {
            Scenes.Register();
            var narrator = new Narrator(output);
            var pilot = new Pilot(narrator, play >= 0 && play + 1 < args.Length ? args[play + 1] : null, Array.IndexOf(args, "--alone") >= 0);
            Host.Build(Scenes.Boot);

            string shown = "";
            for (float t = 0; t < seconds && !Application.QuitRequested && !narrator.Over; t += Host.DefaultFrame)
            {
                pilot.Tick();
                Host.Step();
                narrator.Tick();
                var labels = string.Join(", ", GUI.Labels);
                if (labels != shown && labels.Length > 0) narrator.Say("on screen: " + labels);
                shown = labels;
            }
            narrator.Outcome();
            narrator.Say($"cheats: godMode={GameGlobals.Cheats.godMode} levelUnlocking={GameGlobals.Cheats.levelUnlocking} valkiriaTimeoutMode={GameGlobals.Cheats.valkiriaTimeoutMode} recording={GameGlobals.Cheats.recording}");
        }
        finally
        {
            Console.SetOut(output);
            try { Directory.Delete(dataPath, true); } catch (IOException) { }
        }
        return 0;
    }
}

/// <summary>What the game logs through Debug: shown with --log; otherwise only errors and exceptions, each
/// distinct message once (the first line of it), so the run stays readable.</summary>
public class GameLog : TextWriter
{
    readonly TextWriter _out;
    readonly bool _all;
    readonly System.Collections.Generic.HashSet<string> _seen = new System.Collections.Generic.HashSet<string>();

    GameLog(TextWriter output, bool all) { _out = output; _all = all; }

    public static void Install(TextWriter output, bool all) { Console.SetOut(new GameLog(output, all)); }

    public override System.Text.Encoding Encoding { get { return _out.Encoding; } }

    public override void WriteLine(string value)
    {
        value = value ?? "";
        if (_all) { _out.WriteLine($"[{Time.unscaledTime:0.00}s]   log: {value}"); return; }
        if (!value.StartsWith("Error") && !value.StartsWith("Exception") && !value.StartsWith("Assert")) return;
        var first = value.Split('\n')[0].TrimEnd();
        var where = value.Split('\n');
        if (where.Length > 1) first += " @" + where[1].Trim().Replace("at ", "");
        if (_seen.Add(first)) _out.WriteLine($"[{Time.unscaledTime:0.00}s]   game {first}");
    }

    public override void Write(string value) { WriteLine(value); }
}
