/*
 * A live copy of a skill rune definition. It attaches to a player's events through
 * Watch(VikingPlayer) or to one actor's events through Watch(ActorBrain). Each matching event goes
 * through TryTrigger, which rolls the effect's chance, raises Triggered and reports to GameGod.
 * Passive effects apply at once, Interval effects run a coroutine on GameGod, and OneTime effects
 * start a global effect that is pooled again when the actor dies. CleanUp detaches everything and
 * nulls the definition, so later calls log an error instead.
 */
using System.Collections;
using UnityEngine;

public class SkillRune
{
    private SkillRuneDefinition skillDefinition;

    private VikingPlayer _player;

    /// <summary>
    /// Feeds the chance calculation and also marks that a player is already being watched; it stays
    /// null while watching an actor.
    /// </summary>
    private MCStorage.PlayerProfile PlayerProfile;

    private string Name;

    private EffectBehaviour passiveEffect;

    public GenericEvent<SkillRune, ActorBrain> Triggered = new GenericEvent<SkillRune, ActorBrain>();

    /// <summary>
    /// Only one actor is watched at a time; WatchEffect detaches the previous one before attaching.
    /// </summary>
    private ActorBrain _actor;

    private EffectBehaviour _globalEffect;

    private Coroutine _intervalCoroutine;

    public string DisplayName => skillDefinition.DisplayName;

    public string Description => skillDefinition.Description;

    public EffectDefinition Effect => skillDefinition.Effect;

    public Sprite Image => skillDefinition.Image;

    public SkillRuneDefinition SkillDefinition => skillDefinition;

    public SkillRune(SkillRuneDefinition cardDefinition)
    {
        skillDefinition = cardDefinition;
        Name = skillDefinition.Name;
    }

    /// <summary>
    /// The roll is drawn before the destructible check. The effect fires when the roll is below the
    /// chance, so a chance of 0.25 fires on about one event in four. A null target always passes
    /// the destructible check.
    /// </summary>
    public void TryTrigger(ActorBrain sender, ActorBrain target, string route)
    {
        if (skillDefinition == null)
        {
            Debug.LogErrorFormat("SkillRune.TryTrigger skillDefinition is null. Skill name: {0} Route: {1} (Cleaned up but still referenced?)", Name, route);
            return;
        }
        float roll = Random.value;
        if (target != null && Effect.IgnoreDestructibles && target.ActorType == ActorType.Destructible)
        {
            return;
        }
        if (roll < Effect.GetChance(PlayerProfile))
        {
            Triggered.Invoke(this, sender);
            GameGod.I.EffectTriggered(sender, target, Effect);
        }
    }

    /// <summary>
    /// Only one player may be watched, and a second call logs an error and returns. Passive effects
    /// raise Triggered with the player's viking and skip the chance roll. The effect handle is kept
    /// for CleanUp.
    /// </summary>
    public void Watch(VikingPlayer player)
    {
        if (PlayerProfile != null)
        {
            Debug.LogErrorFormat("Applying a rune to more than one player.");
            return;
        }
        if (player == null)
        {
            Debug.LogErrorFormat("Applying a rune to null player.");
            return;
        }
        _player = player;
        PlayerProfile = player.PlayerProfile;
        if (Effect.EffectTriggerType == EffectTriggerType.Passive)
        {
            Triggered.Invoke(this, player.Viking);
            passiveEffect = GameGod.I.PlayerEffectApplied(Effect, player);
            return;
        }
        // Trigger types not listed here subscribe to nothing. Hit and all-actor-hit both listen on
        // OnHit.
        switch (Effect.EffectTriggerType)
        {
            case EffectTriggerType.VikingHit:
            case EffectTriggerType.AllActorHit:
                player.OnHit.Add(OnHitTrigger);
                break;
            case EffectTriggerType.VikingHurt:
                player.OnBeingHit.Add(OnBeingHitTrigger);
                break;
            case EffectTriggerType.OnVikingEvent:
                player.OnVikingEvent.Add(OnActorEvent);
                break;
            case EffectTriggerType.OnActorEvent:
                player.OnActorEvent.Add(OnActorEvent);
                break;
            case EffectTriggerType.OnValkyrieActorEvent:
                player.Valkyrie.Actor.EventHub.Add(OnActorEvent);
                break;
            case EffectTriggerType.OnValkyrieEvent:
                player.Valkyrie.EventHub.Add(OnValkyrieEvent);
                break;
        }
    }

    /// <summary>
    /// Handlers are removed from every player event whatever the trigger type. Nulling the
    /// definition makes any handler still attached log an error and return.
    /// </summary>
    public void CleanUp()
    {
        if (_actor != null)
        {
            if (_actor.OnHit != null)
            {
                _actor.OnHit.Remove(OnHitTriggerActor);
            }
            if (_actor.OnBeingHit != null)
            {
                _actor.OnBeingHit.Remove(OnBeingHitTriggerActor);
            }
            if (_actor.EventHub != null)
            {
                _actor.EventHub.Remove(OnActorEvent);
            }
            _actor = null;
        }
        if (_intervalCoroutine != null)
        {
            GameGod.I.StopCoroutine(_intervalCoroutine);
            _intervalCoroutine = null;
        }
        if (_player != null)
        {
            _player.OnActorEvent.Remove(OnActorEvent);
            _player.OnHit.Remove(OnHitTrigger);
            _player.OnBeingHit.Remove(OnBeingHitTrigger);
            _player.OnVikingEvent.Remove(OnActorEvent);
            _player.Valkyrie.Actor.EventHub.Remove(OnActorEvent);
            _player.Valkyrie.EventHub.Remove(OnValkyrieEvent);
            _player = null;
        }
        if (passiveEffect != null)
        {
            passiveEffect.Remove();
        }
        PlayerProfile = null;
        skillDefinition = null;
        Triggered.Clear();
    }

