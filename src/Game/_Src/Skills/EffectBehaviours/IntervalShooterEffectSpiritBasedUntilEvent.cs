/*
 * Fires projectiles along a fixed Direction at a repeating interval until the caster raises
 * FinishEvent, after an initial Delay. Play subscribes to the caster's event hub and resets the
 * finish flag. The Ticking coroutine polls that flag each frame and schedules destruction once the
 * flag is set.
 */
using System.Collections;
using UnityEngine;

public class IntervalShooterEffectSpiritBasedUntilEvent : EffectBehaviour
{
	public FloatOptionalRange TickInterval;
	public FloatOptionalRange Delay;
	public pociskBrain Projectile;
	public ActorEvents FinishEvent;
	public Vector3 Direction;
	
	/// <summary>
	/// Set only by the event handler when FinishEvent arrives, and cleared on each Play.
	/// </summary>
	private bool _isFinished;

	/// <summary>
	/// Does not shoot while the actor is not moving, i.e. while the squared magnitude of its velocity is below 1.5.
	/// </summary>
	public bool ShootOnlyWhenActorIsMoving;

	/// <summary>
	/// Does not call base Play. It raises the Played event, stores the effect and actor, moves to
	/// the actor and activates itself directly.
	/// </summary>
	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		_hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.Played));

		_effect = effect;
		_actor = actor;

		transform.position = actor.Transform.position;

		actor.EventHub.Add(eventHubHandler);

		gameObject.SetActive(true);
		// Must be reset before Ticking starts, or a reused instance would stop at once.
		_isFinished = false;

		if (Projectile == null)
		{
			Debug.LogErrorFormat("ShooterEffect: {0}. Projectile is null.", gameObject.name);
			return;
		}

		StartCoroutine(Ticking());
	}

	private void eventHubHandler(ActorBrain sender, ActorEventsArgs args)
	{
		// Every other actor event is ignored.
		if (args.Event != FinishEvent)
		{
			return;
		}

		_isFinished = true;
	}

	IEnumerator Ticking()
	{
		float delay = (float)Delay;
		WaitForSeconds wait = WaitForSecondsPool.New(delay);
		yield return wait;
		WaitForSecondsPool.Store(wait, delay);

		float t = 0;
		float tickCounter = 0;
		float nextTick = (float)TickInterval;

		// The loop ends on the frame after FinishEvent, with no time limit of its own.
		while (!_isFinished)
		{
			float dt = Time.deltaTime;
			t += dt;
			tickCounter += dt;

			// A tick skipped by the movement check still uses up its interval, because the counter
			// is reduced here either way.
			if (tickCounter > nextTick)
			{
				Tick();

				nextTick = (float)TickInterval;
				tickCounter -= nextTick;
			}

			yield return null;
		}

		StartCoroutine(DelayedDestroy(0f));
	}

	void Tick()
	{
		if (ShootOnlyWhenActorIsMoving)
		{
			var velocity = _actor.Velocity;

			// For example, a velocity of (1,0,0) has a squared magnitude of 1 and is skipped,
			// while (1,1,0) has 2 and fires.
			if (velocity.sqrMagnitude < 1.5f)
			{
				return;
			}
		}

		// Damage is the effect value rounded up. The direction comes from the configured
		// Direction, not from the actor's facing.
		Shoot(_actor, Projectile, Direction, Mathf.CeilToInt(_effect.GetValue(_playerProfile, null)));

		_hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.Ticked));
	}

	void Shoot(ActorBrain actor, pociskBrain projectile, Vector3 direction, int atk)
	{
		var projectileB = projectile;

		GameObject projectileObject = null;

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

		// The spawn point is the actor's position plus the projectile's own StartingOffset.
		projectileObject.transform.position = actor.Transform.position + pociskB.StartingOffset;

		pociskB.Shoot(direction * pociskB.ammoSpeed, 1);
	}
}
