/// <summary>
/// Particle burst handler for soul events from VikingSoul hubs.
/// </summary>
public class ParticleBurstOnSoulEvent : ParticleBurstOnEvent<VikingSoul, SoulEventArgs, SoulEvents>
{
}
