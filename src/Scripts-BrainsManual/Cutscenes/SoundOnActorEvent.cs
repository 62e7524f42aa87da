/// <summary>
/// Sound handler for ActorBrain hubs, comparing events with plain enum equality.
/// </summary>
public class SoundOnActorEvent : SoundOnEvent<ActorBrain, ActorEventsArgs, ActorEvents>
{
    protected override bool EventsEqual(ActorEvents a, ActorEvents b)
    {
        return a == b;
    }
}
