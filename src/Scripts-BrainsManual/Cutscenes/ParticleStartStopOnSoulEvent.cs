/// <summary>
/// Start/stop particle handler for events from VikingSoul hubs.
/// </summary>
public class ParticleStartStopOnSoulEvent : ParticleStartStopOnEvent<VikingSoul, SoulEventArgs, SoulEvents>
{
}
