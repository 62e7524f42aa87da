using System.Collections.Generic;
using UnityEngine;

/// <summary>A timed state of an actor (stopped, slowed, pushed, lost control).</summary>
public interface IEffectCounter
{
    bool IsInEffect { get; }
    float TimeLeft { get; }
}

/// <summary>A pooled timed modifier (a movement push, a stop, a slowdown): a value in effect until its time runs out.</summary>
public class EffectCounter<T> : IEffectCounter
{
    private static readonly Stack<EffectCounter<T>> _pool = new Stack<EffectCounter<T>>();

    public T Value;
    public float Duration;
    public float StartTime;
    private bool _returned;

    public static EffectCounter<T> Get(T value, float duration)
    {
        EffectCounter<T> counter = _pool.Count > 0 ? _pool.Pop() : new EffectCounter<T>();
        counter.Value = value;
        counter.Duration = duration;
        counter.StartTime = Time.time;
        counter._returned = false;
        return counter;
    }

    public bool IsInEffect => !_returned && TimeLeft > 0f;

    public float TimeLeft => _returned ? 0f : Mathf.Max(0f, StartTime + Duration - Time.time);

    public void Return()
    {
        if (_returned)
            return;
        _returned = true;
        _pool.Push(this);
    }
}
