/*
 * Gate in front of OnEvent: an event passes only if it equals the configured Event and, when a
 * Filter is set, the filter matches the sender and args.
 */
using System.Collections.Generic;

public abstract partial class EventHubCondition<T1, T2, T3>
{
    public void OnEventFilter(T1 sender, T2 args)
    {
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

    protected virtual bool EventsEqual(T3 a, T3 b)
    {
        return EqualityComparer<T3>.Default.Equals(a, b);
    }
}
