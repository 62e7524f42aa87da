using System;

/// <summary>Extra effects carried by an attack; each fires when its own trigger type is met.</summary>
[Serializable]
public class AdditionalEffects
{
    public EffectDefinitionObject[] Effects = new EffectDefinitionObject[0];
}
