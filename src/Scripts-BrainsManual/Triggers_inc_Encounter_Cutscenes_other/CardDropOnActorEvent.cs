/*
 * The actor-event form of the card-drop-on-event handler, matching ActorEvents by plain equality.
 */
using UnityEngine;

public class CardDropOnActorEvent : CardDropOnEvent<ActorBrain, ActorEventsArgs, ActorEvents>
{
    protected override bool EventsEqual(ActorEvents a, ActorEvents b)
    {
        return a == b;
    }
}
