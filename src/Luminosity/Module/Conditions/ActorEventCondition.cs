/// <summary>
/// Event-hub condition specialised to actor brains and their actor events.
/// </summary>
public class ActorEventCondition : EventHubCondition<ActorBrain, ActorEventsArgs, ActorEvents>
{

}
