/*
 * Sphere burst that stuns, trips, pushes and triggers effects on hostile actors, and can include
 * the owner. Play sets the push duration and explodes at once or after ExplosionDelay, with
 * destruction scheduled on the same delay. Explode gathers distinct actors around
 * GetEffectPosition, applies the enabled reactions to each qualifying actor, and then pushes
 * nearby rigidbodies on layer 22 with RagdollExplosionForce.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AOEPushEffect : AOEEffectBehaviour
{

	public ComboMovement PushBack;
	public bool Stun;
	public StunDuration StunDuration;
	public bool Trip;
	public float PushBackDuration;
	public EffectDefinitionObject[] Effects;
	public float ExplosionDelay;
	public bool ApplyToSelf;
	public float RagdollExplosionForce = 10f;

	private Collider[] _colliders = new Collider[10];
	private List<ActorBrain> _actorsHit = new List<ActorBrain>();
	private List<Rigidbody> _affectedRigidbodies = new List<Rigidbody>();

	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		base.Play(actor, target, effect, targetPosition, args);

		// The shared PushBack settings are overwritten on every play, so PushBackDuration is the
		// duration every push uses.
		PushBack.Duration = PushBackDuration;

		if (ExplosionDelay > 0f)
		{
			// The explosion takes its size from Radius, not from the effect value.
			StartCoroutine(DelayedExplode(actor, Radius, ExplosionDelay));
		}
		else
		{
			Explode(actor, Radius);
		}

		StartCoroutine(DelayedDestroy(ExplosionDelay));
	}

	private IEnumerator DelayedExplode(ActorBrain owner, float radius, float delay)
	{
		var w = WaitForSecondsPool.New(delay);
		yield return w;
		WaitForSecondsPool.Store(w, delay);
		Explode(owner, radius);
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
			if (!ApplyToSelf)
			{
				if (hitBox.Actor == owner)
				{
					continue;
				}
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
			// An actor qualifies when the owner is not friendly towards it, or when it is the
			// owner and ApplyToSelf is set. The reactions follow in a fixed order: stun, effects,
			// trip, push.
			if (!owner.IsFriendlyTowards(actor) || (ApplyToSelf && actor == owner))
			{
				if (Stun)
				{
					actor.Stun(StunDuration);
				}
				if (Effects != null)
				{
					for (int j = 0; j < Effects.Length; j++)
					{
						EffectDefinition effect = Effects[j].Effect;
						if (effect.IgnoreDestructibles && actor.ActorType == ActorType.Barrel)
						{
							continue;
						}
						GameGod.I.EffectTriggered(owner, actor, effect);
					}
				}
				if (Trip)
				{
					actor.TripBy(owner);
				}
				if (PushBack.Use)
				{
					actor.Push(PushBack, owner);
				}
			}
		}


		// The rigidbody query is centred on the transform, not on GetEffectPosition. Its radius is
		// scaled by localScale.x, while the force itself uses the unscaled radius.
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
