using System.Collections.Generic;

/// <summary>An actor's stat block: what it is and the state it is in.</summary>
[System.Serializable]
public class Stats
{
    public CreatureType CreatureType = CreatureType.Enemy;
    public CreatureSubtype CreatureSubtype;
    public CreatureSize CreatureSize = CreatureSize.Medium;
    public WalkState WalkState = WalkState.Idle;
    public WalkMode WalkMode = WalkMode.Set;
    public GroundedMode GroundedMode = GroundedMode.Grounded;

    [UnityEngine.SerializeField]
    private ActorState _actorState = ActorState.None;

    public virtual ActorState ActorState
    {
        get { return _actorState; }
        set { _actorState = value; }
    }
}

/// <summary>The runtime copy of an actor's stats, changed by effects and states; reports state changes.</summary>
public class AffectedStats : Stats
{
    public GenericEvent<Stats, ActorState> ActorStateChanged = new GenericEvent<Stats, ActorState>();

    public override ActorState ActorState
    {
        get { return base.ActorState; }
        set
        {
            if (base.ActorState == value)
            {
                return;
            }
            base.ActorState = value;
            ActorStateChanged.Invoke(this, value);
        }
    }

    public void Init(Stats stats)
    {
        if (stats == null)
        {
            return;
        }
        CreatureType = stats.CreatureType;
        CreatureSubtype = stats.CreatureSubtype;
        CreatureSize = stats.CreatureSize;
        WalkState = stats.WalkState;
        WalkMode = stats.WalkMode;
        GroundedMode = stats.GroundedMode;
        base.ActorState = stats.ActorState;
    }
}

/// <summary>Equality of Stat keys without boxing.</summary>
public struct StatComparer : IEqualityComparer<Stat>
{
    public bool Equals(Stat x, Stat y)
    {
        return x == y;
    }

    public int GetHashCode(Stat obj)
    {
        return (int)obj;
    }
}
