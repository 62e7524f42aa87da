/*
 * Turns the target against a nearby ally for the effect's duration. Play applies this object as an
 * effect on the target. ApplyTo finds the closest actor around the target within twice the pull
 * radius, other than the target itself, and gives the target a very large threat toward it.
 * RemoveFrom takes that threat back. Returning to the pool adds a small threat from the target
 * toward the caster.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class MakeTraitorEffect : EffectBehaviour, IEffect
{
	public Sprite EffectIcon;
	/// <summary>
	/// A reusable buffer for the nearby-actor query, with an initial capacity of 6.
	/// </summary>
	private List<ActorBrain> _pullFriends = new List<ActorBrain>(6);

	/// <summary>
	/// The actor chosen in ApplyTo. RemoveFrom does nothing while it is null.
	/// </summary>
	private ActorBrain _traitorTarget;

	EffectType IEffect.EffectType => EffectType.Mind;
	float IEffect.Duration => Duration;

	EffectSource IEffect.EffectSource
	{
		get => EffectSource;
		set => EffectSource = value;
	}
	public Sprite Icon => EffectIcon;
	/// <summary>
	/// Both merge strategies ignore assignments and always report Overwrite.
	/// </summary>
	public EffectMergeStrategies MergeStrategy
	{
		set { }
		get => EffectMergeStrategies.Overwrite;
	}
	public EffectMergeStrategies MergeStrategyDifferentSources
	{
		set { }
		get => EffectMergeStrategies.Overwrite;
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
		// Adds 20 threat from the target toward the caster as the effect is pooled.
		_target.AddThreat(_actor, 20);
		base.ReturnToPool();
	}

	public override void Reset()
	{
		base.Reset();
	}


	public IEffectTimer ApplyTo(ActorBrain target, float startTime, float bonusDuration)
	{
		int resultcount = 0;

		_pullFriends.Clear();
		// The search radius is twice GameGod's PullRadius. The count returned limits how many list
		// entries are read.
		if ((resultcount = cameraScript.I.GetClosestEnemies(target.Transform, GameGod.I.PullRadius * 2, _pullFriends)) > 0)
		{
			for (int i = 0; i < resultcount; i++)
			{
				// Only the first match that is not the target itself is used, and the loop breaks
				// right after.
				if (_pullFriends[i] == target) continue;
				_traitorTarget = _pullFriends[i];
				// A threat of 10000 is meant to outweigh other threat. RemoveFrom subtracts the
				// same 10000.
				target.AddThreat(_traitorTarget, 10000);
				break;
			}
		}

		return new EffectTimer(startTime, Duration + bonusDuration, this);
	}

	internal override void Remove()
	{
		base.Remove();
		_target.RemoveEffect(this);
	}

	public void RemoveFrom(ActorBrain actor)
	{
		if (_traitorTarget == null)
		{
			return;
		}
		actor.AddThreat(_traitorTarget, -10000);
	}

	/// <summary>
	/// Overwrites when the other effect is either this type or ProvocationEffect, and keeps both
	/// for anything else.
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
