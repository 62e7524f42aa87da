/*
 * Invokes a list of actions repeatedly from a coroutine: once at the start, then each time the
 * accumulated frame time reaches the interval. It runs until the duration has elapsed or Stop is
 * called. Legacy float Interval and Duration values are moved into their FloatOptionalRange fields
 * after deserialization, and invoking again restarts the timing from zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Repeat the action for the duration at the interval. Use duration 0 for forever.
/// </summary>
public class RepeatAction : StopableEventAction
{
    [Tooltip("Less than zero means every frame.")][HideInInspector][SerializeField]
    public float Interval = -1;
    public FloatOptionalRange NewInterval;
    [HideInInspector][SerializeField]
    public float Duration = -1;
    public FloatOptionalRange NewDuration;

    public List<EventAction> Actions;

    private Coroutine _act;

    public override void OnAfterDeserialize()
    {
        // A non-NaN legacy value is copied over and then set to NaN, so the move happens once and
        // later loads keep the new field.
        if (!float.IsNaN(Interval))
        {
            NewInterval = Interval;
        }
        Interval = float.NaN;
        if (!float.IsNaN(Duration))
        {
            NewDuration = Duration;
        }
        Duration = float.NaN;
        base.OnAfterDeserialize();   
    }

    public override void OnBeforeSerialize()
    {
      
        base.OnBeforeSerialize();
    }

    protected override void Act(EventActionArgs args = null)
    {
        if (_act != null)
        {
            StopCoroutine(_act);
        }
        _act = StartCoroutine(Repeat(NewDuration, NewInterval, args));
    }

    IEnumerator Repeat(FloatOptionalRange duraton, FloatOptionalRange interval, EventActionArgs args = null)
    {
        float t = 0;
        float it = 0;

        // A duration of zero or less becomes float.MaxValue, so the loop runs until it is stopped.
        if (duraton <= 0)
        {
            duraton = float.MaxValue;
        }

        float intervalValue = interval;

        if (intervalValue <= 0)
        {
            intervalValue = 0;
        }

        // Starting the accumulator at the interval makes the first invocation happen at once,
        // before any frame passes.
        it = intervalValue;
        while (duraton > t)
        {
            if (it >= intervalValue)
            {
                // Subtracting keeps leftover time. For example, an interval of 0.5 with 0.2 s
                // frames fires at 0, then again when the accumulator reaches 0.6, leaving 0.1.
                it -= intervalValue;
                _invokeActions(args);
                // The interval is read from the field again after each firing, and negative values
                // are clamped to every frame.
                intervalValue = interval;
                if (intervalValue <= 0)
                {
                    intervalValue = 0;
                }
            }
            // The previous frame's delta is captured before yielding and added after it, so the
            // timers advance once per frame.
            float dt = Time.deltaTime;

            yield return null;
            it += dt;
            t += dt;
        }
    }

    private void _invokeActions(EventActionArgs args = null)
    {
        for (int i = 0; i < Actions.Count; i++)
        {
            EventAction action = Actions[i];
            // An entry pointing at this component is logged and skipped.
            if (action == this)
            { // Circular reference want getting 
                Debug.LogErrorFormat("RepeatAction set to repeat itself. Circular reference.");
                continue;
            }
            action.Invoke(args);
        }
    }

    protected override void Stop(EventActionArgs args = null)
    {
        if (_act != null)
        {
            StopCoroutine(_act);
        }
    }
}
