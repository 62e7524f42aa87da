using UnityEngine;

public class GlobalSoulEventsHub : VikingSoul
{
    public static GlobalSoulEventsHub I { get; protected set; }

    EventHub<VikingSoul, SoulEventArgs, SoulEvents> _globalHub = new EventHub<VikingSoul, SoulEventArgs, SoulEvents>();

    public override EventHub<VikingSoul, SoulEventArgs, SoulEvents> EventHub
    {
        get
        {
            return _globalHub;
        }
    }

    public void Subscribe(VikingSoul actor)
    {
        // Each call adds the relay handler to the soul's hub. Unlike the actor hub, nothing is
        // removed first.
        actor.EventHub.Add(_handler);
    }

    void _handler(VikingSoul sender, SoulEventArgs args)
    {
        // Every event a subscribed soul raises is invoked again on the global hub with the same
        // sender and arguments.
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

    protected override void OnEnable()
    {
        //This is a dummy actor. Nothing needed here.
    }

    protected override void Start()
    {
        //This is a dummy actor. Nothing needed here.
    }

    protected override void OnDestroy()
    {
        // The base teardown runs before the singleton is released and the hub cleared.
        base.OnDestroy();
        if (I == this)
        {
            I = null;
        }
        _globalHub.Clear();
    }
}
