/*
 * Stat effect whose bonus is read from the effect definition's value each time a bonus property is
 * accessed, rather than stored. Multiplicative picks which property carries that value, and the
 * other returns its neutral 1 or 0. Play registers the effect with the actor's or target's
 * StatEffectManager according to EffectTargeting and hooks that host's Died event once. When the
 * host dies, the effect unregisters and starts its delayed destroy. Reset drops host references
 * for reuse.
 */
using UnityEngine;

public class StatBonusSpiritBased : EffectBehaviour, IStatEffect
{
    protected float _additiveBonus = 0.0f;

    protected float _multiplicativeBonus = 2.0f;

    public bool Multiplicative = true;

    [SerializeField]
    protected Stat _stat = Stat.ApplicationFrequency;

    /// <summary>
    /// Example: an effect value of 1.5 gives MultiplicativeBonus 1.5 and AdditiveBonus 0 when
    /// Multiplicative, otherwise 1 and 1.5. Both read _effect, which Play and PlayOnPlayer assign.
    /// </summary>
    public virtual float MultiplicativeBonus {
        get {
            if (Multiplicative)
            {
                return _effect.GetValue(_playerProfile);
            }

            return 1.0f;
        } 
    }

    public virtual float AdditiveBonus
    {
        get
        {
            if (!Multiplicative)
                return _effect.GetValue(_playerProfile);

            return 0.0f;
        }
    }

    public Stat Stat { get { return _stat; } }

    public void Used()
    {
        _hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.Ticked));
    }

    /// <summary>
    /// The base rule has no condition at all; subclasses add their own checks.
    /// </summary>
    public virtual bool AreConditionsMet(ActorBrain actor, StatEffectArgs args = null)
    {
        return true;
    }

    public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
    {
        base.Play(actor, target, effect, targetPosition, args);

        // _effect is assigned explicitly so the bonus properties have a definition to read.
        _effect = effect;

        // Any targeting value other than Actor or Target registers nowhere and gets no Died hook.
        switch (EffectTargeting)
        {
            case EffectTargeting.Actor:
                actor.StatEffectManager.AddStatEffect(Stat, this);
                actor.Died.AddOneTime(OnHostDied);
                break;
            case EffectTargeting.Target:
                target.StatEffectManager.AddStatEffect(Stat, this);
                target.Died.AddOneTime(OnHostDied);
                break;
            default:
                break;
        }
    }

    private void OnHostDied(ActorBrain host, DeathHandler handler)
    {
        // Unity's overloaded null check catches a destroyed component, and an inactive object
        // cannot start a coroutine. In both cases the method returns without unregistering.
        if(this == null)
        {
            return;
        }
        if(gameObject == null)
        {
            return;
        }

        if(!gameObject.activeInHierarchy)
        {
            return;
        }

        // Unregisters from the dead host, then starts DelayedDestroy with the negated Duration.
        host.StatEffectManager.RemoveStatEffect(Stat, this);
        // destroy self
        StartCoroutine(DelayedDestroy(-Duration));
    }

    /// <summary>
    /// This does not call base, so it sets _effect, _playerProfile and _player, activates the
    /// object and raises Played itself.
    /// </summary>
    public override void PlayOnPlayer(EffectDefinition effect, VikingPlayer player)
    {
        player.StatEffectManager.AddStatEffect(Stat, this);

        _effect = effect;
        _playerProfile = player.PlayerProfile;
        _player = player;

        gameObject.SetActive(true);

        _hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.Played));

    }

    public override void Reset()
    {
        base.Reset();

        // Clearing the host references keeps a pooled instance from pointing at old hosts.
        _player = null;
        _actor = null;
        _target = null;
    }
}
