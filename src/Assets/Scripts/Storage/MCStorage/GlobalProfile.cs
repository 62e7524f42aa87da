/*
 * Stores settings and progress shared by every game slot in one profile whose slot name is fixed
 * to "global", so ProfileBase reads and writes it as global.json. DiscoverViking keeps
 * discoveredVikings free of duplicates.
 */
using System;
using System.Collections.Generic;

namespace MCStorage
{
    /// <summary>What belongs to the machine rather than a game slot: options, language, clan, achievements, discovered vikings, Twitch.</summary>
    [Serializable]
    public class GlobalProfile : ProfileBase
    {
        public const string SlotName = "global";

        public string LanguageCode;
        public float musicVolumeDb;
        public float soundVolumeDb;
        public string selectedClan;
        public int UpgradePoints;
        public string TwitchUsername;
        public string TwitchOAuth;
        public string TwitchChannel;
        public bool TwitchAutoConnect;
        public List<VikingTypes> discoveredVikings = new List<VikingTypes>();
        public DFVAchievements.AchievementStats achievementStats = new DFVAchievements.AchievementStats();

        public GlobalProfile()
        {
            // Set here so a new profile saves to the global file before it was ever loaded.
            slotName = SlotName;
        }

        public void DiscoverViking(VikingTypes type)
        {
            if (!discoveredVikings.Contains(type))
            {
                discoveredVikings.Add(type);
            }
        }
    }
}
