/*
 * Links a collider to its ActorBrain, which the trigger components use to resolve hitbox-layer
 * colliders to actors. On Start it finds the actor if none was assigned and subscribes to the
 * actor's Died event. On a death that did not come from disabling, and only while this object is
 * active, it turns its BoxCollider off and drops the subscription. EnableCollider turns the
 * collider back on and subscribes again.
 */
using UnityEngine;

public class HitBox : MonoBehaviour
{
    public ActorBrain Actor;

    private BoxCollider coll;
    System.Action<ActorBrain, DeathHandler> _deathHandler;

	/// <summary>
	/// Init runs before coll is fetched; that order works because only OnDeath uses coll, and
	/// OnDeath runs later.
	/// </summary>
	void Start () {
		if(Actor == null)
		    Actor = GetComponentInParent<ActorBrain>();
        Init();

        coll = GetComponent<BoxCollider>();
    }

  public void Init()
    {
        // The delegate is stored so CleanUp can remove this exact subscription.
        _deathHandler = OnDeath;
        Actor.Died.AddOneTime(_deathHandler);
    }
    
    void OnDeath(ActorBrain actor, DeathHandler handler)
    {
        // Deaths flagged ThroughDisabling, or deaths while this object is inactive, leave the
        // collider and the subscription unchanged.
        if (handler.ThroughDisabling)
        {
            return;
        }
        if (gameObject == null)
        {
            return;
        }
        if (!gameObject.activeSelf)
        {
            return;
        }
        coll.enabled = false;
        CleanUp();
    }

    public void EnableCollider()
    {
        if (coll == null)
        {
            return;
        }
        coll.enabled = true;
        // Subscribes again because OnDeath's CleanUp removed the previous death handler.
        Init();
    }

    void CleanUp()
    {
        if (Actor != null && _deathHandler != null)
        {
            Actor.Died.Remove(_deathHandler);
            _deathHandler = null;
        }
    }

    void OnDestroy()
    {
        CleanUp();

        Actor = null;
    }	
}