    public void Watch(ActorBrain actor)
    {
        WatchEffect(actor, Effect);
    }

    private void WatchEffect(ActorBrain actor, EffectDefinition effect)
    {
        // Passive and Global effects on an actor get one chance roll now, with no target, and add
        // no subscription.
        if (effect.EffectTriggerType == EffectTriggerType.Passive || effect.EffectTriggerType == EffectTriggerType.Global)
        {
            TryTrigger(actor, null, "WatchEffect passive");
            return;
        }
        if (_actor != null)
        {
            if (_actor.OnHit != null)
            {
                _actor.OnHit.Remove(OnHitTriggerActor);
            }
            if (_actor.OnBeingHit != null)
            {
                _actor.OnBeingHit.Remove(OnBeingHitTriggerActor);
            }
            if (_actor.EventHub != null)
            {
                _actor.EventHub.Remove(OnActorEvent);
            }
            _actor = null;
        }
        _actor = actor;
        switch (effect.EffectTriggerType)
        {
            case EffectTriggerType.VikingHit:
            case EffectTriggerType.AllActorHit:
                actor.OnHit.Add(OnHitTriggerActor);
                break;
            case EffectTriggerType.VikingHurt:
                actor.OnBeingHit.Add(OnBeingHitTriggerActor);
                break;
            case EffectTriggerType.OnActorEvent:
                actor.EventHub.Add(OnActorEvent);
                break;
            case EffectTriggerType.OnVikingEvent:
                // Viking events only apply when the watched actor is a VikingBrain; other actors
                // get no subscription.
                if (actor is VikingBrain)
                {
                    actor.EventHub.Add(OnActorEvent);
                }
                break;
            case EffectTriggerType.Interval:
                StartIntervalEffect(actor, effect);
                break;
            case EffectTriggerType.OneTime:
                _globalEffect = GameGod.I.GlobalEffectTriggered(effect);
                // Death fires this only once, and the global effect is pooled again then.
                actor.Died.AddOneTime(RemoveGlobalEffectOnActorDeath);
                break;
        }
    }

    private void RemoveGlobalEffectOnActorDeath(ActorBrain actor, DeathHandler handler)
    {
        if (!(_globalEffect == null))
        {
            _globalEffect.ReturnToPool();
            _globalEffect = null;
        }
    }

    private void StartIntervalEffect(ActorBrain actor, EffectDefinition effect)
    {
        _intervalCoroutine = GameGod.I.StartCoroutine(IntervalEffectCoroutine(actor, effect));
    }

    /// <summary>
    /// The loop ends once the actor is gone or dead. While its object is inactive the rune skips
    /// triggering but keeps waiting. Each wait draws a new random length from the effect's
    /// interval.
    /// </summary>
    private IEnumerator IntervalEffectCoroutine(ActorBrain actor, EffectDefinition effect)
    {
        while (actor != null && actor.gameObject != null && actor.IsAlive())
        {
            if (actor.gameObject.activeInHierarchy)
            {
                TryTrigger(actor, actor.CurrentTarget, "IntervalEffectCoroutine");
            }
            yield return new WaitForSeconds(effect.Interval.RandomValue);
        }
    }

    private void OnValkyrieEvent(Valkyrie sender, EventHubArgument<ValkyrieEvents> args)
    {
        // Only Valkyrie events listed in the effect trigger it.
        if (skillDefinition.Effect.ValkyrieEvents.Contains(args.Event))
        {
            TryTrigger(sender.Actor, args.OtherActor as ActorBrain, "OnValkyrieEvent");
        }
    }

    private void OnActorEvent(ActorBrain sender, ActorEventsArgs args)
    {
        if (skillDefinition == null)
        {
            Debug.LogErrorFormat("SkillRune.OnActorEvent skillDefinition is null. Skill name: {0} Sender: {1} (Cleaned up but still referenced?). Event: {2}", Name, sender.ObjectPoolName, args.Event);
            return;
        }
        // Only actor events listed in the effect trigger it.
        if (args == default(ActorEventsArgs))
        {
            Debug.LogErrorFormat("SkillRune.OnActorEvent args is null. Skill name: {0}.", Name);
            return;
        }
        if (skillDefinition.Effect.ActorEvent.Contains(args.Event))
        {
            TryTrigger(sender, args.OtherActor as ActorBrain, "OnActorEvent");
        }
    }

    /// <summary>
    /// The player argument is unused; sender and target come from the hit arguments.
    /// </summary>
    private void OnHitTrigger(VikingPlayer player, HitArgs args)
    {
        TryTrigger(args.Sender, args.Target, "OnHitTrigger");
    }

    private void OnBeingHitTrigger(VikingPlayer player, HitArgs args)
    {
        TryTrigger(args.Sender, args.Target, "OnBeingHitTrigger");
    }

    private void OnHitTriggerActor(ActorBrain sender, ActorBrain target)
    {
        TryTrigger(sender, target, "OnHitTriggerActor");
    }

    private void OnBeingHitTriggerActor(ActorBrain sender, ActorBrain target)
    {
        TryTrigger(sender, target, "OnBeingHitTriggerActor");
    }
}
