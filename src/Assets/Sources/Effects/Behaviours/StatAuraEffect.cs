/*
 * Area aura that keeps AuraStatBonusEffect and AdditionalEffects applied to friendly actors near
 * it for Duration seconds. Play can set the bonuses from the effect value, marks _actor as their
 * source and starts the Ticking coroutine. After Delay, that coroutine runs Explode about every
 * 0.2 seconds. Explode finds actors in Radius, applies the bonuses to those the owner is friendly
 * towards, and strips them from actors that were in range on the previous pass but are not now. At
 * the end, or when the owner dies with DisappearOnActorDeath set, the last-hit actors lose the
 * bonuses and the behaviour returns to its pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StatAuraEffect : AOEEffectBehaviour
{
    public FloatOptionalRange Delay;

    public AuraStatBonusEffect AuraStatBonusEffect;

    // if this is true the bonus returned by _effect will be used as the value of the bag of the AoeAuraSetActiveStatBonus
    public bool SpiritBased;

    /// <summary>
    /// Only read when SpiritBased is set; it picks whether the effect value becomes the multiplier
    /// or the rounded-up additive value.
    /// </summary>
    public bool Multiplicative = true;

    public bool DisappearOnActorDeath = true;

    public AuraStatBonusEffect[] AdditionalEffects;

    private Collider[] _colliders = new Collider[10];
    private List<ActorBrain> _actorsHit = new List<ActorBrain>();
    /// <summary>
    /// Actors in range on the last pass. After each Explode it holds the current pass's actors, so
    /// the next pass can tell who left.
    /// </summary>
    private List<ActorBrain> _actorsHitPreviously = new List<ActorBrain>();

    public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect,
        Vector3? targetPosition = null, EffectArgs args = null)
    {
        base.Play(actor, target, effect, targetPosition, args);


        float multiplier = 1.0f;
        int value = 0;

        // With SpiritBased, one bonus part comes from the effect value and the other stays
        // neutral. Example: an effect value of 1.3 gives multiplier 1.3 and value 0 when
        // Multiplicative; otherwise it gives value 2 (the ceiling) and multiplier 1.
        if (SpiritBased)
        {
            // Get spirit value
            if (Multiplicative)
            {
                multiplier = _effect.GetValue(_playerProfile, actor.GetLevel());
            }
            else
            {
                value = Mathf.CeilToInt( _effect.GetValue(_playerProfile, actor.GetLevel()) );
            }
        
            AuraStatBonusEffect.SetBonuses(value, multiplier);

            for (int i = 0; i < AdditionalEffects.Length; ++i)
            {
                AdditionalEffects[i].SetBonuses(value, multiplier);
            }
        }

        // The source is set whether or not SpiritBased is on.
        for (int i = 0; i < AdditionalEffects.Length; ++i)
        {
            AdditionalEffects[i].SetSource(_actor);
        }

        AuraStatBonusEffect.SetSource(_actor);

        StartCoroutine(Ticking());
    }

    private void Explode(ActorBrain owner, float amount)
    {
        _actorsHit.Clear();

        Vector3 pos = Vector3.zero;

        // Centres the search on ActorPart when it is set, otherwise on this behaviour's own
        // transform.
        if (ActorPart != null)
        {
            pos = ActorPart.transform.position;
        }
        else
        {
            pos = transform.position;
        }

        // Uses a fixed layer mask and the ten-slot buffer, so further colliders in range are
        // missed for that pass.
        int length =
            Physics.OverlapSphereNonAlloc(pos, Radius, _colliders, 8388608);

        for (int i = 0; i < length; i++)
        {
            HitBox result = _colliders[i].GetComponent<HitBox>();
            if (result == null)
                continue;

            if (result.Actor == owner)
                continue;

            if (_actorsHit.Contains(result.Actor))
                continue;

            _actorsHit.Add(result.Actor);
        }

        for (int i = 0; i < _actorsHit.Count; i++)
        {
            ActorBrain hit = _actorsHit[i];
            // Bonuses go only to actors the owner is friendly towards. Other actors are counted as
            // in range but get nothing.
            if (owner.IsFriendlyTowards(hit))
            {
                hit.ApplyEffect(AuraStatBonusEffect);

                for (int j = 0; j < AdditionalEffects.Length; ++j)
                {
                    hit.ApplyEffect(AdditionalEffects[j]);
                }
            }

            // Every actor in range, friendly or not, is dropped from the previous list. This
            // leaves only the actors that left range for CleanUpAuraFromUnaffected.
            _actorsHitPreviously.Remove(_actorsHit[i]);
        }

        CleanUpAuraFromUnaffected();

        // The previous list is replaced with this pass's actors.
        _actorsHitPreviously.Clear();

        for (int i = 0; i < _actorsHit.Count; i++)
        {
            _actorsHitPreviously.Add(_actorsHit[i]);
        }
    }

    /// <summary>
    /// Removes the aura bonuses from everyone in _actorsHitPreviously. Explode trims that list to
    /// the leavers first, while the end of Ticking and ActorDied call this with the full last pass.
    /// </summary>
    private void CleanUpAuraFromUnaffected()
    {
        for (int i = 0; i < _actorsHitPreviously.Count; i++)
        {
            _actorsHitPreviously[i].RemoveEffect(AuraStatBonusEffect);

            for (int j = 0; j < AdditionalEffects.Length; ++j)
            {
                _actorsHitPreviously[i].RemoveEffect(AdditionalEffects[j]);
            }
        }
    }

    private IEnumerator Ticking()
    {
        // Delay is converted to seconds once, and the pooled WaitForSeconds is returned after the
        // wait.
        float delay = Delay;
        WaitForSeconds w = WaitForSecondsPool.New(delay);
        yield return w;
        WaitForSecondsPool.Store(w, delay);

        float t = 0;
        float duration = Duration;
        float tickCouter = 0;
        float nextTick = 0.2f;

        while (t < duration)
        {

            float dt = Time.deltaTime;

            t += dt;

            tickCouter += dt;

            // The owner's death ends the aura early when DisappearOnActorDeath is set.
            if (DisappearOnActorDeath && !_actor.IsAlive())
            {
                ActorDied();
                break;
            }

            // A tick fires once more than 0.2 s has built up, and the excess carries over.
            // Example: 0.23 s accumulated fires a tick and leaves 0.03 s.
            if (tickCouter > nextTick)
            {
                Tick();
                nextTick = 0.2f;
                tickCouter -= nextTick;
            }

            yield return null;
        }

        CleanUpAuraFromUnaffected();

        yield return StartCoroutine(DelayedDestroy());
    }

    protected void ActorDied()
    {
        CleanUpAuraFromUnaffected();

        StartCoroutine(DelayedDestroy());
    }

    protected override IEnumerator DelayedDestroy(float delay = 0)
    {
        // BeforeDestroy is raised before the DelayDestroy wait, then the instance goes back to the
        // pool.
        _hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.BeforeDestroy));

        yield return new WaitForSeconds(DelayDestroy);

        ReturnToPool();
    }

    private void Tick()
    {
        _hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.Ticked));
        Explode(_actor, _effect.GetValue(_playerProfile, _actor.GetLevel()));
    }

    public override void Reset()
    {
        base.Reset();
    }
}
