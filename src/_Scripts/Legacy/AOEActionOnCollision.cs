/*
 * Runs a list of EventActions once each time a qualifying actor enters this box trigger. Entry is
 * detected in OnTriggerStay rather than OnTriggerEnter. Every collider is resolved to an
 * ActorBrain through a per-collider cache: colliders on the HitBox layer use their HitBox.Actor,
 * and the rest look for an ActorBrain on the collider itself. An actor must match the ActorType
 * flags and, when required, have a Player. The trigger tracks which of an actor's colliders are
 * inside, so an actor with several colliders counts as gone only when its last one leaves, and it
 * can fire again on re-entry. With OneTime set, everything stops after the first run.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ActionOnTriggerEnter : MonoBehaviour {
    public List<EventAction> Actions = new List<EventAction>();
    public bool OneTime;
    public bool RequireControllerByPlayer;
    [EnumFlag] public ActorType ActorType;

    /// <summary>
    /// Caches the ActorBrain resolved for each collider, including null when none was found, so
    /// later callbacks skip the component lookups entirely.
    /// </summary>
    Dictionary<Collider, ActorBrain> _dictionary = new Dictionary<Collider, ActorBrain>();
    /// <summary>
    /// Actors already handled while inside; an actor is acted on again only after it has fully left
    /// and re-entered.
    /// </summary>
    HashSet<ActorBrain> _staying = new HashSet<ActorBrain>();
    /// <summary>
    /// Every qualifying collider currently inside, which lets OnTriggerExit tell whether an actor
    /// with several colliders still has one in the volume.
    /// </summary>
    HashSet<Collider> _inside = new HashSet<Collider>();
    bool _called = false;


    /// <summary>
    /// Unity calls this every physics step for each overlapping collider; the _staying check below
    /// makes the actions run only on the first qualifying step per actor.
    /// </summary>
    public void OnTriggerStay(Collider collider)
    {
        if (OneTime && _called)
        {
            return;
        }
        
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

        _inside.Add(collider);

        if (_staying.Contains(actorDetected))
        {
            return;
        }
        
        _staying.Add(actorDetected);
        
        InvokeActions(Actions, new EventActionArgs(actorDetected.gameObject, actorDetected));
    }
    
    public void OnTriggerExit(Collider collider)
    {
        if (OneTime && _called)
        {
            return;
        }
        
        var actorDetected = GeActorFromCollider(collider);
        
        
        if (actorDetected == null)
        {
            return;
        }


        // The actor is removed from _staying only if none of its other colliders remain; e.g. with
        // two of its hitboxes inside, the first exit returns in this loop and the second exit
        // removes it.
        _inside.Remove(collider);
        foreach (var other in _inside)
        {
            if (_dictionary[other] == actorDetected)
            {
                return;
            }
        }

        _staying.Remove(actorDetected);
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
        if (collider.gameObject.layer == (int) CollisionLayer.HitBox)
        {
            var hbComponent = collider.GetComponent<HitBox>();
            if (hbComponent != null)
            {
                actorDetected = hbComponent.Actor;
            }
            else
            {
                Debug.LogErrorFormat("Object is on HitBox Layer and is not a hitbox: {0}.", collider.gameObject.name);
                actorDetected = null;
            }
        }

        if (actorDetected == null)
        {
            actorDetected = collider.GetComponent<ActorBrain>();
        }

        // Add cannot collide with an existing key because TryGetValue above found no entry for
        // this collider.
        _dictionary.Add(collider, actorDetected);
        return actorDetected;
    }


    void InvokeActions(List<EventAction> list, EventActionArgs args)
    {
        // Set first; with OneTime, both trigger callbacks then return early for the rest of this
        // component's life, because _called is never reset.
        _called = true;
        for (int i = 0; i < list.Count; i++)
        {
            list[i].Invoke(args);
        }
        if (OneTime)
        {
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
        _staying.Clear();
        _inside.Clear();
    }

    [ContextMenu("Test Event")]
    public void TestEvent()
    {
        // Editor context-menu aid; the actions receive a null object and a null actor.
        InvokeActions(Actions, new EventActionArgs(null, null));
    }
}
