/*
 * Holds, in serializable form, what carries over from one level to the next: the viking a player
 * possessed and each follower still alive. Each type has an Empty property that builds a fresh
 * default instance on every read, with the HP fraction at 1. Each also has a setter that fills all
 * its fields in one call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MCStorage
{
    /// <summary>The viking a player had possessed at the end of a level, to be respawned in the next one.</summary>
    [Serializable]
    public class StoredViking
    {
        public bool isVikingSet;
        public VikingTypes VikingType;
        public VikingSex Sex;
        public int VikingLevel;
        public Color VikingHairColor;
        /// <summary>
        /// Stored as a fraction of full health, so 1 means full HP.
        /// </summary>
        public float VikingHpPercentage = 1f;
        public int exp;
        public string name;
        public int enemiesKilledByActor;
        public List<int> potionIDs = new List<int>();

        public static StoredViking Empty
        {
            // Returns a new object on every read, so callers never share or change one common
            // empty instance; isVikingSet stays false until SetStoredViking runs.
            get { return new StoredViking(); }
        }

        public void SetStoredViking(VikingTypes type, int level, Color hairColor, float hpPercentage, int exp, string name, VikingSex sex, int enemiesKilled, List<int> potions)
        {
            // Marks the record as filled, which tells a default Empty record apart from a stored
            // viking.
            isVikingSet = true;
            VikingType = type;
            VikingLevel = level;
            VikingHairColor = hairColor;
            VikingHpPercentage = hpPercentage;
            this.exp = exp;
            this.name = name;
            Sex = sex;
            enemiesKilledByActor = enemiesKilled;
            // Copies the potion list so later changes to the caller's list do not reach the stored
            // one; a null list is stored as an empty list.
            potionIDs = potions != null ? new List<int>(potions) : new List<int>();
        }
    }

    /// <summary>A follower alive at the end of a level (its pool name, level, HP and skin).</summary>
    [Serializable]
    public class StoredFollower
    {
        public string name;
        public int level;
        public float FollowerHpPercentage = 1f;
        public string skinName;

        public static StoredFollower Empty
        {
            // Like StoredViking.Empty, returns a fresh instance with full HP on every read.
            get { return new StoredFollower(); }
        }

        public void SetStored(string name, int level, float hpPercentage, string skinName)
        {
            this.name = name;
            this.level = level;
            FollowerHpPercentage = hpPercentage;
            this.skinName = skinName;
        }
    }
}
