/*
 * Forwards trigger contacts from this collider to a PickupBehaviour, either set in the inspector
 * or found on the parent object. A contact counts only if the pickup is active, the game state
 * watchman exists, no summary is shown and the no-pickup timer has run out.
 */
using UnityEngine;

public class PickupTrigger : MonoBehaviour
{
    public PickupBehaviour PickupBehaviour;

    void Awake()
    {
        // Falls back to the parent's component when none is assigned.
        if (PickupBehaviour == null)
        {
            PickupBehaviour = gameObject.transform.parent.gameObject.GetComponent<PickupBehaviour>();
        }

        if (PickupBehaviour == null)
        {
            Debug.LogErrorFormat("PickupTrigger.OnTriggerEnter: {0}", transform.parent.name);
            return;
        }
    }


    void OnTriggerEnter(Collider coll)
    {
        if (!PickupBehaviour.gameObject.activeSelf)
        {
            return;
        }
            

        if (!GameStateWatchman.SingletonExists)
        {
            Debug.LogErrorFormat("PickupTrigger.OnTriggerEnter: {0}, GameStateWatchman.Instance is null", transform.parent.name);
            return;
        }

        if (GameStateWatchman.Instance.SummaryShown)
        {
            return;
        }

        if (PickupBehaviour.CanBePickedUp)
        {
            PickupBehaviour.Pickup(coll);
        }
    }
}
