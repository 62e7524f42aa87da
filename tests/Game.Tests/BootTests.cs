using System.Diagnostics;
using System.IO;
using Xunit;

// J1 (boot part): the start creates LoadStartupScene and HandleCmdArgs; the startup scene (the main menu) loads 0.4 s in, cheats come from the command line.
public class BootTests
{
    static string RunStart(string args)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "start.dll") + " " + args)
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        using (var process = Process.Start(start))
        {
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output;
        }
    }

    [Fact]
    public void StartLoadsStartupSceneAfterDelayAndSetsCheatsFromCommandLine()
    {
        var output = RunStart("-godMode -LEVELUNLOCKING --seconds 1");

        Assert.Matches(@"\[0\.4\d+s\] scene 'Menu' loaded \(Additive\)", output);
        Assert.Contains("God Mode enabled, Level unlocking enabled", output);
        Assert.Contains("cheats: godMode=True levelUnlocking=True valkiriaTimeoutMode=False recording=False", output);
    }

    [Fact]
    public void UnknownArgumentSetsNoCheat()
    {
        var output = RunStart("-unknown --seconds 0.5");

        Assert.Contains("cheats: godMode=False levelUnlocking=False valkiriaTimeoutMode=False recording=False", output);
    }
}
