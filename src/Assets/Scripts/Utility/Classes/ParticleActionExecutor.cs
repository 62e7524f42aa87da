/*
 * Makes actors perform an action when particles come near them. Each frame it copies the live
 * particles into a reusable buffer. For each particle it asks the camera script for the closest
 * listed actor within ParticleRadius and tells that actor to act with the configured button and
 * flags. With ConsumeParticle, each particle is marked in its Custom1 data after it triggers, so
 * it triggers only once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleActionExecutor : MonoBehaviour
{
    public ParticleSystem ParticleSystem;
    public List<ActorBrain> Actors;
    public List<NestedPrefabActor> NestedActors;
	
    public ActionButton ActionButton;
    public bool CanCombo;
    public bool CanGhost;
    public float ParticleRadius = 5f;
    public bool ConsumeParticle = true;

    ParticleSystem.Particle[] particles = new ParticleSystem.Particle[32];
    List<Vector4> customData = new List<Vector4>();

    void Start () 
	{
        if (NestedActors != null)
        {
            for (int i = 0; i < NestedActors.Count; i++)
            {
                // Items of the nested actors are appended to Actors once, so Actors must already
                // be a list.
                Actors.Add(NestedActors[i].Item);
            }
        }
	}

	void Update ()
	{
		int currentNumberOfParticlesInSystem = ParticleSystem.particleCount;

        // The buffer grows by doubling. Example: 32 slots and 70 particles gives 64, then 128,
        // because 70 ≥ 64.
        if (currentNumberOfParticlesInSystem > particles.Length)
        {
            int newSize = particles.Length * 2;
            while (currentNumberOfParticlesInSystem >= newSize)
            {
                newSize *= 2;
            }

            particles = new ParticleSystem.Particle[newSize];
        }

        // Logs an error when particles times actors exceeds 256, for example 50 × 6 = 300. The
        // frame still runs.
        if (currentNumberOfParticlesInSystem * Actors.Count > 256)
        {
            Debug.LogError("Trochę za dużo tego, Tomek. Liczba żywych particli w systemie na raz * liczba aktorów jest > 256.");
        }

        var result = ParticleSystem.GetParticles(particles);

        if (result > 0)
        {
            if (ConsumeParticle)
            {
                // Custom1 is read once per frame. An x of 0 means unspent, and it is set to 1
                // after a successful action. It is written back below so the particle stays spent
                // in later frames.
                ParticleSystem.GetCustomParticleData(customData, ParticleSystemCustomData.Custom1);
            }
            
            for (int i = 0; i < result; i++)
            {
                if (ConsumeParticle)
                {
                    int state = Mathf.RoundToInt(customData[i].x);
                    if (state == 0)
                    {
                        if (Execute(particles[i]))
                        {
                            customData[i] = new Vector4(1f, 0f, 0f, 0f);
                        }
                    }
                }
                else
                {
                    Execute(particles[i]);
                }
            }

            if (ConsumeParticle)
            {
                ParticleSystem.SetCustomParticleData(customData, ParticleSystemCustomData.Custom1);
            }
        }
	}

    bool Execute(ParticleSystem.Particle p)
    {
        // Returns true only when an actor within ParticleRadius was found and told to act.
        var actorBrain = cameraScript.I.GetClosestActor(Actors, p.position, ParticleRadius);
        if(actorBrain != null)
        {
			actorBrain.Act(this.ActionButton, CanCombo, CanGhost, false);
			return true;
        }
		return false;
    }
}
