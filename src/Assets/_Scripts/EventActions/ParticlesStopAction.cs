/*
 * Stops emission on one optional particle system and on every system in an array, including their
 * children. When Clear is set, it also removes the particles already alive instead of letting them
 * finish.
 */
using UnityEngine;

public class ParticlesStopAction : EventAction
{
    public ParticleSystem ParticleSystem;

    public ParticleSystem[] ParticleSystems;

    public bool Clear;

    protected override void Act(EventActionArgs args = null)
    {
        if (ParticleSystem != null)
        {
            ParticleSystem.Stop(true);
        }

        if (Clear && ParticleSystem != null)
        {
            ParticleSystem.Clear(true);
        }
        if (ParticleSystems != null)
        {
            for (int i = 0; i < ParticleSystems.Length; i++)
            {
                ParticleSystems[i].Stop(true);
                if (Clear)
                {
                    ParticleSystems[i].Clear(true);
                }
            }
        }
    }
}
