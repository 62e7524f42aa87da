/*
 * Describes an effect: the pool name of what plays it, its trigger kind, and numbers that scale
 * with actor level and the player's spirit stat. GetValue and GetChance turn those numbers into
 * the amounts used when the effect runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum EffectTriggerType
{
    Passive,
    Global,
    OneTime,
    DelayedApplicationGlobal,
    Interval,
    VikingHit,
    AllActorHit,
    VikingHurt,
    OnVikingEvent,
    OnActorEvent,
    OnValkyrieActorEvent,
    OnValkyrieEvent,
    OnPossession,
    OnHit,
    OnSeek,
    OnBeingHit,
    OnAOEEffect,
    OnHitPerformedSimple,
    OnAttackLanded
}

/// <summary>One skill/effect: the pooled EffectBehaviour it plays, when it triggers, how likely and how strong.</summary>
[Serializable]
public class EffectDefinition
{
    public string EffectPoolName;
    public EffectTriggerType EffectTriggerType;

    [Tooltip("Base value; grows by ValuePerLevel for each actor level and by ValuePerSpirit for each spirit point of the player.")]
    public float Value;
    public float ValuePerLevel;
    public float ValuePerSpirit;

    public float Chance = 1f;
    public float ChancePerSpirit;

    /// <summary>
    /// Assigned from a plain float, which FloatOptionalRange accepts implicitly.
    /// </summary>
    public FloatOptionalRange Interval = 1f;
    public List<ValkyrieEvents> ValkyrieEvents = new List<ValkyrieEvents>();
    public List<ActorEvents> ActorEvent = new List<ActorEvents>();

    public bool IgnoreDestructibles;
    public bool PersistsBetweenScenes;

    /// <summary>
    /// Additional joins the base before the level and spirit terms are added; e.g. Value 10,
    /// ValuePerLevel 2 at level 3, and ValuePerSpirit 0.5 with spirit 4 give 18. A null level or
    /// missing stats leaves that term out.
    /// </summary>
    public float GetValue(MCStorage.PlayerProfile profile, int? level = null, float additional = 0f)
    {
        float value = Value + additional;
        if (level.HasValue)
        {
            value += ValuePerLevel * level.Value;
        }
        if (profile != null && profile.stats != null)
        {
            value += ValuePerSpirit * profile.stats.spirit;
        }
        return value;
    }

    public float GetChance(MCStorage.PlayerProfile profile)
    {
        float chance = Chance;
        if (profile != null && profile.stats != null)
        {
            chance += ChancePerSpirit * profile.stats.spirit;
        }
        // Kept within 0 to 1, e.g. 0.8 plus 0.1 per spirit at spirit 3 gives 1.1, which is
        // returned as 1.
        return Mathf.Clamp01(chance);
    }
}
