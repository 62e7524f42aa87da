/*
 * Asset describing one berserk event: effects for players and for enemies, a death's-door flag and
 * an introduction.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewEffectsEventData")]
public class EffectsEventData : ScriptableObject
{
    public EffectDefinitionObject[] PlayersEffects;
    public EffectDefinitionObject[] EnemiesEffects;
    public bool UseDeathsDoor;

    public IntroductionData Intro;
}
