/*
 * Nested-prefab wrapper for a messagesBrain. After the base post-processing it copies the four
 * configured colours for background, shadow, outline and text onto the item.
 */
using UnityEngine;

using Fenlemex;
using Fenlemex.PlatformFramework;

public class NestedPrefabMessageBrain : GenericNestedPrefab<messagesBrain>
{
    public Color BackgroundColor;
    public Color ShadowColor;
    public Color OutlineColor;
    public Color TextColor;

    protected override void PostProcess(messagesBrain item)
    {
        base.PostProcess(item);

        item.SetBackgroundColor(BackgroundColor);
        item.SetShadowColor(ShadowColor);
        item.SetOutlineColor(OutlineColor);
        item.SetTextColor(TextColor);
    }
}
