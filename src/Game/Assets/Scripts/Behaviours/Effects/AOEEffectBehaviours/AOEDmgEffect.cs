/*
 * Sphere explosion that damages hostile actors around the effect's position. Play turns the effect
 * value at the actor's level into a damage amount, then explodes at once or after ExplosionDelay,
 * and schedules destruction with the same delay. Explode collects distinct actors from hitboxes on
 * layer 23, damages each hostile one, triggers any OnAOEEffect additional effects once, and then
 * pushes rigidbodies on layer 22 outward.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AOEDmgEffect : AOEEffectBehaviour
{

	public bool UseFallof;
	public AnimationCurve FallofCurve;

	public bool TriggersEffects;

	public bool DamageDecreasedByDef = true;

	public float ExplosionDelay;
	public AdditionalEffects AdditionalEffects;

	/// <summary>
	/// Shared buffer for both overlap queries. OverlapSphereNonAlloc fills at most its length, so
	/// each query sees up to 10 colliders.
	/// </summary>
	private Collider[] _colliders = new Collider[10];

	private List<ActorBrain> _actorsHit = new List<ActorBrain>();
	private List<Rigidbody> _affectedRigidbodies = new List<Rigidbody>();
	public float ExplosionForce = 9f;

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

		// Destruction is delayed by ExplosionDelay, the same delay as the explosion.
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
		float fradius = Radius;

		int count = Physics.OverlapSphereNonAlloc(transform.position, fradius, _colliders, 1 << 23);
		for (int i = 0; i < count; i++)
		{
			var hitBox = _colliders[i].GetComponent<HitBox>();
			if (hitBox == null)
			{
				continue;
			}
			if (hitBox.Actor == owner)
			{
				continue;
			}
			// One actor can own several hitboxes, and this check keeps it from being damaged more
			// than once per explosion.
			if (_actorsHit.Contains(hitBox.Actor))
			{
				continue;
			}
			if (_effect.IgnoreDestructibles && hitBox.Actor.ActorType == ActorType.Barrel)
			{
				continue;
			}

			_actorsHit.Add(hitBox.Actor);
		}

		for (int i = 0; i < _actorsHit.Count; i++)
		{
			ActorBrain actor = _actorsHit[i];
			if (!owner.IsFriendlyTowards(actor))
			{
				bool isCrit = false;
				bool gloriousDeath = owner.IsItHonorableToKill(actor);

				// The amount is rounded up before falloff is applied, and rounded up again after
				// it.
				int damage = Mathf.CeilToInt(amount);

				if (UseFallof)
				{
					float dist = Vector3.Distance(transform.position, actor.Transform.position);
					float p = dist / fradius;
					// Falloff is evaluated on distance divided by radius. With an amount of 20.3,
					// damage becomes 21. At distance 3 of radius 6, p is 0.5, and a curve value of
					// 0.5 gives ceil(10.5) = 11.
					damage = Mathf.CeilToInt(FallofCurve.Evaluate(p) * damage);
				}

				var dmgInfo = new DmgInfo();
				dmgInfo.dmg = damage;
				dmgInfo.isCrit = isCrit;
				dmgInfo.gloriousDeath = gloriousDeath;
				dmgInfo.damageSource = owner;
				dmgInfo.canBeShielded = false;
				dmgInfo.triggerEffects = TriggersEffects;
				dmgInfo.decreasedByDef = DamageDecreasedByDef;
				dmgInfo.AdditionalEffects = this.AdditionalEffects;

				actor.DoDamage(dmgInfo);
			}
		}

		// These run once per explosion with a null target, whatever the number of actors hit.
		foreach (var effectInfo in AdditionalEffects.Effects)
		{
			EffectDefinition effect = effectInfo.Effect;
			if (effect.EffectTriggerType == EffectTriggerType.OnAOEEffect)
			{
				GameGod.I.EffectTriggered(owner, null, effect);
			}
		}

		// The second query reuses the collider buffer. It pushes every rigidbody found on layer
		// 22, whether friendly or not.
		count = Physics.OverlapSphereNonAlloc(transform.position, Radius, _colliders, 1 << 22);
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
			_affectedRigidbodies[i].AddExplosionForce(ExplosionForce, transform.position, Radius);
		}
	}

	public override void Reset()
	{
		base.Reset();
	}

}
