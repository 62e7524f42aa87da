/*
 * A list-based multicast event. Handlers are kept either persistently or for one run. Raise calls
 * snapshots of both lists, persistent handlers first. The typed Invoke methods wrap Raise for
 * zero, one or two arguments.
 */
using System;
using System.Collections.Generic;

/// <summary>A multicast event: handlers added with AddOneTime are removed once they have run.</summary>
public class GenericEventBase<THandler> where THandler : class
{
    protected readonly List<THandler> _handlers = new List<THandler>();
    protected readonly List<THandler> _oneTimeHandlers = new List<THandler>();

    public void Add(THandler handler)
    {
        _handlers.Add(handler);
    }

    public void AddOneTime(THandler handler)
    {
        _oneTimeHandlers.Add(handler);
    }

    /// <summary>
    /// Removes only the first occurrence from each list, so a handler added twice stays registered
    /// once.
    /// </summary>
    public void Remove(THandler handler)
    {
        _handlers.Remove(handler);
        _oneTimeHandlers.Remove(handler);
    }

    public void Clear()
    {
        _handlers.Clear();
        _oneTimeHandlers.Clear();
    }

    public int Count
    {
        get { return _handlers.Count + _oneTimeHandlers.Count; }
    }

    public int SubscribersCount
    {
        get { return Count; }
    }

    protected void Raise(Action<THandler> call)
    {
        // Snapshots let handlers add or remove handlers during a raise; such changes take effect
        // from the next raise. The one-time list is cleared before any call, so a one-time handler
        // added during a raise waits for the next one.
        var handlers = _handlers.ToArray();
        var oneTime = _oneTimeHandlers.ToArray();
        _oneTimeHandlers.Clear();

        for (int i = 0; i < handlers.Length; i++)
        {
            call(handlers[i]);
        }

        for (int i = 0; i < oneTime.Length; i++)
        {
            call(oneTime[i]);
        }
    }
}

public class GenericEvent : GenericEventBase<Action>
{
    public void Invoke()
    {
        Raise(h => h());
    }
}

public class GenericEvent<T> : GenericEventBase<Action<T>>
{
    public void Invoke(T arg)
    {
        Raise(h => h(arg));
    }
}

public class GenericEvent<T1, T2> : GenericEventBase<Action<T1, T2>>
{
    public void Invoke(T1 arg1, T2 arg2)
    {
        Raise(h => h(arg1, arg2));
    }
}
