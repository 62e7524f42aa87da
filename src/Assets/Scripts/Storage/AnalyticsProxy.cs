/*
 * Formats progress events as short colon-separated strings and writes them to the Unity log with
 * an "[Analytics]" prefix, keeping a count and the latest string for inspection.
 */
using MCStorage;
using UnityEngine;

/// <summary>Reports the game's progress (new game, level started, won, lost) to the analytics log.</summary>
public static class AnalyticsProxy
{
    public static int ReportCount { get; private set; }
    public static string LastReport { get; private set; }

    public static void ReportNewGame()
    {
        Report("new_game");
    }

    public static void ReportLevelStarted(string level)
    {
        Report("level_started:" + level);
    }

    public static void ReportLevelWon(string level, Statistics statistics)
    {
        // Example: "level_won:L1:kills=12:glory=30:time=95.4"; the time keeps one decimal and uses
        // the current culture's separator.
        Report(string.Format("level_won:{0}:kills={1}:glory={2}:time={3:0.0}", level, statistics.enemiesKilled, statistics.collectedGlorry, statistics.levelTime));
    }

    public static void ReportLevelLost(string level, string module)
    {
        Report("level_lost:" + level + ":" + module);
    }

    private static void Report(string report)
    {
        ReportCount++;
        LastReport = report;
        Debug.Log("[Analytics] " + report);
    }
}
