/*
 * Generic base for conditions that finish on an event from a component's event hub. At start it
 * uses the serialized component, or else the global resolver's one when ListenToAllActors is set,
 * or else the nearest one among its parents. It then subscribes its filter handler to that hub,
 * and OnDestroy unsubscribes it.
 */
using UnityEngine;

public abstract partial class EventHubCondition<T1, T2, T3> : ModuleCondition, IOnEventHandler<T1, T2, T3>
    where T1 : MonoBehaviour, IHaveEventHub<T1, T2, T3>
    where T2 : IEventHubArgument<T3>
{
    [SerializeField]
    protected T1 _actor;

    public EventFilters<T1, T2, T3> Filter { get; set; }

    public bool ListenToAllActors;
    public T3 Event;

    protected override void Start()
    {
        if (_actor == null)
        {
            if (ListenToAllActors)
            {
                _actor = GlobalEventHubResolver.I.GetEventHub<T1>();
            }
            else
            {
                _actor = GetComponentInParent<T1>();
            }
        }

        _actor.EventHub.Add(OnEventFilter);
    }

    protected virtual void OnEvent(T1 actor, T2 eargs)
    {
        // Events arriving after finishing are ignored.
        if (IsFinished)
            return;

        Finish();
    }

    protected virtual void OnDestroy()
    {
        if (_actor != null)
        {
            _actor.EventHub.Remove(OnEventFilter);
        }
    }

    public void Finish()
    {
        InvokeFinished();
    }
}
