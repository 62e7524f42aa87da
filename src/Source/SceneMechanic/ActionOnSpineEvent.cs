/*
 * Runs a configurable list of event actions whenever the Spine skeleton fires an event with the
 * chosen name. Start resolves the skeleton, falling back to the parent actor's, and subscribes to
 * its events. OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class ActionOnSpineEvent : MonoBehaviour
{
    public SkeletonAnimation Skeleton;
    public List<EventAction> Actions;
    public string EventName;
    private ActorBrain _actor;

    private void Start()
    {
        _actor = GetComponentInParent<ActorBrain>();

        // A skeleton assigned in the inspector takes priority, and the actor's skeleton is used
        // only when none was set.
        if (_actor != null && Skeleton == null)
        {
            Skeleton = _actor.SpineSkeletonAnimation;
        }

        if (Skeleton == null)
        {
            var hierarchy = transform.GetHierarchyForDebug();
            Debug.LogErrorFormat("ActionOnSpineEvent.Start: Skeleton is null. Hierarchy: {0}", hierarchy);
            // Without a skeleton nothing is subscribed, so no action will ever run.
            return;
        }

        Skeleton.state.Event += State_Event;
    }

    private void State_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name == EventName)
        {
            for (int i = 0; i < Actions.Count; i++)
            {
                var action = Actions[i];
                // Object and Actor are both null when no ActorBrain exists among the parents.
                GameObject actorObject = null;
                if (_actor != null)
                {
                    actorObject = _actor.gameObject;
                }
                action.Invoke(new EventActionArgs() { Object = actorObject, Actor = _actor });
            }
        }
    }

    private void OnDestroy()
    {
        if (Skeleton == null) { return; }
        if (Skeleton.state == null) { return; }

        Skeleton.state.Event -= State_Event;
        _actor = null;
    }
}
