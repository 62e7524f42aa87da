using UnityEngine;

/// <summary>
/// This class represents an bonus effect for some stat
/// </summary>
[System.Serializable]
public class AuraStatBonusEffect : Effect, IStatEffect
{
    /// <summary>
    /// Overwritten effect
    /// </summary>
    protected Material _material;

    /// <summary>
    /// The stat to which the bonus will be applied
    /// </summary>
    [SerializeField]
    protected Stat _stat;

    /// <summary>
    /// Bonus added
    /// </summary>
    [SerializeField]
    protected int _additiveBonus;

    /// <summary>
    /// What's going on when one effect is applied on top of the same
    /// </summary>
    [SerializeField]
    protected EffectMergeStrategies _effectMergeStrategies;

    /// <summary>
    /// Used when the same stat comes from a different source actor.
    /// </summary>
    [SerializeField]
    protected EffectMergeStrategies _effectMergeStrategiesDifferentSources;

    /// <summary>
    /// Bonus multiplier
    /// </summary>
    [SerializeField]
    protected float _multiplicativeBonus = 1.0f;

    /// <summary>
    /// Returns the stat
    /// </summary>
    public Stat Stat { get { return _stat; } }

    /// <summary>
    /// Backed by serialized fields so both strategies are stored with the effect, not kept only in
    /// memory.
    /// </summary>
    public override EffectMergeStrategies MergeStrategy
    {
        get
        {
            return _effectMergeStrategies;
        }
        set
        {
            _effectMergeStrategies = value;
        }
    }
    public override EffectMergeStrategies MergeStrategyDifferentSources
    {
        get
        {
            return _effectMergeStrategiesDifferentSources;
        }
        set
        {
            _effectMergeStrategiesDifferentSources = value;
        }
    }

    #region IStatEffect implementation

    float IStatEffect.MultiplicativeBonus { get { return _multiplicativeBonus; } }
    /// <summary>
    /// The int bonus widens to float for the interface.
    /// </summary>
    float IStatEffect.AdditiveBonus { get { return _additiveBonus; } }

    #endregion IStatEffect implementation

	/// <summary>
	/// Changes the bonuses on this instance without applying it again.
	/// </summary>
	public void SetBonuses(int a, float m)
	{
		_additiveBonus = a;
		_multiplicativeBonus = m;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="AuraStatBonusEffect"/> class.
	/// </summary>
	/// <param name="stat">Stat.</param>
	/// <param name="additive">Additive.</param>
	/// <param name="multiplicative">Multiplicative.</param>
    public AuraStatBonusEffect(Stat stat, int additive, float multiplicative, ActorBrain source)
    {
        // Duration is float.MaxValue, so the effect reports as endless.
        this.Duration = float.MaxValue;
        this._additiveBonus = additive;
        this._multiplicativeBonus = multiplicative;
        this._stat = stat;
        Source = source;
    }

    public AuraStatBonusEffect(Stat stat, int additive, float multiplicative, Sprite icon, ActorBrain source)
    {
        this.Duration = float.MaxValue;
        this._additiveBonus = additive;
        this._multiplicativeBonus = multiplicative;
        this._stat = stat;
        Source = source;
        this._icon = icon;
    }

	public AuraStatBonusEffect() {}

	/// <summary>
	/// Evaluates the merge startegy with another effects
	/// </summary>
	/// <returns>The merge strategy result.</returns>
	/// <param name="effect">Effect.</param>
	public override EffectMergeStrategies EffectMergeStrategy(IEffect effect)
    {
		// Unlike StatBonusEffect, EffectSource is not compared: same stat from the same actor uses
		// MergeStrategy, same stat from another actor uses MergeStrategyDifferentSources.
		var e = effect as AuraStatBonusEffect;

        if (e != null)
        {
            if (_stat == e.Stat)
            {
                if (Source == e.Source)
                {
                    return MergeStrategy;
                }
                else
                {
                    return MergeStrategyDifferentSources;
                }
            }
            else
            {
                return EffectMergeStrategies.KeepBoth;
            }
        }
        else
        {
            return EffectMergeStrategies.KeepBoth;
        }
    }

    /// <summary>
    /// Keeps the base hash; Equals is not overridden, so identity stays the rule.
    /// </summary>
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Applies the effect to the actor.
    /// </summary>
    /// <returns>The effect timer.</returns>
    /// <param name="actor">Actor.</param>
    /// <param name="startTime">Start time.</param>
    /// <param name="bonusDuration">Bonus duration.</param>
    public override IEffectTimer ApplyTo(ActorBrain actor, float startTime, float bonusDuration)
    {
		if (_stat == Stat.Life)
		{
            // Life heals the integer bonus once and registers no stat effect.
            actor.Heal(_additiveBonus, true);
		}
		else
		{
            actor.StatEffectManager.AddStatEffect(_stat, this);
        }
        // Always an AuraEffectTimer, so the effect stays until removed.
        return new AuraEffectTimer(startTime, float.MaxValue, this);
    }

    /// <summary>
    /// Removes the effect from the actor.
    /// </summary>
    /// <param name="actor">Actor.</param>
    public override void RemoveFrom(ActorBrain actor)
    {
        if (_stat == Stat.Life)
        {
        }
        else
        {
            // Guards let removal run after the actor or its stat manager is gone.
            if (actor == null)
                return;
            if (actor.StatEffectManager == null)
                return;

            actor.StatEffectManager.RemoveStatEffect(_stat, this);
        }
    }

    public bool AreConditionsMet(ActorBrain actor, StatEffectArgs args = null)
    {
        return true;
    }

    public void Used()
    {

    }
}
