/*
 * Finishes when the listed actors die, either on the first death or once the list is empty,
 * depending on ActorsKilledConditionType. At start, actors from NestedActors are appended to
 * Actors and each actor gets a one-time death listener.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActorsKilledCondition : ModuleCondition
{
    public List<ActorBrain> Actors;
    public List<NestedPrefabActor> NestedActors;
    public ActorsKilledConditionType ActorsKilledConditionType;

    public override string Name
    {
        get
        {
            return "ActorsKilledCondition";
        }
    }

    protected override void Start()
    {
        if (NestedActors != null)
        {
            for (int i = 0; i < NestedActors.Count; i++)
            {
                Actors.Add(NestedActors[i].Item);
            }
        }

        for (int i = 0; i < Actors.Count; i++)
        {
            ActorBrain actor = Actors[i];
            actor.Died.AddOneTime(ActorDied);
        }
    }

    private void ActorDied(ActorBrain actor, DeathHandler handler)
    {
        // Removing the dead actor keeps the count right for AllActorsDead; for example, with three
        // actors it finishes only after the third death.
        Actors.Remove(actor);

        if (ActorsKilledConditionType == ActorsKilledConditionType.AnyActorDead)
        {
            InvokeFinished();
        }
        else if (ActorsKilledConditionType == ActorsKilledConditionType.AllActorsDead && Actors.Count == 0)
        {
            InvokeFinished();
        }
    }
}
