/// <summary>
/// Sound handler for events from Valkyrie hubs.
/// </summary>
public class SoundOnValkyreEvent : SoundOnEvent<Valkyrie, EventHubArgument<ValkyrieEvents>, ValkyrieEvents>
{
}
