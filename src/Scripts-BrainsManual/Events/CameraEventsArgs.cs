/// <summary>
/// Payload for camera events, holding the event and, optionally, another actor. Value is set by
/// neither constructor, so it stays 0 unless a subclass sets it.
/// </summary>
public class CameraEventsArgs : IEventHubArgument<CameraEvents>
{
    public CameraEventsArgs(CameraEvents e)
    {
        Event = e;
    }

    public CameraEventsArgs(CameraEvents e, IActorBrain otherActor)
    {
        Event = e;
        OtherActor = otherActor;
    }

    public CameraEvents Event { get; protected set; }

    public IActorBrain OtherActor { get; protected set; }

    public float Value { get; protected set; }
}
