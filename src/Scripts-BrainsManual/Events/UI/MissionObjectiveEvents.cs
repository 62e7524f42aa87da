/// <summary>
/// Mission objective events: open, close, and already open, with their argument.
/// </summary>
public enum MissionObjectiveEvents
{
    EventOpen,
    EventClose,
    EventAlreadyOpen
}

public class MissionObjectiveEventsArgs : IEventHubArgument<MissionObjectiveEvents>
{
    public MissionObjectiveEventsArgs(MissionObjectiveEvents e)
    {
        Event = e;
    }

    /// <summary>
    /// OtherActor stays null unless this constructor is used.
    /// </summary>
    public MissionObjectiveEventsArgs(MissionObjectiveEvents e, IActorBrain otherActor)
    {
        Event = e;
        OtherActor = otherActor;
    }

    public MissionObjectiveEvents Event { get; protected set; }

    public IActorBrain OtherActor { get; protected set; }
}
