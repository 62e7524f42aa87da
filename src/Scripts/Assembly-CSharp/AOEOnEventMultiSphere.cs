/*
 * When a named Spine animation event fires on the assigned skeleton, this damages the non-friendly
 * actors whose hitboxes fall inside any of several offset spheres, then pushes nearby rigidbodies
 * outward. Start subscribes to the skeleton's events, the handler filters by name and calls
 * Explode, which fills reused buffers with targets before it applies damage, effects and force.
 * Sphere radii scale with the object's x scale.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AOEOnEventMultiSphere : MonoBehaviour {
    public SkeletonAnimation Skeleton;
    public string EventName;
    public ActorBrain Owner;
    public float Radius;
    public float ExplosionForce;
    public DamageType DamageType;
    public AdditionalEffects AdditionalEffects;
    public List<SphereExplosion> Spheres;

    public bool FromCombo = true;

    /// <summary>
    /// A shared buffer for both overlap queries, so each sphere query returns at most 10 colliders
    /// and any extra colliders are dropped.
    /// </summary>
    private Collider[] _colliders = new Collider[10];
    private List<ActorBrain> _actorsHit = new List<ActorBrain>();
    private List<Rigidbody> _affectedRigidbodies = new List<Rigidbody>();


    private void Start() {
        // Skeleton and its state must already exist when Start runs.
        Skeleton.state.Event += State_Event;
    }

    private void State_Event(Spine.AnimationState state, int trackIndex, Spine.Event e) {
        // string.Equals makes this an exact, case-sensitive match.
        if (e.Data.Name.Equals(EventName)) {
            Explode();
        }
    }

    private void Explode() {
        _actorsHit.Clear();
        foreach (SphereExplosion sphere in Spheres) {
            // For example, a sphere radius of 2 on an object with x scale 1.5 gives a query radius
            // of 3. The offset is added in world space, without scaling or rotation.
            float radius = sphere.Radius * transform.localScale.x;
            // Only colliders on layer 23 are found.
            int count = Physics.OverlapSphereNonAlloc(transform.position + sphere.Offset, radius, _colliders, 1 << 23);
            for (int i = 0; i < count; i++) {
                HitBox hitBox = _colliders[i].GetComponent<HitBox>();
                if (hitBox == null) {
                    continue;
                }

                if (hitBox.Actor == Owner) {
                    continue;
                }

                // An actor inside overlapping spheres, or one with several hitboxes, is still
                // damaged only once.
                if (_actorsHit.Contains(hitBox.Actor)) {
                    continue;
                }

                _actorsHit.Add(hitBox.Actor);
            }
        }

        bool reportedAttackConnection = false;

        for (int i = 0; i < _actorsHit.Count; i++) {
            ActorBrain actor = _actorsHit[i];

            {
                if (!Owner.IsFriendlyTowards(actor)) {
                    bool isCrit;
                    bool performed = Owner.IsItHonorableToKill(actor);
                    int dmg = Owner.GetAtk(out isCrit, actor, true, true);
                    DmgInfo dmgInfo = new DmgInfo();
                    dmgInfo.dmg = dmg;
                    dmgInfo.isCrit = isCrit;
                    dmgInfo.gloriousDeath = performed;
                    dmgInfo.damageSource = Owner;
                    dmgInfo.canBeShielded = false;
                    dmgInfo.FromCombo = FromCombo;
                    dmgInfo.AdditionalEffects = AdditionalEffects;
                    dmgInfo.damageType = DamageType;

                    // In combo mode, the damage type and effects come from the owner's last
                    // successful combo step, falling back to Slash with no effects. This overrides
                    // the serialized fields.
                    if (FromCombo) {
                        DamageType dmgType = Owner.LastSuccessfulComboStep != null ? Owner.LastSuccessfulComboStep.DamageType : DamageType.Slash;
                        dmgInfo.damageType = dmgType;
                        dmgInfo.AdditionalEffects = Owner.LastSuccessfulComboStep != null ? Owner.LastSuccessfulComboStep.AdditionalEffects : null;
                    }
                    actor.DoDamage(dmgInfo);
                    // Only the first qualifying hit in each explosion is reported, and actors of
                    // type tbdDumbell never count.
                    if (FromCombo && !reportedAttackConnection && actor.ActorType != ActorType.tbdDumbell) {
                        Owner.ReportAttackConnected(actor);
                        reportedAttackConnection = true;

                    }
                }
            }

        }

        // Outside combo mode, each OnAttackLanded effect triggers once per explosion, even if no
        // actor was hit.
        if (!FromCombo) {
            var ae = AdditionalEffects;
            for (int i = 0; i < ae.Effects.Length; i++) {
                var ef = ae.Effects[i].Effect;
                if (ef.EffectTriggerType != EffectTriggerType.OnAttackLanded) {
                    continue;
                }

                GameGod.I.EffectTriggered(Owner, null, ef, null);
            }
        }

        _affectedRigidbodies.Clear();
        foreach (SphereExplosion sphere in Spheres) {
            float radius = sphere.Radius * transform.localScale.x;
            // Layer 22 is queried, and bodies are deduplicated so that a rigidbody with several
            // colliders gets force once.
            int count = Physics.OverlapSphereNonAlloc(transform.position + sphere.Offset, radius, _colliders, 1 << 22);

            for (int i = 0; i < count; i++) {
                Rigidbody r = _colliders[i].attachedRigidbody;
                if (r == null) {
                    continue;
                }

                if (_affectedRigidbodies.Contains(r)) {
                    continue;
                }

                _affectedRigidbodies.Add(r);
            }
        }

        for (int i = 0; i < _affectedRigidbodies.Count; i++) {
            // The force is centred on the object's position rather than on the sphere offsets, and
            // its range is the separate Radius field scaled by x.
            _affectedRigidbodies[i].AddExplosionForce(ExplosionForce, transform.position, Radius * transform.localScale.x);
        }
    }
}
