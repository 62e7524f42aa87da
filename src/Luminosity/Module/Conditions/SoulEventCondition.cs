/// <summary>
/// All behaviour comes from EventHubCondition, bound to VikingSoul events.
/// </summary>
public class SoulEventCondition : EventHubCondition<VikingSoul, SoulEventArgs, SoulEvents>
{
}
