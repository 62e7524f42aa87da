/*
 * An enemy that blocks. Each enable adds to its parrying count. Each frame it keeps DefenceMode on
 * only while it is alive and facing its Threat. When it parries, the parry coroutine unbalances
 * the attacker and may play the attacker's blocked animation. After 0.05 s it freezes the
 * attacker's tracks and, if FreezeBlocker is set, its own. It may break the attacker's combo, then
 * unbalances itself for 0.5 s.
 */
using System.Collections;
using UnityEngine;


public class minion1BrainShield : minion1Brain
{
    public float BlockFreezeDuration = 0.15f;

    public float BlockedOffBalanceDuration = 0.3f;

    public float BlockFreezeDelay = 0.05f;

    public bool DoPlayOffBalanceAnimation = true;

    public bool ResetCombo = true;

    public bool FreezeBlocker = true;

    protected override void OnStartAndEnable()
    {
        base.OnStartAndEnable(); 
        LifeBrain.parrying++;
    }

    protected override void BetterUpdate(bool isAlive, float deltaTime)
    {
        base.BetterUpdate(isAlive, deltaTime);

        // Once dead, DefenceMode keeps its last value, because nothing below runs.
        if (!isAlive)
        {
            return;
        }

        // With no Threat the shield is lowered, so it only defends against a known, faced
        // opponent.
        if (Threat != null)
        {
            if (IsFacing(Threat))
            {
                DefenceMode = true;
            }
            else
            {
                DefenceMode = false;
            }
        }
        else
        {
            DefenceMode = false;
        }
    }

    protected override void ParryAttackFrom(ActorBrain attackSource)
    {
        if (attackSource.Player != null)
        {
            attackSource.Player.VibrateBlocked();
        }
        base.StartCoroutine(_parryEffect(attackSource));
    }

    private IEnumerator _parryEffect(ActorBrain attackSource)
    {
        // The attacker is unbalanced at once, before the short wait. The freeze only follows 0.05
        // s later.
        attackSource.MakeOffBalance(BlockedOffBalanceDuration);
        BreakAttackAnimation();

        if (DoPlayOffBalanceAnimation)
        {
            attackSource.PlayBlockedAnimation();
        }

        yield return new WaitForSeconds(0.05f);

        attackSource.FreezeAnimationTracks(BlockFreezeDuration);
        if (FreezeBlocker)
        {
            FreezeAnimation(BlockFreezeDuration);
        }

        // The combo breaks only if the attacker allows its attacks to be reset and this shield has
        // ResetCombo on.
        if(attackSource.CanMyAttacksBeReset && ResetCombo)
        {
            attackSource.ComboManager.BreakCombo();
        }

        MakeOffBalance(0.5f);

        // This holds the coroutine until just past the freeze length. Nothing follows the wait.
        yield return new WaitForSeconds(BlockFreezeDuration + 0.01f);

    }
}
