/*
 * Registers a skill tag with a StatEffectManager for as long as the behaviour stays enabled. Each
 * Play entry point picks a manager (the actor's, GameGod's or the player's) and records which one
 * in _isGlobal, _actor and _player. OnDisable then removes the tag from that same manager and
 * clears the reference.
 */
using UnityEngine;

public class TagEffect : EffectBehaviour, ITagSkillEffect
{
    [SerializeField]
    protected EffectTags _tag;
    private bool _isGlobal;
    private ActorBrain _actor;
    private VikingPlayer _player;

    /// <summary>
    /// A null actor counts as met; otherwise the actor must be alive.
    /// </summary>
    public virtual bool AreConditionsMet(ActorBrain actor)
    {
        if (actor == null)
        {
            return true;
        }
        return actor.IsAlive();
    }

    public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect,
        Vector3? targetPosition = null, EffectArgs args = null)
    {
        base.Play(actor, target, effect, targetPosition, args);

        // Clearing the other two markers ensures OnDisable unregisters from the actor's manager
        // only.
        _isGlobal = false;
        _actor = actor;
        _player = null;

        actor.StatEffectManager.AddSkillTag(Tag, this);
    }

    public override void PlayGlobal(EffectDefinition effect)
    {
        base.PlayGlobal(effect);

        _isGlobal = true;

        GameGod.I.StatEffectManager.AddSkillTag(Tag, this);
    }

    /// <summary>
    /// This does not call base; the tag goes straight to the player's manager.
    /// </summary>
    public override void PlayOnPlayer(EffectDefinition effect, VikingPlayer player)
    {
        player.StatEffectManager.AddSkillTag(Tag, this);
        _isGlobal = false;
        _player = player;
        _actor = null;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if(_isGlobal)
        {
            // If GameGod.I is null there is no manager to remove from, so the method returns.
            if (GameGod.I == null)
            {
                return;
            }
            GameGod.I.StatEffectManager.RemoveSkillTag(Tag, this);
        }
        else if (_actor != null)
        {
            _actor.StatEffectManager.RemoveSkillTag(Tag, this);
            _actor = null;
        }
        else if (_player != null)
        {
            _player.StatEffectManager.RemoveSkillTag(Tag, this);
            _player = null;
        }
    }

    public override void Reset()
    {
        base.Reset();
    }

    public EffectTags Tag {
        get { return _tag; }
    }
}
