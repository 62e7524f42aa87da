/// <summary>
/// Particle burst handler for valkyrie events from Valkyrie hubs.
/// </summary>
public class ParticleBurstOnValkyrieEvent : ParticleBurstOnEvent<Valkyrie, EventHubArgument<ValkyrieEvents>, ValkyrieEvents>
{
}
