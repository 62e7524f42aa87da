/*
 * Runs a list of EventActions whenever a collider belonging to a qualifying actor leaves this box
 * trigger. The actor must match the ActorType flags and, when required, have a Player. Colliders
 * are resolved to actors through the same cached HitBox-or-ActorBrain lookup used by the enter
 * trigger, though a non-hitbox object on the HitBox layer is logged only as a warning. There is no
 * inside tracking, so every exit fires independently. OneTime stops all further firing after the
 * first run.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ActionOnTriggerExit : MonoBehaviour {
    public List<EventAction> Actions = new List<EventAction>();
    public bool OneTime;
    public bool RequireControllerByPlayer;
    [EnumFlag] public ActorType ActorType;

    Dictionary<Collider, ActorBrain> _dictionary = new Dictionary<Collider, ActorBrain>();
    bool _called = false;


    public void OnTriggerExit(Collider collider)
    {
        if (OneTime && _called)
        {
            return;
        }
        
        // Exit is not deduplicated: an actor with two qualifying colliders fires the actions
        // twice, once per exiting collider, unless OneTime is set.
        var actorDetected = GeActorFromCollider(collider);
        if (actorDetected == null)
        {
            return;
        }

        if (!ActorType.IsFlagSet(actorDetected.ActorType))
        {
            return;
        }
        
        
        if (RequireControllerByPlayer)
        {
            if (actorDetected.Player == null)
            {
                return;
            }
        }

       
        
        InvokeActions(Actions, new EventActionArgs(actorDetected.gameObject, actorDetected));
    }

    ActorBrain GeActorFromCollider(Collider collider)
    {
        ActorBrain actorDetected = null;

        // Fast path
        if (_dictionary.TryGetValue(collider, out actorDetected))
        {
            return actorDetected;
        }

        // Get the actor
        if (collider.gameObject.layer == (int)CollisionLayer.HitBox)
        {
            var hbComponent = collider.GetComponent<HitBox>();
            if (hbComponent != null)
            {
                actorDetected = hbComponent.Actor;
            }
            else
            {
                Debug.LogWarningFormat("Object is on HitBox Layer and is not a hitbox: {0}.", collider.gameObject.name);
                actorDetected = null;
            }
        }

        if (actorDetected == null)
        {
            actorDetected = collider.GetComponent<ActorBrain>();
        }

        // Null lookups are stored as well, so a collider without an actor is rejected from the
        // cache on later exits.
        _dictionary.Add(collider, actorDetected);
        return actorDetected;
    }

    void InvokeActions(List<EventAction> list, EventActionArgs args)
    {
        _called = true;
        for (int i = 0; i < list.Count; i++)
        {
            list[i].Invoke(args);
        }

        if (OneTime)
        {
            // Only the collider cache is cleared; _called stays true, so a OneTime instance never
            // fires again.
            Clear();
        }
    }

    void OnDestroy()
    {
        Clear();
    }

    void Clear()
    {
        _dictionary.Clear();
    }

    [ContextMenu("Test Event")]
    public void TestEvent()
    {
        InvokeActions(Actions, new EventActionArgs(null, null));
    }
}
