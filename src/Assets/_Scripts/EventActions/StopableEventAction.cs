/*
 * Base for actions that can also be stopped: InvokeStop runs the subclass's Stop either at once or
 * after a delay taken from NewDelayStop. A legacy DelayStop float is moved into NewDelayStop after
 * deserialization and then set to NaN.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Describes an action that is executed in response to another action.
/// </summary>
public abstract class StopableEventAction : EventAction
{
    [HideInInspector][SerializeField]
    public float DelayStop = -1f;
    public FloatOptionalRange NewDelayStop;

    public override void OnAfterDeserialize()
    {
        if (!float.IsNaN(DelayStop))
        {
            NewDelayStop = DelayStop;
        }        
        DelayStop = float.NaN;
        base.OnAfterDeserialize();
    }

    public override void OnBeforeSerialize()
    {
        
        base.OnBeforeSerialize();
    }

    protected abstract void Stop(EventActionArgs args = null);

    public void InvokeStop(EventActionArgs args = null)
    {
        // A delay of zero or less stops immediately, within this call. A positive delay waits on a
        // pooled WaitForSeconds, which goes back to the pool before Stop runs.
        if (NewDelayStop > 0)
        {
            StartCoroutine(DelayedInvokeStop(args, NewDelayStop));
        }
        else
        {
            Stop(args);
        }
    }
    private IEnumerator DelayedInvokeStop(EventActionArgs args,float delay)
    {
        var w = WaitForSecondsPool.New(delay);
        yield return w;
        WaitForSecondsPool.Store(w, delay);
        Stop(args);
    }
}
