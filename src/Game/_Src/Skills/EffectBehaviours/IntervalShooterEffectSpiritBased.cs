/*
 * Fires a projectile in the caster's facing direction at a repeating interval for the effect's
 * Duration, after an initial Delay. Play starts the Ticking coroutine. Each Tick computes damage
 * and calls Shoot, which takes the projectile from the pool or instantiates it, then sets its
 * damage, owner and position. Every shot raises a Ticked event on the effect hub.
 */
using System.Collections;
using UnityEngine;

public class IntervalShooterEffectSpiritBased : EffectBehaviour
{
	public FloatOptionalRange TickInterval;
	public FloatOptionalRange Delay;
	public pociskBrain Projectile;
	public bool UseActorDamage;

	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		base.Play(actor, target, effect, targetPosition, args);

		// With no projectile the coroutine never starts.
		if (Projectile == null)
		{
			Debug.LogErrorFormat("IntervalShooterEffectSpiritBased: {0}. Projectile is null.", gameObject.name);
			return;
		}
		
		StartCoroutine(Ticking());
	}

	IEnumerator Ticking()
	{
		// The casts draw a value from the optional ranges, so each tick can have a fresh interval.
		float delay = (float)Delay;
		WaitForSeconds wait = WaitForSecondsPool.New(delay);
		yield return wait;
		WaitForSecondsPool.Store(wait, delay);

		float t = 0;
		float tickCounter = 0;
		float nextTick = (float)TickInterval;

		// Duration is read once, so changing it mid-run does not shorten or extend the loop.
		float duration = Duration;

		while (t < duration)
		{
			float dt = Time.deltaTime;
			t += dt;
			tickCounter += dt;

			// At most one tick can happen per frame. The new interval is subtracted from the
			// carried-over time, so with a fixed 0.5 interval and a counter of 0.52, one tick
			// fires and 0.02 carries over.
			if (tickCounter > nextTick)
			{
				Tick();

				nextTick = (float)TickInterval;
				tickCounter -= nextTick;
			}

			yield return null;
		}

		StartCoroutine(DelayedDestroy(-Duration));
	}

	void Tick()
	{
		int dmg = 0;

		if (UseActorDamage)
		{
			bool isCrit = false;
			// The crit flag from GetAtk is discarded; projectiles are always fired as non-crit.
			dmg = _actor.GetAtk(out isCrit, null);
		}
		else
		{
			dmg = Mathf.CeilToInt(_effect.GetValue(_playerProfile, null));
		}

		// The facing vector is read at each tick, so turning changes where later shots go.
		Shoot(_actor, Projectile, _actor.FacingVector, dmg);

		_hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.Ticked));
	}

	void Shoot(ActorBrain actor, pociskBrain projectile, Vector3 direction, int atk)
	{
		var projectileB = projectile;

		GameObject projectileObject = null;

		// Pooled projectiles come from the object pool under their pool name. Others are fresh
		// copies of the prefab.
		if (projectileB.UsePooling)
		{
			projectileObject = GameObjectPool.I.GetObjectForType(projectileB.ObjectPoolName);
		}
		else
		{
			projectileObject = Instantiate(projectile.gameObject);
		}

		bool isCrit = false;

		var pociskB = projectileObject.GetComponent<pociskBrain>();
		pociskB.dmg = atk;
		pociskB.UseDmg = true;
		pociskB.isCrit = isCrit;
		pociskB.sender = actor.gameObject;
		pociskB.senderActor = actor;

		projectileObject.transform.position = actor.Transform.position + pociskB.StartingOffset;

		// The velocity is the direction scaled by the projectile's ammoSpeed, so a non-unit
		// direction also changes the speed.
		pociskB.Shoot(direction * pociskB.ammoSpeed, 1);
	}
}
