using UnityEngine;

/// <summary>
/// Scene singleton forwarding every subscribed actor's events through one shared hub; its actor
/// lifecycle does nothing.
/// </summary>
public class GlobalActorEventsHub : ActorBrain
{
    public static GlobalActorEventsHub I { get; protected set; }

    EventHub<ActorBrain, ActorEventsArgs, ActorEvents> _globalHub = new EventHub<ActorBrain, ActorEventsArgs, ActorEvents>(new ActorEventsComparer());

    public override EventHub<ActorBrain, ActorEventsArgs, ActorEvents> EventHub
    {
        get
        {
            return _globalHub;
        }
    }

    public void Subscribe(ActorBrain actor)
    {
        // Remove before Add so an actor that subscribes again keeps one handler.
        actor.EventHub.Remove(_handler);
        actor.EventHub.Add(_handler);
    }

    void _handler(ActorBrain sender, ActorEventsArgs args)
    {
        _globalHub.Invoke(sender, args);
    }
    protected override void ResetStatsAndBalance()
    {
        //This is a dummy actor, nothing needed here
    }

    protected override void Awake()
    {
        if (I != null)
        {
            Debug.LogError("More than one instance of GlobalActorEventsHub in the scene");
            return;
        }

        GlobalEventHubResolver.I.RegisterEventHub(this);
        I = this;
    }

    protected override void Start()
    {
        //This is a dummy actor. Nothing needed here.
    }

    protected override void OnDisable()
    {
        //This is a dummy actor. Nothing needed here
    }

    protected override void Update()
    {
        //This is a dummy actor. Nothing needed here
    }

    public override void ResetActor()
    {
        //This is a dummy actor. Nothing needed here
    }

    protected override void OnDestroy()
    {
        // Only the registered instance clears I, so destroying a duplicate leaves it in place.
        if (I == this)
        {
            I = null;
        }
        _globalHub.Clear();

        ActorEventsHub.Clear();

    }
}
