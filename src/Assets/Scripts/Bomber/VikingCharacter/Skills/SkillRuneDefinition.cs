/*
 * Asset data for one skill rune: the Name used for lookup, display texts, its effect and two
 * sprites.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewSkillRuneDefinition")]
public class SkillRuneDefinition : ScriptableObject
{
    public string Name;
    public string DisplayName;
    public string Description;
    public EffectDefinition Effect = new EffectDefinition();
    public Sprite Image;
    public Sprite RuneIcon;
}
