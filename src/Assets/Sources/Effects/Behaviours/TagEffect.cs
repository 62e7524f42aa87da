using UnityEngine;

public class TagEffect : EffectBehaviour, ITagSkillEffect
{
    [SerializeField]
    protected EffectTags _tag;
    private bool _isGlobal;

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

        _isGlobal = false;

        actor.StatEffectManager.AddSkillTag(Tag, this);
    }

    public override void PlayGlobal(EffectDefinition effect)
    {
        base.PlayGlobal(effect);

        _isGlobal = true;

        GameGod.I.StatEffectManager.AddSkillTag(Tag, this);
    }

    public override void PlayOnPlayer(EffectDefinition effect, VikingPlayer player)
    {
        player.StatEffectManager.AddSkillTag(Tag, this);
        _isGlobal = false;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if(_isGlobal)
        {
            if (GameGod.I == null)
            {
                return;
            }
            GameGod.I.StatEffectManager.RemoveSkillTag(Tag, this);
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
