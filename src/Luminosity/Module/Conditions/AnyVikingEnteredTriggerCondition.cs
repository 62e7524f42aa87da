/*
 * Finishes when a short-range viking stays inside this trigger, and, if RequirePossessed is set,
 * only when a player possesses it. Each collider is resolved to an actor brain through its hitbox
 * and cached, so OnTriggerStay, which runs every physics step, looks each collider up just once.
 * The cache is emptied on finish and on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
public class AnyVikingEnteredTriggerCondition : ModuleCondition
{
    public override string Name
    {
        get
        {
            return "AnyVikingEnteredTriggerCondition";
        }
    }

    public bool RequirePossessed = true;

    private Dictionary<Collider, ActorBrain> _dictionary = new Dictionary<Collider, ActorBrain>();

    #region UNITY

    protected override void Start()
    {
        if (gameObject.layer != 21)
        {
            gameObject.layer = 21;
        }
    }

    void OnValidate()
    {
        gameObject.layer = 21;
    }

    #endregion UNITY

    public void OnTriggerStay(Collider other)
    {
        if (IsFinished)
			return;

        ActorBrain actor = GeActorFromCollider(other);
        if (actor != null && actor.ActorType == ActorType.SHORT_RANGE_VIKING)
        {
            // With RequirePossessed, a viking with no player keeps the condition waiting.
            if (RequirePossessed && actor.Player == null)
                return;

            InvokeFinished();
            Clear();
        }
    }

    private ActorBrain GeActorFromCollider(Collider collider)
    {
        // Colliders on any layer other than 23 are ignored and not cached.
        if (collider.gameObject.layer != 23)
            return null;

        ActorBrain actor;
        if (_dictionary.TryGetValue(collider, out actor))
            return actor;

        HitBox hitbox = collider.GetComponent<HitBox>();
        if (hitbox != null)
        {
            actor = hitbox.Actor;
        }
        else
        {
            // A null actor is cached too, so the warning appears once per collider.
            Debug.LogWarningFormat("Object is on HitBox Layer and is not a hitbox: {0}.", collider.gameObject.name);
            actor = null;
        }

        _dictionary.Add(collider, actor);
        return actor;
    }

    void OnDestroy()
    {
        Clear();
    }

    void Clear()
    {
        _dictionary.Clear();
    }
}
