/*
 * Runs an encounter against the shared on-screen timer. A coroutine started with the encounter
 * waits until the timer runs out, then stops the current wave and moves to the end-of-waves logic.
 * With RepeatUntilTimeout, the waves loop back to the first wave until time is up; otherwise they
 * run once, and the timer is stopped if they end early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimeEncounter : Encounter {
    /// <summary>
    /// Length of the timer in seconds; GetProgress divides by it.
    /// </summary>
    public Single Duration;
    public Boolean RepeatUntilTimeout;

    Coroutine _timeoutCoroutine;

    protected override void Awake()
    {
        base.Awake();
    }

    public override Boolean CanEnterBerserkMode()
    {
        return false;
    }

    protected override Boolean CanMeetDwarf()
    {
        return false;
    }

    /// <summary>
    /// Example: Duration 60 with 45 seconds left gives 0.25; without repeat, at wave 2 of 3 the
    /// wave share of about 0.67 is returned as the larger value.
    /// </summary>
    public override Single GetProgress()
    {
        OnScreenTimer timer = OnScreenTimer.Instance;
        Single c = timer.GetCounter();
        Single total = (Duration - c) / Duration;

        if(RepeatUntilTimeout)
        {
            return total;
        }
        else
        {
            return Mathf.Max(base.GetProgress(), total);
        }
    }

    protected override void OnEncounterStarted()
    {
        base.OnEncounterStarted();

        _timeoutCoroutine = StartCoroutine(_timeout(Duration));
    }

    protected override void WaveFinished(EncounterWaveCounter wave)
    {
        var node = _waves.Find(wave);

        if (node != null)
        {
            if (node.Next != null && node.Next.Value != null)
            {
                // In repeat mode every wave gets a countdown, because another wave always follows.
                Boolean countDown = RepeatUntilTimeout || node.Next.Next != null;
                OnWaveFinished();
                CallWave(node.Next.Value, countDown);
            }
            else
            {
                if(RepeatUntilTimeout)
                {
                    // Looping back does not call OnWaveFinished, so _waveCounter is not raised
                    // when the sequence wraps.
                    CallWave(node.List.First.Value, true);
                }
                else
                {
                    OnAllWavesFinished();
                }

            }
        }
    }

    public override String GetWaveFinishedText()
    {
        if(RepeatUntilTimeout)
        {
            return string.Format(LocalizationDictionary.I.Get("encounters.waveFinish"), GetWaveNumber());
        }
        else
        {
            // The second format argument is the wave number plus one, and the third is the total
            // number of waves.
            return string.Format(LocalizationDictionary.I.Get("encounters.waveFinish2"), GetWaveNumber() + 1, WavesCount);

        }
    }

    IEnumerator _timeout(Single duration)
    {
        OnScreenTimer timer = OnScreenTimer.Instance;

        timer.StartTimer(duration);
        
        // Polled once per frame until the shared timer reaches zero.
        while (timer.GetCounter() > 0.0f)
        {
            yield return null;
        }

        // Skipped when the encounter has already finished, for example when all waves ended before
        // the time ran out.
        if (!IsFinished)
        {
            if(_currentWave != null)
            {
                _currentWave.Stop();
            }

            OnAllWavesFinished();
        }
        _timeoutCoroutine = null;
    }

    protected override void OnAllWavesFinished()
    {
        OnScreenTimer timer = OnScreenTimer.Instance;
        
        // Stops the timer only while it is still running, that is, when the waves ended before the
        // time ran out.
        if (timer.GetCounter() > 0.0f)
        {
            timer.StopTimer();
        }

        base.OnAllWavesFinished();
    }

    protected override void OnWaveFinished()
    {
        base.OnWaveFinished();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops the timeout so that it cannot reach a destroyed encounter.
        if(_timeoutCoroutine != null)
        {
            StopCoroutine(_timeoutCoroutine);
            _timeoutCoroutine = null;
        }
    }

    public override Boolean IsReportingWaveFinished()
    {
        return true;
    }
}
