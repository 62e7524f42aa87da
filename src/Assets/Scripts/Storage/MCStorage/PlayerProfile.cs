/*
 * Holds one player's saved data inside a game slot: colour, skin, stats, level, the stored viking,
 * health and two Statistics objects. Each new profile builds its own PlayerStats and Statistics
 * instances, so new profiles do not share counters.
 */
using System;
using UnityEngine;

namespace MCStorage
{
    /// <summary>One of the four valkyries of a game slot: colour, skin, stats, the viking she keeps and her statistics.</summary>
    [Serializable]
    public class PlayerProfile
    {
        public string profileName;
        public Color playerColor = Color.white;
        public PlayerColorType colorType;
        public string valkiriaSkinName;
        public PlayerStats stats = new PlayerStats();
        public int playerLevel;
        /// <summary>
        /// Starts as StoredViking.Empty rather than null.
        /// </summary>
        public StoredViking storedViking = StoredViking.Empty;
        public float ValkyriaHpPercentage = 1f;
        public int DeathMatchPoint;
        public Statistics levelStatistics = new Statistics();
        public Statistics gameStatistics = new Statistics();

        public PlayerProfile()
        {
        }

        /// <summary>
        /// GameProfileManager.GetPlayerProfiles passes an already translated name here and sets the
        /// colour fields afterwards.
        /// </summary>
        public PlayerProfile(string name)
        {
            profileName = name;
        }

        public int GetPlayerLevel()
        {
            return playerLevel;
        }
    }

    [Serializable]
    public class PlayerStats
    {
        public int attack;
        public int defence;
        public int hp;
        public int spirit;
        public int stamina;
    }
}
