/*
 * Clears the live particles of one optional particle system and of every system in an array,
 * including their children, without stopping emission.
 */
using UnityEngine;

public class ParticlesClearAction : EventAction
{
    public ParticleSystem ParticleSystem;

    public ParticleSystem[] ParticleSystems;

    protected override void Act(EventActionArgs args = null)
    {
        if (ParticleSystem != null)
        {
            ParticleSystem.Clear(true);
        }

        if (ParticleSystems != null)
        {
            for (int i = 0; i < ParticleSystems.Length; i++)
            {
                ParticleSystems[i].Clear(true);
            }
        }
    }
}
