/// <summary>
/// Drop-on-event handler for actor events, comparing event values directly with ==.
/// </summary>
public class DropOnActorEvent : DropOnEvent<ActorBrain, ActorEventsArgs, ActorEvents>
{
    protected override bool EventsEqual(ActorEvents a, ActorEvents b)
    {
        return a == b;
    }
}
