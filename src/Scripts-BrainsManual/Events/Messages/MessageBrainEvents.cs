/// <summary>
/// Events a message hub raises: Show and Timeout.
/// </summary>
public enum MessageBrainEvents
{
    Show,
    Timeout
}

public class MessageBrainEventsArgs : IEventHubArgument<MessageBrainEvents>
{
    public MessageBrainEventsArgs(MessageBrainEvents e)
    {
        Event = e;
    }

    /// <summary>
    /// Pairs the event with a second actor; the one-argument constructor leaves OtherActor null.
    /// </summary>
    public MessageBrainEventsArgs(MessageBrainEvents e, IActorBrain otherActor)
    {
        Event = e;
        OtherActor = otherActor;
    }

    public MessageBrainEvents Event { get; protected set; }

    public IActorBrain OtherActor { get; protected set; }
}

public struct MessageBrainEventsComparer : System.Collections.Generic.IEqualityComparer<MessageBrainEvents>
{
    public bool Equals(MessageBrainEvents x, MessageBrainEvents y)
    {
        return x == y;
    }

    /// <summary>
    /// The hash is the enum value: Show is 0 and Timeout is 1.
    /// </summary>
    public int GetHashCode(MessageBrainEvents obj)
    {
        return (int)obj;
    }
}
