/// <summary>
/// Spine animation handler for events from Valkyrie hubs.
/// </summary>
public class SpineAnimationOnValkyrieEvent : SpineAnimationOnEvent<Valkyrie, EventHubArgument<ValkyrieEvents>, ValkyrieEvents>
{
}
