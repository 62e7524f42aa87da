using System.Collections;
using UnityEngine;

public enum CoroutineState
{
    Ready,
    Running,
    Paused,
    Finished
}

/// <summary>A coroutine that can be paused, resumed and stopped from outside (started with StartCoroutineEx).</summary>
public class CoroutineController
{
    private readonly IEnumerator _routine;

    public CoroutineState state;

    public Coroutine Coroutine { get; private set; }

    public CoroutineController(IEnumerator routine)
    {
        _routine = routine;
        state = CoroutineState.Ready;
    }

    public void StartCoroutine(MonoBehaviour owner)
    {
        state = CoroutineState.Running;
        Coroutine = owner.StartCoroutine(Run());
    }

    private IEnumerator Run()
    {
        while (state != CoroutineState.Finished)
        {
            if (state == CoroutineState.Paused)
            {
                yield return null;
                continue;
            }
            if (!_routine.MoveNext())
            {
                state = CoroutineState.Finished;
                yield break;
            }
            yield return _routine.Current;
        }
    }

    public void Stop()
    {
        state = CoroutineState.Finished;
    }

    public void Pause()
    {
        if (state == CoroutineState.Running)
        {
            state = CoroutineState.Paused;
        }
    }

    public void Resume()
    {
        if (state == CoroutineState.Paused)
        {
            state = CoroutineState.Running;
        }
    }
}
