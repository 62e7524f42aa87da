/*
 * Lists the events an ActorBrain hub raises. Also defines their argument, which carries the event
 * plus an optional other actor, and an equality comparer for the enum.
 */
using System.Collections.Generic;

public enum ActorEvents
{
    // Health check steps, one for each tenth of the life lost.
    Action1,
    Action2,
    Action3,
    Action4,
    Action5,
    Action6,
    Action7,
    Action8,
    Action9,
    Action99600,
    LevelUp,
    TayaVikingLevelUpTalk,
    Running,
    StopRunning,
    PickUp,
    CollectedGloryOrb,
    PowerupUsed,
    NukeUsed,
    Seduced,
    HoldSeduce,
    GodSent,
    BecomeBerserk,
    HeatFullTaunt,
    UltiTauntExecuted,
    KillOrderStarted,
    KillOrderEnded,
    MultikillCompleted,
    EnviromentKill,
    KilledByEnvironment,
    Suicide,
    DeathOfAlly,
    Death_Champion,
    EnemyDeath,
    EnemyAfterDeath,
    DIED_GLORIOUS,
    RAGDOLL_REMOVED
}

public class ActorEventsArgs : IEventHubArgument<ActorEvents>
{
    public ActorEventsArgs(ActorEvents e)
    {
        Event = e;
    }

    /// <summary>
    /// Use this constructor when the event involves a second actor. The one-argument form leaves
    /// OtherActor null.
    /// </summary>
    public ActorEventsArgs(ActorEvents e, IActorBrain otherActor)
    {
        Event = e;
        OtherActor = otherActor;
    }

    public ActorEvents Event { get; protected set; }

    public IActorBrain OtherActor { get; protected set; }
}

public struct ActorEventsComparer : IEqualityComparer<ActorEvents>
{
    public bool Equals(ActorEvents x, ActorEvents y)
    {
        return x == y;
    }

    public int GetHashCode(ActorEvents obj)
    {
        // The hash is the enum's underlying value. For example, Action1 hashes to 0 and Action3 to
        // 2.
        return (int)obj;
    }
}
