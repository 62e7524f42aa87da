/// <summary>
/// Sound handler for events from VikingSoul hubs.
/// </summary>
public class SoundOnSoulEvent : SoundOnEvent<VikingSoul, SoulEventArgs, SoulEvents>
{
}
