/*
 * Turns an encounter into killing a set list of actors. Start merges the nested prefab actors into
 * Actors, then adds an ActorsKilledCondition for them to SuccessConditions, where
 * OnEncounterStarted picks it up. Progress always reads as full, and dwarf visits and berserk mode
 * are switched off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KillEncounter : Encounter {
    public List<ActorBrain> Actors;
    public List<NestedPrefabActor> NestedActors;
    public ActorsKilledConditionType ActorsKilledConditionType;

    ActorsKilledCondition _killCondition;

    protected override bool CanMeetDwarf () {
        return false;
    }

    protected override void Awake() {
        base.Awake();
    }

    public override float GetProgress() {
        return 1.0f;
    }

    public override bool CanEnterBerserkMode () {
        return false;
    }

    protected override void Start() {
        base.Start ();

        if (NestedActors != null)
        {
            for (Int32 i = 0; i < NestedActors.Count; i++)
            {
                Actors.Add(NestedActors[i].Item);
            }
        }

        // With no actors, no kill condition is added and success depends only on the other
        // conditions and the waves.
        if (Actors.Count == 0)
        {
            Debug.LogErrorFormat("Actor list is empty in KillEncounter: {0}.", gameObject.name);
            return;
        }

        _killCondition = gameObject.AddComponent<ActorsKilledCondition>();
        _killCondition.Actors = Actors;
        _killCondition.ActorsKilledConditionType = ActorsKilledConditionType;

        // Start runs before the player can enter, so the condition is in the list when
        // OnEncounterStarted subscribes to SuccessConditions.
        SuccessConditions.Add(_killCondition);
    }
}
