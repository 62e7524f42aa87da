/*
 * Keeps the public Staying set of actors whose colliders are inside this trigger and that pass the
 * ActorType and optional player filters, so other code can query who is in the area. Colliders are
 * resolved to actors with the same cached HitBox-or-ActorBrain lookup used by the action triggers.
 * Unlike those, it keeps no per-collider count and invokes no actions. In the editor, OnValidate
 * moves the object and its children to the AOE or Default layer according to TriggeredByHitboxes.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
public class AOEShape : MonoBehaviour
{
    [EnumFlag] public ActorType ActorType;
    public bool RequireControllerByPlayer;
    public bool TriggeredByHitboxes = true;

    private Dictionary<Collider, ActorBrain> _dictionary = new Dictionary<Collider, ActorBrain>();
    /// <summary>
    /// Filled by OnTriggerStay and emptied per actor on exit; it is public so other code can read
    /// it.
    /// </summary>
    public HashSet<ActorBrain> Staying = new HashSet<ActorBrain>();

    public void OnTriggerStay(Collider collider)
    {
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

        if (Staying.Contains(actorDetected))
        {
            return;
        }

        Staying.Add(actorDetected);
    }

    public void OnTriggerExit(Collider collider)
    {
        var actorDetected = GeActorFromCollider(collider);
        if (actorDetected == null)
        {
            return;
        }
        
        // No filter or per-collider count here: the first exiting collider of an actor removes it
        // even if another of its colliders is still inside, and the next stay callback for that
        // remaining collider adds it back.
        Staying.Remove(actorDetected);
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

        // Null results are cached too, so a collider with no actor is never looked up again.
        _dictionary.Add(collider, actorDetected);
        return actorDetected;
    }
    
    
    
    /// <summary>
    /// Runs in the editor whenever inspector values change, so the layer of the whole hierarchy
    /// always follows the TriggeredByHitboxes checkbox.
    /// </summary>
    void OnValidate()
    {
        if (TriggeredByHitboxes)
        {
            gameObject.SetLayerRecursively((int) CollisionLayer.AOE);
        }
        else
        {
            gameObject.SetLayerRecursively((int) CollisionLayer.Default);
        }
    }
    
    void OnDestroy()
    {
        Clear();
    }

    void Clear()
    {
        _dictionary.Clear();
        Staying.Clear();
    }
}
