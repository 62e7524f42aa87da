/*
 * Runs a configurable list of actions when every listed condition holds, then ends through the
 * timed teardown. An empty condition list always passes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GenericEffect : EffectBehaviour
{
    public List<GenericEffectCondition> Conditions = new List<GenericEffectCondition>();
    public List<EventAction> Actions = new List<EventAction>();

    public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
    {
        // Conditions are checked before base.Play, so a failed check pools the effect without
        // positioning it, activating it or raising Played.
        if (!AreConditionsMet(actor, target, effect))
        {
            this.ReturnToPool();
            return;
        }
        base.Play(actor, target, effect, targetPosition, args);
        Act(actor, target, effect);

        StartCoroutine(DelayedDestroy());
    }

    private bool AreConditionsMet(ActorBrain actor, ActorBrain target, EffectDefinition effect)
    {
        for (int i = 0; i < Conditions.Count; i++)
        {
            if (!Conditions[i].IsConditionMet(actor, target, effect))
            {
                return false;
            }
        }

        return true;
    }

    private void Act(ActorBrain actor, ActorBrain target, EffectDefinition effect)
    {
        // Object is the actor's GameObject, so this path needs a non-null actor. Actions run in
        // list order.
        var eventArgs = new EventActionArgs()
        {
            Actor = actor,
            Target = target,
            Object = actor.gameObject,
        };

        for (int i = 0; i < Actions.Count; i++)
        {
            var ac = Actions[i];
            ac.Invoke(eventArgs);
        }
    }
}
