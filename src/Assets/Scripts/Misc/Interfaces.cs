/*
 * Declares contracts shared by actors, effects, hints, interactable objects and introduction
 * screens. IEffect and IEffectTimer work as a pair. ApplyTo returns the timer for one application,
 * and the timer's TryMerge works with an EffectManager to decide how an incoming effect combines,
 * answering with an EffectMergeStrategies value. The stamina interface extends IStaminaManager
 * with segment events and per-actor Init and Update.
 */
using System;
using UnityEngine;

public interface IStaminaManagerActorBrainAware : IStaminaManager {

	GenericEvent<int> SegmentUsed{get;set;}
	GenericEvent<int> SegmentFilled{get;set;}
	GenericEvent Reinited{get;set;}
	float CurrentStamina{get;set;}
	int MaxStamina{get;set;}
	StaminaManagerState State{get;set;}
	void Init(int stamina, float regenTime, ActorBrain actor);
	void RegenStamina();
	void Update(float deltaTime, ActorBrain actor);
	void Clear();
}

public interface IHint {
	bool Used {get;set;}
}

public interface ITagSkillEffect{
	EffectTags Tag{get;}
	bool AreConditionsMet(ActorBrain actor);
}

public interface IStatEffect {
	Stat Stat{get;}
	/// <summary>
	/// args defaults to null, so callers may leave it out.
	/// </summary>
	bool AreConditionsMet(ActorBrain actor, StatEffectArgs args = null);
	void Used();
	float MultiplicativeBonus {get;}
	float AdditiveBonus {get;}
}

public interface IEffect {
    float Duration { get; }
    Sprite Icon { get; }
    EffectMergeStrategies MergeStrategy {get;set;}
    EffectMergeStrategies MergeStrategyDifferentSources {get;set;}
    EffectType EffectType { get; }
    EffectSource EffectSource { get; set; }
    ActorBrain Source { get; }
    IEffectTimer ApplyTo(ActorBrain actor, float startTime, float bonusDuration);
    void RemoveFrom(ActorBrain actor);
    EffectMergeStrategies EffectMergeStrategy(IEffect effect);
    void SetSource(ActorBrain actor);

    void AddTime(float time, float bonusTime);
    void ResetStartTime(float time);
}

public interface IEffectTimer {
	IEffect Effect { get; }
	float StartTime { get; }
	float EndTime { get; }
	float Duration { get; }
	float Progress { get; }
	GenericEvent<IEffectTimer> OnRemoved { get; }
	EffectMergeStrategies TryMerge(IEffect effect, EffectManager manager);
	void Removed();
	void AddTime(float time, float bonusTime);
	void ResetStartTime(float time);
	 void SetEffectManager(EffectManager effectManager);
}

public interface IInteractive {
	bool TryInteract(VikingPlayer player);
	float InteractionValue { get; }
	Transform T{get;}
	bool CanInteract ();
}

public interface IIntroductionData	{
	string Title { get; }

	string SubTitle { get; }
	Sprite Graphic { get; }
	float Timeout { get; }
}
