/*
 * Plays the particle system on Event and stops it on StopEvent, with one handler listening for
 * both.
 */
using UnityEngine;

/// <summary>Starts the particles on Event and stops them on StopEvent (the hub-event ParticleStartStopOnSpineEvent).</summary>
public class ParticleStartStopOnEvent<T1, T2, T3> : OnEventHandler<T1, T2, T3>
    where T1 : MonoBehaviour, IHaveEventHub<T1, T2, T3>
    where T2 : IEventHubArgument<T3>
{
    public ParticleSystem ParticleSystem;
    public T3 StopEvent;

    protected override void OnEvent(T1 actor, T2 args)
    {
        if (base.EventsEqual(args.Event, StopEvent))
        {
            ParticleSystem.Stop(true);
        }
        else
        {
            ParticleSystem.Play(true);
        }
    }

    protected override bool EventsEqual(T3 a, T3 b)
    {
        // Widening the match lets StopEvent pass the base filter. OnEvent then tells the two apart
        // with the plain base comparison.
        return base.EventsEqual(a, b) || base.EventsEqual(a, StopEvent);
    }
}
