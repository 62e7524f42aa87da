using System.Collections.Generic;
using UnityEngine;

/// <summary>Follows one call for reinforcements: its spawning coroutines, how many are about to come, and when it is over.</summary>
public class ReinforcementsCallingTracker
{
    public List<Coroutine> Coroutines = new List<Coroutine>();
    public int AboutToSummon;
    public GenericEvent<ReinforcementsCallingTracker> Finished = new GenericEvent<ReinforcementsCallingTracker>();

    private bool _isFinished;

    public bool IsFinished
    {
        get { return _isFinished; }
        set
        {
            bool wasFinished = _isFinished;
            _isFinished = value;
            if (value && !wasFinished)
            {
                Finished.Invoke(this);
            }
        }
    }

    public void StopCoroutines()
    {
        if (GameGod.I != null)
        {
            foreach (var coroutine in Coroutines)
            {
                GameGod.I.StopCoroutine(coroutine);
            }
        }
        Coroutines.Clear();
    }
}
