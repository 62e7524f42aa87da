using UnityEngine;

/// <summary>How a valkyrie looks in the join panel and in game: colour, skin and menu animations.</summary>
[CreateAssetMenu]
public class PlayerDefinitionScriptable : ScriptableObject
{
    public Color playerColor = Color.white;
    public PlayerColorType colorType;
    public string skinName;
    public SkeletonDataAsset skeletonDataAsset;
    public string menuIdleAnim = "idle";
    public string menuHighLightAnim = "highlight";
}
