/*
 * An actor brain tied to a Master lifeBrain. Awake builds its own stats and condition manager
 * without the base setup. Start copies the actor type from the master's owner, and each sourced
 * hit on the master freezes this actor's animation and flashes a damaged material.
 */
using UnityEngine;

public class SubActorBrain : ActorBrain
{
    public lifeBrain Master;

    public override Vector3 FacingVector => Transform.right;

    protected override void Awake()
    {
        Transform = base.transform;
        AffectedStats = new AffectedStats();
        AffectedStats.Init(Stats);
        ConditionManager = new ConditionManager();
        ConditionManager.Init(AffectedStats);
    }

    protected override void ResetStatsAndBalance()
    {
    }

    protected override void Start()
    {
        ActorType = Master.Owner.ActorType;
        _hasStarted = true;
        OnStartAndEnable();
    }

    protected override void Update()
    {
        float deltaTime = Time.deltaTime;
        UpdateAnimatonFreezeCountdown(deltaTime);
        EffectManager.Update(deltaTime);
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnStartAndEnable()
    {
        base.OnStartAndEnable();
        _damagedEffect = new MaterialOverrideEffect(DamagedMaterial, GameGod.I.DamagedMaterialDuration);
        EffectManager.Actor = this;
        // Removing the handler before adding it keeps repeated enables from subscribing it twice.
        Master.Damaged.Remove(DmgHighlighter);
        Master.Damaged.Add(DmgHighlighter);
    }

    public void DmgHighlighter(DamageHandler handler)
    {
        // Damage with no source is ignored, so nothing flashes.
        if (!(handler.DamageSource == null))
        {
            FreezeAnimation();
            EffectManager.ApplyEffect(_damagedEffect);
        }
    }

    protected override void OnDestroy()
    {
        // On destroy this only clears the event hub.
        ActorEventsHub.Clear();
    }
}
