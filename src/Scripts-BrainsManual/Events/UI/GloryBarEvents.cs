/// <summary>
/// An empty glory bar event enum with its hub argument.
/// </summary>
public enum GloryBarEvents
{
}

public class GloryBarEventArgs : IEventHubArgument<GloryBarEvents>
{
    public GloryBarEventArgs(GloryBarEvents e)
    {
        Event = e;
    }

    /// <summary>
    /// OtherActor stays null unless this constructor is used.
    /// </summary>
    public GloryBarEventArgs(GloryBarEvents e, IActorBrain otherActor)
    {
        Event = e;
        OtherActor = otherActor;
    }

    public GloryBarEvents Event { get; protected set; }

    public IActorBrain OtherActor { get; protected set; }
}
