/*
 * Models a stationary enemy target that always reports being grounded and facing right, treats
 * every position as faced, and ignores stuns and trips. Before passing damage to the base, it
 * records the player behind the damage source, or null when the hit has no source, as the
 * transitive kill player, so a lethal hit can be credited.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EvilShrineBrain : ActorBrain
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
        IsStationary = true;
        ActorType = ActorType.Enemy;
    }

    public override ComboStep Act(ActionButton a, bool canCombo, bool canActionGhost = true, bool isAI = false)
    {
        return base.Act(a, canCombo, canActionGhost, isAI);
    }


    protected override void Update500ms()
    {
        base.Update500ms();
    }

    protected override void OnActorDeath(DeathHandler handler)
    {
        base.OnActorDeath(handler);
    }

    public override bool IsGrounded()
    {
        return true;
    }

    public override void ResetActor()
    {
        base.ResetActor();
    }

    /// <summary>
    /// Set on every hit, so the last damaging player is the one recorded.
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
    }
}
