/*
 * Fires a single projectile when played. A missing projectile logs an error and stops. Otherwise
 * Shoot takes the projectile from the pool, or instantiates a copy when pooling is off, and gives
 * it Atk as damage, no crit and the actor as sender. It places the projectile at the effect
 * position plus the projectile's own offset and launches it along Direction scaled by ammoSpeed.
 * The effect then starts DelayedDestroy with zero delay.
 */
using UnityEngine;

public class ShooterEffect : EffectBehaviour
{
	public pociskBrain Projectile;
	public int Atk;
	public Vector3 Direction;
	
	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		base.Play(actor, target, effect, targetPosition, args);

		if (Projectile == null)
		{
			Debug.LogErrorFormat("ShooterEffect: {0}. Projectile is null.", name);
			return;
		}
		
		Shoot(actor, Projectile, Direction);
		StartCoroutine(DelayedDestroy(0f));
	}

	private void Shoot(ActorBrain actor, pociskBrain projectile, Vector3 direction)
	{
		var p = projectile;
		
		GameObject ammo = null;

		if (p.UsePooling)
		{
			ammo = GameObjectPool.I.GetObjectForType(p.ObjectPoolName, false);
		}
		else
		{
			ammo = Instantiate(projectile.gameObject);
		}

		var projectileBrain = ammo.GetComponent<pociskBrain>();

		var isCrit = false;

		projectileBrain.dmg = Atk;

		projectileBrain.UseDmg = true;

		projectileBrain.isCrit = isCrit;

		projectileBrain.sender = actor.gameObject;
		projectileBrain.senderActor = actor;
		
		ammo.transform.position = GetEffectPosition() + projectileBrain.StartingOffset;
		
		projectileBrain.Shoot(direction * projectileBrain.ammoSpeed, 1);
	}
}
