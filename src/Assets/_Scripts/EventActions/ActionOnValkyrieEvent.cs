/*
 * Runs every configured action in the same frame when the subscribed Valkyrie event fires. Each
 * action gets the Valkyrie's player's actor and the Valkyrie's game object as arguments.
 */
using UnityEngine;

/// <summary>
/// Invokes all of its actions in the same frame.
/// </summary>
public class ActionOnValkyrieEvent : ActionOnEvent<Valkyrie, EventHubArgument<ValkyrieEvents>, ValkyrieEvents>
{
    protected override void OnEvent(Valkyrie actor, EventHubArgument<ValkyrieEvents> eargs)
    {
        for (int i = 0; i < Actions.Count; i++)
        {
            EventAction action = Actions[i];
            // A null entry is logged and skipped so the remaining actions still run.
            if (action == null)
            {
                Debug.LogErrorFormat("Action is null in ActionOnActorEvent: {0}.", gameObject.name);
                continue;
            }
            GameObject obj2 = actor != null ? actor.gameObject : null;
            action.Invoke(new EventActionArgs() { Actor = actor.Player.Actor, Object = obj2 });
        }
    }

    protected override bool EventsEqual(ValkyrieEvents a, ValkyrieEvents b)
    {
        return a == b;
    }
}
