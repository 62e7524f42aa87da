/*
 * Turns the effect definition's value into a StatBonusEffect lasting Duration and applies it to
 * the actor or the target. The IEffectTimer returned by ApplyEffect ties the behaviour's life to
 * the bonus. When the bonus is removed, the behaviour destroys itself, and when the host dies, the
 * bonus is removed. If applying returns no timer, the behaviour destroys itself straight away.
 */
using UnityEngine;

public class TimedStatBonusEffect : EffectBehaviour
{
    public Sprite BonusIcon;

    public Stat Stat;

    public bool Multiplicative;

    public EffectMergeStrategies MergeStrategy;
    public EffectMergeStrategies MergeStrategyDifferentSources;

    public EffectType EffectType;

    private StatBonusEffect _bonus;

    public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
    {
        base.Play(actor, target, effect, targetPosition, args);

        // Actors without a player pass a null profile to GetValue.
        MCStorage.PlayerProfile playerProfile = null;

        if(actor.Player != null)
        {
            playerProfile = actor.Player.PlayerProfile;
        }
        float additive = 0;
        float multiplicative = 1;

        // Only one part carries the value. The additive part is rounded up, so 2.4 becomes 3,
        // while the multiplicative part stays exact.
        if (Multiplicative)
        {
            multiplicative = effect.GetValue(playerProfile, actor.GetLevel());
        }
        else
        {
            additive = Mathf.CeilToInt(effect.GetValue(playerProfile, actor.GetLevel()));
        }
 
        // _bonus is kept so OnHostDied can remove this exact instance.
        StatBonusEffect bonus = _bonus = new StatBonusEffect(Duration, Stat, additive, multiplicative, BonusIcon);
        bonus.SetSource(actor);
        bonus.EffectSource = EffectSource;
        bonus.EffectType = EffectType;
        bonus.MergeStrategy = MergeStrategy;
        bonus.MergeStrategyDifferentSources = MergeStrategyDifferentSources;

        IEffectTimer effectTimer = null;
        ActorBrain host = null;
        switch(EffectTargeting)
        {
            case EffectTargeting.Actor:
                host = actor;
                effectTimer = actor.ApplyEffect(bonus);
                break;
            case EffectTargeting.Target:
                host = target;
                effectTimer = target.ApplyEffect(bonus);

                break;
            default:
                break;
        }

        // host is set whenever a timer exists, since only the two targeting cases call
        // ApplyEffect.
        if(effectTimer != null)
        {
            effectTimer.OnRemoved.AddOneTime(OnRemoved);
            host.Died.AddOneTime(OnHostDied);

            // With a positive Duration, a delayed destroy is also started alongside the removal
            // hook.
            if (Duration > 0)
            {
                StartCoroutine(DelayedDestroy());
            }
        }
        else
        {
            // No timer came back, so there is nothing to watch and the behaviour tears down at
            // once.
            StartCoroutine(DelayedDestroy(-Duration));
        }
    }

    private void OnRemoved(IEffectTimer et)
    {
        // Guards against a destroyed or inactive behaviour, since StartCoroutine cannot run in
        // either state.
        if (this == null)
        {
            return;
        }

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        StartCoroutine(DelayedDestroy(-Duration));
    }

    private void OnHostDied(ActorBrain host, DeathHandler handler)
    {
        host.RemoveEffect(_bonus);
    }
}
