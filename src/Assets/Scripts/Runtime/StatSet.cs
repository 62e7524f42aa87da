/*
 * Holds balancing values tuned in the editor. StatSet groups five multipliers (hp, attack,
 * defence, spirit, points) for one actor category. BalancingData is an asset that bundles one
 * StatSet per category with difficulty text, optional region scale tables, stun and trip
 * durations, skill counts and per-player bonuses, all exposed through read-only properties. Region
 * lookups delegate to RegionScalingData. GetPointsMultiplier indexes a table by count, and
 * GetStunDuration builds a TripComboMovement from one duration field.
 */
using System;
using UnityEngine;

[Serializable]
public class StatSet
{
    /// <summary>
    /// The Range attribute limits the inspector sliders to 0.01–10; code can still hold other
    /// values. Each multiplier starts at 1.
    /// </summary>
    [Range(.01f, 10f)][SerializeField] private float _hp = 1;
    [Range(.01f, 10f)][SerializeField] private float _atk = 1;
    [Range(.01f, 10f)][SerializeField] private float _def = 1;
    /// <summary>
    /// FormerlySerializedAs keeps values saved under the old name _luck when existing data loads
    /// into _spirit.
    /// </summary>
    [Range(.01f, 10f)][SerializeField] [UnityEngine.Serialization.FormerlySerializedAs("_luck")] private float _spirit = 1;
    [Range(.01f, 10f)][SerializeField] private float _points = 1;

    public float Hp { get { return _hp; } }
    public float Atk { get { return _atk; } }
    public float Def { get { return _def; } }
    public float Spirit { get { return _spirit; } }
    public float Points { get { return _points; } }

    /// <summary>
    /// Returns a set with every multiplier at its field default of 1.
    /// </summary>
    public static StatSet Default()
    {
        StatSet newStatSet = new StatSet();
        return newStatSet;
    }
}

[CreateAssetMenu(fileName = "NewBalancingData")]
public class BalancingData : ScriptableObject
{
    /// <summary>
    /// Display text identifying this difficulty.
    /// </summary>
    public string difficultyName;
    public string label;
    public string description;

    [SerializeField]
    private bool _isVikingFriendlyFireOn;

    [SerializeField]
    private bool _rogulikeMode;
    
    /// <summary>
    /// One StatSet per actor category, read through the matching properties below.
    /// </summary>
    [SerializeField]
    private StatSet _enemies;
    [SerializeField]
    private StatSet _vikings;
    [SerializeField]
    private StatSet _followers;
    [SerializeField]
    private StatSet _valkyries;
    [SerializeField]
    private StatSet _destructibles;
    [SerializeField]
    private StatSet _champions;
    [SerializeField]
    private StatSet _uniques;
    
    [SerializeField]
    private float _encounterCountMultiplier;

    [SerializeField]
    private IntRange _gloryDwarfFrequency;

    /// <summary>
    /// Indexed by a 1-based count in GetPointsMultiplier.
    /// </summary>
    [SerializeField]
    private float[] _pointsMultiplier;

    /// <summary>
    /// Since the runes scale with player count, this is a multiplier upon runes reward.
    /// This is to ensure that up to like 4 players effect of champions is roughly comparable - rune reward addition is OP against higher levels.
    /// </summary>
    [SerializeField]
    private float _runesStatBonusRatio = 0.0135f;
    
    /// <summary>
    /// Health counterpart of _runesStatBonusRatio, with the same default.
    /// </summary>
    [SerializeField]
    private float _runesStatBonusRatioHealth = 0.0135f;

    [SerializeField]
    private int _healthPerGlory = 1;

    /// <summary>
    /// In HP per player per encounter.
    /// </summary>
    [SerializeField]
    private float _bonusHealthPerPlayer = 0.75f;
    
    /// <summary>
    /// In Attack per player per encounter.
    /// </summary>
    [SerializeField]
    private float _bonusAtkPerPlayer = 0.05f;

    /// <summary>
    /// The result of bonus attack will be exponentiated with this factor. Anything greater than 1 with cause faster increase,
    /// less than 1 will cause stronger reduction of increase (the bonus)
    /// </summary>
    [SerializeField]
    private float _bonusAtkPerPlayerDimnishingReturns = 0.5f;
    
    [SerializeField]
    private RegionScalingData VikingLevelingScaling;

    /// <summary>
    /// Exposed as PointsDroppedForRescue.
    /// </summary>
    [SerializeField]
    private int _pointsDroppedForRescue = 100;
    
    /// <summary>
    /// Exposed as BonusDamageAgainstStunned, with a default of 2.
    /// </summary>
    [SerializeField]
    private float _bonusDamageAgainstStunned = 2;

    [SerializeField]
    private float _shortImmortalityDuration = 2f;

    /// <summary>
    /// Region tables are optional; each getter below returns 1 while its table is unassigned.
    /// </summary>
    [SerializeField]
    private RegionScalingData GoldDwarfHPScaling;

    [SerializeField]
    private RegionScalingData HealingOrbScaling;

    [SerializeField]
    private RegionScalingData DefendShrineHealthScaling;

    [SerializeField]
    private RegionScalingData FollowerHealthScaling;

    /// <summary>
    /// Counts exposed as ChampionSkillsCount (2) and UniquesSkillsCount (3).
    /// </summary>
    [SerializeField]
    private int _championSkillsCount = 2;

    [SerializeField]
    private int _uniquesSkillsCount = 3;
    
    /// <summary>
    /// The short and long durations feed StunDuration.Short and StunDuration.Long in
    /// GetStunDuration.
    /// </summary>
    [SerializeField]
    private float _shortStunDuration = 0.5f;
    
