/*
 * Starts and stops a particle system, children included, when the Spine skeleton fires the
 * configured start or stop event. The skeleton comes from the inspector or the parent actor.
 * Without one, Start logs the hierarchy and subscribes nothing.
 */
using UnityEngine;
using Spine;

public class ParticleStartStopOnSpineEvent : MonoBehaviour
{
    public SkeletonAnimation Skeleton;
    public ParticleSystem ParticleSystem;
    public string StartEvent;
    public string StopEvent;

    // Use this for initialization
    void Start()
    {
        if (Skeleton == null)
        {
            var actor = GetComponentInParent<ActorBrain>();
            if(actor != null)
            {
                Skeleton = actor.SpineSkeletonAnimation;
            }
        }

        if (Skeleton == null)
        {
            var hierarchy = transform.GetHierarchyForDebug();
            Debug.LogErrorFormat("ParticleStartStopOnSpineEvent.Start: Skeleton is null. Hierarchy: {0}", hierarchy);
            return;
        }
        Skeleton.state.Event += State_Event;
    }

    private void State_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // The start name is checked first, so if both names are equal the event only ever plays
        // the system.
        if (e.Data.Name == StartEvent)
        {
            ParticleSystem.Play(true);
        }
        else if(e.Data.Name == StopEvent)
        {
            ParticleSystem.Stop(true);
        }
    }

    private void OnDestroy()
    {
        if(Skeleton == null) { return; }
        if (Skeleton.state == null) { return; }

        Skeleton.state.Event -= State_Event;
    }
}
