/*
 * Runs a healing field. Play configures the AOEHealAction with this effect's radius, sets the
 * caster as its owner and can set a fixed heal amount. It then starts a coroutine that waits an
 * initial delay and invokes the action once per tick interval for Duration seconds. After that it
 * raises BeforeDestroy and returns itself to the pool.
 */
using System.Collections;
using UnityEngine;

public class AoEHealingFieldEffect : AOEEffectBehaviour
{
    public FloatOptionalRange TickInterval;
    public FloatOptionalRange Delay;
    public AOEHealAction AoEAction;
    public bool HealOverride = true;

    public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
    {
        base.Play(actor, target, effect, targetPosition, args);

        MCStorage.PlayerProfile playerProfile = null;
        if (actor.Player != null)
        {
            playerProfile = actor.Player.PlayerProfile;
        }
        AoEAction.Radius = this.Radius;
        AoEAction.Owner = actor;
        if (HealOverride)
        {
            // The effect value at the caster's level is rounded up, so 7.2 becomes 8. Actor must
            // be non-null on this path because its player and level are read.
            AoEAction.HealOverride = Mathf.CeilToInt(effect.GetValue(playerProfile, actor.GetLevel(), 0f));
        }

        StartCoroutine(Ticking());
    }

    private IEnumerator Ticking()
    {
        // Duration is counted only after this delay has ended.
        yield return new WaitForSeconds(Delay);
        float t = 0;
        float duration = this.Duration;
        float tickCouter = 0f;

        float nextTick = TickInterval;

        while (t < duration)
        {
            float dt = Time.deltaTime;
            t += dt;
            tickCouter += dt;
            if (tickCouter > nextTick)
            {
                this.Tick();
                nextTick = TickInterval;
                // The counter is reduced by the interval instead of being zeroed, so the overshoot
                // carries over. With a 0.5 interval, a counter of 0.56 leaves 0.06 toward the next
                // tick.
                tickCouter -= nextTick;
            }
            yield return null;
        }

        _hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.BeforeDestroy));

        if (DelayDestroy > 0f)
        {
            yield return new WaitForSeconds(DelayDestroy);
        }
        this.ReturnToPool();
    }

    private void Tick()
    {
        this._hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.Ticked));
        this.AoEAction.Invoke(null);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public override void Reset()
    {
        base.Reset();
    }
}
