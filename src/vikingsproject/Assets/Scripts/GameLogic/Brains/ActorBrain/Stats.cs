using System.Collections.Generic;

/// <summary>An actor's stat block: what it is and the state it is in.</summary>
[System.Serializable]
public class Stats
{
    public CreatureType CreatureType = CreatureType.Human;
    public CreatureSubtype CreatureSubtype;
    public CreatureSize CreatureSize = CreatureSize.Medium;
    public GroundedMode GroundedMode = GroundedMode.Grounded;

    [UnityEngine.SerializeField]
    private WalkState _walkState = WalkState.Idle;
    [UnityEngine.SerializeField]
    private WalkMode _walkMode = WalkMode.Run;
    [UnityEngine.SerializeField]
    private ActorState _actorState = ActorState.None;

    public virtual WalkState WalkState
    {
        get { return _walkState; }
        set { _walkState = value; }
    }

    public virtual WalkMode WalkMode
    {
        get { return _walkMode; }
        set { _walkMode = value; }
    }

    public virtual ActorState ActorState
    {
        get { return _actorState; }
        set { _actorState = value; }
    }
}

/// <summary>The runtime copy of an actor's stats, changed by effects and states; reports state changes. Its walk state and
/// walk mode are the base stats' own (the locomotion and the WalkModeMachine set them there).</summary>
public class AffectedStats : Stats
{
    public GenericEvent<Stats, ActorState> ActorStateChanged = new GenericEvent<Stats, ActorState>();
    private Stats _source;

    public override WalkState WalkState
    {
        get { return _source != null ? _source.WalkState : base.WalkState; }
        set { if (_source != null) _source.WalkState = value; else base.WalkState = value; }
    }

    public override WalkMode WalkMode
    {
        get { return _source != null ? _source.WalkMode : base.WalkMode; }
        set { if (_source != null) _source.WalkMode = value; else base.WalkMode = value; }
    }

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
        _source = stats;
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
