/*
 * An asset listing effect assets, created from the asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewEffectCollection")]
public class EffectDefinitionCollection : ScriptableObject
{
    public List<EffectDefinitionObject> Effects = new List<EffectDefinitionObject>();
}
