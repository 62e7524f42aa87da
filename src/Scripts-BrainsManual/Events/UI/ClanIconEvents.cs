/// <summary>
/// An empty clan icon event enum with its hub argument.
/// </summary>
public enum ClanIconEvents
{
}

public class ClanIconEventsArgs : IEventHubArgument<ClanIconEvents>
{
    public ClanIconEventsArgs(ClanIconEvents e)
    {
        Event = e;
    }

    /// <summary>
    /// OtherActor stays null unless this constructor is used.
    /// </summary>
    public ClanIconEventsArgs(ClanIconEvents e, IActorBrain otherActor)
    {
        Event = e;
        OtherActor = otherActor;
    }

    public ClanIconEvents Event { get; protected set; }

    public IActorBrain OtherActor { get; protected set; }
}
