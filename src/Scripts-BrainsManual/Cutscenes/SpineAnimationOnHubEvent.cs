/*
 * Sets a Spine animation when the configured hub event arrives. If no skeleton is assigned, it
 * falls back to the nearest SkeletonAnimation found in the parents.
 */
using Spine.Unity;
using UnityEngine;

/// <summary>Plays a Spine animation when the event comes (the skeleton defaults to the one in the parents).</summary>
public class SpineAnimationOnEvent<T1, T2, T3> : OnEventHandler<T1, T2, T3>
    where T1 : MonoBehaviour, IHaveEventHub<T1, T2, T3>
    where T2 : IEventHubArgument<T3>
{
    public SkeletonAnimation Skeleton;

    [SpineAnimation("", "", dataField = "Skeleton")]
    public string AnimationName;
    public bool Loop;
    public int Track;

    protected override void Start()
    {
        base.Start();

        // The lookup runs once, in Start. GetComponentInParent also checks this object itself.
        if (Skeleton == null)
        {
            Skeleton = GetComponentInParent<SkeletonAnimation>();
        }
    }

    protected override void OnEvent(T1 actor, T2 args)
    {
        if (Skeleton == null)
        {
            Debug.LogErrorFormat("SpineAnimationOnEvent {0} has no Skeleton", gameObject.name);
            return;
        }

        // SetAnimation replaces whatever is playing on Track at once, while the other tracks keep
        // running.
        Skeleton.state.SetAnimation(Track, AnimationName, Loop);
    }
}
