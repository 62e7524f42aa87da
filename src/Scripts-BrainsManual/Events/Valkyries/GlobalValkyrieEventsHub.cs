using UnityEngine;

public class GlobalValkyrieEventsHub : Valkyrie
{
    public static GlobalValkyrieEventsHub I { get; protected set; }

    EventHub<Valkyrie, EventHubArgument<ValkyrieEvents>, ValkyrieEvents> _globalHub =
        new EventHub<Valkyrie, EventHubArgument<ValkyrieEvents>, ValkyrieEvents>();

    public override EventHub<Valkyrie, EventHubArgument<ValkyrieEvents>, ValkyrieEvents> EventHub
    {
        get
        {
            return _globalHub;
        }
    }

    public void Subscribe(Valkyrie actor)
    {
        // Each call adds another relay handler. No earlier one is removed first.
        actor.EventHub.Add(_handler);
    }

    void _handler(Valkyrie sender, EventHubArgument<ValkyrieEvents> args)
    {
        // The original sender and arguments are passed on unchanged to listeners on the global
        // hub.
        _globalHub.Invoke(sender, args);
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
        //This is a dummy actor. Nothing needed here
    }

    protected override void Update()
    {
        //This is a dummy actor. Nothing needed here
    }

    protected void OnDestroy()
    {
        if (I == this)
        {
            I = null;
        }
        _globalHub.Clear();
        // The inherited hub is cleared as well, dropping any handlers still attached to this
        // actor's own events.
        _eventsHub.Clear();
    }
}
