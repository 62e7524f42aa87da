/*
 * A value-type payload for game object events, carrying the event, an optional other actor and a
 * float. Equality checks all three fields, with OtherActor compared by reference, and hashing
 * mixes the same fields. The Setup overloads change the event and actor only.
 */
using System;

public struct GameObjectEventArgs : IEventHubArgument<GameObjectEvents>, IEquatable<GameObjectEventArgs>
{
    public GameObjectEventArgs(GameObjectEvents e)
    {
        Event = e;
        OtherActor = null;
        Value = 0f;
    }

    public GameObjectEventArgs(GameObjectEvents e, IActorBrain otherActor)
    {
        Event = e;
        OtherActor = otherActor;
        Value = 0f;
    }

    public GameObjectEventArgs(GameObjectEvents e, IActorBrain otherActor, float value)
    {
        Event = e;
        OtherActor = otherActor;
        Value = value;
    }

    public GameObjectEvents Event { get; private set; }

    public IActorBrain OtherActor { get; private set; }

    public float Value { get; private set; }

    /// <summary>
    /// Value keeps whatever it held before. On a struct copy the change does not reach the
    /// original.
    /// </summary>
    public void Setup(GameObjectEvents e)
    {
        this.Event = e;
        this.OtherActor = null;
    }

    public void Setup(GameObjectEvents e, IActorBrain otherActor)
    {
        this.Event = e;
        this.OtherActor = otherActor;
    }

    public override bool Equals(object obj)
    {
        if (obj is GameObjectEventArgs)
        {
            GameObjectEventArgs args = (GameObjectEventArgs)obj;
            return this.Event == args.Event && this.OtherActor == args.OtherActor && this.Value == args.Value;
        }
        return false;
    }

    public override int GetHashCode()
    {
        // The hash comes from the same fields that Equals checks, so two equal payloads always
        // hash alike.
        return new { Event, OtherActor, Value }.GetHashCode();
    }

    public bool Equals(GameObjectEventArgs other)
    {
        return this.Event == other.Event && this.OtherActor == other.OtherActor && this.Value == other.Value;
    }

    public static bool operator ==(GameObjectEventArgs c1, GameObjectEventArgs c2)
    {
        return c1.Equals(c2);
    }

    public static bool operator !=(GameObjectEventArgs c1, GameObjectEventArgs c2)
    {
        return !c1.Equals(c2);
    }
}
