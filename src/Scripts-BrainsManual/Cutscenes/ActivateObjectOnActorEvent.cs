/*
 * The actor-event form of the activate-on-event handler, matching ActorEvents values by plain
 * equality.
 */
using UnityEngine;

public class ActivateObjectOnActorEvent : ActivateObjectOnEvent<ActorBrain, ActorEventsArgs, ActorEvents>
{
    protected override bool EventsEqual(ActorEvents a, ActorEvents b)
    {
        return a == b;
    }
}
