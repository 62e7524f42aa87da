/// <summary>
/// Spine animation handler for events from VikingSoul hubs.
/// </summary>
public class SpineAnimationOnSoulEvent : SpineAnimationOnEvent<VikingSoul, SoulEventArgs, SoulEvents>
{
}
