/*
 * Collects the game's shared enums and a small HitArgs struct. Several enums use power-of-two
 * values, with or without [Flags], so their members can be combined with bitwise OR and tested
 * with AND. The rest are plain ordinal lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum DropDirection {
	AwayFromAttacker,
	Left,
	Right,
	Random,
	TowardsCameraCenter
}

/// <summary>
/// Both equals Left | Right (1 | 2 = 3), so a test like (slot &amp; Left) != 0 also holds for Both.
/// </summary>
[Flags]
public enum ChaserSlot
{
	None = 0,
	Left = 1,
	Right = 2,
	Both = 3
}

public enum WaveGroupingPattern {
	Random,
	RandomPerWave,
	LargerGroupAtOnce,
	OneAtATime
}

public enum EffectSource {
	Actor,
	Potion,
	Clan,
	Follower,
	VikingCombo,
	Valkyrie,
	VikingSkill,
	BerserkMode
}

public enum EffectStackingStrategies {
	KeepTime,
	AddTime,
	ResetTime
}

public enum EffectTimeEndingStrategies {
	RemoveEffect,
	RemoveStack
}

public enum EffectMergeStrategies {
	KeepBoth,
	AddTime,
	Overwrite,
	AddStack,
	CancelOut,
	KeepOld
}

public enum EffectTargeting {
	Actor,
	Target
}

/// <summary>
/// Each tag occupies its own bit, bits 0 to 14, so any set of tags fits in one int.
/// </summary>
[Flags]
public enum EffectTags : int {
	CanPossessSmallEnemies = 1 << 0,
	CanPossessMediumEnemies = 1 << 1,
	CanPossessLargeEnemies = 1 << 2,
	CanPossessDestructibles = 1 << 3,
	CanDoCriticalDamage  = 1 << 4,
	HaveEnviroKillBonus  = 1 << 5,
	GloryReplenishesLife  = 1 << 6,
	LevelingReplenishesLife  = 1 << 7,
	CantTouchThis  = 1 << 8,
	AdditionalStepOnLeveling  = 1 << 9,
	Horde  = 1 << 10,
	Viking_Glory_Stun  = 1 << 11,
	Valkyrie_Passive_MasterySummon_NoReset  = 1 << 12,
	Raven_SpawnTwo  = 1 << 13,
	Vixen_StrongerEnemies  = 1 << 14
}

/// <summary>
/// Values are powers of two but lack [Flags], so combinations still work bitwise but ToString shows
/// a number for them.
/// </summary>
public enum GameObjectEvents {
	None = 0,
	Started = 1 << 0,
	Enabled = 1 << 1,
	Disabled = 1 << 2,
	Destroyed = 1 << 3,
	Awaken = 1 << 4,
	StartedOrEnabled = 1 << 5
}

public enum ModuleMovementType {
	Run,
	FreeMove
}

/// <summary>
/// There is no zero member, so default(ActorFacing) matches no named value.
/// </summary>
[Flags]
public enum ActorFacing {
	Right = 1,
	Left = 2,
};

public enum HitResult {
	Damaged,
	Blocked,
	Killed,
	Immortal,
	Parried,
	Dodged,
	AlreadyDead,
	PartiallyParried
};

/// <summary>
/// As a struct it is copied by value, but the copies refer to the same ActorBrain objects.
/// </summary>
public struct HitArgs {
	public ActorBrain Sender;
	public ActorBrain Target;

}

public enum SpawnSide {
	Random,
	Left,
	Right
}

public enum BerserkDirectorEvents {
	BerserkModeEntered,
	BerserkModeExit,
}

/// <summary>
/// WaveFinishedN sits at bit N + 5, so WaveFinished3 is 1 &lt;&lt; 8 = 256; OptionalFailed takes
/// bit 26.
/// </summary>
public enum EncounterEvents
{
	None = 0,
	Success = 1 << 0,
	Failure = 1 << 1,
	Started = 1 << 2,
	WaveFinished = 1<<3,
	Finished = 1 << 4,
	PerfectSuccess = 1 << 5,
	WaveFinished1 = 1 << 6,
	WaveFinished2 = 1 << 7,
	WaveFinished3 = 1 << 8,
	WaveFinished4 = 1 << 9,
	WaveFinished5 = 1 << 10,
	WaveFinished6 = 1 << 11,
	WaveFinished7 = 1 << 12,
	WaveFinished8 = 1 << 13,
	WaveFinished9 = 1 << 14,
	WaveFinished10 = 1 << 15,
	WaveFinished11 = 1 << 16,
	WaveFinished12 = 1 << 17,
	WaveFinished13 = 1 << 18,
	WaveFinished14 = 1 << 19,
	WaveFinished15 = 1 << 20,
	WaveFinished16 = 1 << 21,
	WaveFinished17 = 1 << 22,
	WaveFinished18 = 1 << 23,
	WaveFinished19 = 1 << 24,
	WaveFinished20 = 1 << 25,
	OptionalFailed = 1 << 26
}

public enum CreatureTypesPattern {
	Random,
	RandomPerWave,
	MonoType,
	MultiKulti
}

public enum EncounterLeaderPattern {
	RandomPattern,
	Any,
	Largest,
	None
}

public enum EncounterGoal 
{
	None,
	Defend,
	Kill,
	Survive
}

public enum LoadingManagerEvents
{
	LevelLoaded
}

public enum PollMode {
	Exclusive,
	Queue
}

public enum Formation {
	trojkat,
	prostokat,
	kolo
}

public enum DropStrategy {
	RollAll,
	RollAllTopDownSingleDrop,
	SingleGuaranteed,
	RollAllMaxDrops
}

/// <summary>
/// Possession is 0, so a bitwise AND test can never detect it.
/// </summary>
public enum SeductionInteractions
{
	Possession = 0,
	Summoning = 1 << 0,
	Interaction = 1 << 1,
	Resurrection = 1 << 2
}

/// <summary>
/// Poison, Fire, Frost and Mind take bits 0 to 3; Reinforcements and Glorious take bits 4 and 5.
/// </summary>
public enum EffectType
{
	None = 0,
	Poison = 1 << 0,
	Fire = 1 << 1,
	Frost = 1 << 2,
	Mind = 1 << 3,

	Reinforcements = 1<< 4,
	Glorious = 1 << 5
}

public enum EffectBehaviourEvents {
	Played,
	Ticked,
	BeforeDestroy,
	PreTick
}

public enum PlayEffectTarget {
	Actor,
	Position,
	Global
}

public enum PausePanelMode{
	InGame,
	InMenu,
	OnMap
}

public enum SpecialType {
	Normal,
	Champion,
	Unique
}

public enum DebugMessageType {
	Log,
	Warning,
	Error
}


public enum StageOrder
{
	AfterStarting,
	BeforeFinal,
	AfterFinal
}

public enum PickupEvents
{
	Dropped,
	Picked,
	PickFail,
	AboutToDestroy,
	Reset
}

public enum InteractiveElementEvents {
	InteractionStep,
	Interacted,
	TurnedOn,
	TurnedOff
}

public enum ActorsKilledConditionType {
	AllActorsDead,
	AnyActorDead
}

public enum StaminaManagerState{
	Regenerating,
	Nothing,
	Wasting
}

public enum StaminaSegmentEvents {
	Used,
	Filled
}

public enum AboveLimitResourceHandling {
	Delete,
	ReturnToPool,
	Kill
}

public enum MoveOrderState
{
	None,
	Moving,
	Failed,
	Arrived
}

public enum DecoratorAxis
{
	Y,
	X
}

public enum ValkyrieState {
	None,
	WithViking,
	NoViking
}

public enum CameraEvents {
	Entered,
	Left
}

public enum GameStateWatchmenEvents {
	LevelWin,
	LevelLose
}

public enum ApplyStoryStatus {
	OnLevelFinished,
	OnEnteringModule
}

public enum CreditType {
	Content,
	HeaderBig,
	HeaderSmall,
	EmptySpace,
	ThreeColumn,
	TwoColumn
}

/// <summary>
/// Values mix bits and plain numbers: Berserk is 0, Default is 1, and None is 1000, whose binary
/// form includes the Ambush, RunOut and RunOutJarlReinforcments bits.
/// </summary>
public enum BehaviorStateType {
	Default = 1 << 0,
	Berserk = 0,
	Ambush = 1 << 3,
	RunIn = 1 << 4,
	RunOut = 1 << 5,
	RunOutJarlReinforcments = 1 << 6,
	None = 1000,
}

public enum VikingGods {
	Freya,
	Odin
}

public enum SoulEvents {
	Shown,
	SentToOdin,
	SentToFreya,
	Sent,
	DestroyedWithoutSending,
	WillAppearSoon,
	PlayerSentAway,
	PlayerSentAwayFemale
}


public enum IntroductionEvents{
	Started,
	PlayHideAnimation,
	ShowSkipButton,
	Finished
}
