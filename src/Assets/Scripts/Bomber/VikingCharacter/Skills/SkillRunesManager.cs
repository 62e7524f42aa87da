/*
 * Holds three rune collections and turns definitions into SkillRune instances attached to actors
 * or players. Only runes added to a player through ApplyRune are kept in SkillRunesActive, and
 * OnDestroy cleans them up. Runes attached to actors are returned to the caller and are not
 * tracked here.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillRunesManager : MonoBehaviour
{
    public SkillRuneData SkillRunesCollection;

    public SkillRuneData EnemiesSkillsCollection;

    public SkillRuneData EffectsCollection;

    public List<SkillRune> SkillRunesActive = new List<SkillRune>();

    private void Start()
    {
    }

    /// <summary>
    /// A null collection falls back to SkillRunesCollection.
    /// </summary>
    public SkillRune ApplyRandomRuneToActor(ActorBrain actor, SkillRuneData runesCollection = null)
    {
        SkillRuneData data = runesCollection ?? SkillRunesCollection;
        SkillRune rune = DrawARune(data);
        ApplyRuneToActor(actor, rune);
        return rune;
    }

    /// <summary>
    /// The name is recorded on the actor before the lookup, so even when no definition is found the
    /// actor reports the skill as present. Lookup tries SkillRunesCollection and then
    /// EffectsCollection; the enemies collection is not searched here.
    /// </summary>
    public SkillRune ApplyRuneToActor(ActorBrain actor, string name)
    {
        if (actor.HasSkillAlready(name))
        {
            return null;
        }
        actor.AddSkill(name);
        SkillRuneDefinition def = SkillRunesCollection.GetRuneByName(name);
        if (def == null)
        {
            def = EffectsCollection.GetRuneByName(name);
        }
        if (def == null)
        {
            Debug.LogErrorFormat("SkillRunesManager.ApplyRuneToActor Effect not found {0}", name);
            return null;
        }
        SkillRune instance = new SkillRune(def);
        ApplyRuneToActor(actor, instance);
        return instance;
    }

    public void ApplyRuneToActor(ActorBrain actor, SkillRune rune)
    {
        rune.Watch(actor);
    }

    public SkillRune ApplyRune(VikingPlayer vikingPlayer, string skill)
    {
        SkillRuneDefinition def = SkillRunesCollection.GetRuneByName(skill);
        if (def == null)
        {
            Debug.LogErrorFormat("Could not load skill: {0}, skills loaded: {1}", skill, SkillRunesCollection.Count);
            return null;
        }
        SkillRune instance = new SkillRune(def);
        ShowRune(instance);
        SkillRunesActive.Add(instance);
        // A OneTime rune starts its global effect here and is never attached to the player. Every
        // other type watches the player.
        if (instance.Effect.EffectTriggerType == EffectTriggerType.OneTime)
        {
            GameGod.I.GlobalEffectTriggered(instance.Effect);
        }
        else
        {
            ApplyToPlayer(instance, vikingPlayer);
        }
        return instance;
    }

    private void ApplyToPlayer(SkillRune rune, VikingPlayer player)
    {
        rune.Watch(player);
    }

    private SkillRune DrawARune(SkillRuneData runesCollection)
    {
        SkillRuneDefinition def = runesCollection.GetRandom();
        return new SkillRune(def);
    }

    private void ShowRune(SkillRune rune)
    {
    }

    /// <summary>
    /// Calls CleanUp on each tracked rune so none stays subscribed to player events after the
    /// manager is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < SkillRunesActive.Count; i++)
        {
            SkillRune rune = SkillRunesActive[i];
            rune.CleanUp();
        }
        SkillRunesActive.Clear();
    }
}
