/*
 * Sets the chosen Spine animation on the skeleton's given track, looping or not, replacing
 * whatever that track was playing.
 */
using Spine.Unity;
using UnityEngine;

/// <summary> Play animation on skeleton </summary>
public class SpineAnimationAction : EventAction
{
    public SkeletonAnimation skeleton;

    [SpineAnimation("", "", dataField = "skeleton")]
    public string animName;
    public bool loop;
    public int track;

    protected override void Act(EventActionArgs args = null)
    {
        skeleton.state.SetAnimation(track, animName, loop);
    }
}
