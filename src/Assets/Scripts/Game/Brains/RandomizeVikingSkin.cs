using Spine.Unity;
using UnityEngine;

/// <summary>Gives a viking a random viking of the clan: its definition and its skin.</summary>
public class RandomizeVikingSkin : MonoBehaviour
{
    public SkeletonAnimation SpineSkeletonAnimation;
    public VikingDefinition VikingDefinition;

    private void Start()
    {
        if (VikingDefinition == null || string.IsNullOrEmpty(VikingDefinition.Name))
        {
            VikingDefinition = GameGod.I.GetRandomViking();
        }

        if (VikingDefinition != null && SpineSkeletonAnimation != null && !string.IsNullOrEmpty(VikingDefinition.SkinName))
        {
            SpineSkeletonAnimation.Skeleton.SetSkin(VikingDefinition.SkinName);
        }
    }
}
