/// <summary>One hit: how much, from whom, and how it may be reduced, shielded or reported.</summary>
public class DmgInfo
{
    public int dmg;
    public bool isCrit;
    public ActorBrain damageSource;
    public bool gloriousDeath = true;
    public bool canBeShielded = true;
    public bool decreasedByDef = true;
    public bool ignoreImmunities;
    public bool woundAnimation = true;
    public bool triggerEffects = true;
    public bool FromCombo;
    public bool CanUseUpPowerUp = true;
    public DamageType damageType = DamageType.Normal;
    public AdditionalEffects AdditionalEffects;

    public DmgInfo()
    {
    }

    public DmgInfo(int dmg, bool isCrit = false, ActorBrain damageSource = null, bool gloriousDeath = true, bool canBeShielded = true, bool decreasedByDef = true, bool ignoreImmunities = false)
    {
        this.dmg = dmg;
        this.isCrit = isCrit;
        this.damageSource = damageSource;
        this.gloriousDeath = gloriousDeath;
        this.canBeShielded = canBeShielded;
        this.decreasedByDef = decreasedByDef;
        this.ignoreImmunities = ignoreImmunities;
    }
}

/// <summary>Anything an attack can hurt.</summary>
public interface IDamageable
{
    bool IsAlive();

    HitResult DoDamage(DmgInfo dmgInfo);
}

/// <summary>What a tactical AI agent needs to attack.</summary>
public interface IAttackAgent
{
    float AttackAngle();

    float AttackDistance();

    bool CanAttack();

    bool Attack(UnityEngine.Transform target);
}

/// <summary>The per-actor rules of combos and friendship.</summary>
public interface IConditionManager
{
    void Init(Stats stats);

    bool CheckComboConditions(ComboCondition conditions);

    bool IsFriendlyTowards(ActorBrain me, ActorBrain otherActor);

    void SetActorUlti(bool able);

    bool IsAbleToUlti();
}

/// <summary>Anything that spends stamina.</summary>
public interface IStaminaManager
{
    bool CanUseStamina();

    void UseStamina();
}
