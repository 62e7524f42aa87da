/*
 * Wraps an IEnumerator so whoever holds the controller can end it. Start drives the wrapped
 * routine one step at a time and yields each Current to Unity. StartCoroutineEx builds the
 * controller, runs Start on the given behaviour and hands back both the controller and the
 * coroutine.
 */
using System.Collections;
using UnityEngine;

public enum CoroutineState
{
    Ready,
    Running,
    Paused,
    Finished
}

/// <summary>A coroutine that can be stopped from outside without knowing who started it.</summary>
public class CoroutineController
{
    private readonly IEnumerator _routine;

    public CoroutineState state { get; private set; }

    public Coroutine coroutine { get; internal set; }

    public CoroutineController(IEnumerator routine)
    {
        _routine = routine;
        state = CoroutineState.Ready;
    }

    public IEnumerator Start()
    {
        state = CoroutineState.Running;
        // State is checked before MoveNext, so after Stop the wrapped routine is never advanced
        // again.
        while (state != CoroutineState.Finished && _routine.MoveNext())
        {
            yield return _routine.Current;
        }
        state = CoroutineState.Finished;
    }

    public void Stop()
    {
        state = CoroutineState.Finished;
    }
}

public static class CoroutineControllerExtensions
{
    public static Coroutine StartCoroutineEx(this MonoBehaviour behaviour, IEnumerator routine, ref CoroutineController controller)
    {
        controller = new CoroutineController(routine);
        controller.coroutine = behaviour.StartCoroutine(controller.Start());
        return controller.coroutine;
    }
}
