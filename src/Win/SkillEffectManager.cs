/*
 * Collects stat effects keyed by Stat and tag effects keyed by EffectTags, each group in a pooled
 * list created on the first add. _stats and _tags record every key that received a list, so Clear
 * can release each pooled list, then the key lists, then empty the dictionaries. Queries combine
 * the effects whose conditions hold for the given actor. Multiplicative bonuses are multiplied and
 * additive ones summed, and a tag counts as set if any of its effects qualifies.
 */
using System.Collections.Generic;
using Candlelight;

public class SkillEffectManager
{
	private Dictionary<Stat, List<IStatEffect>> _statEffects = new Dictionary<Stat, List<IStatEffect>>(new StatComparer());
	private List<Stat> _stats;
	
	private Dictionary<EffectTags, List<ITagSkillEffect>> _tagEffects = new Dictionary<EffectTags, List<ITagSkillEffect>>(new EffectTagsComparer());
	private List<EffectTags> _tags;
	
	public void AddStatEffect(Stat stat, IStatEffect effect)
	{
		var list = GetStatEffectsList(stat, true);
		list.Add(effect);
	}
	
	public void AddSkillTag(EffectTags stat, ITagSkillEffect effect)
	{
		var list = GetTagEffectsList(stat, true);
		list.Add(effect);
	}

	private List<ITagSkillEffect> GetTagEffectsList(EffectTags stat, bool createIfNull)
	{
		List<ITagSkillEffect> list = null;
		
		// Lookups from queries pass false and so never create or record a list.
		if (!_tagEffects.TryGetValue(stat, out list) && createIfNull)
		{
			list = ListPool<ITagSkillEffect>.Get();
			_tagEffects.Add(stat, list);
			
			if (_tags == null)
			{
				_tags = ListPool<EffectTags>.Get();
			}
			
			_tags.Add(stat);
		}

		return list;
	}
	
	public void RemoveSkillTag(EffectTags stat, ITagSkillEffect tagEffect)
	{
		List<ITagSkillEffect> list = null;
		
		if (!_tagEffects.TryGetValue(stat, out list))
		{
			return;
		}
		
		// The list stays registered even when emptied, so Clear still releases it.
		list.Remove(tagEffect);
	}

	private List<IStatEffect> GetStatEffectsList(Stat stat, bool createIfNull)
	{
		List<IStatEffect> list = null;
		
		if (!_statEffects.TryGetValue(stat, out list) && createIfNull)
		{
			list = ListPool<IStatEffect>.Get();
			_statEffects.Add(stat, list);
			
			if (_stats == null)
			{
				_stats = ListPool<Stat>.Get();
			}
			
			_stats.Add(stat);
		}

		return list;
	}

	public void RemoveStatEffect(Stat stat, IStatEffect effect)
	{
		List<IStatEffect> list = null;
		
		if (!_statEffects.TryGetValue(stat, out list))
		{
			return;
		}
		
		list.Remove(effect);
	}
	
	public void Clear()
	{
		if (_stats != null)
		{
		for (int i = 0; i < _stats.Count; i++)
		{
			ListPool<IStatEffect>.Release(_statEffects[_stats[i]]);
		}
		
		ListPool<Stat>.Release(_stats);
		_stats = null;
		}
		
		_statEffects.Clear();
		
		
		if (_tags == null)
			return;
		
		for (int i = 0; i < _tags.Count; i++)
		{
			ListPool<ITagSkillEffect>.Release(_tagEffects[_tags[i]]);
		}
		
		ListPool<EffectTags>.Release(_tags);
		_tags = null;
		
		_tagEffects.Clear();
	}

	public float GetMultiplicativeBonus(ActorBrain actor, Stat stat, StatEffectArgs args = null)
	{
		var list = GetStatEffectsList(stat, false);

		// With no effects registered, the neutral factor 1 leaves the stat unchanged.
		if (list == null)
			return 1f;

		var res = 1f;
		
		for (int i = 0, count = list.Count; i < count; i++)
		{
			var item = list[i];

			if (!item.AreConditionsMet(actor, args))
				continue;
			
			// For example, qualifying bonuses of 1.2 and 1.5 give 1.8.
			res *= item.MultiplicativeBonus;
			
			// Only this multiplicative path reports the effect as used; GetAdditiveBonus does not.
			item.Used();
		}
		
		return  res;
	}

	public float GetAdditiveBonus(ActorBrain actor, Stat stat, StatEffectArgs args = null)
	{
		var list = GetStatEffectsList(stat, false);

		// With no effects registered, the neutral addend 0 leaves the stat unchanged.
		if (list == null)
			return 0;
	
		var res = 0f;
		
		for (int i = 0, count = list.Count; i < count; i++)
		{
			var item = list[i];
			
			if (!item.AreConditionsMet(actor, args))
				continue;
			
			res += item.AdditiveBonus;
		}
		
		return  res;
	}

	public bool IsTagSet(ActorBrain actor, EffectTags tag)
	{
		var list = GetTagEffectsList(tag, false);

		if (list == null)
			return false;


		for (int i = 0, count = list.Count; i < count; i++)
		{
			var item = list[i];
			
			if (!item.AreConditionsMet(actor))
				continue;
			
			return true;
		}

		return false;
	}
}
