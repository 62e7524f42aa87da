/*
 * Serializable bundle of a sprite renderer, skeleton animation and particle systems.
 */
using UnityEngine;

[System.Serializable]
public class ValkyrieColoring
{
    public SpriteRenderer PlayerColorIndicator;

    public SkeletonAnimation SkeletonAnimation;

    public ParticleSystem[] ParticleSystems;
}
