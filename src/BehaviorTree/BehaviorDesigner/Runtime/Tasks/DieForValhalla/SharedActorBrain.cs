using System.Collections.Generic;
using BehaviorDesigner.Runtime;

/// <summary>An actor shared between the tasks of a behavior tree.</summary>
public class SharedActorBrain : SharedVariable<ActorBrain>
{
    public static implicit operator SharedActorBrain(ActorBrain value)
    {
        return new SharedActorBrain { Value = value };
    }
}

/// <summary>A list of actors shared between the tasks of a behavior tree; starts empty.</summary>
public class SharedActorBrainList : SharedVariable<List<ActorBrain>>
{
    public SharedActorBrainList()
    {
        Value = new List<ActorBrain>();
    }

    public static implicit operator SharedActorBrainList(List<ActorBrain> value)
    {
        return new SharedActorBrainList { Value = value };
    }
}
