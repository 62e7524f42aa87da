/*
 * A value-type payload for encounter events: the event, an optional other actor and a float value.
 * Equality compares all three fields, and the hash code is built from the same three, so equal
 * payloads hash alike. The Setup overloads overwrite the event and actor but leave Value as it
 * was.
 */
using System;

public struct EncounterEventArgs : IEventHubArgument<EncounterEvents>, IEquatable<EncounterEventArgs>
{
    public EncounterEventArgs(EncounterEvents e)
    {
        Event = e;
        OtherActor = null;
        Value = 0f;
    }

    public EncounterEventArgs(EncounterEvents e, IActorBrain otherActor)
    {
        Event = e;
        OtherActor = otherActor;
        Value = 0f;
    }

    public EncounterEventArgs(EncounterEvents e, IActorBrain otherActor, float value)
    {
        Event = e;
        OtherActor = otherActor;
        Value = value;
    }

    public EncounterEvents Event { get; private set; }

    public IActorBrain OtherActor { get; private set; }

    public float Value { get; private set; }

    /// <summary>
    /// Value is untouched, so a payload reused with Setup keeps its old Value. Because this is a
    /// struct, calling Setup on a copy leaves the original unchanged.
    /// </summary>
    public void Setup(EncounterEvents e)
    {
        this.Event = e;
        this.OtherActor = null;
    }

    public void Setup(EncounterEvents e, IActorBrain otherActor)
    {
        this.Event = e;
        this.OtherActor = otherActor;
    }

    public override bool Equals(object obj)
    {
        if (obj is EncounterEventArgs)
        {
            EncounterEventArgs args = (EncounterEventArgs)obj;
            // OtherActor is an interface type, so == compares references, not content.
            return this.Event == args.Event && this.OtherActor == args.OtherActor && this.Value == args.Value;
        }
        return false;
    }

    public override int GetHashCode()
    {
        // The anonymous type combines the hashes of the same three fields that Equals compares.
        return new { Event, OtherActor, Value }.GetHashCode();
    }

    public bool Equals(EncounterEventArgs other)
    {
        return this.Event == other.Event && this.OtherActor == other.OtherActor && this.Value == other.Value;
    }

    public static bool operator ==(EncounterEventArgs c1, EncounterEventArgs c2)
    {
        return c1.Equals(c2);
    }

    public static bool operator !=(EncounterEventArgs c1, EncounterEventArgs c2)
    {
        return !c1.Equals(c2);
    }
}
