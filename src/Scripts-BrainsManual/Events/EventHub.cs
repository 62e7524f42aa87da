/*
 * EventHub is a two-argument GenericEvent (sender, argument) that also stores a comparer for the
 * event type. OnEventHandler subclasses find a hub in Start and register OnEventFilter. On each
 * raise, that filter checks the event, then an optional EventFilters component, and only then
 * calls OnEvent. GlobalEventHubResolver is a scene-wide lookup of hubs keyed by type.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>An object's typed event bus: handlers get the sender and the event's argument.</summary>
public class EventHub<T1, T2, T3> : GenericEvent<T1, T2>
{
    public IEqualityComparer<T3> Comparer { get; private set; }

    /// <summary>
    /// The parameterless constructor uses EqualityComparer&lt;T3&gt;.Default.
    /// </summary>
    public EventHub()
        : this(EqualityComparer<T3>.Default)
    {
    }

    public EventHub(IEqualityComparer<T3> comparer)
    {
        Comparer = comparer;
    }
}

public interface IHaveEventHub<T1, T2, T3>
{
    EventHub<T1, T2, T3> EventHub { get; }
}

/// <summary>
/// Every argument carries the event value and an optional second actor, which is null when not
/// given.
/// </summary>
public interface IEventHubArgument<T>
{
    T Event { get; }

    IActorBrain OtherActor { get; }
}

public class EventHubArgument<T> : IEventHubArgument<T>
{
    public EventHubArgument(T e)
    {
        Event = e;
    }

    public EventHubArgument(T e, IActorBrain otherActor)
    {
        Event = e;
        OtherActor = otherActor;
    }

    public T Event { get; protected set; }

    public IActorBrain OtherActor { get; protected set; }
}

/// <summary>Decides whether an event from a sender should reach a handler.</summary>
public abstract class EventFilters<T1, T2, T3> : MonoBehaviour
{
    /// <summary>
    /// Returning false drops the event before OnEvent. A handler picks up the EventFilters
    /// component on its own object in Start unless Filter is already set.
    /// </summary>
    public abstract bool IsMatch(T1 sender, T2 args);
}

public interface IOnEventHandler<T1, T2, T3>
{
    EventFilters<T1, T2, T3> Filter { get; set; }

    void OnEventFilter(T1 sender, T2 args);
}

/// <summary>
/// Listens to the hub of its actor (set, found in the parents, or the global one) and handles the chosen event.
/// </summary>
public abstract class OnEventHandler<T1, T2, T3> : MonoBehaviour, IOnEventHandler<T1, T2, T3>
    where T1 : MonoBehaviour, IHaveEventHub<T1, T2, T3>
    where T2 : IEventHubArgument<T3>
{
    [SerializeField]
    protected T1 _actor;

    public bool ListenToAllActors;
    public T3 Event;

    public EventFilters<T1, T2, T3> Filter { get; set; }

    protected virtual void Start()
    {
        if (Filter == null)
        {
            Filter = GetComponent<EventFilters<T1, T2, T3>>();
        }

        if (_actor == null)
        {
            _actor = ListenToAllActors ? GlobalEventHubResolver.I.GetEventHub<T1>() : GetComponentInParent<T1>();
        }

        if (_actor == null)
        {
            Debug.LogErrorFormat("{0}: no {1} to listen to", name, typeof(T1).Name);
            return;
        }

        // Removing before adding keeps a repeated Start from registering the handler twice.
        _actor.EventHub.Remove(OnEventFilter);
        _actor.EventHub.Add(OnEventFilter);
    }

    public void OnEventFilter(T1 sender, T2 args)
    {
        // The event kind is checked first, so the filter only ever sees events of the configured
        // kind.
        if (!EventsEqual(args.Event, Event))
        {
            return;
        }

        if (Filter != null && !Filter.IsMatch(sender, args))
        {
            return;
        }

        OnEvent(sender, args);
    }

    protected abstract void OnEvent(T1 actor, T2 args);

    /// <summary>
    /// Subclasses override this, for example to accept StopEvent as well.
    /// </summary>
    protected virtual bool EventsEqual(T3 a, T3 b)
    {
        return EqualityComparer<T3>.Default.Equals(a, b);
    }

    /// <summary>
    /// Unsubscribes so that a hub outliving this handler no longer calls it.
    /// </summary>
    public void OnDestroy()
    {
        if (_actor != null)
        {
            _actor.EventHub.Remove(OnEventFilter);
        }
    }
}

/// <summary>Finds the global hubs (all actors, all valkyries, all souls, ...) by the type of their sender.</summary>
public class GlobalEventHubResolver : MonoBehaviour
{
    public static GlobalEventHubResolver I { get; private set; }

    private readonly Dictionary<System.Type, MonoBehaviour> _hubs = new Dictionary<System.Type, MonoBehaviour>();

    protected void Awake()
    {
        I = this;
    }

    protected void OnDestroy()
    {
        if (I == this)
        {
            I = null;
        }
    }

    public void RegisterEventHub<T>(T hub) where T : MonoBehaviour
    {
        // Registers the hub under its own type and each base type, stopping before MonoBehaviour.
        // A later hub sharing a type overwrites that entry. For example, a hub whose type derives
        // from ActorBrain is found by GetEventHub<ActorBrain>().
        for (var type = hub.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
        {
            _hubs[type] = hub;
        }
    }

    public T GetEventHub<T>() where T : MonoBehaviour
    {
        MonoBehaviour hub;
        // Returns null when nothing was registered under exactly typeof(T).
        return _hubs.TryGetValue(typeof(T), out hub) ? (T)hub : null;
    }
}
