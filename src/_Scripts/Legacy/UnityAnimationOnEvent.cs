/*
 * Plays a named Animator state in response to an event handled by OnEventHandler. The generic
 * class holds the Animator and state name, and the subclasses only bind the event source, argument
 * and event enum types for actors, rune boards, souls and valkyries.
 */
using UnityEngine;

public class UnityAnimationOnActorEvent : UnityAnimationOnEvent<ActorBrain, ActorEventsArgs, ActorEvents>
{
    protected override bool EventsEqual(ActorEvents a, ActorEvents b)
    {
        // Two ActorEvents match only when they are the same enum value.
        return a == b;
    }
}

public class UnityAnimationOnEvent<T1, T2, T3> : OnEventHandler<T1, T2, T3>
    where T1 : MonoBehaviour, IHaveEventHub<T1, T2, T3>
    where T2 : IEventHubArgument<T3>
{
    public Animator Animator;
    public string AnimatorBlockToPlay;
    protected override void OnEvent(T1 actor, T2 args)
    {
        // Playback is skipped while the Animator component or its object is inactive.
        if (!Animator.isActiveAndEnabled) { return; }
        Animator.Play(AnimatorBlockToPlay);
    }
}
/// <summary>
/// The remaining subclasses add no behaviour; each only fixes the generic arguments for one event
/// source.
/// </summary>
public class UnityAnimationOnRuneBoardEvent : UnityAnimationOnEvent<BoardManager, RuneBoardEventsArgs, RuneBoardEvents>
{
}
public class UnityAnimationOnSoulEvent : UnityAnimationOnEvent<VikingSoul, SoulEventArgs, SoulEvents >
{
}
public class UnityAnimationOnValkyrieEvent : UnityAnimationOnEvent<Valkyrie, EventHubArgument<ValkyrieEvents>, ValkyrieEvents>
{
}
