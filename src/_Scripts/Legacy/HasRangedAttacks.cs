/*
 * Spawns projectiles when the actor's Spine animation raises an event whose name the combo manager
 * lists as a projectile. Awake caches the ActorBrain, and Start fills the event-name set and
 * subscribes OnEvent to the skeleton's animation state. For a matching event, OnEvent looks up the
 * projectile definition on the last successful combo step. It then takes the projectile from the
 * object pool or instantiates it, places it at a facing-mirrored offset, and shoots it along the
 * facing direction with an origin value derived from attack timing.
 */
using System.Collections.Generic;
using Spine;
using UnityEngine;
using Event = Spine.Event;

[RequireComponent(typeof(ActorBrain))]
public class HasRangedAttacks : MonoBehaviour {
    public bool Verbose;
    public string AudioName = "bowShootSound";

    ActorBrain _actor;
    HashSet<string> _triggeringSpineEvents = new HashSet<string>();

    void Awake() { _actor = GetComponent<ActorBrain>(); }

    void Start() {
        _triggeringSpineEvents.Clear();
        // Holds every event name the combo manager marks as a projectile, so OnEvent can cheaply
        // ignore all other Spine events.
        _actor.ComboManager.FillProjectileNames(_triggeringSpineEvents);
        _actor.SpineSkeletonAnimation.state.Event += OnEvent;
    }

    void OnEvent(Spine.AnimationState state, int trackIndex, Event e)
    {
        var name = e.Data.Name;

        if (!_triggeringSpineEvents.Contains(name))
        {
            return;
        }
        
        // The projectile is looked up by event name on the last successful combo step; a missing
        // definition is logged only when Verbose is on.
        var projDef =  _actor.LastSuccessfulComboStep.GetProjectile(name);
        if (projDef == null)
        {
            if (Verbose)
            {
                Debug.LogErrorFormat("No projectile defined for event: {0} in {1} | Combo animation: {2} in step {3}.",
                    name, gameObject.name, _actor.LastSuccessfulComboStep.AnimationName, _actor.LastSuccessfulComboStep.Index);
            }
            return;
        }

        var pb = projDef.ProjectilePrefab.GetComponent<pociskBrain>();
        GameObject ammo = null;

        // Pooled projectiles are fetched by the prefab's pool name instead of being instantiated;
        // an empty name aborts the shot with an error.
        if (pb.UsePooling)
        {
            if (string.IsNullOrEmpty(pb.ObjectPoolName))
            {
                Debug.LogErrorFormat("No ObjectPoolName defined for projectile for event: {0} in {1} | Combo animation: {2} in step {3}. Prefab: {4}",
                    name, gameObject.name, _actor.LastSuccessfulComboStep.AnimationName, _actor.LastSuccessfulComboStep.Index, pb.gameObject.name);
                return;
            }
            ammo = GameObjectPool.I.GetObjectForType(pb.ObjectPoolName, false);
        }
        else
        {
            ammo = Instantiate(projDef.ProjectilePrefab);
        }


        if (ammo == null)
        {
            Debug.LogErrorFormat("No projectile spawned for event: {0} in {1} | Combo animation: {2} in step {3}.",
                name, gameObject.name, _actor.LastSuccessfulComboStep.AnimationName, _actor.LastSuccessfulComboStep.Index);
            return;
        }
        var stat = ammo.GetComponent<pociskBrain>();

        // origin is 1 for strong attacks; otherwise it is the fraction of the step's attack time
        // already reached, e.g. an attack at 0.3 s of a 0.6 s AttackTime gives 0.5.
        var origin = 1f;
        if (!_actor.IsCurrentAttackStrong)
        {
            origin = (_actor.AnimationTimeAtWhichCurrentAttackHappened / _actor.LastSuccessfulComboStep.AttackTime);
        }

        stat.sender = gameObject;
        stat.senderActor = _actor;
        
        // Only the x of StartingOffset is multiplied by the facing x, mirroring the spawn point
        // for actors facing the other way; y and z are kept as authored.
        ammo.transform.position = gameObject.transform.position + Vector3.Scale(new Vector3(_actor.FacingVector.x, 1, 1), stat.StartingOffset);
        
        // Horizontal speed follows the facing, vertical speed equals ammoSpeed, and z comes from
        // ZDirectionValue; e.g. ammoSpeed 10 with a facing x of -1 gives (-10, 10,
        // ZDirectionValue).
        stat.Shoot(new Vector3(stat.ammoSpeed * _actor.FacingVector.x, stat.ammoSpeed, stat.ZDirectionValue), origin);
    }

    void OnDestroy()
    {
        _actor = null;
    }
}
