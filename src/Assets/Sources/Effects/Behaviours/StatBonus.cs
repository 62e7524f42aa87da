/*
 * Stat effect with fixed serialized bonuses (additive 0 and multiplicative 2 by default) that
 * registers itself under its Stat with a StatEffectManager. It uses the actor's manager when
 * played on an actor, GameGod's when played globally, and the player's when played on a player.
 * AreConditionsMet only requires the actor to be alive; subclasses narrow it.
 */
using UnityEngine;

public class StatBonus : EffectBehaviour, IStatEffect
{
    [SerializeField] protected float _additiveBonus = 0.0f;

    [SerializeField] protected float _multiplicativeBonus = 2.0f;

    [SerializeField] protected Stat _stat = Stat.ApplicationFrequency;

    public virtual float MultiplicativeBonus { get { return _multiplicativeBonus; } }

    public virtual float AdditiveBonus { get { return _additiveBonus; } }

    public Stat Stat { get { return _stat; } }

    /// <summary>
    /// Raises the Ticked hub event when called through IStatEffect.
    /// </summary>
    public void Used()
    {
        _hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.Ticked));
    }

    public virtual bool AreConditionsMet(ActorBrain actor, StatEffectArgs args = null)
    {
        return actor.IsAlive();
    }

    public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
    {
        base.Play(actor, target, effect, targetPosition, args);
        actor.StatEffectManager.AddStatEffect(Stat, this);
    }

    public override void PlayGlobal(EffectDefinition effect)
    {

        base.PlayGlobal(effect);
        GameGod.I.StatEffectManager.AddStatEffect(Stat, this);

    }

    /// <summary>
    /// Unlike the other two entry points, this one does not call base; it only registers with the
    /// player's manager.
    /// </summary>
    public override void PlayOnPlayer(EffectDefinition effect, VikingPlayer player)
    {
        player.StatEffectManager.AddStatEffect(Stat, this);
    }

    public override void Reset()
    {
        base.Reset();
    }
}
