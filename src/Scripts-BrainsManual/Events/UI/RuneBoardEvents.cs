/// <summary>
/// An empty rune board event enum with its hub argument.
/// </summary>
public enum RuneBoardEvents
{
}

public class RuneBoardEventsArgs : IEventHubArgument<RuneBoardEvents>
{
    public RuneBoardEventsArgs(RuneBoardEvents e)
    {
        Event = e;
    }

    /// <summary>
    /// OtherActor stays null unless this constructor is used.
    /// </summary>
    public RuneBoardEventsArgs(RuneBoardEvents e, IActorBrain otherActor)
    {
        Event = e;
        OtherActor = otherActor;
    }

    public RuneBoardEvents Event { get; protected set; }

    public IActorBrain OtherActor { get; protected set; }
}
