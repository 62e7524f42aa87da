/*
 * Provides the pooled base for effects. Play records the caster, target, definition and player
 * profile, and positions the actor part, the target part or the root. It then activates the object
 * and raises Played on the event hub. Subclasses end through DelayedDestroy or Remove, which both
 * raise BeforeDestroy before returning to the pool. Reset clears the destroy flag for the next
 * use.
 */
using System.Collections;
using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Extra arguments passed into Play. The base implementation does not read them.
/// </summary>
public class EffectArgs
{
    public float FloatValue;
    public GameObject[] Prefabs;
}

public class EffectBehaviour : ResetableMonoBehviour, IHaveEventHub<EffectBehaviour, EventHubArgument<EffectBehaviourEvents>, EffectBehaviourEvents>
{
    protected EventHub<EffectBehaviour, EventHubArgument<EffectBehaviourEvents>, EffectBehaviourEvents> _hub = new EventHub<EffectBehaviour, EventHubArgument<EffectBehaviourEvents>, EffectBehaviourEvents>();
    public EventHub<EffectBehaviour, EventHubArgument<EffectBehaviourEvents>, EffectBehaviourEvents> EventHub => _hub;

    public GameObject ActorPart;
    public GameObject TargetPart;

    protected ActorBrain _actor;
    protected ActorBrain _target;
    protected VikingPlayer _player;

    public float Duration;

    [Tooltip("Final delay after Duration so that you can time to hide the effect.")]
    public float DelayDestroy;
    
    protected Transform Transform;
    protected Transform ActorPartTransform;
    protected Transform TargetPartTransform;
    
    public bool ActorPartFollowActor = false;
    public bool TargetPartFollowTarget = false;

    public EffectTargeting EffectTargeting;
    public EffectSource EffectSource;
    
    /// <summary>
    /// Set while a destroy sequence is pending, so a second DelayedDestroy exits at once.
    /// Subclasses clear it before restarting their own teardown.
    /// </summary>
    protected bool _destroyReqested = false;

    [SerializeField]
    private ResetableMonoBehviour[] ResetableChildren;
    
    protected Vector3 GetEffectPosition()
    {
        // Actor and Target return the matching part's position when that part exists, otherwise
        // the root's position. The part transforms are only cached in Play.
        switch(EffectTargeting)
        {
            case EffectTargeting.Actor:
                if (ActorPart != null)
                    return ActorPartTransform.position;
                else
                    return Transform.position;
            case EffectTargeting.Target:
                if (TargetPart != null)
                    return TargetPartTransform.position;
                else
                    return Transform.position;
            default:
                break;
        }
        return Transform.position;
    }

    protected MCStorage.PlayerProfile _playerProfile;
    protected EffectDefinition _effect;
    protected virtual IEnumerator DelayedDestroy(float startDelay = 0f)
    {
        if (_destroyReqested)
            yield break;
        _destroyReqested = true;
        // The start delay shifts the wait but is ignored when Duration is not positive. Duration 3
        // with -3 waits 0, Duration 3 with 2 waits 5, and Duration 0 never waits.
        if (Duration > 0f)
        {
            float wait = Duration + startDelay;
            if (wait > 0)
            {
                yield return new WaitForSeconds(wait);
            }
        }

        _hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.BeforeDestroy));

        if (DelayDestroy > 0f)
        {
            yield return new WaitForSeconds(DelayDestroy);
        }
        ReturnToPool();
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
        // Keeps each part on its owner every frame while its follow flag is set.
        if(ActorPartFollowActor && _actor != null && ActorPart != null)
        {
            ActorPartTransform.position = _actor.Transform.position;
        }
        if(TargetPartFollowTarget && _target != null && TargetPart != null)
        {
            TargetPartTransform.position = _target.Transform.position;
        }
    }

    internal virtual void Remove()
    {
        // Unity's overloaded null check catches an object that has already been destroyed.
        if (this == null)
            return;
        if (this.gameObject == null)
            return;
        _hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.BeforeDestroy));
        ReturnToPool();
    }

    protected virtual void OnDisable() { }

    protected virtual void OnEnable()
    {
    }

    public override void Init()
    {
        base.Init();
    }

    public override void Reset()
    {
        _destroyReqested = false;

        if (ResetableChildren == null)
            return;

        for (int i = 0; i < ResetableChildren.Length; i++)
        {
            ResetableChildren[i].Reset();
        }
    }

    protected virtual void OnAfterValuesInit()
    {
    }

    public virtual void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
    {
        _destroyReqested = false;
        _effect = effect;
        this._actor = actor;
        this._target = target;
        if (Transform == null)
            Transform = transform;

        // The profile comes from the actor's player, or else from its origin player. With neither,
        // the field is not assigned here.
        if (actor != null)
        {
            if (actor.Player != null)
            {
                _playerProfile = actor.Player.PlayerProfile;
            }
            else if (actor.OriginPlayer != null)
            {
                _playerProfile = actor.OriginPlayer.PlayerProfile;
            }
        }

        // Subclass hook that runs after the context fields are set and before anything is
        // positioned.
        OnAfterValuesInit();

        bool customPosArgsSet = false;

        if (TargetPart != null)
        {
            if (TargetPartTransform == null)
                TargetPartTransform = TargetPart.transform;

            // An explicit position takes priority over the target's position. GetPlayPosition lets
            // subclasses adjust either one.
            if (targetPosition.HasValue)
                TargetPartTransform.position = GetPlayPosition(targetPosition.Value);
            else if (target != null)
                TargetPartTransform.position = GetPlayPosition(target.Transform.position);

            customPosArgsSet = true;
        }

        if (ActorPart != null)
        {
            if (ActorPartTransform == null)
                ActorPartTransform = ActorPart.transform;

            // An actor part requires a non-null actor.
            ActorPartTransform.position = GetPlayPosition(actor.Transform.position);
            customPosArgsSet = true;
        }

        // The root is moved only when neither part exists. It prefers the explicit position, then
        // the target, then the actor.
        if (!customPosArgsSet)
        {
            if (targetPosition.HasValue)
                Transform.position = GetPlayPosition(targetPosition.Value);
            else if (target != null)
                Transform.position = GetPlayPosition(target.Transform.position);
            else if (actor != null)
                Transform.position = GetPlayPosition(actor.Transform.position);
        }

        // The object is activated only after positioning, and Played is raised after activation.
        gameObject.SetActive(true);

        _hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.Played));
    }

    /// <summary>
    /// Only activates the object. Unlike the other Play methods, it sets no context and raises no
    /// event.
    /// </summary>
    public virtual void PlayGlobal(EffectDefinition effect)
    {
        gameObject.SetActive(true);
    }

    protected virtual Vector3 GetPlayPosition(Vector3 v)
    {
        return v;
    }

    public virtual void PlayOnPlayer(EffectDefinition effect, VikingPlayer player)
    {
        _player = player;
        
        gameObject.SetActive(true);

        _hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.Played));
    }
}
