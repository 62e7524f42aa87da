using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// The start creates LoadStartupScene and HandleCmdArgs; the startup scene (the main menu) loads 0.4 s in, cheats come
// from the command line; then the start plays the game through its menu, loading screen and a level.
public class BootTests
{
    static string RunStart(string args)
    {
        // start.dll is run from the test's own output folder. Arguments are joined by spaces, so
        // none may contain a space.
        var start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "start.dll") + " " + args)
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        using (var process = Process.Start(start))
        {
            // All output is read before WaitForExit, so a full pipe cannot block the child while
            // the test waits. A nonzero exit code fails the test.
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output;
        }
    }

    [Fact]
    public void StartLoadsStartupSceneAfterDelayAndSetsCheatsFromCommandLine()
    {
        // The uppercase -LEVELUNLOCKING still turns the cheat on, so argument names are matched
        // regardless of case.
        var output = RunStart("-godMode -LEVELUNLOCKING --seconds 1");

        // The escaped dots require a time of 0.4-something seconds, not merely any time containing
        // a 4.
        Assert.Matches(@"\[0\.4\d+s\] scene 'Menu' loaded \(Additive\)", output);
        Assert.Contains("God Mode enabled, Level unlocking enabled", output);
        Assert.Contains("cheats: godMode=True levelUnlocking=True valkiriaTimeoutMode=False recording=False", output);
    }

    // The whole run: menu (New Game, slot, difficulty, join, Start) -> loading -> level; the valkyrie possesses the viking,
    // the encounter calls its draugrs, they fight, die to the viking and drop glory orbs he collects; his glory starts berserk
    // mode in the middle wave, which ends with the encounter; the encounter succeeds, the level is won,
    // and Continue on the summary leads through the rune board to the Map.
    [Fact]
    public void StartPlaysFromMenuThroughLoadingIntoTheLevelFight()
    {
        var output = RunStart("--seconds 40");

        Assert.Contains("presses New Game", output);
        Assert.Contains("scene 'Loading' loaded (Single)", output);
        Assert.Contains("scene 'Level_01' loaded (Additive)", output);
        Assert.Contains("loading manager: LevelLoaded", output);
        Assert.Contains("valkyrie of 'Blue Valkyrie': PlayerPossessed", output);
        Assert.Contains("encounter 'Encounter_Draugrs': Started, wave 1/3", output);
        Assert.Matches(@"Draugr(#\d)? hits Viking_Warrior", output);
        Assert.Matches(@"Draugr(#\d)? dies \(killed by Viking_Warrior\)", output);
        Assert.Matches(@"glory of 'Blue Valkyrie': [1-9]\d*", output);
        Assert.Contains("Viking_Warrior: CollectedGloryOrb", output);
        Assert.Contains("berserk director: BerserkModeEntered", output);
        Assert.Contains("encounter 'Encounter_Draugrs': Success", output);
        Assert.Contains("berserk director: BerserkModeExit", output);
        Assert.Contains("outcome: level won (GameWon)", output);
        Assert.Contains("scene 'Map' loaded (Additive)", output);
    }

    // Two players press the menu's Deathmatch button; in the arena each kill shows on the killer's kill panel, the kill
    // count ends the round on the DeathMatch screen, which names the winner and gives a point; Continue plays the next round
    // with the points kept, until a player has won three (WinsLimit), then goes back to the menu.
    [Fact]
    public void DeathmatchFromTheMenuPlaysRoundsUntilAPlayerHasWonThree()
    {
        var output = RunStart("--play Deathmatch --seconds 80");

        Assert.Contains("presses Deathmatch", output);
        Assert.Contains("title: Deathmatch: kill the other players' vikings!", output);
        Assert.Contains("encounter 'Encounter_Deathmatch': Started, friendly fire on", output);
        Assert.Matches(@"kill panel of '(Blue|Green) Valkyrie': 3", output);
        // The screen first names the winner with both players at 0. A following line shows one
        // player's point at 1.
        Assert.Matches(@"winner '(Blue|Green) Valkyrie', round points: Blue Valkyrie 0, Green Valkyrie 0\n.*round points: .*Valkyrie 1", output);
        Assert.True(Regex.Matches(output, "summary screen: DeathMatch").Count >= 3);
        // The count check above guarantees this marker exists, so LastIndexOf cannot return -1
        // here. The slice holds only the last round.
        var lastRound = output.Substring(output.LastIndexOf("summary screen: DeathMatch"));
        Assert.Matches(@"round points: .*Valkyrie 3", lastRound);
        Assert.Contains("presses Continue", lastRound);
        // After the third win, Continue loads the menu instead of another arena round.
        Assert.DoesNotContain("scene 'Arena' loaded", lastRound);
        Assert.Contains("scene 'Menu' loaded", lastRound);
        Assert.Contains("outcome: level ended (DeathMatch)", output);
    }

    // Rule: a player who starts the deathmatch alone gets the waves instead; when they are done, her round ends on the
    // DeathMatch screen, which names her and gives her a point.
    [Fact]
    public void LonePlayersDeathmatchEndsWhenHerWavesAreDone()
    {
        var output = RunStart("--play Deathmatch --alone --seconds 25");

        Assert.Contains("encounter 'Encounter_Waves': Started, wave 1/3", output);
        // If the Success line never appears, IndexOf gives -1 and Substring throws instead of
        // failing an assertion.
        var end = output.Substring(output.IndexOf("encounter 'Encounter_Waves': Success"));
        Assert.Contains("summary screen: DeathMatch", end);
        Assert.Contains("deathmatch end screen: winner 'Blue Valkyrie', round points: Blue Valkyrie 1", end);
    }

    [Fact]
    public void UnknownArgumentSetsNoCheat()
    {
        var output = RunStart("-unknown --seconds 0.5");

        Assert.Contains("cheats: godMode=False levelUnlocking=False valkiriaTimeoutMode=False recording=False", output);
    }
}
