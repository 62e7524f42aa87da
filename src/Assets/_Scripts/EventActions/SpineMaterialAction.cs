/*
 * Sets the Spine skeleton renderer's override material to the configured material when invoked.
 */
using Spine.Unity;
using UnityEngine;

public class SpineMaterialAction : EventAction
{
    public SkeletonAnimation skeleton;
    public Material materialToChange;

    protected override void Act(EventActionArgs args = null)
    {
		((SkeletonRenderer)skeleton).overrideMaterial = materialToChange;
    }
}
