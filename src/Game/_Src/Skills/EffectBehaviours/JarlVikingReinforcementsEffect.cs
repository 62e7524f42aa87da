/*
 * Calls in reinforcement vikings for the caster after Delay seconds, levels them to the caster's
 * internal level, and sends them away when the effect ends or the caster dies. Play waits for the
 * delay, then applies this object as an effect on the caster, provided it is alive and not already
 * affected by Reinforcements. ApplyTo starts the call through GameGod, filling _summonedVikings,
 * and hooks the caster's death. Removal and death both lead to Unsummon, which makes surviving AI
 * vikings flee.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class JarlVikingReinforcementsEffect : EffectBehaviour, IEffect
{
	public ReinforcementData Data;
	public float Delay;
	public Sprite EffectIcon;

	/// <summary>
	/// Tracks the reinforcement call in progress. The level-up coroutine clears it once leveling is
	/// done.
	/// </summary>
	private ReinforcementsCallingTracker _tracker;
	/// <summary>
	/// Filled by the reinforcement call started in ApplyTo, and cleared on each apply and on every
	/// unsummon.
	/// </summary>
	private List<ActorBrain> _summonedVikings = new List<ActorBrain>();


	EffectType IEffect.EffectType => EffectType.None;
	float IEffect.Duration => Duration;

	EffectSource IEffect.EffectSource
	{
		get => EffectSource;
		set => EffectSource = value;
	}
	public Sprite Icon => EffectIcon;
	/// <summary>
	/// Both merge strategies ignore assignments and always report KeepOld.
	/// </summary>
	public EffectMergeStrategies MergeStrategy
	{
		set { }
		get => EffectMergeStrategies.KeepOld;
	}

	public EffectMergeStrategies MergeStrategyDifferentSources
	{
		set { }
		get => EffectMergeStrategies.KeepOld;
	}

	public ActorBrain Source { get; protected set; }

	public void SetSource(ActorBrain actor)
	{
		Source = actor;
	}

	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		base.Play(actor, target, effect, targetPosition, args);

		StartCoroutine(_delayedPlay());
		// Destruction is scheduled with the same delay as the apply.
		StartCoroutine(DelayedDestroy(Delay));
	}

	IEnumerator _delayedPlay()
	{
		float delay = Delay;
		WaitForSeconds wait = WaitForSecondsPool.New(delay);
		yield return wait;
		WaitForSecondsPool.Store(wait, delay);

		// If the caster dies during the delay, no vikings are called.
		if (!_actor.IsAlive())
		{
			yield break;
		}

		if (!_actor.IsAffectedBy(EffectType.Reinforcements))
		{
			_actor.ApplyEffect(this);
		}
	}

	IEnumerator _waitForVikingsAndUnsummon(ReinforcementsCallingTracker tracker)
	{
		while (!tracker.IsFinished)
		{
			yield return null;
		}

		// Waits one more frame after the tracker finishes before sending the vikings away.
		yield return null;

		for (int i = 0; i < _summonedVikings.Count; i++)
		{
			var viking = _summonedVikings[i];
			// Only living vikings that no player controls are made to flee.
			if (viking.IsAliveAndActive() && viking.Player == null)
			{
				viking.Flee();
				viking.SetAndInitStateType(BehaviorStateType.RunOutJarlReinforcments);
			}
		}

		_summonedVikings.Clear();
	}

	IEnumerator _waitForVikingsAndLevelThemUp(ReinforcementsCallingTracker tracker, int level)
	{
		// Level 0 skips leveling entirely, and in that case _tracker is not cleared here.
		if (level == 0) yield break;
		while (!tracker.IsFinished)
		{
			yield return null;
		}
		for (int i = 0; i < _summonedVikings.Count; i++)
		{
			var viking = _summonedVikings[i];
			var vikingBrain = viking as VikingBrain;
			// Each summoned actor is cast to VikingBrain. The level manager is initialized before
			// any forced level-ups.
			vikingBrain.LevelManager.Init(vikingBrain.SpineSkeletonAnimation);
			// Levels up one step at a time. A viking at level 1 with a target of 3 gets two
			// ForceLevelUp calls.
			while (vikingBrain.LevelManager.CurrentLevel < level)
			{
				vikingBrain.LevelManager.ForceLevelUp();
			}
		}

		_tracker = null;
	}

	public IEffectTimer ApplyTo(ActorBrain target, float startTime, float bonusDuration)
	{
		_summonedVikings.Clear();
		// The death handler fires once, removing the effect and unsummoning.
		_actor.Died.AddOneTime(onHostDied);
		_tracker = GameGod.I.CallForReinforcmentsDistributed(Data, null, _summonedVikings);
		StartCoroutine(_waitForVikingsAndLevelThemUp(_tracker, _actor.GetInternalLevel()));

		// The timer length is the effect Duration plus the bonus passed in.
		return new EffectTimer(startTime, Duration + bonusDuration, this);
	}

	protected void onHostDied(ActorBrain target, DeathHandler handler)
	{
		Remove();
		Unsummon();
	}


	void Unsummon()
	{
		if (GameGod.I != null)
		{
			// If vikings are still arriving, a coroutine tied to GameGod rather than to this
			// object waits for the tracker and then dismisses the list.
			if (_tracker != null && !_tracker.IsFinished)
			{
				GameGod.I.StartCoroutine(_waitForVikingsAndUnsummon(_tracker));
			}

			// Vikings already in the list are dismissed at once, the same way.
			for (int i = 0; i < _summonedVikings.Count; i++)
			{
				var viking = _summonedVikings[i];
				if (viking.IsAliveAndActive() && viking.Player == null)
				{
					viking.Flee();
					viking.SetAndInitStateType(BehaviorStateType.RunOutJarlReinforcments);
				}
			}
		}

		_summonedVikings.Clear();
	}

	public void RemoveFrom(ActorBrain actor)
	{
		Unsummon();
	}

	internal override void Remove()
	{
		base.Remove();

		if (_actor != null)
		{
			_actor.RemoveEffect(this);
		}
	}

	public virtual void AddTime(float time, float bonusTime)
	{

	}

	public virtual void ResetStartTime(float time)
	{

	}

	/// <summary>
	/// Returns KeepOld in every case, since MergeStrategy is fixed to KeepOld.
	/// </summary>
	public EffectMergeStrategies EffectMergeStrategy(IEffect effect)
	{
		var v = effect as JarlVikingReinforcementsEffect;
		if (v)
		{
			return MergeStrategy;
		}

		return EffectMergeStrategies.KeepOld;
	}
}
