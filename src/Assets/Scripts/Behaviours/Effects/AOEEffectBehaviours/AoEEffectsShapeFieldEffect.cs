/*
 * Runs a timed effect field over the actors that an AOEShape reports as staying inside it. Play
 * starts one ticking coroutine. After an initial Delay, the coroutine advances a timer each frame
 * until Duration has elapsed. It raises PreTick shortly before each tick and Ticked on each tick,
 * and every tick triggers the configured effects on eligible hostile actors. At the end it raises
 * BeforeDestroy, waits DelayDestroy if that is positive, and returns the object to its pool.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using MCStorage;

public class AoEEffectsShapeFieldEffect : EffectBehaviour
{
	public FloatOptionalRange TickInterval;

	[Tooltip("Initial delay, before Ticking starts.")]
	public FloatOptionalRange Delay;
	public EffectDefinitionObject[] Effects;
	public EffectAutoplay EffectAutoplay;
	public AOEShape Shape;
	public float PreTickAheadTime;

	private Coroutine _tickingCoroutine;
	private bool _preticked;

	public float RagdollExplosionForce = 10f;

	private List<ActorBrain> _actorsHit = new List<ActorBrain>();

	protected override void Start()
	{
		base.Start();
		Autoplay();
	}

	/// <summary>
	/// Called from both Start and OnEnable. The null coroutine handle keeps a second ticking loop
	/// from starting while one is already running. With no actor set, the environment actor from
	/// GameGod is used, and target and effect are passed as null.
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
		// Unity stops a behaviour's coroutines when it is disabled, so the handle is cleared here
		// to let the next OnEnable autoplay again.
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

		while (t < duration)
		{
			float dt = Time.deltaTime;
			t += dt;
			tickCouter += dt;

			// PreTick fires at most once per interval, PreTickAheadTime seconds early. With an
			// interval of 1 and a look-ahead of 0.2, it fires once the counter passes 0.8.
			if (!_preticked && tickCouter + PreTickAheadTime > nextTick)
			{
				_preticked = true;
				_hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.PreTick));
			}

			if (tickCouter > nextTick)
			{
				Tick();
				// The interval is read again after each tick, and the overshoot is kept. With a
				// fixed interval of 1, a frame that brings the counter to 1.05 leaves 0.05 toward
				// the next tick.
				nextTick = TickInterval;
				tickCouter -= nextTick;
				_preticked = false;
			}

			yield return null;
		}

		_hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.BeforeDestroy));
		if (DelayDestroy > 0f)
		{
			yield return new WaitForSeconds(DelayDestroy);
		}
		ReturnToPool();
	}

	private void Tick()
	{
		_hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.Ticked));
		Explode(_actor);
	}

	private void Explode(ActorBrain owner)
	{
		_actorsHit.Clear();

		// An actor is skipped when it has no LifeBrain, is dodging, is immortal or is dead. Only
		// actors that the owner is not friendly towards receive the effects.
		foreach (var actor in Shape.Staying)
		{
			var life = actor.LifeBrain;

			if(life == null)
			{
				continue;
			}

			if (life.IsDodging)
			{
				continue;
			}

			if(life.immortal)
			{
				continue;
			}

			if (!actor.IsAlive())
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
						// Effects marked IgnoreDestructibles skip barrels, but the other effects
						// in the list still apply to them.
						if (effect.IgnoreDestructibles && actor.ActorType == ActorType.Barrel)
						{
							continue;
						}

						GameGod.I.EffectTriggered(owner, actor, effect);
					}
				}
			}
		}
	}
}
