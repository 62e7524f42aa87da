/*
 * Generic event handler that requests a stop on each listed stoppable action when its event fires.
 * It passes only the event source's game object, or null when there is no source.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stops all of its actions.
/// </summary>
public abstract class StopActionOnEvent<T1, T2, T3> : OnEventHandler<T1, T2, T3> where T1 : MonoBehaviour, IHaveEventHub<T1, T2, T3> where T2 : IEventHubArgument<T3>
{
    public List<StopableEventAction> Actions;

    protected override void OnEvent(T1 actor, T2 eargs)
    {
        for (int i = 0; i < Actions.Count; i++)
        {
            StopableEventAction action = Actions[i];
            GameObject obj = actor != null ? actor.gameObject : null;
            action.InvokeStop(new EventActionArgs() { Object = obj });            
        }
    }
}
