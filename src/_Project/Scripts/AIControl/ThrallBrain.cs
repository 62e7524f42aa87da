/*
 * A VikingBrain variant that runs when it goes berserk and turns hiding into a short crit window.
 * Hiding drains stamina, and empty stamina ends the hide. Each hide action raises a crit counter,
 * and leaving the hide lowers it again half a second later. While the counter is positive, attacks
 * are forced crits using HiddenAttackMultiplier.
 */
using System.Collections;
using UnityEngine;

public class ThrallBrain : VikingBrain
{
    int _crit;
    public int HiddenAttackMultiplier = 6;
    protected override void Start()
    {
        base.Start();
    }

    protected override void GoBerserk()
    {
        base.GoBerserk();
        var speedControl = GetComponent<Apex.Steering.Components.HumanoidSpeedComponent>();

        speedControl.Run();

        _targetOffset = new Vector3(-1, 0, 0);
    }

    /// <summary>
    /// Stamina drains while hiding and regenerates otherwise. At about zero stamina the override
    /// material is removed and hiding ends.
    /// </summary>
    protected override void BetterUpdate(bool isAlive, float deltaTime)
    {
        base.BetterUpdate(isAlive, deltaTime);
        if (!isAlive)
        {
            return;
        }
        if (IsHiding)
        {
            this.StaminaManager.State = StaminaManagerState.Wasting;
        }
        else
        {
            this.StaminaManager.State = StaminaManagerState.Regenerating;
        }
        if (Mathf.Approximately(this.StaminaManager.CurrentStamina, 0) && IsHiding)
        {
            this.SpineSkeletonAnimation.overrideMaterial = null;
            IsHiding = false;
            OnNotHiddenAnymore();
        }
    }

    protected override void UpdateBerserkState()
    {
        base.UpdateBerserkState();
    }

    protected override void OnExitHideAction()
    {
        base.OnExitHideAction();
        StartCoroutine(_hidingCrit());
    }

    protected override bool ForceCrit()
    {
        return _crit>0;
    }

    protected override int ForcedCritMultiplier()
    {
        return HiddenAttackMultiplier;
    }

    protected override void OnHideAction()
    {
        _crit++;
        base.OnHideAction();
    }
    /// <summary>
    /// Ends any crit window at once.
    /// </summary>
    protected override void OnNotHiddenAnymore()
    {
        base.OnNotHiddenAnymore();
        _crit = 0;
    }

    /// <summary>
    /// Waits 0.5 seconds using a pooled wait object, which goes back to the pool after use, then
    /// lowers the crit counter.
    /// </summary>
    IEnumerator _hidingCrit()
    {
        var d = 0.5f;
        var w = WaitForSecondsPool.New(d);
        yield return w;
        WaitForSecondsPool.Store(w, d);
        _crit--;
    }
}
