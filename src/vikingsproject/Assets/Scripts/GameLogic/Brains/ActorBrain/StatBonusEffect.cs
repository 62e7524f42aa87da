using UnityEngine;

/// <summary>
/// This class represents an bonus effect for some stat
/// </summary>
[System.Serializable]
public class StatBonusEffect : Effect, IStatEffect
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
    protected float AdditiveBonus;

    /// <summary>
    /// Bonus multiplier
    /// </summary>
    [SerializeField]
    protected float MultiplicativeBonus = 1.0f;

    /// <summary>
    /// Returns the stat
    /// </summary>
    public Stat Stat { get { return _stat; } }

    #region IStatEffect implementation

    /// <summary>
    /// Explicit interface members expose the serialized bonuses under the interface names.
    /// </summary>
    float IStatEffect.MultiplicativeBonus { get { return MultiplicativeBonus; } }
    float IStatEffect.AdditiveBonus { get { return AdditiveBonus; } }

    #endregion IStatEffect implementation

    /// <summary>
    /// Initializes a new instance of the <see cref="StatBonusEffect"/> class.
    /// </summary>
    /// <param name="duration">Duration.</param>
    /// <param name="stat">Stat.</param>
    /// <param name="additive">Additive.</param>
    /// <param name="multiplicative">Multiplicative.</param>
    public StatBonusEffect(float duration, Stat stat, float additive, float multiplicative)
    {
        this.Duration = duration;
        AdditiveBonus = additive;
        MultiplicativeBonus = multiplicative;
        this._stat = stat;
    }

    public StatBonusEffect(float duration, Stat stat, float additive, float multiplicative, Sprite icon)
    {
        this.Duration = duration;
        AdditiveBonus = additive;
        MultiplicativeBonus = multiplicative;
        this._stat = stat;
        this._icon = icon;
    }

    /// <summary>
    /// Leaves MultiplicativeBonus at 1 and the rest at their defaults.
    /// </summary>
    public StatBonusEffect() {}

    /// <summary>
    /// Evaluates the merge startegy with another effects
    /// </summary>
    /// <returns>The merge strategy result.</returns>
    /// <param name="effect">Effect.</param>
    public override EffectMergeStrategies EffectMergeStrategy(IEffect effect)
    {
        // Same stat from the same actor and EffectSource uses MergeStrategy; same stat with any
        // other source uses MergeStrategyDifferentSources; another stat or type is kept alongside.
        // AuraStatBonusEffect is not a StatBonusEffect, so the two never merge here.
        var e = effect as StatBonusEffect;

        if (e != null)
        {
            if (_stat == e.Stat)
            {
                if (Source == e.Source)
                {
                    if (EffectSource == e.EffectSource)
                    {
                        return MergeStrategy;
                    }
                    else return MergeStrategyDifferentSources;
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
    /// Applies the effect to the actor.
    /// </summary>
    /// <returns>The effect timer.</returns>
    /// <param name="actor">Actor.</param>
    /// <param name="startTime">Start time.</param>
    /// <param name="bonusDuration">Bonus duration.</param>
    public override IEffectTimer ApplyTo(ActorBrain actor, float startTime, float bonusDuration)
    {
        // Life is a one-off heal, rounded up from AdditiveBonus, and registers no stat effect,
        // which is why RemoveFrom does nothing for Life.
        if (_stat == Stat.Life)
        {
            actor.Heal(Mathf.CeilToInt(AdditiveBonus), true);
        }
        else
        {
            actor.StatEffectManager.AddStatEffect(_stat, this);
        }
        // A positive Duration gives a timed effect; zero or less makes it last until removed.
        // bonusDuration only lengthens timed ones.
        if (Duration > 0)
            return new EffectTimer(startTime, Duration + bonusDuration, this);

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
            actor.StatEffectManager.RemoveStatEffect(_stat, this);
        }
    }

    public bool AreConditionsMet(ActorBrain actor, StatEffectArgs args = null)
    {
        // No conditions: the bonus always applies.
        return true;
    }

    public void Used()
    {

    }
}
