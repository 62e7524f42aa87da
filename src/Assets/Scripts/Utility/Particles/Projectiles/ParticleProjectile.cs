/*
 * Projectile tied to a particle. While moving, each fixed update copies the stored particle's
 * position onto the transform. SetParticle also takes the particle's remaining lifetime.
 * UpdateParticle refreshes the particle and reports whether destruction was requested.
 */
using UnityEngine;

public class ParticleProjectile : pociskBrain {

    
    public ParticleSystem.Particle Particle { get; set; }
    
   
    Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion angle)
	{
	    return angle * (point - pivot) + pivot;
	}

    public bool UpdateParticle(ParticleSystem.Particle p)
    {
        Particle = p;
        return _destroyRequested;
    }

    internal void SetParticle(ParticleSystem.Particle p)
    {
        Particle = p;
        _lifeTimeCoundDown = p.remainingLifetime;
    }

    protected override void FixedUpdate()
	{
		if (!moving)
		{
			return;
		}
		Transform.position = Particle.position;
	}

    public override void Shoot(Vector3 v,float strength)
    {
        base.Shoot(v, strength);

    }
};
