/*
 * Relays stat state changes of one Viking to a handler, with the Viking attached. Observe starts a
 * coroutine on the Viking that waits until its LifeBrain exists, then hooks the stats event and
 * adds the handler. Clear empties only the relay's own handler list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VikingStateObserver
{
    private PossessableActorBrain Viking;
    private GenericEvent<PossessableActorBrain, Stats> VikingStateChanged = new GenericEvent<PossessableActorBrain, Stats>();

    public VikingStateObserver(PossessableActorBrain viking, Action<PossessableActorBrain, Stats> handler)
    {
        Observe(viking, handler);
    }

    public void Clear()
    {
        VikingStateChanged.Clear();
    }

    public void Observe(PossessableActorBrain viking, Action<PossessableActorBrain, Stats> handler)
    {
        Viking = viking;
        viking.StartCoroutine(WaitForInitialized(viking, handler));
    }

    /// <summary>
    /// Polls once per frame. If the Viking is destroyed first, the coroutine stops and the handler
    /// is never added.
    /// </summary>
    private IEnumerator WaitForInitialized(PossessableActorBrain viking, Action<PossessableActorBrain, Stats> handler)
    {
        while (viking.LifeBrain == null)
        {
            yield return null;
        }
        viking.AffectedStats.ActorStateChanged.Add(OnVikingStateChanged);
        VikingStateChanged.Add(handler);
    }

    protected void OnVikingStateChanged(Stats stats, ActorState state)
    {
        VikingStateChanged.Invoke(Viking, stats);
    }
}
