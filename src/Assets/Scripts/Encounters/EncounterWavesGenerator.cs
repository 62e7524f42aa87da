/*
 * Builds a randomized list of enemy waves for one region from a point budget. GetWaves first
 * resolves the generation patterns and filters the enemy archetypes by creature type. It may pick
 * a leader, whose cost comes off the budget, and splits the rest across waves with
 * GetBudgetPerWave. It then fills each wave with random archetypes until that wave's budget is
 * spent, carrying leftovers forward or borrowing from later waves. A repeated archetype can merge
 * into the previous reinforcement, and the leader is appended at the end.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewEncounterWavesGenerator")]
public class EncounterWavesGenerator : EncounterWavesGeneratorBase
{
    public RegionName Region;
    /// <summary>
    /// Budget range for ordinary modules; LastModulePoints replaces it on the last module.
    /// </summary>
    public IntRange Points;
    public IntRange LastModulePoints;
    public IntRange WavesNumber;

    public List<ActorBrain> FinalModuleLeaders;
    public List<ActorBrain> NewEnemies;
    public List<ActorBrain> KnownEnemies;


    public SpecialType LastModuleLeaderType = SpecialType.Champion;
    public SpecialType EncounterLeaderType;
    public SpecialType DefendModuleLeaderType;

    public GenerationPatterns GenerationPatterns;
    public EncounterWavesData EncounterWavesData;

    /// <summary>
    /// Delay step between consecutive reinforcements in OneAtATime waves; LargerGroupAtOnce waves
    /// use 0.2.
    /// </summary>
    public float OneAtATimeSpread = 3;

    /// <summary>
    /// Gathers the Spine skeleton data of NewEnemies and then KnownEnemies. FinalModuleLeaders are
    /// not included, and duplicates are kept.
    /// </summary>
    public override List<SkeletonDataAsset> GetSkeletonDataAssets()
    {
        var results = new List<SkeletonDataAsset>();

        foreach (var e in NewEnemies)
        {
            results.Add(e.SpineSkeletonAnimation.skeletonDataAsset);
        }

        foreach (var e in KnownEnemies)
        {
            results.Add(e.SpineSkeletonAnimation.skeletonDataAsset);
        }

        return results;
    }

    /// <summary>
    /// The returned array can be shorter than the wave count, because waves that end up empty are
    /// dropped; a leader with no wave to join gets a wave of its own. A moduleIndex below zero
    /// skips the position adjustments.
    /// </summary>
    public EncounterWave[] GetWaves(BalancingData balance, bool lastModule, bool isTimeEncounter, bool isDefendEncounter,
                                    int moduleIndex, int moduleCount)
    {
        List<EncounterWave> waves = new List<EncounterWave>();

        var allEnemies = new List<ActorBrain>();
        // KnownEnemies is added twice, so each known archetype is twice as likely as a new one in
        // every RandomElement draw below. Null slots are removed afterwards.
        allEnemies.AddRange(KnownEnemies);
        allEnemies.AddRange(KnownEnemies);
        allEnemies.AddRange(NewEnemies);
        allEnemies.RemoveAll(a => a == null);

        int wavesNumber = WavesNumber.RandomValue;
        if (isTimeEncounter)
        {
            // Time encounters get five times the waves, five times the budget and always
            // LargerGroupAtOnce grouping.
            wavesNumber *= 5;
        }
        var patterns = InitPatterns(GenerationPatterns, wavesNumber, isTimeEncounter);
        // Creature filtering and the leader pattern come from the first entry only; later entries
        // are read just for wave grouping.
        var type = patterns[0].CreatureTypesPattern;

        System.Nullable<CreatureType> ct = null;
        List<ActorBrain> filteredArchetypes = null;

        switch (type)
        {
            case CreatureTypesPattern.MonoType:
                {
                    // MonoType draws one enemy and keeps every archetype that shares its creature
                    // type; MultiKulti keeps all of them.
                    ct = allEnemies.RandomElement().Stats.CreatureType;
                    filteredArchetypes = allEnemies.FindAll(a => a.Stats.CreatureType == ct);
                    break;
                }
            case CreatureTypesPattern.MultiKulti:
                filteredArchetypes = allEnemies;
                break;
        }

        // Non-swarm subset; it is the only source of draws once poolPoints passes poolLimit.
        var poolAll = filteredArchetypes.FindAll(a => !a.Swarm);

        Reinforcement leader = null;
        int leaderPoints = 0;

        SpecialType leaderSpecial = SpecialType.Normal;
        if (isDefendEncounter)
        {
            leaderSpecial = DefendModuleLeaderType;
        }
        else
        {
            leaderSpecial = lastModule ? LastModuleLeaderType : EncounterLeaderType;
        }

        // The last module draws its leader from FinalModuleLeaders when any exist. Other modules
        // get a leader from NewEnemies only when the leader pattern is not None.
        if (lastModule && FinalModuleLeaders.Count > 0)
        {
            leader = GetLeader(balance, out leaderPoints,FinalModuleLeaders, patterns[0].EncounterLeaderPattern, ct, leaderSpecial);
        }
        else if (patterns[0].EncounterLeaderPattern != EncounterLeaderPattern.None && NewEnemies.Count > 0)
        {
            leader = GetLeader(balance, out leaderPoints, NewEnemies, patterns[0].EncounterLeaderPattern, ct, leaderSpecial);
        }

        // Example: Points yields 40, which is halved to 20. The encounter is not timed and not the
        // last module, and moduleIndex equals moduleCount - 2, so the budget becomes 20 × 0.7 = 14
        // before the leader's cost is removed.
        int basePoints = lastModule ? LastModulePoints.RandomValue : Points.RandomValue;
        float adjustedBase = basePoints * 0.5f;

        if (isTimeEncounter)
        {
            adjustedBase *= 5;
        }

        if (lastModule)
        {
            adjustedBase *= 1.3f;
        }
        else if (moduleIndex >= 0)
        {
            // The second-to-last module gets 0.7, the third-to-last 1.15 and the fourth-to-last
            // 0.85; other positions keep the base.
            if (moduleIndex == moduleCount - 2)
            {
                adjustedBase *= 0.7f;
            }
            if (moduleIndex == moduleCount - 3)
            {
                adjustedBase *= 1.15f;
            }
            else if (moduleIndex == moduleCount - 4)
            {
                adjustedBase *= 0.85f;
            }
        }

        // A leader that costs more than the base leaves every wave budget at zero or below. No
        // wave then gets units, and the leader ends up alone in a new wave.
        adjustedBase -= leaderPoints;

        // Caps both poolPoints (the swarm units placed in a wave) and the count a merged
        // reinforcement can reach.
        const int poolLimit = 7;

        // Per-player share set on merged reinforcements and on about one in five new ones.
        var percentPerPlayer = 0.2f;

        var budgetPerWave = GetBudgetPerWave(wavesNumber, (int)adjustedBase);

        for (int i = 0; i < wavesNumber; i++)
        {
            int poolPoints = 0;

            int budget = budgetPerWave[i];

            EncounterWave wave = new EncounterWave();
            wave.Duration = 90;
            var reinf = wave.Wave = new ReinforcementData();

            var patternItem = patterns[i];

            var wavePattern = patternItem.WaveGroupingPattern;

            float delay = 0f;

            float increaseDelay = 0.2f;
            switch (wavePattern)
            {
                case WaveGroupingPattern.LargerGroupAtOnce:
                    break;
                case WaveGroupingPattern.OneAtATime:
                    increaseDelay = OneAtATimeSpread;
                    break;
            }

            Reinforcement reinforcement = new Reinforcement();
            ActorBrain arch;
            int points;

            // Each pass draws one archetype and subtracts its points, including passes that only
            // raise a merged count through continue. The loop ends when the budget reaches zero or
            // below.
            for (; budget > 0; budget -= points)
            {
                // Past poolLimit, only non-swarm archetypes are drawn, and the wave stops if there
                // are none.
                if (poolPoints > poolLimit)
                {
                    if (poolAll.Count == 0)
                    {
                        break;
                    }
                    arch = poolAll.RandomElement();
                }
                else
                {
                    arch = filteredArchetypes.RandomElement();
                }

                points = arch.points;

                // Up to five redraws look for an archetype the remaining budget can pay for; the
                // last draw is kept either way.
                for (int r = 5; budget < points && r > 0; r--)
                {
                    if (poolPoints >= poolLimit)
                    {
                        if (poolAll.Count == 0)
                        {
                            break;
                        }
                        arch = poolAll.RandomElement();
                    }
                    else
                    {
                        arch = filteredArchetypes.RandomElement();
                    }
                    points = arch.points;
                }

                if (budget < points)
                {
                    // If units are already placed and this is not the final wave, the leftover
                    // goes to the next wave and this wave stops. On the final wave the unit is
                    // still added, which overspends the budget and ends the loop.
                    if (reinf.Reinforcments.Count > 0)
                    {

                        if (i + 1 < wavesNumber)
                        {
                            budgetPerWave[i + 1] += budget;
                            break;
                        }
                    }
                    else
                    {
                        // With nothing placed yet, the shortfall is borrowed from later waves so
                        // the unit fits exactly. For example, budget 3 and points 5 borrow 2,
                        // raising the budget to 5, which the unit's cost brings to 0. The final
                        // wave has nothing to borrow from and stays empty.
                        int diff = points - budget;
                        if (i + 1 < wavesNumber)
                        {
                            BorrowFromTheNextWave(diff, i, budgetPerWave);

                            budget += diff;
                        }
                        else
                        {
                            break;
                        }

                    }
                }

                // If the same pool name is drawn again straight after itself, in a
                // LargerGroupAtOnce wave or for a swarm archetype, the previous reinforcement's
                // count goes up by one, up to poolLimit, instead of a new entry being added.
                if(reinforcement.Name == arch.ObjectPoolName)
                {
                    if (wavePattern == WaveGroupingPattern.LargerGroupAtOnce || arch.Swarm)
                    {
                        if (reinforcement.Count < poolLimit)
                        {
                            reinforcement.Count += 1;
                            reinforcement.CountPerPlayer = percentPerPlayer;
                            continue;
                        }
                    }
                }

                reinforcement = new Reinforcement();
                reinforcement.Swarm = arch.Swarm;

                reinforcement.Count = 1;
                // Only reinforcements of the first kept wave get SpawnSide.Right.
                if (waves.Count == 0)
                {
                    reinforcement.SpawnSide = SpawnSide.Right;
                }

                if (arch.Swarm)
                {
                    // A swarm archetype whose cost the budget covers more than five times over
                    // becomes five units, cut to the room left under poolLimit, and costs that
                    // many times its points. For example, poolPoints 4 and points 2 give count 3
                    // and cost 6. Otherwise the archetype counts as a single swarm unit.
                    const int swarmCount = 5;

                    if (budget > (points * swarmCount))
                    {
                        int diff = swarmCount;

                        if (poolPoints + swarmCount > poolLimit)
                        {
                            diff = poolLimit - poolPoints;
                        }

                        reinforcement.Count = diff;
                        points *= diff;
                        poolPoints += diff;
                    }
                    else
                    {
                        poolPoints++;
                    }
                }

                reinforcement.Name = arch.ObjectPoolName;

                reinforcement.Delay = delay;

                // A Random.value above 0.8 gives roughly a one-in-five chance of adding the
                // per-player share.
                if (reinforcement.CountPerPlayer < 0.1f)
                {
                    var r = Random.value;
                    if(r > 0.8f)
                    {
                        reinforcement.CountPerPlayer = percentPerPlayer;
                    }
                }

                // Delays climb by the step and restart at half a step once past 30. With a step of
                // 3, reinforcements get 0, 3, … 30, then 1.5, 4.5 and so on.
                delay += increaseDelay;
                
                if(delay > 30)
                {
                    delay = increaseDelay * 0.5f;
                }

                reinf.Reinforcments.Add(reinforcement);
            }

            if (reinf.Reinforcments.Count > 0)
            {
                waves.Add(wave);
            }
        }

        if (leader != null)
        {
            if (waves.Count == 0)
            {
                var wave = new EncounterWave();
                wave.Duration = 90;
                wave.Wave = new ReinforcementData();
                waves.Add(wave);
            }

            // The leader joins the last wave. Time encounters with more than six kept waves also
            // add the same Reinforcement object to the seventh wave.
            waves[waves.Count - 1].Wave.Reinforcments.Add(leader);

            if (isTimeEncounter)
            {
                if (waves.Count > 6)
                {
                    waves[6].Wave.Reinforcments.Add(leader);
                }
            }
        }

        return waves.ToArray();
    }

    /// <summary>
    /// Takes diff out of the next wave. If that wave has too little, it drops to 0 and the rest is
    /// taken from the wave after, recursively; budgets 3 and 10 with diff 5 become 0 and 8.
    /// Anything still owed past the last wave is dropped.
    /// </summary>
    private void BorrowFromTheNextWave(int diff, int i, int[] budgetPerWave)
    { 
        int next = i + 1;
        if (next < budgetPerWave.Length)
        {
            int budget = budgetPerWave[next];
            budget -= diff;
            if (budget < 0)
            {
                budgetPerWave[next] = 0;
                BorrowFromTheNextWave(-budget, next, budgetPerWave);
            }
            else
            {
                budgetPerWave[next] = budget;
            }
        }
    }

    /// <summary>
    /// Uses integer division. With more than two waves, each gets budget / (waves + 2) and the last
    /// two get double, so 4 waves and 60 points give 10, 10, 20, 20. Two waves each get half,
    /// rounded up; one wave gets it all; zero waves give an empty array.
    /// </summary>
    private int[] GetBudgetPerWave(int wavesCount, int budget)
    {
        int[] result = new int[wavesCount];

        int wavePointsBase = 0;

        if (wavesCount > 2)
        {
            wavePointsBase = budget / (wavesCount + 2);
        }
        else if (wavesCount == 2)
        {
            wavePointsBase = Mathf.CeilToInt(budget * 0.5f);
        }
        else
        {
            wavePointsBase = budget;
        }

        for (int i = 0; i < wavesCount; i++)
        {
            result[i] = wavePointsBase;
        }

        if (wavesCount > 2)
        {
            result[result.Length - 1] = wavePointsBase * 2;
            result[result.Length - 2] = wavePointsBase * 2;
        }

        return result;
    }

    private bool _removeNulls(ActorBrain a)
    {
        return a == null;
    }

    /// <summary>
    /// Removal predicate: true for nulls and for EnemyBrain archetypes whose CanBeSpecial is false.
    /// Other ActorBrain types are kept.
    /// </summary>
    private bool _removeNullsAndThoseWhoCannotBeSpecial(ActorBrain a)
    {
        if (a == null)
        {
            return true;
        }

        EnemyBrain enemy = a as EnemyBrain;
        bool canBeSpecial = true;
        if (enemy != null)
        {
            canBeSpecial = enemy.CanBeSpecial;
        }

        return !canBeSpecial;
    }
    /// <summary>
    /// Works on a copy, so the caller's list is not changed. Removes nulls, plus archetypes that
    /// cannot be special when the leader is special. Prefers leaders of creature type ct, falling
    /// back to all candidates when none match. Returns null with cost 0 when no candidates remain.
    /// </summary>
    private Reinforcement GetLeader(BalancingData balance, out int cost, List<ActorBrain> potentialLeaders, EncounterLeaderPattern leaderPattern, CreatureType? ct, SpecialType leaderSpecial)
    {
        ActorBrain enemyPrefab = null;

        List<ActorBrain> filteredLeaders = null;

        potentialLeaders = new List<ActorBrain>(potentialLeaders);

        if (leaderSpecial != SpecialType.Normal)
        {
            potentialLeaders.RemoveAll(_removeNullsAndThoseWhoCannotBeSpecial);
        }
        else
        {
            potentialLeaders.RemoveAll(_removeNulls);
        }

        if (ct != null)
        {
            filteredLeaders = potentialLeaders.FindAll(a => a.Stats.CreatureType == ct);
            if (filteredLeaders.Count == 0)
            {
                filteredLeaders = potentialLeaders;
            }
        }
        else
        {
            filteredLeaders = potentialLeaders;
        }

        if (filteredLeaders == null)
        {
            Debug.LogError("EncounterWavesGenerator filteredLeaders is null");
            cost = 0;
            return null;
        }

        if (filteredLeaders.Count == 0)
        {
            Debug.LogError("EncounterWavesGenerator filteredLeaders is empty");
            cost = 0;
            return null;
        }

        switch (leaderPattern)
        {
            case EncounterLeaderPattern.RandomPattern:
                break;
            case EncounterLeaderPattern.Any:
                enemyPrefab = filteredLeaders.RandomElement();
                break;
            // Prefers Large archetypes, then Medium, then any candidate from the list before
            // creature-type filtering.
            case EncounterLeaderPattern.Largest:
                var bosses = filteredLeaders.FindAll(a => a.Stats.CreatureSize == CreatureSize.Large);
                if (bosses.Count > 0)
                {
                    enemyPrefab = bosses.RandomElement();
                }
                else
                {
                    var elites = filteredLeaders.FindAll(a => a.Stats.CreatureSize == CreatureSize.Medium);
                    if (elites.Count > 0)
                    {
                        enemyPrefab = elites.RandomElement();
                    }
                    else
                    {
                        enemyPrefab = potentialLeaders.RandomElement();
                    }
                }

                break;
            case EncounterLeaderPattern.None:
                enemyPrefab = filteredLeaders.RandomElement();
                break;
        }

        var leader = new Reinforcement();
        leader.Count = 1;
        leader.SpecialType = leaderSpecial;

        leader.Name = enemyPrefab.ObjectPoolName;

        int basePoints = enemyPrefab.points;

        // The cost is the archetype's points, scaled for Champion or Unique by the balancing
        // multiplier (5 when there is no balancing data) and rounded up. For example, 6 points at
        // multiplier 5 cost 30.
        switch (leader.SpecialType)
        {
            case SpecialType.Normal:
                cost = basePoints;
                break;
            case SpecialType.Champion:
                cost = Mathf.CeilToInt(basePoints * (balance != null ? balance.Champions.Points : 5));
                break;
            case SpecialType.Unique:
                cost = Mathf.CeilToInt(basePoints * (balance != null ? balance.Uniques.Points : 5));
                break;
            default:
                cost = basePoints;
                break;
        }

        return leader;
    }

    /// <summary>
    /// Patterns set to Random are resolved once for the whole encounter, while RandomPerWave values
    /// are resolved separately for each copied entry. Time encounters force LargerGroupAtOnce;
    /// otherwise a single wave forces OneAtATime.
    /// </summary>
    private GenerationPatterns[] InitPatterns(GenerationPatterns source, int count, bool isTimeEncounter)
    {
        var result = new GenerationPatterns[count];

        var init = new GenerationPatterns();

        if (isTimeEncounter)
        {
            init.WaveGroupingPattern = WaveGroupingPattern.LargerGroupAtOnce;
        }
        else if (count == 1)
        {
            init.WaveGroupingPattern = WaveGroupingPattern.OneAtATime;
        }
        else
        {
            init.WaveGroupingPattern = source.WaveGroupingPattern;
            if (init.WaveGroupingPattern == WaveGroupingPattern.Random)
            {
                init.WaveGroupingPattern = RandomizeWaveGroupingPattern();
            }
        }

        init.CreatureTypesPattern = source.CreatureTypesPattern;
        if (source.CreatureTypesPattern == CreatureTypesPattern.Random)
        {
            init.CreatureTypesPattern = RandomizeCreatureTypesPattern();
        }

        init.EncounterLeaderPattern = source.EncounterLeaderPattern;
        if (source.EncounterLeaderPattern == EncounterLeaderPattern.RandomPattern)
        {
            init.EncounterLeaderPattern = RandomizeEncounterLeaderPattern();
        }

        for (int i = 0; i < count; i++)
        {
            var item = init.Copy();

            if (item.WaveGroupingPattern == WaveGroupingPattern.RandomPerWave)
            {
                item.WaveGroupingPattern = RandomizeWaveGroupingPattern();
            }
            if (item.CreatureTypesPattern == CreatureTypesPattern.RandomPerWave)
            {
                item.CreatureTypesPattern = RandomizeCreatureTypesPattern();
            }

            result[i] = item;
        }

        return result;
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so this yields underlying value 2
    /// or 3.
    /// </summary>
    private WaveGroupingPattern RandomizeWaveGroupingPattern()
    {
        return (WaveGroupingPattern)Random.Range(2, 4);
    }

    private CreatureTypesPattern RandomizeCreatureTypesPattern()
    {
        return (CreatureTypesPattern)Random.Range(2, 4);
    }


    private EncounterLeaderPattern RandomizeEncounterLeaderPattern()
    {
        return (EncounterLeaderPattern)Random.Range(1, 4);
    }
}
