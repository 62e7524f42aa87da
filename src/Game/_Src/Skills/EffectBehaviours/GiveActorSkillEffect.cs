/*
 * Grants skills to an actor when the effect is applied, and decides how a second copy of the
 * effect merges with one already present. OnApplied picks the caster or the target from
 * EffectTargeting. LoadSkills then asks the skill-rune manager to apply each named skill to that
 * actor and keeps every rune it returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class GiveActorSkillEffect : EffectBehaviourWithIcon
{
	public List<string> Skills = new List<string>();

	/// <summary>
	/// Collects every rune returned while skills are loaded. Nothing in this class removes entries
	/// from it.
	/// </summary>
	private List<SkillRune> _runes = new List<SkillRune>();

	protected override void OnApplied()
	{
		base.OnApplied();

		switch (EffectTargeting)
		{
			case EffectTargeting.Actor:
				LoadSkills(Skills, _actor);
				break;

			case EffectTargeting.Target:
				LoadSkills(Skills, _target);
				break;
		}
	}

	/// <summary>
	/// Stops without applying anything if the game singleton is missing, or the object pool is
	/// missing, or the pool is neither initialized nor extending, or the list is null.
	/// </summary>
	private void LoadSkills(List<string> skills, ActorBrain owner)
	{
		if (GameGod.I == null) return;
		if (GameObjectPool.I == null) return;
		if (!GameObjectPool.I.Initialized && !GameObjectPool.I.Extending) return;
		if (skills == null) return;

		// Skills is the list passed in from OnApplied, so this entry is removed from the
		// instance's own list. A later apply will not see it either.
		if (skills.Contains("CanPossessDestructibles"))
		{
			skills.Remove("CanPossessDestructibles");
		}

        for (int i = 0; i < skills.Count; ++i)
		{
			var skillName = skills[i];
			var rune = GameGod.I.SkillRunesManager.ApplyRuneToActor(owner, skillName);
			if (rune != null)
			{
				_runes.Add(rune);
			}
		}
	}
	public override void Reset()
	{
		base.Reset();
	}

	/// <summary>
	/// Both effects must have the same EffectType and the same first skill name before a merge
	/// strategy applies. For example, ["Dash"] against ["Dash","Roll"] with the same non-null
	/// Source returns MergeStrategy.
	/// </summary>
	public override EffectMergeStrategies EffectMergeStrategy(IEffect effect)
	{
		var newEffect = effect as GiveActorSkillEffect;
		if (newEffect != null)
		{
			if (newEffect.EffectType != EffectType)
				return EffectMergeStrategies.KeepBoth;

			// An empty skill list on either side always keeps both effects.
			if (newEffect.Skills.Count == 0 || Skills.Count == 0 || newEffect.Skills[0] != Skills[0])
				return EffectMergeStrategies.KeepBoth;

			if (newEffect.Source == Source && Source != null)
				return MergeStrategy;
			else
				return MergeStrategyDifferentSources;
		}

		return EffectMergeStrategies.KeepBoth;
	}
}
