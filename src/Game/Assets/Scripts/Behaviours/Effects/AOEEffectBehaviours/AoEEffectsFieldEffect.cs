/*
 * Runs a timed effect field as repeated sphere queries around the effect's position. Play starts
 * one ticking coroutine. After Delay, it advances a timer each frame until Duration has elapsed,
 * raises PreTick ahead of each tick and Ticked on each tick, and on every tick triggers the
 * configured effects on hostile actors in Radius. Each tick also pushes rigidbodies on layer 22.
 * At the end it raises BeforeDestroy, waits DelayDestroy through the pooled wait, and returns the
 * object to its pool.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using System;
using MCStorage;

public class AoEEffectsFieldEffect : AOEEffectBehaviour
{
	public FloatOptionalRange TickInterval;

	[Tooltip("Initial delay, before Ticking starts.")]
	public FloatOptionalRange Delay;
	public EffectDefinitionObject[] Effects;
	public EffectAutoplay EffectAutoplay;
	public float PreTickAheadTime;

	private Coroutine _tickingCoroutine;
	private bool _preticked;

	public float RagdollExplosionForce = 10f;

	private Collider[] _colliders = new Collider[10];
	private List<ActorBrain> _actorsHit = new List<ActorBrain>();
	private List<Rigidbody> _affectedRigidbodies = new List<Rigidbody>();

	protected override void Start()
	{
		base.Start();
		Autoplay();
	}

	/// <summary>
	/// The null coroutine handle keeps Start and OnEnable from starting a second ticking loop. With
	/// no actor set, the environment actor from GameGod plays the effect.
	/// </summary>
	private void Autoplay()
	{
		if (_tickingCoroutine == null && EffectAutoplay.Use)
		{
			ActorBrain actor = EffectAutoplay.Actor ?? GameGod.I.GetEvilEnvironment<ActorBrain>();
			if (EffectAutoplay.UseEffectPosition)
			{
				Play(actor, null, null, transform.position);
			}
			else
			{
				Play(actor, null, null);
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Autoplay();
	}
	protected override void OnDisable()
	{
		base.OnDisable();
		// Coroutines stop when the behaviour is disabled, so clearing the handle lets OnEnable
		// autoplay again.
		_tickingCoroutine = null;
	}

	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		base.Play(actor, target, effect, targetPosition, args);
		PlayerProfile playerProfile = null;
		if (actor.Player != null)
		{
			playerProfile = actor.Player.PlayerProfile;
		}
		_tickingCoroutine = StartCoroutine(Ticking());
	}

	private IEnumerator Ticking()
	{
		float delay = (float)Delay;
		var _delayedTick = WaitForSecondsPool.New(delay);
		yield return _delayedTick;
		WaitForSecondsPool.Store(_delayedTick, delay);

		float t = 0f;
		float duration = Duration;
		float tickCouter = 0;
		float nextTick = TickInterval;

		while(t < duration)
		{
			float dt = Time.deltaTime;
			t += dt;
			tickCouter += dt;

			// PreTick fires once per interval, PreTickAheadTime seconds before the tick, and the
			// flag is reset after each tick.
			if(!_preticked && tickCouter + PreTickAheadTime > nextTick)
			{
				_preticked = true;
				_hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.PreTick));
			}

			if(tickCouter > nextTick)
			{
				Tick();
				// The interval is read again after each tick, and the overshoot is carried. With a
				// fixed interval of 0.5, a counter of 0.52 restarts at 0.02.
				nextTick = TickInterval;
				tickCouter -= nextTick;
				_preticked = false;
			}

			yield return null;
		}

		_hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.BeforeDestroy));
		if (DelayDestroy > 0f)
		{
			float delay2 = DelayDestroy;
			var _delayedTick2 = WaitForSecondsPool.New(delay2);
			yield return _delayedTick2;
			WaitForSecondsPool.Store(_delayedTick2, delay2);
		}
		ReturnToPool();
	}

	private void Tick()
	{
		_hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.Ticked));
		Explode(_actor, Radius);
	}

	private void Explode(ActorBrain owner, float radius)
	{
		_actorsHit.Clear();
		int count = Physics.OverlapSphereNonAlloc(GetEffectPosition(), radius, _colliders, 1 << 23);
		for (int i = 0; i < count; i++)
		{
			var hitBox = _colliders[i].GetComponent<HitBox>();
			if (hitBox == null)
			{
				continue;
			}
			// The owner is always left out of the query.
			if (hitBox.Actor == owner)
			{
				continue;
			}

			if (_actorsHit.Contains(hitBox.Actor))
			{
				continue;
			}
			
			_actorsHit.Add(hitBox.Actor);
		}

		for (int i = 0; i < _actorsHit.Count; i++)
		{
			ActorBrain actor = _actorsHit[i];

			// Dodging or dead actors are skipped on this tick but are checked again on later
			// ticks.
			if (actor.LifeBrain.IsDodging)
			{
				continue;
			}

			if(!actor.IsAlive())
			{
				continue;
			}

			if (!owner.IsFriendlyTowards(actor))
			{
				if (Effects != null)
				{
					for (int j = 0; j < Effects.Length; j++)
					{
						EffectDefinition effect = Effects[j].Effect;
						// Only this effect is skipped for a barrel; the remaining effects are
						// still triggered.
						if (effect.IgnoreDestructibles && actor.ActorType == ActorType.Barrel)
						{
							continue;
						}
						GameGod.I.EffectTriggered(owner, actor, effect);
					}
				}
			}
		}


		// The rigidbody query is centred on the transform, with its radius scaled by localScale.x.
		// The actor query uses GetEffectPosition and the unscaled radius.
		count = Physics.OverlapSphereNonAlloc(transform.position, radius * transform.localScale.x, _colliders, 1 << 22);
		_affectedRigidbodies.Clear();

		for (int i = 0; i < count; i++)
		{
			Rigidbody rigi = _colliders[i].attachedRigidbody;
			if (rigi == null)
			{
				continue;
			}
			_affectedRigidbodies.Add(rigi);
		}

		for (int i = 0; i < _affectedRigidbodies.Count; i++)
		{
			_affectedRigidbodies[i].AddExplosionForce(RagdollExplosionForce, transform.position, radius);
		}
	}

	public override void Reset()
	{
		base.Reset();
	}

}
