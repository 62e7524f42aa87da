/// <summary>
/// All behaviour comes from EventHubCondition, bound to Valkyrie events.
/// </summary>
public class ValkyrieEventCondition : EventHubCondition<Valkyrie, EventHubArgument<ValkyrieEvents>, ValkyrieEvents>
{
    
}
