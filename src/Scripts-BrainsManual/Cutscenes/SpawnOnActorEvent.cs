/// <summary>
/// Spawn handler for ActorBrain hubs, comparing events with plain enum equality.
/// </summary>
public class SpawnOnActorEvent : SpawnOnEvent<ActorBrain, ActorEventsArgs, ActorEvents>
{
    protected override bool EventsEqual(ActorEvents a, ActorEvents b)
    {
        return a == b;
    }
}
