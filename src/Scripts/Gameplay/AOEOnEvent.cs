/*
 * Turns a named Spine animation event into an area blast around this object. It damages hostile
 * actors whose hit boxes overlap a sphere on layer 23, then pushes rigidbodies found on layer 22.
 * The sphere radius is Radius multiplied by the x of localScale. With UseFallof, damage is scaled
 * by a curve of distance over that radius. Combo blasts take their damage type and effects from
 * the owner's last successful combo step; other blasts trigger their own simple on-hit effects
 * once per blast.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class AOEOnEvent : MonoBehaviour
{
    public SkeletonAnimation Skeleton;
    public string EventName;

    public ActorBrain Owner;

    public float Radius;

    public float ExplosionForce;

    public bool UseFallof;

    public AnimationCurve FallofCurve;

    public DamageType DamageType;

    public AdditionalEffects AdditionalEffects;

    public bool FromCombo = true;

    /// <summary>
    /// Shared buffer for both overlap queries; each query can return at most 10 colliders.
    /// </summary>
    Collider[] _colliders = new Collider[10];

    /// <summary>
    /// Collects each actor only once, even when several of its hit boxes overlap.
    /// </summary>
    List<ActorBrain> _actorsHit = new List<ActorBrain>();

    List<Rigidbody> _affectedRigidbodies = new List<Rigidbody>();

    void Start()
    {
        // Subscribes in Start, so Skeleton and its state must already exist.
        Skeleton.state.Event += State_Event;
    }

    private void State_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name.Equals(EventName))
        {
            Explode();
        }
    }

    private void Explode()
    {
        _actorsHit.Clear();

        var radius = Radius * transform.localScale.x;

        // 1 << 23 limits the query to layer 23, the layer read here as hit boxes.
        var n = Physics.OverlapSphereNonAlloc(transform.position, radius, _colliders, 1 << 23);

        for (int i = 0; i < n; i++)
        {
            var hitBox = _colliders[i].GetComponent<HitBox>();

            if (hitBox == null)
                continue;

            // The owner never damages itself.
            if (hitBox.Actor == Owner)
                continue;

            if (_actorsHit.Contains(hitBox.Actor))
                continue;

            _actorsHit.Add(hitBox.Actor);
        }

        var portalActor = false;
        for (int i = 0; i < _actorsHit.Count; i++)
        {
            var actorHit = _actorsHit[i];

            if (!Owner.IsFriendlyTowards(actorHit))
            {
                var critBefore = false;
                var gloriousBefore = Owner.IsItHonorableToKill(actorHit);
                var atkp = Owner.GetAtk(out critBefore, actorHit, true, true);

                if (UseFallof)
                {
                    var curDist = Vector3.Distance(transform.position, actorHit.Transform.position);
                    var distrate = curDist / radius;
                    // Example: with radius 4 and an actor 2 units away, the curve is read at 0.5.
                    // A curve value of 0.6 on an attack of 15 gives CeilToInt(9.0) = 9.
                    atkp = Mathf.CeilToInt(FallofCurve.Evaluate(distrate) * atkp);
                }

                var dammage = new DmgInfo
                {
                    dmg = atkp,
                    isCrit = critBefore,
                    gloriousDeath = gloriousBefore,
                    damageSource = Owner,
                    canBeShielded = false,
                    FromCombo = FromCombo,
                    AdditionalEffects = AdditionalEffects,
                    damageType = DamageType
                };

                if (FromCombo)
                {
                    // When the owner has no last combo step, the damage type falls back to Normal
                    // and the additional effects become null.
                    var overridenDamageType = Owner.LastSuccessfulComboStep?.DamageType ?? DamageType.Normal;
                    dammage.damageType = overridenDamageType;
                    dammage.AdditionalEffects = Owner.LastSuccessfulComboStep?.AdditionalEffects;
                }

                actorHit.DoDamage(dammage);
                // Reports a connected attack at most once per blast, for the first damaged actor
                // that is not a Portal. The flag only records that the report was made.
                if (FromCombo && !portalActor && actorHit.ActorType != ActorType.Portal)
                {
                    Owner.ReportAttackConnected(actorHit);
                    portalActor = true;
                }
            }
        }

        // Non-combo blasts fire their OnHitPerformedSimple effects once, even if nothing was hit.
        if (!FromCombo)
        {
            var add = AdditionalEffects;
            for (var i = 0; i < add.Effects.Length; i++)
            {
                var effect = add.Effects[i].Effect;
                if (effect.EffectTriggerType != EffectTriggerType.OnHitPerformedSimple)
                    continue;
                GameGod.I.EffectTriggered(Owner, null, effect, null);
            }
        }

        // Second query, on layer 22, for physics bodies. Each rigidbody is pushed once, even if
        // several of its colliders overlap.
        n = Physics.OverlapSphereNonAlloc(transform.position, Radius * transform.localScale.x, _colliders, 1 << 22);

        _affectedRigidbodies.Clear();

        for (int i = 0; i < n; i++)
        {
            var rigidbody = _colliders[i].attachedRigidbody;

            if (rigidbody == null)
                continue;
            if (_affectedRigidbodies.Contains(rigidbody))
                continue;

            _affectedRigidbodies.Add(rigidbody);
        }

        for (int i = 0; i < _affectedRigidbodies.Count; i++)
        {
            _affectedRigidbodies[i].AddExplosionForce(ExplosionForce, transform.position, Radius * transform.localScale.x);
        }
    }
}
