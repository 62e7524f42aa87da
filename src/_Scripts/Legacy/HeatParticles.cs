/*
 * Maps a single intensity value onto the emission rates of up to three particle systems.
 * HeatParticles registers itself with the nearest parent PossessableActorBrain. When SetIntensity
 * receives a new value, it forwards that value to each ParticleSystemDefinition. Each definition
 * shapes the value with its own S, A, B, C and Threshold parameters, maps the result through its
 * Emission range, and then sets the rate or switches emission off.
 */
using System;
using UnityEngine;

[Serializable]
public class ParticleSystemDefinition {

    public ParticleSystem System;
    public Range Emission;
    public float A;
    public float C;
    public float Threshold = 0.3f;
    public float B = 2;
    public float S = 1;
    public float Duration = 0.2f;

    public void SetIntensity(float intensity)
    {
        if (System == null)
        {
            return;
        }
        // S and A are applied here for the threshold test and again inside Pow below; e.g. with S
        // 1, A 0, B 2, C 0, an input of 0.5 passes the 0.3 threshold and becomes 0.25, while 0.2
        // becomes 0.
        intensity = S * intensity + A;
        if (intensity < Threshold)
        {
            intensity = 0;
        }
        else
        {
            intensity = Mathf.Clamp01(Mathf.Pow(S*intensity + A, B) + C);
        }
        // The 0–1 shaped value is mapped through Emission; a non-positive rate disables emission
        // instead of setting a zero rate.
        var emission = Emission.Lerp(intensity);
        if (emission > 0)
        {
            // The emission module accessor returns a struct that forwards to the system, so
            // editing this local copy still changes the particle system.
            var b = System.emission;
            b.enabled = true;
            b.rateOverTime = new ParticleSystem.MinMaxCurve(emission);
        }
        else
        {
            var b = System.emission;
            b.enabled = false;
        }
    }
}

// Modifies the particle emission based on an intensity value.
public class HeatParticles : MonoBehaviour {

    [Tooltip("(S * heat + A)^B + C, clamped to 0-1")]
    public ParticleSystemDefinition angryParticles;
    [Tooltip("(S * heat + A)^B + C, clamped to 0-1")]
    public ParticleSystemDefinition angryParticles2;
    [Tooltip("(S * heat + A)^B + C, clamped to 0-1")]
    public ParticleSystemDefinition cursesParticles;

    float Intensity;
    
    void Start()
    {
        // Registers with the nearest PossessableActorBrain above this object and flags that actor
        // as having heat particles.
        var actor = GetComponentInParent<PossessableActorBrain>();
        actor.HeatParticles = this;
        actor.HasHeatParticles = true;
    }

    /// <summary>
    /// Sets the intensity of the anger particles
    /// </summary>
    /// <param name="intensity">between 0-1</param>
    public void SetIntensity(float intensity)
    {
        // Skips unchanged values; because Intensity starts at 0, a first call with 0 leaves all
        // three systems as authored.
        if (Mathf.Approximately(Intensity, intensity))
        { 
            return;
        }
        Intensity = intensity;
        angryParticles.SetIntensity(intensity);
        angryParticles2.SetIntensity(intensity);
        cursesParticles.SetIntensity(intensity);
    }
}
