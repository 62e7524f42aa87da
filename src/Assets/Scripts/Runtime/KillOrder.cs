/*
 * Chooses and tracks one kill-order target from actors supplied by a getter. Init must run before
 * TriggerUpdate does anything. DetermineNext picks a target and SetCurrent moves the mark, so only
 * the current actor carries IsKillOrderTarget and a Died subscription from this object. When that
 * actor dies, OnDeath clears it and picks the next one. CleanUp releases the target and the
 * getter.
 */
using System;
using UnityEngine;

/// <summary>
/// This is utilized to ensure there's always only one kill order target.
/// </summary>
public class KillOrder
{
    public ActorBrain Current { get; protected set; }

    /// <summary>
    /// Source of candidate actors, queried again on every TriggerUpdate.
    /// </summary>
    private Func<ActorBrain[]> _getActors;
    private bool _inited;

    public void Init(Func<ActorBrain[]> actorsGetter)
    {
        _inited = true;
        _getActors = actorsGetter;
        // The static scoring method is stored once as a delegate and reused on every MaxElement
        // call.
        _getPointsValue = GetPointsValue;
    }

    public void TriggerUpdate()
    {
        if (_inited == false)
        {
            return;
        }
        
        //Calling this may results in Current being same as previous, if it was not removed in-between.
        DetermineNext(_getActors());
    }

    /// <summary>
    /// Priority order: an empty array gives no target. A single valid actor is chosen directly.
    /// Otherwise the first living, non-ignored leader in array order wins. Failing that, MaxElement
    /// picks by GetPointsValue, which scores null, ignored, dead or invisible actors as null.
    /// </summary>
    private ActorBrain DetermineNext(ActorBrain[] actors)
    {
        if (actors.Length == 0)
        {
            return SetCurrent(null);
        }
        
        // This single-actor shortcut does not check visibility, unlike the points-based path.
        if (actors.Length == 1 && actors[0] != null && !actors[0].IgnoreForKillOrder && actors[0].IsAlive())
        {
            return SetCurrent(actors[0]);
        }
        
        for (int i = 0; i < actors.Length; i++)
        {
            ActorBrain act = actors[i];
            
            if (act == null)
            {
                continue;
            }
            
            if (act.IgnoreForKillOrder)
            {
                continue;
            }
            
            if (!act.IsAlive())
            {
                continue;
            }
            
            if (act.IsLeader)
            {
                return SetCurrent(act);
            }
        }
        
        ActorBrain max = actors.MaxElement(_getPointsValue);
        return SetCurrent(max);
    }

    private ActorBrain SetCurrent(ActorBrain actor)
    {
        // Reselecting the same actor sends no events and changes no subscriptions.
        if (actor == Current)
        {
            return actor;
        }
        
        // The old target is unmarked first, so it gets KillOrderEnded before the new one gets
        // KillOrderStarted.
        UnMark(Current);
        Mark(actor);
        return actor;
    }

    private void UnMark(ActorBrain actor)
    {
        if (actor != null)
        {
            actor.Died.Remove(OnDeath);
            actor.IsKillOrderTarget = false;
            actor.EventHub.Invoke(actor, new ActorEventsArgs(ActorEvents.KillOrderEnded));
        }
    }
    
    private void Mark(ActorBrain actor)
    {
        Current = actor;
        
        if (actor != null)
        {
            // A dead actor is refused and logged, leaving no current target.
            if (!actor.IsAlive())
            {
                Debug.LogError("Marking dead actor as Current kill order target.");
                Current = null;
                return;
            }
            
            actor.Died.Add(OnDeath);
            actor.IsKillOrderTarget = true;
            actor.EventHub.Invoke(actor, new ActorEventsArgs(ActorEvents.KillOrderStarted));
        }
    }

    /// <summary>
    /// Current is cleared before TriggerUpdate, so SetCurrent does not unmark the dying actor a
    /// second time. The subscription removal and the KillOrderEnded event are then done here
    /// instead.
    /// </summary>
    private void OnDeath(ActorBrain actor, DeathHandler handler)
    {
        if (actor != Current)
        {
            Debug.LogError("Invoked OnDeath of actor different to the currently tracked one.");
        }
        
        Current = null;
        TriggerUpdate();
        actor.Died.Remove(OnDeath);
        actor.EventHub.Invoke(actor, new ActorEventsArgs(ActorEvents.KillOrderEnded));
    }

    private Func<ActorBrain, float?> _getPointsValue;

    /// <summary>
    /// Returns null to exclude an actor from the maximum and the actor's points otherwise.
    /// </summary>
    private static float? GetPointsValue(ActorBrain actor)
    {
        if (actor == null)
        {
            return null;
        }
        
        if (actor.IgnoreForKillOrder)
        {
            return null;
        }
        
        if (!actor.IsAlive())
        {
            return null;
        }

        if (!actor.IsVisible())
        {
            return null;
        }
        
        return actor.points;
    }

    /// <summary>
    /// Drops the target's subscription and flag without raising KillOrderEnded, and discards the
    /// actor getter.
    /// </summary>
    public void CleanUp()
    {
        if (Current != null)
        {
            Current.Died.Remove(OnDeath);
            Current.IsKillOrderTarget = false;
        }
        _getActors = null;
        Current = null;
    }
}
