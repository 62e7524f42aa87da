/*
 * Tints every skeleton slot whose name contains one of the hair keywords, ignoring case, with a
 * single colour.
 */
using UnityEngine;

/// <summary>Colours the hair and beard slots of a viking's skeleton.</summary>
public static class VikingSkeletonUtils
{
    public static readonly string[] HairSlots = { "hair", "beard", "eyebrows", "moustache" };

    public static void SetHairColor(SkeletonAnimation animation, Color color)
    {
        // Nothing is coloured when the animation or its skeleton is missing.
        if (animation == null || animation.Skeleton == null)
        {
            return;
        }
        var slots = animation.Skeleton.Slots;
        for (int i = 0; i < slots.Count; i++)
        {
            var slot = slots.Items[i];
            // Lower-casing turns "Beard_Long" into "beard_long", which matches "beard"; the break
            // colours each slot only once.
            string name = slot.Data.Name.ToLowerInvariant();
            for (int j = 0; j < HairSlots.Length; j++)
            {
                if (name.Contains(HairSlots[j]))
                {
                    slot.SetColor(color);
                    break;
                }
            }
        }
    }
}
