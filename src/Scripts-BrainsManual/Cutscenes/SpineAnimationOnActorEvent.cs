/// <summary>
/// Spine animation handler for ActorBrain hubs, with plain enum equality.
/// </summary>
public class SpineAnimationOnActorEvent : SpineAnimationOnEvent<ActorBrain, ActorEventsArgs, ActorEvents>
{
    protected override bool EventsEqual(ActorEvents a, ActorEvents b)
    {
        return a == b;
    }
}
