/*
 * A minimal actor for environment objects. Awake sets only its type, transform, stats and
 * condition manager, then has GameGod balance the stats. Start, Update and stat resetting do
 * nothing. It faces along its transform's right axis and clears its event hub when destroyed.
 */
using UnityEngine;

public class EnviroActorBrain : ActorBrain {

    public override Vector3 FacingVector
    {
        get
        {
            return Transform.right;
        }
    }

    protected override void Awake()
    {
        this.ActorType = ActorType.EnviroActor;
        this.Transform = transform;
        // AffectedStats must be initialised before the ConditionManager, which is built from it.
        this.AffectedStats = new AffectedStats();
        this.AffectedStats.Init(this.Stats);
        this.ConditionManager = new ConditionManager();
        this.ConditionManager.Init(this.AffectedStats);
        GameGod.I.BalanceStats(this);
    }

    protected override void ResetStatsAndBalance()
    {
    }

    protected override void Start()
    {
    }

    protected override void Update()
    {
    }

    protected override void OnDestroy()
    {
        this.ActorEventsHub.Clear();
    }
}
