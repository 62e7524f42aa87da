/*
 * Runs one wave at runtime. Call summons the wave's reinforcements through GameGod against a
 * threat taken from a random viking player, and the counter raises Finished once the wave is over.
 * A wave is over when its optional countdown expires, or, once the summoning tracker has finished,
 * when every spawned actor has died or is controlled by a player. Finished fires five frames after
 * that point and at most once per Call. Stop removes the Finished subscribers and death callbacks
 * and stops the coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EncounterWaveCounter
{
    private EncounterWave EncounterWave;
    private bool _isFinished;
    private ReinforcementsCallingTracker _tracker;
    private Coroutine _durationCoroutine;
    private bool _addDwarf;

    public EncounterWaveCounter(EncounterWave wave)
    {
        EncounterWave = wave;
    }

    public ReinforcementData Wave { get { return EncounterWave.Wave; } }
    public float Duration { get { return EncounterWave.Duration; } }

    public bool IsFinished { get { return _isFinished; } }

    public GenericEvent<EncounterWaveCounter> Finished = new GenericEvent<EncounterWaveCounter>();

    private List<ActorBrain> _actors = new List<ActorBrain>();
    public List<ActorBrain> Actors { get { return _actors; } }

    /// <summary>
    /// Passed to GameGod as the throttle check. It counts actors that are neither swarm nor
    /// player-controlled, adds the tracker's pending summons, and compares the total with
    /// GameGod.I.ThrottleEnemyCount. For example, 3 foes plus 2 pending against a limit of 5 gives
    /// true.
    /// </summary>
    private bool Throttle()
    {
        int foesCount = 0;
        for (int i = 0, n = _actors.Count; i < n; i++)
        {
            if (_actors[i].Swarm)
            {
                continue;
            }
            if (_actors[i].Player != null)
            {
                continue;
            }

            foesCount++;
        }

        int allEnemies = foesCount + _tracker.AboutToSummon;
        bool isThrottled = allEnemies >= GameGod.I.ThrottleEnemyCount;

        return isThrottled;
    }

    /// <summary>
    /// Resets the finished flag, so the counter can be called again. Without a
    /// GameplayPlayersManager it returns before summoning anything.
    /// </summary>
    public void Call(bool countdown, ActorBrain threat = null)
    {
        _isFinished = false;

        if (GameplayPlayersManager.Instance == null)
        {
            return;
        }

        var viking = GameplayPlayersManager.Instance.VikingPlayers.RandomElement();

        // The default threat is the random viking's possessed actor, or its Valkyrie actor when it
        // possesses none.
        if (threat == null)
        {
            if (viking.Possessed != null)
            {
                threat = viking.Possessed;
            }
            else
            {
                threat = viking.Valkyrie.Actor;
            }
        }

        _tracker = GameGod.I.CallForReinforcmentsDistributed(Wave, threat, _actors, OnActorKilled, Throttle);
        if (_addDwarf)
        {
            GameGod.I.CallGloryDwarf(_actors, OnActorKilled);
        }

        // The countdown runs on GameGod, so only Stop cancels it.
        if (countdown)
        {
            _durationCoroutine = GameGod.I.StartCoroutine(_countDown(Duration));
        }
        _tracker.Finished.AddOneTime(OnTrackerFinished);
    }

    /// <summary>
    /// When the tracker ends, the wave finishes at once if every actor already has a player;
    /// otherwise each actor's state is watched for possession.
    /// </summary>
    private void OnTrackerFinished(ReinforcementsCallingTracker t)
    {
        if (AreAllPossessed())
        {
            InvokeFinished();
        }
        else
        {
            foreach (var a in _actors)
            {
                a.AffectedStats.ActorStateChanged.Add(OnActorStateChanged);
            }
        }
    }

    /// <summary>
    /// Clears all Finished subscribers, so a later InvokeFinished does nothing. Also stops the
    /// countdown and the tracker's coroutines.
    /// </summary>
    public void Stop()
    {
        Finished.Clear();

        for (int i = 0; i < _actors.Count; i++)
        {
            _actors[i].Died.Remove(OnActorKilled);
        }

        if (_durationCoroutine != null && GameGod.I != null)
        {
            GameGod.I.StopCoroutine(_durationCoroutine);
        }

        if (_tracker != null)
        {
            _tracker.StopCoroutines();
        }
    }

    private IEnumerator _countDown(float duration)
    {
        var w = WaitForSecondsPool.New(duration);
        yield return w;
        WaitForSecondsPool.Store(w, duration);

        // After the duration the wave finishes even if summoning is still running; in that case it
        // waits only one extra frame.
        if (_tracker != null && !_tracker.IsFinished)
        {
            yield return null;
        }

        InvokeFinished();
    }

    protected void OnActorKilled(ActorBrain actor, DeathHandler handler)
    {
        _actors.Remove(actor);
        actor.AffectedStats.ActorStateChanged.Remove(OnActorStateChanged);

        // Until the tracker has finished, deaths only shrink the list and never end the wave.
        if (_tracker.IsFinished)
        {
            if (_actors.Count == 0)
            {
                InvokeFinished();
            }
            else if (AreAllPossessed())
            {
                InvokeFinished();
            }
        }

    }

    protected void OnActorStateChanged(Stats stats, ActorState state)
    {
        if (state == ActorState.Possessed)
        {
            if (_tracker.IsFinished)
            {
                if (AreAllPossessed())
                {
                    InvokeFinished();
                }
            }
        }
    }

    /// <summary>
    /// Returns true for an empty list.
    /// </summary>
    private bool AreAllPossessed()
    {
        foreach (var a in _actors)
        {
            if (a.Player == null)
            {
                return false;
            }
        }

        return true;
    }

    private void InvokeFinished()
    {
        // Needs at least one subscriber. With none, the flag stays false and a later call can
        // still finish the wave.
        if (Finished.SubscribersCount > 0 && !_isFinished)
        {
            _isFinished = true;

            if (GameGod.I == null)
            {
                return; //game shutting down.
            }

            GameGod.I.StartCoroutine(InvokeFinishedNextDelayed());

            if (_actors.Count > 0)
            {
                foreach (var a in _actors)
                {
                    a.AffectedStats.ActorStateChanged.Remove(OnActorStateChanged);
                }
            }
        }
    }

    private IEnumerator InvokeFinishedNextDelayed()
    {
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        Finished.Invoke(this);
    }

    public void AddDwarf()
    {
        _addDwarf = true;
    }
}
