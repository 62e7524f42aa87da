/*
 * Drives a stationary interactive element as an actor. It always reports facing any position, is
 * never moving fast, and ignores stuns and trips. Its lifecycle is tied to a sibling
 * InteractiveElement: death or suicide breaks that element, and a reset makes it interactive
 * again. Camera registration goes through the element rather than the actor.
 */
using UnityEngine;

public class BannerBrain : ActorBrain
{
    private InteractiveElement ie;
    private bool firedThisFrame_Killer_Environmental;

    public override Vector3 FacingVector { get { return Vector3.right; } }

    public override bool IsFacing(Vector3 position)
    {
        return true;
    }

    public override bool IsMovingFast
    {
        get { return false; }
    }

    protected override void Awake()
    {
        base.Awake();
        // The overrides below use ie, so the InteractiveElement must be on the same GameObject.
        ie = GetComponent<InteractiveElement>();
        IsStationary = true;
        ActorType = ActorType.Interactive;
    }

    public override ComboStep Act(ActionButton a, bool canCombo, bool canActionGhost = true, bool isAI = false)
    {
        return base.Act(a, canCombo, canActionGhost, isAI);
    }

    protected override void OnActorDeath(DeathHandler handler)
    {
        base.OnActorDeath(handler);
        ie.BreakInteractive();
    }

    protected override void OnSuicide()
    {
        base.OnSuicide();
        ie.BreakInteractive();
    }

    public override void ResetActor()
    {
        base.ResetActor();
        ie.IsInteractive = true;
    }

    public override HitResult DoDamage(DmgInfo dmgInfo)
    {
        VikingPlayer player = null;

        if (dmgInfo.damageSource != null)
        {
            player = dmgInfo.damageSource.GetActualPlayer();
        }

        // The player behind the hit is stored before base damage handling runs, so base logic sees
        // the current value. Damage with no source sets it back to null.
        TranzitiveKillPlayer = player;
        return base.DoDamage(dmgInfo);
    }

    public override void Stun(StunDuration duration)
    {
    }

    public override void TripBy(ActorBrain source)
    {
    }

    /// <summary>
    /// Adds a Suicide entry to this component's Inspector context menu, so suicide can be triggered
    /// by hand in the editor.
    /// </summary>
    [ContextMenu("Suicide")]
    public void editor_suicide()
    {
        OnSuicide();
    }

    protected override void RegisterInCamera()
    {
        cameraScript.I.RegisterInteractiveElement(ie);
    }

    protected override void UnregisterFromCamera()
    {
        cameraScript.I.UnRegisterInteractiveElement(ie);
    }
}
