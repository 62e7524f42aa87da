/*
 * Turns an encounter into protecting a list of actors, which can be set directly or added from
 * nested prefab actors. If the ActorsKilledCondition built in Start finishes, the defence counts
 * as failed: OptionalFailed is raised, and the later success handlers skip their events and the
 * per-actor reports. The encounter can still finish through the base success path. Each wave is
 * called with a random protected actor. When a protected actor dies, every enemy in the current
 * wave gets added threat toward one of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DefendEncounter : Encounter {
    public List<ActorBrain> Actors;
    public List<NestedPrefabActor> NestedActors;
    public ActorsKilledConditionType ActorsKilledConditionType;

    /// <summary>
    /// Finishes when the protected actors have been killed in the way set by
    /// ActorsKilledConditionType; its finishing marks the defence as failed.
    /// </summary>
    ActorsKilledCondition _defendCondiion;
    /// <summary>
    /// Set by DefendConditionFinished and read by both success handlers to suppress their events
    /// and reports.
    /// </summary>
    Boolean _defendConditionFailed;

    /// <summary>
    /// Counts as perfect only if every protected actor is at full HP; an empty list counts as
    /// perfect.
    /// </summary>
    protected override bool WasPerfect() {
        for(Int32 i=0;i<Actors.Count;i++)
        {
            ActorBrain ab = Actors[i];
            if (!ab.LifeBrain.IsFullHP)
            {
                return false;
            }
        }

        return true;
    }

    protected override void OnAllWavesFinished () {
        if (RequireAllEnemiesDeadForSuccess) {
            _allKilled = gameObject.AddComponent<AllEnemiesKilledCondition> ();
            _allKilled.DelayChecking = -1.0f;
            _allKilled.FinishEventDelay = 0.0f;
            // Succeeds at once only if no enemies are left and no other success condition is
            // pending; otherwise SuccessConditionFinished re-checks when the condition finishes.
            if (_allKilled.Check () && SuccessConditions.Count == 0) {
                OnSuccess ();
            } else {
                SubscribeToCondition (_allKilled, SuccessConditionFinished);
            }
        } else {
            OnSuccess ();
        }
    }

    public override float GetProgress () {
        return 1.0f;
    }

    protected override Boolean CanMeetDwarf()
    {
        return false;
    }

    public override Boolean CanEnterBerserkMode()
    {
        return false;
    }

    protected override void HandlePerfectSuccess()
    {
        // Leaves out the PerfectSuccess event and the reports, but OnSuccess still goes on to
        // finish the encounter afterwards.
        if(_defendConditionFailed)
        {
            return;
        }

        base.HandlePerfectSuccess();

        for (Int32 i = 0; i < Actors.Count; i++)
        {
            ActorBrain ab = Actors[i];
            ab.ReportPerfectlyDefended();
        }
    }

    protected override void HandleSuccess()
    {
        // Same early return as the perfect case: no Success event and no ReportDefended calls once
        // the defence has failed.
        if (_defendConditionFailed)
        {
            return;
        }

         base.HandleSuccess();

         for (Int32 i = 0; i < Actors.Count; i++)
         {
             ActorBrain ab = Actors[i];
             ab.ReportDefended();
         }
    }

    protected override void Start() {
        base.Start ();

        // Nested actors are added to Actors itself, and that same list instance is handed to the
        // condition below.
        if (NestedActors != null)
        {
            for (Int32 i = 0; i < NestedActors.Count; i++)
            {
                Actors.Add(NestedActors[i].Item);
            }
        }

        if(Actors.Count == 0)
        {
            Debug.LogErrorFormat("Actor list is empty in DefendEncounter: {0}.", gameObject.name);
            // With no actors, no defend condition is created and no death handlers are attached,
            // so the defence can never fail.
            return;
        }

        _defendCondiion = gameObject.AddComponent<ActorsKilledCondition>();
        _defendCondiion.Actors = Actors;
        _defendCondiion.ActorsKilledConditionType = ActorsKilledConditionType;

        _defendConditionFailed = false;
        // SubscribeToCondition calls the handler at once if the condition is already finished.
        SubscribeToCondition(_defendCondiion, DefendConditionFinished);

        for (Int32 i = 0; i < Actors.Count; i++)
        {
            ActorBrain ab = Actors[i];
            // Each handler is removed again in OnEncounterFinished.
            ab.Died.AddOneTime(DefendedActorDied);
        }
    }

    void DefendConditionFinished(ModuleCondition condition)
    {
        _defendConditionFailed = true;
        EventHub.Invoke(this, new EventHubArgument<EncounterEvents>(EncounterEvents.OptionalFailed));
    }

    void DefendedActorDied(ActorBrain a, DeathHandler d)
    {
        if (Actors.Count <= 0)
        {
            return;
        }

        // Deaths caused by disabling are ignored, so they add no threat.
        if(d.ThroughDisabling)
        {
            return;
        }

        if (_currentWave != null)
        {
            for (var waveActorsIndex = 0; waveActorsIndex < _currentWave.Actors.Count; waveActorsIndex++)
            {
                var waveActors = _currentWave.Actors[waveActorsIndex];
                // Each enemy of the current wave gets threat 50 toward a defended actor picked at
                // random from the whole list.
                waveActors.AddThreat(Actors.RandomElement(), 50, true);
            }
        }
    }

    /// <summary>
    /// Hands each wave a random protected actor, or null when the list is empty.
    /// </summary>
    protected override void _callWaveInternal(EncounterWaveCounter wave, Boolean countdown)
    {
        ActorBrain a = null;
        if (Actors.Count > 0)
        {
            a = Actors.RandomElement ();
        }

        wave.Call (countdown, a);
    }

    protected override void OnEncounterFinished()
    {
        base.OnEncounterFinished();
        for (Int32 i = 0; i < Actors.Count; i++)
        {
            Actors[i].Died.Remove(DefendedActorDied);
        }
    }
}
