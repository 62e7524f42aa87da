/*
 * Makes an interaction turn the element on, block further interaction for Cooldown seconds, and
 * then turn it off and allow interaction again. The waiting is done by a coroutine whose handle is
 * kept so that BreakInteractive can cancel it.
 */
using System.Collections;
using UnityEngine;

public class InteractiveElementCooldown : InteractiveElement
{
    public float Cooldown = 5f;
    Coroutine _timerCoroutine;

    protected override void OnInteract(VikingPlayer player)
    {
        TurnOn();
    }

    protected override void TurnOn()
    {
        base.TurnOn();
        IsInteractive = false;
        // The handle is kept so BreakInteractive can stop the timer.
        _timerCoroutine = StartCoroutine(_timer(Cooldown));
    }

    protected override void TurnOff()
    {
        base.TurnOff();
        IsInteractive = true;
    }

    public override void BreakInteractive()
    {
        base.BreakInteractive();
        // Stopping the timer leaves the element on and non-interactive, since only TurnOff would
        // allow interaction again.
        if (_timerCoroutine != null)
        {
            StopCoroutine(_timerCoroutine);
        }
    }

    IEnumerator _timer(float duration)
    {
        yield return new WaitForSeconds(duration);
        TurnOff();
        // Cleared after TurnOff, so the handle is null once a cooldown has finished.
        _timerCoroutine = null;
    }
}
