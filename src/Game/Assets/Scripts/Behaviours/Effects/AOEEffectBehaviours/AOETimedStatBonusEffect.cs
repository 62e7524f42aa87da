/*
 * Sphere burst that grants a timed stat bonus to friendly actors. Play builds one StatBonusEffect
 * from the effect value, either as a multiplier or as a flat bonus. It applies the bonus at once,
 * or after ExplosionDelay, provided the owner is alive, and schedules destruction with the same
 * delay. Explode gathers distinct actors from hitboxes on layer 23 and applies the bonus to each
 * one the owner is friendly towards.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AOETimedStatBonusEffect : AOEEffectBehaviour
{

	public float BonusDuration;
	public Sprite BonusIcon;
	public Stat Stat;
	public bool Multiplicative;
	public float ExplosionDelay;
	public EffectType EffectType;
	public EffectMergeStrategies MergeStrategy;
	public EffectMergeStrategies MergeStrategyDifferentSources;

	private Collider[] _colliders = new Collider[10];
	private List<ActorBrain> _actorsHit = new List<ActorBrain>();

	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		base.Play(actor, target, effect, targetPosition, args);

		// Only one of the two parts carries the effect value. A multiplicative bonus keeps a flat
		// bonus of 0. A flat bonus keeps a multiplier of 1 and rounds the value up, so 2.3 becomes
		// 3.
		int flatBonus = 0;
		float multi = 1f;

		if(Multiplicative)
		{
			multi = effect.GetValue(_playerProfile, actor.GetLevel(), 0f);
		}
		else
		{
			flatBonus = Mathf.CeilToInt(effect.GetValue(_playerProfile, actor.GetLevel(), 0f));
		}

		// This single data object is passed to every actor the burst affects.
		var data = new StatBonusEffect(BonusDuration, Stat, flatBonus, multi, BonusIcon);
		data.MergeStrategy = MergeStrategy;
		data.MergeStrategyDifferentSources = MergeStrategyDifferentSources;
		data.EffectType = this.EffectType;
		data.EffectSource = this.EffectSource;

		if (ExplosionDelay > 0f)
		{
			StartCoroutine(DelayedExplode(actor, data, ExplosionDelay));
		}
		else if(actor.IsAlive())
		{
			Explode(actor, data);
		}

		StartCoroutine(DelayedDestroy(ExplosionDelay));
	}

	private IEnumerator DelayedExplode(ActorBrain owner, StatBonusEffect bonus, float delay)
	{
		var w = WaitForSecondsPool.New(delay);
		yield return w;
		WaitForSecondsPool.Store(w, delay);
		if (owner.IsAlive())
		{
			Explode(owner, bonus);
		}
	}

	private void Explode(ActorBrain owner, StatBonusEffect effect)
	{
		_actorsHit.Clear();
		int count = Physics.OverlapSphereNonAlloc(transform.position, Radius, _colliders, 1 << 23);
		for (int i = 0; i < count; i++)
		{
			var hitBox = _colliders[i].GetComponent<HitBox>();
			if (hitBox == null)
			{
				continue;
			}
			// The owner is not excluded here. Whether it is affected depends only on
			// IsFriendlyTowards.
			if (_actorsHit.Contains(hitBox.Actor))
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
				actor.ApplyEffect(effect);
			}
		}
	}

	public override void Reset()
	{
		base.Reset();
	}

}
