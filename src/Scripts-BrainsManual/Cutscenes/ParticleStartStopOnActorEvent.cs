/// <summary>
/// Start/stop particle handler for events from ActorBrain hubs.
/// </summary>
public class ParticleStartStopOnActorEvent : ParticleStartStopOnEvent<ActorBrain, ActorEventsArgs, ActorEvents>
{
}
