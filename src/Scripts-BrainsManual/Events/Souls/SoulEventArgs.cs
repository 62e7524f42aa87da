/// <summary>
/// Soul event payload holding the event and an optional other actor. The parameterless constructor
/// leaves Event at the enum default and OtherActor null, and only subclasses can set Value.
/// </summary>
public class SoulEventArgs : IEventHubArgument<SoulEvents>
{
    public SoulEventArgs(SoulEvents e)
    {
        Event = e;
        OtherActor = null;
    }

    public SoulEventArgs(SoulEvents e, IActorBrain otherActor)
    {
        Event = e;
        OtherActor = otherActor;
    }

    public SoulEventArgs()
    {
    }

    public SoulEvents Event { get; protected set; }

    public IActorBrain OtherActor { get; protected set; }

    public float Value { get; protected set;}
}
