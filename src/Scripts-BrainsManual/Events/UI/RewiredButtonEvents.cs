/// <summary>
/// An empty button event enum with its hub argument.
/// </summary>
public enum RewiredButtonEvents
{
}

public class RewiredButtonEventsArgs : IEventHubArgument<RewiredButtonEvents>
{
    public RewiredButtonEventsArgs(RewiredButtonEvents e)
    {
        Event = e;
    }

    /// <summary>
    /// OtherActor stays null unless this constructor is used.
    /// </summary>
    public RewiredButtonEventsArgs(RewiredButtonEvents e, IActorBrain otherActor)
    {
        Event = e;
        OtherActor = otherActor;
    }

    public RewiredButtonEvents Event { get; protected set; }

    public IActorBrain OtherActor { get; protected set; }
}
