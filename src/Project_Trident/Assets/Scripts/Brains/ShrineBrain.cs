/*
 * Stationary shrine that draws enemies to itself and can be interacted with while alive. Every
 * half second it adds 4 threat toward itself to each enemy within ThreatRange. Enabling registers
 * its interactive element with the camera, death disables and unregisters it, and resetting makes
 * it interactive again. Health is scaled per region after the base stat reset, and it ignores
 * stuns and trips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ShrineBrain : ActorBrain
{
    private InteractiveElement ie;
    private bool firedThisFrame_Killer_Environmental;

    private List<ActorBrain> _enemies = new List<ActorBrain>();

    public override Vector3 FacingVector
    {
        get
        {
            return Vector3.right;
        }
    }

    public override bool IsFacing(Vector3 position)
    {
        return true;
    }

    public override bool IsMovingFast { get { return false; } }

    protected override void Awake()
    {
        base.Awake();
        // OnEnable, OnActorDeath and ResetActor all use the component found here.
        ie = GetComponent<InteractiveElement>();
        IsStationary = true;
        ActorType = ActorType.SpiritShrine;
    }

    public override ComboStep Act(ActionButton a, bool canCombo, bool canActionGhost = true, bool isAI = false)
    {
        return base.Act(a, canCombo, canActionGhost, isAI);
    }


    protected override void Update500ms()
    {
        base.Update500ms();

        // Only the returned count of entries is read from the reused list.
        var count = cameraScript.I.GetClosestEnemies(Transform, ThreatRange, _enemies);

        for (int i = 0; i < count; i++)
        {
            ActorBrain enemy = _enemies[i];
            enemy.AddThreat(this, 4, true);
        }
    }

    protected override void OnActorDeath(DeathHandler handler)
    {
        base.OnActorDeath(handler);
        ie.IsInteractive = false;
        if (cameraScript.I != null)
            cameraScript.I.UnRegisterInteractiveElement(ie);
    }

    public override bool IsGrounded()
    {
        return true;
    }

    public override void ResetActor()
    {
        base.ResetActor();
        ie.IsInteractive = true;
    }

    /// <summary>
    /// Example: a region factor of 1.5 turns hp 200 into 300. Without a game god the base stats
    /// stand unscaled.
    /// </summary>
    protected override void ResetStatsAndBalance()
    {
        base.ResetStatsAndBalance();

        if (GameGod.I == null)
            return;

        BalancingData bd = GameGod.I.BalancingData;

        //First - scale anyway, from hp difficulty multiplier
        float hpDiffMult = bd.GetDefendShrineHealthScaling(GameGod.I.Level.RegionName);
        this.hp = Mathf.CeilToInt(this.hp * hpDiffMult);

        ResetHealthStats();
    }

    /// <summary>
    /// Records the player behind each hit, or null without a source, before damage is applied.
    /// </summary>
    public override HitResult DoDamage(DmgInfo dmgInfo)
    {
        VikingPlayer damagePlayer = null;
        if (dmgInfo.damageSource != null)
        {
            damagePlayer = dmgInfo.damageSource.GetActualPlayer();
        }
        TranzitiveKillPlayer = damagePlayer;

        return base.DoDamage(dmgInfo);
    }

    public override void Stun(StunDuration duration)
    {
        //should be immune to stuns
    }
    public override void TripBy(ActorBrain source)
    {
        //should be immune to stuns
    }

    public override void OnEnable()
    {
        base.OnEnable();
        cameraScript.I.RegisterInteractiveElement(ie);
    }
}
