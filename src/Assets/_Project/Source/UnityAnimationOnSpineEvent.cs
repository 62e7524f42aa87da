/*
 * Plays the Animator state AnimatorBlockToPlay whenever the SkeletonAnimation fires a Spine event
 * named EventName. The handler is attached in Start and detached in OnDestroy if the skeleton's
 * state still exists.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class UnityAnimationOnSpineEvent : MonoBehaviour 
{
    public SkeletonAnimation Skeleton;
    public string EventName;

    public Animator Animator;
    public string AnimatorBlockToPlay;

    void Start ()
    {
        Skeleton.state.Event += State_Event;
    }

    void State_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name == EventName)
        {
            Animator.Play(AnimatorBlockToPlay);
        }
    }

    void OnDestroy()
    {
        if (Skeleton == null) return;

        if (Skeleton.state == null) return;

        Skeleton.state.Event -= State_Event;
    }
}
