// The data assets the scenes use (balancing, clans, level and wave data), created in code in their plainest form.
using System.Collections.Generic;
using ClansTools;
using UnityEngine;

public static class GameData
{
    static List<BalancingData> _difficulties;

    /// <summary>The difficulties of the new-game panel (a BalancingData asset each, as the inspector would set them); the
    /// third is the roguelike mode.</summary>
    public static List<BalancingData> Difficulties()
    {
        if (_difficulties != null) return _difficulties;
        _difficulties = new List<BalancingData>();
        foreach (var (name, roguelike) in new[] { ("normal", false), ("hard", false), ("roguelike", true) })
        {
            var data = ScriptableObject.CreateInstance<BalancingData>();
            JsonUtility.FromJsonOverwrite("{\"_rogulikeMode\":" + (roguelike ? "true" : "false") + ",\"_encounterCountMultiplier\":1,\"_pointsMultiplier\":[1],\"_enemies\":{},\"_vikings\":{},"
                + "\"_valkyries\":{},\"_followers\":{},\"_destructibles\":{},\"_champions\":{},\"_uniques\":{}}", data);
            data.name = name;
            data.difficultyName = name;
            data.label = "menu.difficulty." + name;
            _difficulties.Add(data);
        }
        return _difficulties;
    }

    /// <summary>The encounter's waves: three waves of draugrs, each called when the one before is dead.</summary>
    public static EncounterWavesData Waves()
    {
        var data = ScriptableObject.CreateInstance<EncounterWavesData>();
        data.name = "Waves_Draugrs";
        data.Waves = new[]
        {
            Wave(2, 20f),
            Wave(3, 20f),
            Wave(2, 20f),
        };
        return data;
    }

    static EncounterWave Wave(int count, float duration)
    {
        var wave = new EncounterWave { Duration = duration, Wave = new ReinforcementData() };
        wave.Wave.Reinforcments.Add(new Reinforcement { Name = Prefabs.EnemyName, Count = count, SpawnSide = SpawnSide.Right });
        return wave;
    }

    public const string BerserkRage = "BerserkRage", BerserkDread = "BerserkDread";

    /// <summary>The berserk mode's event: the berserkers strike harder, the enemies' defence breaks.</summary>
    public static EffectsEventData BerserkEvent()
    {
        var data = ScriptableObject.CreateInstance<EffectsEventData>();
        data.name = "Berserk_Rage";
        data.PlayersEffects = new[] { Effect(BerserkRage, 1.5f) };
        data.EnemiesEffects = new[] { Effect(BerserkDread, 0.5f) };
        data.UseDeathsDoor = true;
        return data;
    }

    static EffectDefinitionObject Effect(string pool, float value)
    {
        var effect = ScriptableObject.CreateInstance<EffectDefinitionObject>();
        effect.name = pool;
        effect.Effect = new EffectDefinition { EffectPoolName = pool, Value = value };
        return effect;
    }

    /// <summary>A viking's level table: the exp for each next level (the last fills the ultimate) and the stats it adds.</summary>
    public static LevelingData Leveling()
    {
        var data = ScriptableObject.CreateInstance<LevelingData>();
        data.name = "Leveling_Viking";
        foreach (var exp in new[] { 50, 80, 120 })
            data.Levels.Add(new LevelDefinition { ExpNeeded = exp, ExpNeededPerExtraPlayer = exp / 2, Atk = 5, Def = 2, Hp = 20, Spirit = 2 });
        return data;
    }

    /// <summary>The English texts the run shows (the rest fall back to their keys).</summary>
    public static DFV.Localization.LanguageData English()
    {
        var en = new DFV.Localization.LanguageData { code = "en" };
        foreach (var (key, text) in new[]
        {
            ("coregame.valkiriaName.blue", "Blue Valkyrie"), ("coregame.valkiriaName.green", "Green Valkyrie"),
            ("coregame.valkiriaName.yellow", "Yellow Valkyrie"), ("coregame.valkiriaName.red", "Red Valkyrie"),
            ("encounter.draugrs", "The draugrs rise!"), ("encounters.yeah", "Yeah!"),
            ("menu.game_slots.empty", "Empty"), ("loading.hint.possess", "Mash Interact near a viking to possess him."),
            ("deathmatch.welcomeText", "Deathmatch: kill the other players' vikings!"),
        })
            en.entries.Add(new DFV.Localization.LanguageData.Entry { key = key, text = text });
        return en;
    }

    public static ClanDefinitonsData Clan()
    {
        var clan = ScriptableObject.CreateInstance<ClanDefinitonsData>();
        clan.name = clan.ClanName = "Raven";
        // the Warrior first: the scenes' free vikings; the viking poll asks for each kind by type
        foreach (var type in new[] { VikingTypes.Warrior, VikingTypes.Archer, VikingTypes.Berserker })
            clan.Vikings.Add(new VikingDefinition { Name = type.ToString(), Type = type, Sex = VikingSex.male, Prefab = Prefabs.Viking("Viking_" + type, type) });
        return clan;
    }
}
