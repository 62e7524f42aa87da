/*
 * Abstract base for effects that run a timed loop. Play starts a coroutine that waits Delay, then
 * calls Tick every TickInterval seconds until Duration has elapsed. It then raises BeforeDestroy,
 * waits DelayDestroy if that is positive, and returns the instance to its pool. The loop stops
 * early when StopTickingOnDeath is set and the actor has died, or when StopTickingOnDisable is set
 * and the actor's object is inactive. Subclasses override Tick, and the base Tick raises the
 * Ticked event.
 */
using System.Collections;
using UnityEngine;

public abstract class TickingEffect : EffectBehaviour
{
    public FloatOptionalRange TickInterval;
    public FloatOptionalRange Delay;

    public bool StopTickingOnDeath;
    public bool StopTickingOnDisable = true;

    public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
    {
        base.Play(actor, target, effect, targetPosition, args);

        StartCoroutine(Ticking());
    }

    private IEnumerator Ticking()
    {
        float delay = Delay;
        WaitForSeconds w = WaitForSecondsPool.New(delay);
        yield return w;

        WaitForSecondsPool.Store(w, delay);
        float t = 0;
        float duration = Duration;
        float tickCouter = 0;
        // TickInterval is re-read after every tick, and the loop uses the value converted at that
        // moment.
        float nextTick = TickInterval;
        while (t < duration )
        {
            float dt = Time.deltaTime;
            t +=  dt;

            tickCouter += dt;

            if(StopTickingOnDeath)
            {
                if (!_actor.IsAlive())
                {
                    break;
                }
            }

            // A null actor never stops the loop here.
            if (StopTickingOnDisable)
            {
                if (_actor != null)
                {
                    if (!_actor.gameObject.activeSelf)
                    {
                        break;
                    }
                }

            }

            // The overshoot carries into the next interval. Example: TickInterval 0.5 with 0.3 s
            // frames accumulates 0.3, then 0.6, which ticks and leaves 0.1.
            if (tickCouter > nextTick)
            {
                Tick();
                nextTick = TickInterval;
                tickCouter -= nextTick;
            }

            yield return null;
        }

        _hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.BeforeDestroy));

        if (DelayDestroy > 0.0f)
        {
            yield return new WaitForSeconds(DelayDestroy);
        }

        ReturnToPool();
    }

    protected virtual void Tick()
    {
        _hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.Ticked));
    }
}
