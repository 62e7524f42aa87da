/*
 * Forces the target to focus on the caster for the effect's duration. Play applies this object as
 * an effect on the target. ApplyTo adds 10000 threat toward the caster, and RemoveFrom subtracts
 * the same 10000.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ProvocationEffect : EffectBehaviour, IEffect
{
	public Sprite EffectIcon;

	EffectType IEffect.EffectType => EffectType.Mind;
	float IEffect.Duration => Duration;

	EffectSource IEffect.EffectSource
	{
		get => EffectSource;
		set => EffectSource = value;
	}
	public Sprite Icon => EffectIcon;
	public EffectMergeStrategies MergeStrategy
	{
		set { }
		get => EffectMergeStrategies.Overwrite;
	}
	/// <summary>
	/// Only the getter matters, since setters are ignored. EffectMergeStrategy below returns
	/// MergeStrategy and never reads this value.
	/// </summary>
	public EffectMergeStrategies MergeStrategyDifferentSources
	{
		set { }
		get => EffectMergeStrategies.KeepBoth;
	}

	public virtual void AddTime(float time, float bonusTime)
	{

	}

	public virtual void ResetStartTime(float time)
	{

	}

	public ActorBrain Source { get; protected set; }

	public void SetSource(ActorBrain actor)
	{
		Source = actor;
	}

	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		base.Play(actor, target, effect, targetPosition, args);

		target.ApplyEffect(this);

		StartCoroutine(DelayedDestroy(0f));
	}

	public override void ReturnToPool()
	{
		base.ReturnToPool();
	}

	public override void Reset()
	{
		base.Reset();
	}

	public IEffectTimer ApplyTo(ActorBrain target, float startTime, float bonusDuration)
	{
		target.AddThreat(_actor, 10000);

		return new EffectTimer(startTime, Duration + bonusDuration, this);
	}

	internal override void Remove()
	{
		base.Remove();
		_target.RemoveEffect(this);
	}


	public void RemoveFrom(ActorBrain target)
	{
		target.AddThreat(_actor, -10000);
	}

	/// <summary>
	/// Overwrites when the other effect is a taunt-like ProvocationEffect or MakeTraitorEffect,
	/// whatever its source, and keeps both for anything else.
	/// </summary>
	public EffectMergeStrategies EffectMergeStrategy(IEffect effect)
	{
		var makeTraitorEffect = effect as MakeTraitorEffect;
		if (makeTraitorEffect)
		{
			return MergeStrategy;
		}
		var provocationEffect = effect as ProvocationEffect;
		if (provocationEffect != null)
		{
			return MergeStrategy;
		}

		return EffectMergeStrategies.KeepBoth;
	}
}