    [SerializeField]
    private float _longStunDuration = 2f;
    
    // unique skills stun duration
    [SerializeField]
    private float _veryShortStunDuration = 0.5f;
    
    // used for seeking behaviour attacks
    [SerializeField]
    private float _extremelyShortStunDuration = 0.2f;

    /// <summary>
    /// Exposed as TripDuration; GetStunDuration does not use it.
    /// </summary>
    [SerializeField]
    private float _tripDuration = 1.45f;
    
    public HordeSummoningTable HordeSummoningTable;

    /// <summary>
    /// Returns 1 either when no table is assigned or when the table has no entry for the region.
    /// Example: an entry with Scale 1.5 for the region gives 1.5.
    /// </summary>
    public float GetDefendShrineHealthScaling(RegionName region)
    {
        if (DefendShrineHealthScaling != null)
        {
            return DefendShrineHealthScaling.GetRegionScale(region);
        }
        
        return 1;
    }

    public float GetFollowerHealthScaling(RegionName region)
    {
        if (FollowerHealthScaling != null)
        {
            return FollowerHealthScaling.GetRegionScale(region);
        }
        
        return 1;
    }

    public float GetGoldDwarfHpScale(RegionName region)
    {
        if (GoldDwarfHPScaling != null)
        {
            return GoldDwarfHPScaling.GetRegionScale(region);
        }
        
        return 1;
    }
    
    public float GetVikingLevelingScale(RegionName region)
    {
        if (VikingLevelingScaling != null)
        {
            return VikingLevelingScaling.GetRegionScale(region);
        }
        
        return 1;
    }

    public float GetHealingOrbScale(RegionName region)
    {
        if (HealingOrbScaling != null)
        {
            return HealingOrbScaling.GetRegionScale(region);
        }
        
        return 1;
    }

    /// <summary>
    /// An empty table gives 1, and a single entry applies to every count. Otherwise count is
    /// 1-based: count 1 reads [0] and count 3 reads [2]. The count must be between 1 and the table
    /// length, or the array indexing throws.
    /// </summary>
    public float GetPointsMultiplier(int count)
    {
        if (_pointsMultiplier.Length == 0)
        {
            return 1;
        }

        if (_pointsMultiplier.Length == 1)
        {
            return _pointsMultiplier[0];
        }

        return _pointsMultiplier[count - 1];
    }
    
    /// <summary>
    /// Maps each StunDuration to its duration field; VeryShortIfUsedByMaster uses the very short
    /// value. An unlisted value logs an error and falls back to the short duration.
    /// </summary>
    public TripComboMovement GetStunDuration(StunDuration stun)
    {
        switch (stun)
        {
            case StunDuration.Short:
                return new TripComboMovement(_shortStunDuration);
            case StunDuration.Long:
                return new TripComboMovement(_longStunDuration);
            case StunDuration.VeryShortIfUsedByMaster:
                return new TripComboMovement(_veryShortStunDuration);
            case StunDuration.ExtremelyShort:
                return new TripComboMovement(_extremelyShortStunDuration);
            default:
                Debug.LogErrorFormat("BalancingData.GetStunDuration - StunDuration not defined: {0}", stun);
                return new TripComboMovement(_shortStunDuration);
        }
    }
    public float EncounterCountMultiplier { get { return _encounterCountMultiplier; } }
    public float TripDuration { get { return _tripDuration; } }
    public float RunesStatBonusRatio { get { return _runesStatBonusRatio; } }
    public float RunesStatBonusRatioHealth { get { return _runesStatBonusRatioHealth; } }
    public bool IsVikingFriendlyFireOn { get { return _isVikingFriendlyFireOn; } }
    public StatSet Enemies { get { return _enemies; } }
    public StatSet Vikings { get { return _vikings; } }
    public StatSet Followers { get { return _followers; } }
    public StatSet Valkyries { get { return _valkyries; } }
    public StatSet Destructibles { get { return _destructibles; } }
    public StatSet Champions { get { return _champions; } }
    public StatSet Uniques { get { return _uniques; } }
    public int HealthPerGlory { get { return _healthPerGlory; } }
    public float BonusHealthPerPlayer { get { return _bonusHealthPerPlayer; } }
    public float BonusAtkPerPlayer { get { return _bonusAtkPerPlayer; } }
    public float BonusAtkPerPlayerDimnishingReturns { get { return _bonusAtkPerPlayerDimnishingReturns; } }
    public int PointsDroppedForRescue { get { return _pointsDroppedForRescue; } }
    public float ShortImmortalityDuration { get { return _shortImmortalityDuration; } }
    public int ChampionSkillsCount { get { return _championSkillsCount; } }
    public int UniquesSkillsCount { get { return _uniquesSkillsCount; } }
    
    public IntRange GloryDwarfFrequency { get { return _gloryDwarfFrequency; } }
    public bool rogulikeMode { get { return _rogulikeMode; } }
    public float BonusDamageAgainstStunned { get { return _bonusDamageAgainstStunned; } }

    /// <summary>
    /// Builds an in-memory instance through ScriptableObject.CreateInstance. Only the enemy, viking
    /// and valkyrie sets are given default StatSets; every other field keeps whatever the instance
    /// starts with.
    /// </summary>
    public static BalancingData Default()
    {
        BalancingData newData = CreateInstance<BalancingData>();
        newData._enemies = StatSet.Default();
        newData._vikings = StatSet.Default();
        newData._valkyries = StatSet.Default();
        return newData;
    }
}
