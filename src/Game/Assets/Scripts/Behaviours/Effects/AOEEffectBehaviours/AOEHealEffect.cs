/*
 * Sphere burst that heals friendly actors by the effect's value at the owner's level. It explodes
 * at once or after ExplosionDelay, gathers distinct actors from hitboxes on layer 23, and heals
 * each one the owner is friendly towards. Destruction is scheduled with the same delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AOEHealEffect : AOEEffectBehaviour
{


	public bool ApplyToSelf;
	public float ExplosionDelay;
	public bool TriggerEvents;

	private Collider[] _colliders = new Collider[10];
	private List<ActorBrain> _actorsHit = new List<ActorBrain>();

	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		base.Play(actor, target, effect, targetPosition, args);

		float damage = effect.GetValue(_playerProfile, actor.GetLevel(), 0f);

		if (ExplosionDelay > 0f)
		{
			StartCoroutine(DelayedExplode(actor, damage, ExplosionDelay));
		}
		else
		{
			Explode(actor, damage);
		}

		StartCoroutine(DelayedDestroy(ExplosionDelay));
	}

	private IEnumerator DelayedExplode(ActorBrain owner, float damage, float delay)
	{
		var w = WaitForSecondsPool.New(delay);
		yield return w;
		WaitForSecondsPool.Store(w, delay);
		Explode(owner, damage);
	}

	private void Explode(ActorBrain owner, float amount)
	{
		_actorsHit.Clear();
		int count = Physics.OverlapSphereNonAlloc(transform.position, Radius, _colliders, 1 << 23);
		for (int i = 0; i < count; i++)
		{
			var hitBox = _colliders[i].GetComponent<HitBox>();
			if(hitBox == null)
			{
				continue;
			}
			// The owner is only a candidate when ApplyToSelf is set.
			if (!ApplyToSelf)
			{
				if (hitBox.Actor == owner)
				{
					continue;
				}
			}
			if(_actorsHit.Contains(hitBox.Actor))
			{
				continue;
			}
			_actorsHit.Add(hitBox.Actor);
		}

		for (int i = 0; i < _actorsHit.Count; i++)
		{
			ActorBrain actor = _actorsHit[i];
			if (owner.IsFriendlyTowards(actor))
			{
				// The heal is rounded up, so a value of 4.2 heals 5. TriggerEvents is passed
				// through to Heal.
				actor.Heal(Mathf.CeilToInt(amount), TriggerEvents);
			}
		}
	}

	public override void Reset()
	{
		base.Reset();
	}

}
