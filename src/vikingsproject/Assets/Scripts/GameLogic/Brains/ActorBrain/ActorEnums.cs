/*
 * Defines the flag enums and plain enums that classify actors, their states, movement, combo
 * input, stats and search filters. The enums marked [Flags] are combined with bitwise OR and
 * tested with masks or HasFlag. Several members are aliases that share another member's value, so
 * they cannot be told apart at runtime. For example, ActorType.Berserker equals Viking, and
 * Valkyrie equals Player.
 */
using System;

[Flags]
public enum ActorType
{
    /// <summary>
    /// Because None is zero, HasFlag(ActorType.None) returns true for every value.
    /// </summary>
    None = 0,
    Player = 1 << 0,
    PLAYER = Player,
    Viking = 1 << 1,
    VIKING = Viking,
    SHORT_RANGE_VIKING = Viking,
    Follower = 1 << 3,
    FOLLOWER = Follower,
    Berserker = Viking,
    Enemy = 1 << 5,
    Ranged = 1 << 6,
    Special = 1 << 7,
    Unique = 1 << 8,
    Valkyrie = Player,
    Barrel = 1 << 10,
    Destructible = 1 << 11,
    EnviroActor = 1 << 12,
    Interactive = 1 << 13,
    SpiritShrine = 1 << 14,
    ALTAR = 1 << 15,
    Portal = 1 << 16,
    Spawned = 1 << 17,
    MissileProjectile = 1 << 18,
    Mech = 1 << 19,
    Artificial = 1 << 20,
    Corpse = 1 << 21,
    OutOfCombat = 1 << 22,
    tbdDumbell = 1 << 23,
}

[Flags]
public enum ActorState
{
    /// <summary>
    /// Unlike ActorType, None here is bit 0 and not zero, so a state of None still has a bit set
    /// that a mask can test.
    /// </summary>
    None = 1 << 0,
    Normal = 1 << 1,
    Active = 1 << 2,
    Possessed = 1 << 4,
    Main = Possessed,
    Attacking = 1 << 5,
    Hitting = 1 << 6,
    Charging = 1 << 7,
    BowStance = 1 << 8,
    Berserk = 1 << 9,
    Berserker = 1 << 10,
    Berserking = 1 << 11,
    NeedRescue = 1 << 12,
    NeedsRescue = NeedRescue,
    InParty = 1 << 13,
    Friendly = 1 << 14,
    Incapacitated = 1 << 15,
    NonHostileTowardsEnemies = 1 << 16,
    Patrolling = 1 << 17,
    Ult_InTransit = 1 << 18,
    OutOfCombat = 1 << 19,
    InDeathMatch = 1 << 20,
    Defeated = 1 << 21,
    Dead = 1 << 22,
    StateKilled = 1 << 23,
    Corpse = 1 << 24,
}

public enum CreatureType
{
    Viking,
    /// <summary>
    /// An implicit member takes the previous value plus one. After the alias Enemy = Viking (0),
    /// Human is 1. After EnemyPlyable = Player (4), PossessableEnemy is 5.
    /// </summary>
    Enemy = Viking,
    Human,
    Animal,
    Npc,
    Player,
    EnemyPlyable = Player,
    PossessableEnemy,
    EvilBuilding,
    Creep,
}

public enum CreatureSize
{
    Small,
    Medium,
    Large,
    Giant,
    Lethal,
}

public enum CombatType
{
    Melee,
    Ranged,
}

public enum ActionButton
{
    None,
    Light,
    ButtonB_Defend,
    Ultimate,
}

[Flags]
public enum WalkState
{
    Unknown = 1 << 0,
    Idle = 1 << 1,
    Standing = 1 << 2,
    Left = 1 << 3,
    Right = 1 << 4,
    MovingLeft = 1 << 5,
    MovingRight = 1 << 6,
    LockFacingLeft = 1 << 7,
    OmniMove = 1 << 8,
    Aggravated = 1 << 9,
    Berserking = 1 << 10,
    Using = 1 << 11,
    Stunned = 1 << 12,
}

[Flags]
public enum WalkMode
{
    Set = 1 << 0,
    Run = 1 << 4,
    Sprint = 1 << 5,
    Omni = 1 << 6,
    // The older locomotion's names of the same modes (BaseLocomotion): defence, walking, sprinting.
    Defensive = Set,
    Aggressive = Run,
    Attacks = Sprint,
}

public enum GroundedMode
{
    Any,
    Grounded,
    InTheAir,
    NonGrounded,
}

public enum DamageType
{
    Normal,
    Slash,
}

public enum StunDuration
{
    Regular,
    Short,
    Long,
    VeryShortIfUsedByMaster,
    ExtremelyShort,
}

[Flags]
public enum ActorSearchConditions
{
    None = 0,
    NotMe = 1 << 0,
    OnScreen = 1 << 1,
    VisibleOnly = 1 << 2,
    KindOfAlive = 1 << 3,
    Dying = 1 << 4,
    Possessed = 1 << 5,
    Berserker = 1 << 6,
    PossessedOrBerserker = 1 << 7,
    NeedRescue = 1 << 8,
    HasRoomForFlanker = 1 << 9,
    IsInFlankingRange = 1 << 10,
    CanBeAffectedByCondition = 1 << 11,
    // Together the combination ActorSearch.Resolve lets dead targets through (the resurrection search).
    DeadPlayerValkyrie = HasRoomForFlanker | Berserker,
    /// <summary>
    /// This alias is the single PossessedOrBerserker bit, while DeadPlayerValkyrie needs two bits
    /// set.
    /// </summary>
    VikingIsValkyrie = PossessedOrBerserker,
}

public enum DisabledAISource
{
    /// <summary>
    /// The values are distinct bits, so they can be OR-ed together. Without [Flags], though,
    /// ToString prints a combined value as a number.
    /// </summary>
    Berserk = 1,
    Stun = 2,
    Cutscene = 4,
}

public enum CollisionLayer
{
    Default = 0,
    HitBox = 23,
    AOE = 10,
}

public enum Stat
{
    Life,
    Attack,
    def,
    vulnerability,
    EXP,
    Glory,
    Level,
    WalkSpeed,
    MaximumStamina,
    StaminaRegenerationRate,
    PotionDropChange,
    ApplicationFrequency,
    magnet,
    DefOrb,
}

public enum StatType
{
    /// <summary>
    /// DefOrb takes Stat.DefOrb's value (13), so a cast between Stat and StatType keeps DefOrb.
    /// </summary>
    DefOrb = Stat.DefOrb,
}

public enum CreatureSubtype
{
    None,
}
