/*
 * Defines the serializable data of one game slot and the world map it holds, all stored through
 * ProfileBase. Story progress is a list of unique status names, which GetSlotDescription also
 * counts as the slot's progress figure. The roguelike map is reached through two indexes:
 * currentWorld picks a WorldProfile, and that world's MapProfile.currentPoint picks a
 * MapPointProfile. Both getters return null when their index falls outside the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MCStorage
{
    /// <summary>A game slot: difficulty, mode, the four player profiles, story statuses, followers, cards and the map.</summary>
    [Serializable]
    public class GameProfile : ProfileBase
    {
        public PlayerProfile[] playerProfiles = new PlayerProfile[0];
        public string difficultyLevel;
        public string difficultyLevelKey;
        public bool itsRoguelike;
        /// <summary>
        /// Starts as a non-deathmatch, non-challenge profile.
        /// </summary>
        public DeathMatchProfile deathMatchProfile = new DeathMatchProfile(false);
        public List<string> storyStatuses = new List<string>();
        public List<string> activeObjectives = new List<string>();
        public List<StoredFollower> followers = new List<StoredFollower>();
        public string[] unlockedCards = new string[0];
        public int[] potionIndexes;
        public int levelsToUpgrade;
        public int encountersFinishedDwarfCounter;
        public string LevelAfterCutscene;
        public int currentWorld;
        public List<WorldProfile> worlds = new List<WorldProfile>();
        public bool isFinished;

        public GameProfile()
        {
        }

        /// <summary>
        /// Used for new slots; every other field keeps its initializer.
        /// </summary>
        public GameProfile(string slotName, PlayerProfile[] playerProfiles)
        {
            this.slotName = slotName;
            this.playerProfiles = playerProfiles;
        }

        public void AddStoryStatus(StoryStatus status)
        {
            // StoryStatus converts to its name here; empty names and names already listed are
            // ignored, so each status is stored once.
            string name = status;
            if (!string.IsNullOrEmpty(name) && !storyStatuses.Contains(name))
            {
                storyStatuses.Add(name);
            }
        }

        public bool StoryStatusExists(StoryStatus status)
        {
            return storyStatuses.Contains(status);
        }

        public WorldProfile GetWorld()
        {
            if (currentWorld < 0 || currentWorld >= worlds.Count)
            {
                return null;
            }
            return worlds[currentWorld];
        }

        /// <summary>The line a save slot shows: difficulty and progress.</summary>
        public string GetSlotDescription()
        {
            // Prefers the key, which is then translated; without a key the raw difficulty text is
            // shown. Example: key "diff_hard" translating to "Hard" with five statuses gives "Hard
            // - 5".
            string label = string.IsNullOrEmpty(difficultyLevelKey) ? difficultyLevel : difficultyLevelKey;
            if (LocalizationDictionary.I != null && !string.IsNullOrEmpty(difficultyLevelKey))
            {
                label = LocalizationDictionary.I.Get(difficultyLevelKey);
            }
            return string.Format("{0} - {1}", label, storyStatuses.Count);
        }
    }

    /// <summary>A world of the roguelike map: its points and the one the players stand on.</summary>
    [Serializable]
    public class WorldProfile
    {
        public string name;
        public MapProfile map = new MapProfile();
    }

    [Serializable]
    public class MapProfile
    {
        public List<MapPointProfile> points = new List<MapPointProfile>();
        public int currentPoint;

        public MapPointProfile GetCurrentMapPoint()
        {
            return currentPoint >= 0 && currentPoint < points.Count ? points[currentPoint] : null;
        }
    }

    [Serializable]
    public class MapPointProfile
    {
        public string name;
        public bool unlocked;
    }

    [Serializable]
    public class DeathMatchProfile
    {
        public bool isDeathMatch;
        public bool isSurvivalMode;
        public bool isChallangeMode;
        public bool IsResurrectionOn = true;
        public bool isFinished;
        public int WinsLimit = 3;

        public DeathMatchProfile()
        {
        }

        /// <summary>
        /// Sets only the challenge flag; isDeathMatch stays false.
        /// </summary>
        public DeathMatchProfile(bool isChallange)
        {
            isChallangeMode = isChallange;
        }
    }
}
