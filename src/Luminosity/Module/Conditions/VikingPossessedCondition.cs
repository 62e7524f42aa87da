/*
 * Finishes when every listed possessable viking has either become possessed or died. Each actor
 * gets a state observer that reports state changes and a one-time death listener. Matching actors
 * are removed from Actors, and once the list is empty the condition finishes and clears the
 * observers.
 */
using System.Collections.Generic;
using UnityEngine;

public class VikingPossessedCondition : ModuleCondition
{
    public List<PossessableActorBrain> Actors;
    List<VikingStateObserver> _observers = new List<VikingStateObserver>();

    public override string Name
    {
        get
        {
            return "VikingPossessedCondition";
        }
    }

    protected override void Start()
    {
        for (int i = 0; i < Actors.Count; i++)
        {
            PossessableActorBrain actor = Actors[i];
            _observers.Add(new VikingStateObserver(actor, OnVikingStateChanged));
            actor.Died.AddOneTime(ActorDied);
        }
    }

    private void ActorDied(ActorBrain actor, DeathHandler handler)
    {
        Actors.Remove(actor as PossessableActorBrain);

        if (Actors.Count == 0)
        {
            InvokeFinished();
            Clear();
        }

    }

    protected virtual void OnVikingStateChanged(PossessableActorBrain viking, Stats stats)
    {
        if (stats.ActorState == ActorState.Possessed)
        {
            Actors.Remove(viking);
        }

        // Example: with two vikings, one possessed and one killed, the list is empty after the
        // second event and the condition finishes.
        if (Actors.Count == 0)
        {
            InvokeFinished();

            Clear();
        }

    }

    void Clear()
    {
        for (int i = 0; i < _observers.Count; i++)
        {
            _observers[i].Clear();
        }
        _observers.Clear();
    }

    /// <summary>
    /// On destroy, the observers are cleared and the serialized actor list is emptied.
    /// </summary>
    public void OnDestroy()
    {
        Clear();
        Actors.Clear();
    }
}
