/// <summary>
/// Start/stop particle handler for events from Valkyrie hubs.
/// </summary>
public class ParticleStartStopOnValkyrieEvent : ParticleStartStopOnEvent<Valkyrie, EventHubArgument<ValkyrieEvents>, ValkyrieEvents>
{
}
