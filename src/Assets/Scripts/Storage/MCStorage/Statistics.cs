/*
 * Counts a player's combat results for one level or a whole game, and times the level and each
 * viking in play. ReportLevelStart clears everything and starts the level clock, and
 * ReportLevelEnd stops it. ReportVikingTime and LeaveVikingTime open and close one timeArray entry
 * at a time through the private index. The + operator merges two objects into a new one, folding
 * damage by viking type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MCStorage
{
    /// <summary>A player's statistics for a level (levelStatistics) or summed over the game (gameStatistics).</summary>
    [Serializable]
    public class Statistics
    {
        public int attacksHit;
        public int gettingHit;
        public int enemiesKilled;
        public int successfullBlock;
        public int summonMastery;
        public int summonMasteryFailed;
        public int collectedGlorry;
        public float levelTime;
        public List<VikingTime> timeArray = new List<VikingTime>();
        public List<VikingTypes> dieArray = new List<VikingTypes>();
        public List<VikingDamage> damageArray = new List<VikingDamage>();

        /// <summary>
        /// -1 marks "no level running", and -1 in _currentViking marks "no viking entry open".
        /// </summary>
        private float _levelStart = -1f;
        private int _currentViking = -1;

        /// <summary>Part of the hits given among all hits given and taken.</summary>
        public float HitRatio
        {
            get
            {
                int all = attacksHit + gettingHit;
                // Example: 6 hits given and 2 taken give 0.75; with none either way the ratio is
                // 0.
                return all == 0 ? 0f : (float)attacksHit / all;
            }
        }

        public void ReportLevelStart()
        {
            attacksHit = gettingHit = enemiesKilled = successfullBlock = summonMastery = summonMasteryFailed = collectedGlorry = 0;
            levelTime = 0f;
            timeArray.Clear();
            dieArray.Clear();
            damageArray.Clear();
            _currentViking = -1;
            // Time.time is scaled game time in seconds, so time spent at a zero time scale is not
            // counted.
            _levelStart = Time.time;
        }

        public void ReportLevelEnd()
        {
            // Without a running level the call does nothing, so a second ReportLevelEnd keeps the
            // first time.
            if (_levelStart >= 0f)
            {
                levelTime = Time.time - _levelStart;
                _levelStart = -1f;
            }
        }

        public void ReportVikingTime(VikingTypes type)
        {
            // Closes the entry still open, so switching vikings ends one interval where the next
            // begins.
            LeaveVikingTime();
            timeArray.Add(new VikingTime { type = type, start = Time.time });
            _currentViking = timeArray.Count - 1;
        }

        public void LeaveVikingTime()
        {
            if (_currentViking < 0 || _currentViking >= timeArray.Count)
            {
                return;
            }
            var entry = timeArray[_currentViking];
            // VikingTime is a class, so this updates the entry in the list; opened at 10.0 and
            // left at 14.5 it gets 4.5.
            entry.time = Time.time - entry.start;
            _currentViking = -1;
        }

        public void ReportVikingDmg(VikingTypes type, int damage)
        {
            // Damage keeps one entry per viking type: 5 and then 3 for the same type leave a
            // single entry of 8.
            for (int i = 0; i < damageArray.Count; i++)
            {
                if (damageArray[i].type == type)
                {
                    damageArray[i].damage += damage;
                    return;
                }
            }
            damageArray.Add(new VikingDamage { type = type, damage = damage });
        }

        public static Statistics operator +(Statistics a, Statistics b)
        {
            var sum = new Statistics();
            foreach (var s in new[] { a, b })
            {
                // A null operand is skipped, so a + null sums only a.
                if (s == null)
                {
                    continue;
                }
                sum.attacksHit += s.attacksHit;
                sum.gettingHit += s.gettingHit;
                sum.enemiesKilled += s.enemiesKilled;
                sum.successfullBlock += s.successfullBlock;
                sum.summonMastery += s.summonMastery;
                sum.summonMasteryFailed += s.summonMasteryFailed;
                sum.collectedGlorry += s.collectedGlorry;
                sum.levelTime += s.levelTime;
                sum.timeArray.AddRange(s.timeArray);
                sum.dieArray.AddRange(s.dieArray);
                foreach (var d in s.damageArray)
                {
                    // Going through ReportVikingDmg merges a type present in both operands into
                    // one entry.
                    sum.ReportVikingDmg(d.type, d.damage);
                }
            }
            return sum;
        }

        [Serializable]
        public class VikingTime
        {
            public VikingTypes type;
            public float start;
            public float time;
        }

        [Serializable]
        public class VikingDamage
        {
            public VikingTypes type;
            public int damage;
        }
    }
}
