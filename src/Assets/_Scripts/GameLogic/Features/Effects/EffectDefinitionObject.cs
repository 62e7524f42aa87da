/*
 * Wraps one EffectDefinition as an asset that others can reference.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewEffect")]
public class EffectDefinitionObject : ScriptableObject
{
    public EffectDefinition Effect = new EffectDefinition();
}
