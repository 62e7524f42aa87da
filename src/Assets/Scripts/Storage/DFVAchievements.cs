/*
 * Game code reports events as AchievementStatsChangedArgs, and AchievementStats turns each report
 * into unlocks. A CompleteSave report unlocks by its flags; every other report adds its value to a
 * per-type counter and unlocks once that counter reaches the type's threshold. Unlock sends the id
 * to Steam and records it in the unlocked list only after Steam accepts it, so the serializable
 * counters and unlocked lists hold the progress between sessions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class DFVAchievements
{
    public enum AchievementReportType
    {
        CompleteSave,
        DamageDoneToEnemies,
        IncrementActorKilledCounter,
        MakeBattleArena,
        MultikillStat,
        ParryAttack,
        PossessedActorAbilityUsed,
        SOULS_SUMMONED,
    }

    /// <summary>What a piece of game reports to the achievement counters.</summary>
    public class AchievementStatsChangedArgs : EventArgs
    {
        public AchievementReportType type;
        public int value;
        public int value2;
        public float hitRatio;
        public bool levelMadeAsValkyria;
        public bool levelMadeWithoutDying;
        public bool levelWithoutBeingHit;
        public bool iMovedOnlyRight;
        public VikingTypes vikingType;
        public CreatureSubtype killingAs;
        public CreatureSubtype killingWhilePossessing;
        public bool enemyByEnemy;
        public int enemiesKilledBySource;
        public System.Guid actorGuid;

        /// <summary>
        /// value defaults to 1, so a report that passes only its type counts as one occurrence.
        /// </summary>
        public AchievementStatsChangedArgs(AchievementReportType type, int value = 1, int value2 = 0)
        {
            this.type = type;
            this.value = value;
            this.value2 = value2;
        }
    }

    [Serializable]
    public class Counter
    {
        public AchievementReportType type;
        public int value;
    }

    /// <summary>The achievement counters kept in the global profile; unlocks go to the platform (Steam) stand-in.</summary>
    [Serializable]
    public class AchievementStats
    {
        public List<Counter> counters = new List<Counter>();
        public List<string> unlocked = new List<string>();

        /// <summary>
        /// Report types missing here are counted but never unlock. MakeBattleArena's threshold of 0
        /// means its first report unlocks it, whatever value it carries.
        /// </summary>
        public static readonly Dictionary<AchievementReportType, int> Thresholds = new Dictionary<AchievementReportType, int>
        {
            { AchievementReportType.IncrementActorKilledCounter, 1000 },
            { AchievementReportType.MultikillStat, 50 },
            { AchievementReportType.ParryAttack, 100 },
            { AchievementReportType.SOULS_SUMMONED, 50 },
            { AchievementReportType.PossessedActorAbilityUsed, 100 },
            { AchievementReportType.MakeBattleArena, 0 },
        };

        /// <summary>
        /// Returns 0 for a type that has never been reported, since counters are only created on a
        /// first report.
        /// </summary>
        public int Get(AchievementReportType type)
        {
            for (int i = 0; i < counters.Count; i++)
            {
                if (counters[i].type == type)
                {
                    return counters[i].value;
                }
            }
            return 0;
        }

        public void UpdateStats(AchievementStatsChangedArgs args)
        {
            // CompleteSave never touches the counters; each true flag unlocks its own fixed id on
            // its own.
            if (args.type == AchievementReportType.CompleteSave)
            {
                if (args.levelMadeAsValkyria) Unlock("LEVEL_AS_VALKYRIE");
                if (args.levelMadeWithoutDying) Unlock("LEVEL_WITHOUT_DYING");
                if (args.levelWithoutBeingHit) Unlock("LEVEL_WITHOUT_BEING_HIT");
                if (args.iMovedOnlyRight) Unlock("MOVED_ONLY_RIGHT");
                return;
            }
            Counter counter = null;
            for (int i = 0; i < counters.Count; i++)
            {
                if (counters[i].type == args.type)
                {
                    counter = counters[i];
                }
            }
            // Counters are created lazily, the first time their type is reported.
            if (counter == null)
            {
                counter = new Counter { type = args.type };
                counters.Add(counter);
            }
            // The counter keeps growing past its threshold, so each later report reaches Unlock
            // again; the unlocked list stops any repeat.
            counter.value += args.value;
            int threshold;
            if (Thresholds.TryGetValue(args.type, out threshold) && counter.value >= threshold)
            {
                // The id is the type's name in upper case, for example ParryAttack at 99 plus a
                // report of 1 gives 100 and unlocks "PARRYATTACK".
                Unlock(args.type.ToString().ToUpperInvariant());
            }
        }

        private void Unlock(string id)
        {
            if (unlocked.Contains(id))
            {
                return;
            }
            // When Steam is not initialized or rejects the id, nothing is recorded, so the next
            // report over the threshold tries the unlock again.
            if (!SteamManager.Initialized || !Steamworks.SteamUserStats.SetAchievement(id))
            {
                return;
            }
            unlocked.Add(id);
            Debug.Log("Achievement unlocked: " + id);
            Steamworks.SteamUserStats.StoreStats();
        }
    }
}
