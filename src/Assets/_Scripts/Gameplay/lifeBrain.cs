/*
 * Tracks an actor's hit points and resolves incoming hits and heals, raising events that other
 * code subscribes to. DoDamage puts each hit through immortality, dodge and parry checks.
 * CalculateDamage then scales it by defence, friendly fire, size-based shielding and
 * vulnerability, and DoDamage applies death's door, records statistics and achievements, and
 * raises Died or Damaged. Heal raises Healed, DropPoints and DropChampionItems spawn loot from
 * PointsDropOrigin when it is set, and transfer-damage children are counted so the owner learns
 * when the last one dies. Awake expects an ActorBrain on the same object.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using System.Linq;

/// <summary>
/// Event data for Damaged and Healed: Value is the amount hp actually changed by, ValueTotal the
/// computed or requested amount before overkill or clamping. DamageSource is null for heals.
/// </summary>
public class DamageHandler
{
	public DamageHandler(lifeBrain sender, int value, int valueTotal, ActorBrain damageSource, bool ignoreImmunities)
	{
		this.Sender = sender;
		this.Value = value;
		this.ValueTotal = valueTotal;
		this.DamageSource = damageSource;
		this.IgnoreImmunities = ignoreImmunities;
	}

	/// <summary>
	///  object causing the event
	/// </summary>
	public lifeBrain Sender { get; private set; }

	public ActorBrain DamageSource { get; private set; }

	// value of damage taken or healed
	public int Value { get; private set; }

    public int ValueTotal { get; private set; }

    public bool IgnoreImmunities { get; private set; }
}

/// <summary>
/// Event data for Died: Damage is the hp actually removed and ValueTotal the full computed hit.
/// lifeBrain.OnDeath never passes ThroughDisabling, so it stays false there.
/// </summary>
public struct DeathHandler
{
    public DeathHandler(lifeBrain sender, ActorBrain damageSource, int dmg, int dmgTotal, bool gloriousDeath, bool ignoreImmunities, bool throughDisabling = false)
    {
        this.Sender = sender;
        this.Damage = dmg;
        this.ValueTotal = dmgTotal;
        this.GloriousDeath = gloriousDeath;
        this.DamageSource = damageSource;
        this.IgnoreImmunities = ignoreImmunities;
        this.ThroughDisabling = throughDisabling;
    }

    //
    // summary:
    //     object causing the event.
    public lifeBrain Sender { get; private set; }

    public ActorBrain DamageSource { get; private set; }

    public bool GloriousDeath { get; private set; }
    public bool ThroughDisabling { get; private set; }

    // value of damage taken
    public int Damage { get; private set; }

    public int ValueTotal { get; private set; }

    public bool IgnoreImmunities { get; private set; }

}

public class lifeBrain : MonoBehaviour
{
    public int hp = 1;
    /// <summary>
    /// Upper bound for Heal's clamp and the divisor of HpPercent.
    /// </summary>
    public int maxHp
    {
        get;
        set;
    }

    public int def
    {
        get;
        set;
    }



    /// <summary>
    /// Counter used as a flag: any positive value makes IsDodging true, and DoDamage then returns
    /// Dodged before any damage is computed.
    /// </summary>
    public int dodging
    {
        get;
        set;
    }

    /// <summary>
    /// Any positive value makes IsParrying true; hits that can be shielded are then parried unless
    /// the owner is tripped or stunned.
    /// </summary>
    public int parrying
    {
        get;
        set;
    }

    public bool IsDodging
    {
		get 
		{
            return dodging > 0;
		}
    }

    public bool IsParrying
    {
        get
        {
            return parrying > 0;
        }
    }

    [HideInInspector]
	public int points;
	/// <summary>
	/// Blocks all damage except hits that set ignoreImmunities, such as KillMe.
	/// </summary>
	public bool immortal;
	public bool DemandBossHpBar;
	public bool WillActivateHpBarInCutscene;
	/// <summary>
	/// Asked for a splatter at this object's position when a hit with a source brings hp to zero or
	/// below.
	/// </summary>
	public BloodSplatterSpawner BloodSplatterSpawner;
	/// <summary>
	/// When set, points and champion drops start here instead of at the owner's transform.
	/// </summary>
	public Transform PointsDropOrigin;
	public DropDirection DropDirection = DropDirection.AwayFromAttacker;

	private ActorBrain _owner;
    public ActorBrain Owner
    {
        get { return _owner;  }
    }

    /// <summary>
    /// Float division, so hp 3 of maxHp 4 gives 0.75 rather than integer 0.
    /// </summary>
    public float HpPercent
    {
        get
        {
            return (float)hp / (float)maxHp;
        }
    }

    public bool IsFullHP
    {
        get
        {
            return hp == maxHp;
        }
    }

    [HideInInspector]
    public int dmgWhenDefending = 5;

    /// <summary>
    /// God mode only covers actors whose owner has a Player, so enemies stay mortal while the cheat
    /// is on.
    /// </summary>
    private bool IsImmortal()
	{ 
		//make sure the actor you want immortal is the player
		return immortal || (GameGlobals.Cheats.godMode && _owner != null && _owner.Player != null);
	}

	private const float c1p180 = 0.005555f;
	private const float c1p240 = 0.004166f;

	private const float c1p1p40 = 0.7142857f;

    [HideInInspector]
    public HPBarUI hpBarReference;
    /// <summary>
    /// When true, hits that can be shielded get the size-based reduction in CalculateDamage and
    /// report Blocked instead of Damaged.
    /// </summary>
    public bool DefenceMode;
    protected void Awake()
	{
        // Resolved in Awake so _owner is ready before any Start runs; a missing ActorBrain is only
        // logged, and DoDamage then reports AlreadyDead.
        _owner = GetComponent<ActorBrain>();
        if (_owner == null)
        {
            Debug.LogErrorFormat("lifeBrain.Start _owner is null, must be attached to an Actor. {0}", this.gameObject.name);
        }
	}

	protected virtual void Start() {
	}

    private void OnDamaged(int dmg, int dmgTotal, ActorBrain source, bool ignoreImmunities)
    {
        this.Damaged.Invoke(new DamageHandler(this, dmg, dmgTotal, source, ignoreImmunities));
    }

    private void OnDeath(ActorBrain source, bool gloriousDeath, int dmgCaused, int dmgTotal, bool ignoreImmunities)
    {
        Died.Invoke(new DeathHandler(this, source, dmgCaused, dmgTotal, gloriousDeath, ignoreImmunities));
    }

	public GenericEvent<DamageHandler> Healed = new GenericEvent<DamageHandler>();
	public GenericEvent<DamageHandler> Damaged = new GenericEvent<DamageHandler>();
    public GenericEvent<DeathHandler> Died = new GenericEvent<DeathHandler>();

	/// <summary>
	/// Maps defence to a damage multiplier on a falling log curve after clamping defence to [0,
	/// maxDef]. Traced: effectiveDef 0 gives x 0 and log10(0.185) about -0.733, so y is about
	/// 1.003; effectiveDef 240 gives x about 1.0 and log10(1.185) about 0.074, so y is about 0.43.
	/// </summary>
	public static float GetDefToDmgModifier(float effectiveDef, float maxDef)
	{
		effectiveDef = Mathf.Clamp(effectiveDef, 0, maxDef);
        float x = effectiveDef * c1p240; //instead of dividing by other number, we multiply by reciprocal
        float y = -(Mathf.Log10(x + 0.185f) * c1p1p40 - 0.48f);
		return y;
	}

    /// <summary>
    /// Reciprocal of the damage multiplier, about 2.3 at effectiveDef 240: how many times further
    /// the same hp stretches.
    /// </summary>
    public static float GetDefToDmgToHpModifier(float effectiveDef, float maxDef)
    {
        return 1f / GetDefToDmgModifier(effectiveDef, maxDef);
    }

    public static int GetDefModifiedDamage(int dmg, float effectiveDef, float maxDef)
    {
        // calculate value of def
        float defModifier = GetDefToDmgModifier(effectiveDef, maxDef);
        // Rounds up, so a positive hit never drops to 0; at zero defence 10 damage becomes
        // ceil(10.03) = 11.
        int dmgDefReduced = Mathf.CeilToInt(dmg * defModifier);

        return dmgDefReduced;
    }

    private int CalculateDamage(int dmg, bool decreaseByDef, bool friendlyFire, bool shielded, CreatureSize? attackerSize = null)
    {
        // calculate value of def
        float maxDef = GameGod.I.MaxDef;

        int dmgDefReduced = 0;
        // Additive bonuses come before the multiplicative one: def 50 with +10 and x1.2 gives 72.
        float effectiveDef = (def + this.Owner.GetAdditiveBonus(Stat.def)) * this.Owner.GetMultiplicativeBonus(Stat.def);
        if (decreaseByDef)
        {
            dmgDefReduced = GetDefModifiedDamage(dmg, effectiveDef, maxDef);
        }
        else
        {
            dmgDefReduced = dmg;
        }

		if (friendlyFire)
		{
			// Integer division truncates, so 7 becomes 3.
			dmgDefReduced = (int)(dmgDefReduced / 2);
		}

        // Only Small, Medium and Large have reductions; Lethal or an unknown attacker size leaves
        // the value unchanged. Each defenceAgains value is the fraction removed, so 0.25 turns 10
        // into ceil(7.5) = 8.
        if (shielded && attackerSize.HasValue)
        {
            switch (attackerSize.Value)
            {
                case CreatureSize.Small:
                    dmgDefReduced = Mathf.CeilToInt(dmgDefReduced * (1f - this._owner.defenceAgainsSmall));
                    break;
                case CreatureSize.Medium:
                    dmgDefReduced = Mathf.CeilToInt(dmgDefReduced * (1f - this._owner.defenceAgainsMedium));
                    break;
                case CreatureSize.Large:
                    dmgDefReduced = Mathf.CeilToInt(dmgDefReduced * (1f - this._owner.defenceAgainsLarge));
                    break;
            }
        }

        // Vulnerability is applied last and whatever decreaseByDef says, so it also scales hits
        // that skip defence.
        dmgDefReduced = Mathf.CeilToInt(dmgDefReduced * this._owner.GetMultiplicativeBonus(Stat.vulnerability));

        return dmgDefReduced;
    }

    /// <summary>
    /// Plays WoundAnimation once, without looping, on track 2 of the owner's Spine animation state;
    /// skipped when the name is empty or the owner's attacks cannot be reset.
    /// </summary>
    public void PlayWoundAnimation()
    {
        if (string.IsNullOrEmpty(WoundAnimation))
        {
            return;
        }

        if (_owner.CanMyAttacksBeReset == false)
        {
            return;
        }
        _owner.SpineSkeletonAnimation.state.SetAnimation(2, WoundAnimation, false);

    }

    /// <summary>
    /// Convenience overload that packs its arguments into a DmgInfo.
    /// </summary>
    public HitResult DoDamage(int dmg, out int dmgCaused, bool isCrit = false, ActorBrain damageSource = null, bool gloriousDeath = true, bool canBeShielded = true, bool decreasedByDef = true, bool ignoreImmunities = false)
    {
        return this.DoDamage(new DmgInfo(dmg, isCrit, damageSource, gloriousDeath, canBeShielded, decreasedByDef, ignoreImmunities), out dmgCaused);
    }

    /// <summary>
    /// Returns how the hit resolved and, through dmgCaused, how much hp it removed (0 when dodged,
    /// parried or immune). Order matters: avoidance is checked before statistics, so dodges and
    /// parries are not counted as hits; damage is computed before death's door caps it; HealthCheck
    /// runs before Died or Damaged is raised.
    /// </summary>
    public HitResult DoDamage(DmgInfo dmgInfo, out int dmgCaused)
    {
        if (_owner == null)
        {
            dmgCaused = 0;
            // Unity's overloaded equality makes this true for a destroyed component, so a hit
            // landing after destruction returns without logging.
            if (this == null)
            {
                return HitResult.AlreadyDead;
            }
            else
            {
                Debug.LogErrorFormat("lifeBrain.DoDamage _owner is null, initialization fail? {0}", this.gameObject.name);
                return HitResult.AlreadyDead;
            }
        }

        dmgCaused = 0;
        bool isImmortal = IsImmortal();
		// Amounts to not immortal or ignoring immunities; an actor already at hp 0 also falls
		// through to the Immortal result below.
		bool mortalToDamage = !isImmortal || (isImmortal && dmgInfo.ignoreImmunities);


        if (hp > 0 && mortalToDamage)
        {
            CreatureSize?  sourceSize = null;
            if (dmgInfo.damageSource != null)
            {
                sourceSize = dmgInfo.damageSource.Stats.CreatureSize;
            }
            // unless hit through disabling (ignoreImmunities), check for Dodge or Parry
            if (!dmgInfo.ignoreImmunities)
            {
                if (IsDodging)
                {
                    return HitResult.Dodged;
                }
                else if (
                        (sourceSize.HasValue && sourceSize.Value ==  CreatureSize.Lethal)
                        || (dmgInfo.canBeShielded && IsParrying && !_owner.IsTripped && !_owner.IsStunned)
                        )
                {
                    // A Lethal-size attacker is always reported as Parried, even with no parry
                    // active, but only a real parry notifies the owner through HitParried.
                    if (sourceSize.HasValue == false || sourceSize.Value != CreatureSize.Lethal)
                    {
                        _owner.HitParried();
                    }
                    return HitResult.Parried;
                }
            }

            // VTsCounter stats - is hit confirmed (to avoid gathering data from SeparateCollider attacks)
            if (dmgInfo.damageSource != null
                && dmgInfo.damageSource.Player != null
                && dmgInfo.damageSource.Player.currentHitCountedToStats)
            {
                VikingPlayer p = dmgInfo.damageSource.Player;
                // Consuming the flag means only the first target damaged while it is set adds to
                // attacksHit.
                p.currentHitCountedToStats = false;
                p.PlayerProfile.levelStatistics.attacksHit += 1;
            }

            if (dmgInfo.damageSource != null && _owner.Player != null)
            {
                _owner.Player.PlayerProfile.levelStatistics.gettingHit += 1;
            }


            bool friendlyFire = false;
			// Set only when both the attacker and this actor belong to players; CalculateDamage
			// then halves the hit.
			if (dmgInfo.damageSource != null && dmgInfo.damageSource.Player != null && this._owner.Player != null)
			{
				friendlyFire = true;
			}

            bool shielded = DefenceMode && dmgInfo.canBeShielded;
            int dmgChanged = CalculateDamage(dmgInfo.dmg, dmgInfo.decreasedByDef, friendlyFire, shielded, sourceSize);

            // if ignore immunities, do not apply deaths door
			if (!dmgInfo.ignoreImmunities && this.Owner.CanBeSavedByDeathsDoor() && dmgChanged >= this.hp && this.hp > 1)
			{
				if (this.Owner.Player != null)
				{
					// Leaves exactly 1 hp: with hp 5 and a computed hit of 8, the hit becomes 4.
					// Requiring hp above 1 means a player already on 1 hp is not saved again.
					dmgChanged = this.hp - 1;
					this.Owner.AtDeathsDoor();
				}
			}

            // A zero result leaves hp untouched, yet HealthCheck and the Damaged event below still
            // run with 0.
            if (dmgChanged > 0)
            {
                hp -= dmgChanged;

                if (dmgInfo.damageSource != null && dmgInfo.woundAnimation)
                {
                    PlayWoundAnimation();
                }

                if (dmgInfo.damageSource != null )
                {
                    // Falls back to TranzitiveKillPlayer when the direct source has no player, so
                    // a player is still credited; hits on Spawned actors are not counted.
                    VikingPlayer p = dmgInfo.damageSource.Player
                                    ?? dmgInfo.damageSource.TranzitiveKillPlayer;

                    if (p != null
                        && _owner.ActorType != ActorType.Spawned)
                    {
                        VikingTypes myVikingType = p.Viking == null ? VikingTypes.AnyNonViking : p.Viking.VikingType;
                        p.PlayerProfile.levelStatistics.ReportVikingDmg(myVikingType, dmgChanged);
                        GameProfileManager.Instance.globalProfile.achievementStats.UpdateStats(
                            new DFVAchievements.AchievementStatsChangedArgs(DFVAchievements.AchievementReportType.DamageDoneToEnemies,
                            dmgChanged, 0));
                    }
                }
            }

            // Overkill is removed: hp 5 hit for 8 leaves hp -3, so dmgCaused is 8 + (-3) = 5.
            dmgCaused = dmgChanged;
            if (hp < 0)
            {
                dmgCaused += hp;//hp is negative number
            }

            // Kill credit and blood need a source; a sourceless lethal hit such as KillMe skips
            // both but still raises Died.
            if (hp <= 0 && dmgInfo.damageSource != null)
            {
                VikingPlayer p = dmgInfo.damageSource.Player 
                                ?? dmgInfo.damageSource.TranzitiveKillPlayer;

                if (p != null 
                    && _owner.ActorType != ActorType.Spawned)
                {
                    p.PlayerProfile.levelStatistics.enemiesKilled += 1;
                    DFVAchievements.AchievementStatsChangedArgs args
                        = new DFVAchievements.AchievementStatsChangedArgs(DFVAchievements.AchievementReportType.IncrementActorKilledCounter, 1, 0);
                    args.killingAs = dmgInfo.damageSource.Stats.CreatureSubtype;
                    // True only when both the killer and this actor carry the Enemy tag.
                    args.enemyByEnemy = (dmgInfo.damageSource.tag == "Enemy" && this._owner.tag == "Enemy");

                    // The per-character kill count and identity are only reported for a Player
                    // actor with a Viking; other killers report AnyNonViking.
                    if (p.Actor.ActorType == ActorType.Player
                        && p.Viking != null)
                    {
                        p.Actor.enemiesKilledByThisChar += 1;
                        args.enemiesKilledBySource = p.Actor.enemiesKilledByThisChar;
                        args.actorGuid = p.Actor.ActorGuid;
                        args.vikingType = p.Viking.VikingType;
                    }
                    else
                    {
                        args.vikingType = VikingTypes.AnyNonViking;
                    }
                    args.killingWhilePossessing = p.Actor.Stats.CreatureSubtype;

                    GameProfileManager.Instance.globalProfile.achievementStats.UpdateStats(args);
                }

                if (BloodSplatterSpawner != null)
                {
                    this.BloodSplatterSpawner.GetSplatter(this.gameObject.transform.position);
                }
            }

            // Receives the full computed hit, not the overkill-trimmed amount, and runs before hp
            // is clamped.
            this._owner.HealthCheck(dmgChanged);

            if (hp <= 0)
            {
                // Clamped so later reads never see the negative value; the overkill is already
                // taken out of dmgCaused.
                hp = 0;
                OnDeath(dmgInfo.damageSource, dmgInfo.gloriousDeath, dmgCaused, dmgChanged, dmgInfo.ignoreImmunities);
                return HitResult.Killed;
            }
            else
            {
                OnDamaged(dmgCaused, dmgChanged, dmgInfo.damageSource, dmgInfo.ignoreImmunities);
                // Blocked still means damage was taken; it only reports that the shielded path was
                // used.
                if (shielded)
                {
                    return HitResult.Blocked;
                }
                return HitResult.Damaged;
            }
        }
        else
        {
            return HitResult.Immortal;
        }
    }

    /// <summary>
    /// Deals hp + 1 with ignoreImmunities, no shielding and no defence, so immortality, dodge,
    /// parry and death's door are all bypassed; vulnerability still scales it. No source is passed,
    /// so no kill is credited.
    /// </summary>
    public void KillMe()
    {
        int uselessInt;
        DoDamage(hp + 1, out uselessInt, false, null, true, false, false, ignoreImmunities: true);
    }


    /// <summary>
    /// Only Champion and Unique have a drop file; any other value drops nothing. The side is picked
    /// once for the whole drop.
    /// </summary>
    public void DropChampionItems(ActorBrain awayFrom, SpecialType special)
    {
        ActorDropFile df = null;
        Transform dropTransform = _owner.Transform;

        if (PointsDropOrigin != null)
        {
            dropTransform = PointsDropOrigin;
        }

        if (special == SpecialType.Champion)
        {
            df = GameGod.I.DropRedChampion;
        }
        else if (special == SpecialType.Unique)
        {
            df = GameGod.I.DropPurpleChampion;
        }

        if (df != null)
        {
            bool left = false;
            switch (DropDirection)
            {
                case DropDirection.AwayFromAttacker:
                    if (awayFrom != null)
                    {
                        // The drop goes left when the attacker stands to the right of it; with no
                        // attacker, left stays false.
                        if (awayFrom.Transform.position.x > dropTransform.position.x)
                        {
                            left = true;
                        }
                    }
                    break;
                case DropDirection.Left:
                    left = true;
                    break;
                case DropDirection.Right:
                    left = false;
                    break;
                case DropDirection.Random:
                    left = UnityEngine.Random.value > 0.5f;
                    break;
                case DropDirection.TowardsCameraCenter:
                    left = (GameGlobals.Global.ActualCameraPosition.x < dropTransform.position.x);
                    break;
                default:
                    break;

            }

            df.DoDrop(left, additionalForce: AdditionalDropForce, startTransform: dropTransform);
        }
    }

    /// <summary>
    /// Splits pointsTotal greedily into orbs, largest first, trying double chunks before single
    /// ones: gold orbs for huge and big values, plain orbs for small. With smallPts 1, bigPts 5 and
    /// hugePts 25, 13 points give a gold orb of 10, then plain orbs of 2 and 1. Zero or negative
    /// totals drop nothing.
    /// </summary>
    public void DropPoints(int pointsTotal, ActorBrain awayFrom, float additionalForce = 0)
    {
        if (CanDropPoints == false)
        {
            return;
        }

        Transform dropTransform = _owner.Transform;

        if (PointsDropOrigin != null)
        {
            dropTransform = PointsDropOrigin;
        }

        int hugePts = GameGod.I.HugeOrbPoints;
        int bigPts = GameGod.I.BigOrgPoints;
        int smallPts = GameGod.I.SmallOrbPoints;

        if (pointsTotal != 0)
        {
            int rerolls = pointsTotal;
            while (rerolls > 0)
            {
                int decReroll = 0;
                GameObject loot;

                if (rerolls >= hugePts * 2)
                {
                    loot = GameObjectPool.I.GetObjectForType("orb_gold");
                    decReroll = hugePts * 2;
                }
                else if (rerolls >= hugePts)
                {
                    loot = GameObjectPool.I.GetObjectForType("orb_gold");
                    decReroll = hugePts;
                }
                else if (rerolls >= bigPts * 2)
                {
                    loot = GameObjectPool.I.GetObjectForType("orb_gold");
                    decReroll = bigPts * 2;
                }
                else if (rerolls >= bigPts)
                {
                    loot = GameObjectPool.I.GetObjectForType("orb_gold");
                    decReroll = bigPts;		
                }
				else if (rerolls >= smallPts * 2)
                {
                    loot = GameObjectPool.I.GetObjectForType("orb");
                    decReroll = smallPts * 2;
                }
                else
                {
                    loot = GameObjectPool.I.GetObjectForType("orb");
                    decReroll = smallPts;
                }
                 rerolls -= decReroll;
                orbBrain ob = loot.GetComponent<orbBrain>();
                loot.transform.position = dropTransform.position + ob.SpawnOffset;
                bool left = false;
                // Direction is chosen per orb, so Random can scatter orbs to both sides.
                switch (DropDirection)
                {
                    case DropDirection.AwayFromAttacker:
                        if (awayFrom != null)
                        {
                            if (awayFrom.Transform.position.x > dropTransform.position.x)
                            {
                                left = true;
                            }
                        }
                        break;
                    case DropDirection.Left:
                        left = true;
                        break;
                    case DropDirection.Right:
                        left = false;
                        break;
                    case DropDirection.Random:
                        left = UnityEngine.Random.value > 0.5f;
                        break;
                    case DropDirection.TowardsCameraCenter:
                        left = (GameGlobals.Global.ActualCameraPosition.x < dropTransform.position.x);
                        break;
                    default:
                        break;

                }
                ob.AdditionalExplosionForce = AdditionalDropForce + additionalForce;
                ob.CalculateExplosionVector(left);
				// The last orb carries only what was left: with 3 points remaining and smallPts 5,
				// rerolls becomes -2 and that orb gets -2 + 5 = 3.
				if (rerolls > 0)
                {
                    ob.experience = decReroll;
                }
                else
                {
                    ob.experience = rerolls + decReroll;
                }
                ob.Drop();
            }
        }
    }

    public void Clear()
    {
        Healed.Clear();
        Damaged.Clear();
        Died.Clear();
    }

    public bool CanDropPoints = true;

    void OnDisable()
    {

    }

    /// <summary>
    /// Clamps hp to [0, maxHp] and reports the real change: hp 8 of 10 healed by 5 gives Value 2
    /// and ValueTotal 5. A negative amount lowers hp, but not below 0, and never raises Died.
    /// Leaving death's door needs hp above half of maxHp in integer division, so maxHp 9 needs hp
    /// 5.
    /// </summary>
    public void Heal(int perHitAmount)
    {
        int dmgChk = this.hp;

        dmgChk += perHitAmount;

        dmgChk = Mathf.Clamp(dmgChk, 0, maxHp);

        int finalAmount = dmgChk - this.hp;

        this.hp = dmgChk;

        DamageHandler dh = new DamageHandler(this, finalAmount, perHitAmount, null, false);

        if (this.Owner.IsAtDeathsDoor)
        {
            if (hp > maxHp / 2)
            {
                this.Owner.NotAtDeathsDoor();
            }
        }

        this.Healed.Invoke(dh);
    }

    private List<TransferDamage> _children;

    public string WoundAnimation = "Wound";
    /// <summary>
    /// Added to each orb's explosion force and passed to champion drops.
    /// </summary>
    public FloatOptionalRange AdditionalDropForce = 0;

    /// <summary>
    /// Creates the list on first use; TransferDamageDied relies on at least one registration having
    /// come first.
    /// </summary>
    public void RegisterTrasferDamage(TransferDamage transferDamage)
    {
        if (this._children == null)
        {
            this._children = new List<TransferDamage>();
        }
        this._children.Add(transferDamage);
    }

    /// <summary>
    /// The owner is told through AllTransferDamagesDied once the last registered child is removed.
    /// </summary>
    public void TransferDamageDied(TransferDamage transferDamage)
    {
        this._children.Remove(transferDamage);
        if (this._children.Count == 0)
        {
            this._owner.AllTransferDamagesDied();
        }
    }

    public bool DelayHpBarVisibilitynUntilMet = true;
    public float mnoznikPunktowZaLevel = 1f;
}
