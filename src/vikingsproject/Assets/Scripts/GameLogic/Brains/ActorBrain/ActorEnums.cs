using System;

[Flags]
public enum ActorType
{
    None = 0,
    Player = 1 << 0,
    PLAYER = Player,
    Viking = 1 << 1,
    VIKING = Viking,
    SHORT_RANGE_VIKING = 1 << 2,
    Follower = 1 << 3,
    FOLLOWER = Follower,
    Berserker = 1 << 4,
    Enemy = 1 << 5,
    Ranged = 1 << 6,
    Special = 1 << 7,
    Unique = 1 << 8,
    Valkyrie = 1 << 9,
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
    None = 0,
    Normal = 1 << 0,
    Active = 1 << 1,
    Main = 1 << 2,
    Possessed = 1 << 3,
    Attacking = 1 << 4,
    Hitting = 1 << 5,
    Charging = 1 << 6,
    BowStance = 1 << 7,
    Berserk = 1 << 8,
    Berserker = 1 << 9,
    Berserking = 1 << 10,
    NeedRescue = 1 << 11,
    NeedsRescue = NeedRescue,
    InParty = 1 << 12,
    Friendly = 1 << 13,
    Incapacitated = 1 << 14,
    NonHostileTowardsEnemies = 1 << 15,
    Patrolling = 1 << 16,
    Ult_InTransit = 1 << 17,
    OutOfCombat = 1 << 18,
    InDeathMatch = 1 << 19,
    Defeated = 1 << 20,
    Dead = 1 << 21,
    StateKilled = 1 << 22,
    Corpse = 1 << 23,
}

public enum CreatureType
{
    Viking,
    Human,
    Animal,
    Enemy,
    Npc,
    Player,
    PossessableEnemy,
    EnemyPlyable,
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
    Unknown = 0,
    Idle = 1 << 0,
    Standing = 1 << 1,
    Left = 1 << 2,
    Right = 1 << 3,
    MovingLeft = 1 << 4,
    MovingRight = 1 << 5,
    LockFacingLeft = 1 << 6,
    OmniMove = 1 << 7,
    Aggravated = 1 << 8,
    Berserking = 1 << 9,
    Using = 1 << 10,
    Stunned = 1 << 11,
}

[Flags]
public enum WalkMode
{
    Set = 0,
    Aggressive = 1 << 0,
    Defensive = 1 << 1,
    Attacks = 1 << 2,
    Run = 1 << 3,
    Sprint = 1 << 4,
    Omni = 1 << 5,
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
    DeadPlayerValkyrie = 1 << 12,
    VikingIsValkyrie = 1 << 13,
}

public enum DisabledAISource
{
    Berserk = 1,
    Stun = 2,
    Cutscene = 4,
}

public enum CollisionLayer
{
    Default = 0,
    HitBox = 9,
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
    DefOrb = Stat.DefOrb,
}

public enum CreatureSubtype
{
    None,
}
