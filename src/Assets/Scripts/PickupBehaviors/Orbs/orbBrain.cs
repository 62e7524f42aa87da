/*
 * A glory orb that gives its experience, truncated to an int, to whoever collects it. It registers
 * with the camera once it comes to rest and unregisters on pickup or on return to the pool.
 * Dropping uses the base drop plus an explosion impulse.
 */
using UnityEngine;

public class orbBrain : PickupBehaviour
{
    [Header("Exp orb")]
    public float experience;


    Vector3 targetPos;

    Vector3 startPos;

    VikingPlayer playerCollected;

    /// <summary>
    /// The experience truncated to an int at pickup time.
    /// </summary>
    int pointsToAdd;

    bool _cameraRegistered;

    public override void Pickup(Collider picker)
    {
        if (_collected) return;

        var pickerObject = picker.gameObject;
        if (pickerObject.layer != 23) return;

        var hitBox = pickerObject.GetComponent<HitBox>();
        var actor = hitBox.Actor;
        if (!actor.IsAlive())
            return;

        // Actors with CanNPCGloryPickup collect the orb even without a Player. Other actors
        // without a Player are only hurt or stunned by the pulling actor, and the orb stays
        // uncollected.
        if (!actor.CanNPCGloryPickup)
        {
            // Second part of NULL check.
            if (actor.Player == null)
            {
                if (_pullTargetActor != null)
                {
                    var damage = _pullTargetActor.GetAdditiveBonus(Stat.Glory) * _pullTargetActor.GetMultiplicativeBonus(Stat.Glory);
                    if (damage > 0 && !_pullTargetActor.IsFriendlyTowards(actor))
                    {
                        var honorable = _pullTargetActor.IsItHonorableToKill(actor);

                        var dmgInfo = new DmgInfo();
                        // Damage from this orb is marked as unable to use up a power-up.
                        dmgInfo.CanUseUpPowerUp = false;
                        dmgInfo.dmg = Mathf.CeilToInt(damage);
                        dmgInfo.gloriousDeath = honorable;
                        dmgInfo.damageSource = _pullTargetActor;
                        actor.DoDamage(dmgInfo);
                    }
                    if (_pullTargetActor.GetSkillTag(EffectTags.Viking_Glory_Stun))
                    {
                        actor.Stun(StunDuration.Regular);
                    }
                }
                return;
            }
        }

        pointsToAdd = (int)experience;
        actor.AddExp(pointsToAdd);
        actor.ActorEventsHub.Invoke(actor, new ActorEventsArgs(ActorEvents.CollectedGloryOrb));

        if (actor.GetSkillTag(EffectTags.GloryReplenishesLife))
        {
            actor.Heal(GameGod.I.BalancingData.HealthPerGlory, true);
        }


        // Unregisters whether or not registration happened, then clears the flag so ReturnToPool
        // does not do it again.
        if (cameraScript.I != null)
        {
            cameraScript.I.UnRegisterGloryOrb(this);
        }

        _cameraRegistered = false;
        base.Pickup(picker);
    }

    /// <summary>
    /// Unregisters only when the flag is set, so an orb that was already picked up is not
    /// unregistered twice.
    /// </summary>
    public override void ReturnToPool()
    {
        if (_cameraRegistered)
        {
            if (cameraScript.I != null)
            {
                cameraScript.I.UnRegisterGloryOrb(this);
            }
            _cameraRegistered = false;
        }
        base.ReturnToPool();
    }

    protected override void OnRested()
    {
        if (cameraScript.I != null)
        {
            cameraScript.I.RegisterGloryOrb(this);
        }
        base.OnRested();
    }

    /// <summary>
    /// The flag is set on drop although registration itself happens in OnRested, so a pooled orb is
    /// unregistered even if it never came to rest.
    /// </summary>
    public override void Drop()
    {
        base.Drop();
        _cameraRegistered = true;
        startPos = transform.position;

        // An impulse from a point offset from the orb by ExplosionRangeCalculated, with
        // ExplosionForce and AdditionalExplosionForce added together.
        _rigidbody.AddExplosionForce(ExplosionForce + AdditionalExplosionForce, startPos + ExplosionRangeCalculated, 0, 0, ForceMode.Impulse);
    }
}
