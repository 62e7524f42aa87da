// Stand-in for Steamworks.NET's SteamUserStats: achievements set and stored are recorded for the caller to read.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        /// <summary>Stand-in only: the achievements set so far, and whether they were stored.</summary>
        public static readonly HashSet<string> Achievements = new HashSet<string>();
        public static int StoreCount;

        /// <summary>
        /// Always returns true here; Steamworks.NET returns false, for example for an unknown
        /// achievement name.
        /// </summary>
        public static bool SetAchievement(string name) { return Achievements.Add(name) || true; }
        public static bool StoreStats() { StoreCount++; return true; }
    }
}
