using UnityEngine;

/// <summary>
/// Like ShooterEffect, fires one projectile set to Atk damage, no crit and the actor as sender. Its
/// spawn point is shifted to a random spot on a horizontal circle around the effect position. The
/// circle's radius is Radius, plus the actor's radius when AddActorRadius is set. A missing
/// projectile logs an error and stops. Otherwise the effect starts DelayedDestroy with zero delay
/// after firing.
/// </summary>
public class ShooterEffectOnCircle : EffectBehaviour
{
	public pociskBrain Projectile;
	public int Atk;
	public bool AddActorRadius;
	public Vector3 Direction;
	public float Radius;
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

		//................CIRCLE RADIUS
		var r = Radius;
		
		if (AddActorRadius)
		{
			r += actor.Radius;
		}

		var randomAngle = Random.Range(0f, Mathf.PI * 2f);
		
		// Sine goes to X and cosine to Z, so the offset lies in the X-Z plane. For example, angle
		// 0 with r = 2.5 gives (0, 0, 2.5).
		var x = Mathf.Sin(randomAngle) * r;
		var y = Mathf.Cos(randomAngle) * r;
		
		
		ammo.transform.position = GetEffectPosition() + projectileBrain.StartingOffset + new Vector3(x, 0, y);
		
		projectileBrain.Shoot(direction * projectileBrain.ammoSpeed, 1);
	}
}
