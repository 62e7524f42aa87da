/*
 * Hides an actor's object four seconds after the actor dies and shows it again when the actor is
 * reset. Start subscribes to the actor's Died and OnReset, looking in parent objects if no actor
 * is assigned, and OnDestroy unsubscribes. Deaths flagged ThroughDisabling, or that arrive while
 * the object is inactive, leave it as it is.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class DisableOnDeathActivateOnReset : MonoBehaviour
{
    public ActorBrain Actor;

    protected virtual void Start()
    {
        Subscribe();
    }

    void Subscribe()
    {
        if (Actor == null)
        {
            // With no actor assigned or found in the parents, the error below is logged and
            // nothing is subscribed.
            Actor = GetComponentInParent<ActorBrain>();
        }

        if (Actor == null)
        {
            var path = this.transform.GetHierarchyForDebug();
            Debug.LogErrorFormat("DisableOnDeathActivateOnReset.Subscribe has a null actor. Handler: {0}, Event: {1}, Handler Type: {2}", path, string.Empty, this.ToString());
            return;
        }

        Actor.Died.Add(OnDeath);
        Actor.OnReset.Add(OnReset);
    }

    void OnDeath(ActorBrain actor, DeathHandler handler)
    {
        if (handler.ThroughDisabling)
        {
            return;
        }
        // Unity cannot start a coroutine on an inactive object, so the delay is only started while
        // the object is active.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(DelayedHide());
        }
        
    }

    IEnumerator DelayedHide()
    {
        // The WaitForSeconds object comes from a pool and goes back under the same 4-second key
        // after use.
        var w = WaitForSecondsPool.New(4f);
        yield return w;
        WaitForSecondsPool.Store(w, 4f);
        // The object may already have been deactivated during the wait, so this is checked again.
        if (gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
        }
    }

    void OnReset(ActorBrain actor)
    {
        // This checks the object's own flag, not its hierarchy state, so it is reactivated even
        // while a parent is inactive.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }

    void OnDestroy()
    {
        if (Actor == null) return;

        if (Actor.Died != null) Actor.Died.Remove(OnDeath);
        if (Actor.OnReset != null) Actor.OnReset.Remove(OnReset);
        Actor = null;
    }
}
