/*
 * Raises camera events by comparing the main camera's x with this object's x, using a one-unit
 * margin. Entered fires once when the camera gets more than 1 unit past the object. Left then
 * fires once when the camera drops more than 1 unit behind it, and the two alternate.
 */
using UnityEngine;

public class CameraEventCollider : MonoBehaviour, IHaveEventHub<CameraEventCollider, CameraEventsArgs, CameraEvents>
{
    bool _entered;
    bool _left;
    public EventHub<CameraEventCollider, CameraEventsArgs ,CameraEvents> _eventHub = new EventHub<CameraEventCollider, CameraEventsArgs, CameraEvents>();

    public EventHub<CameraEventCollider, CameraEventsArgs, CameraEvents> EventHub
    {
        get
        {
            return _eventHub;
        }
    }

    public void OnDrawGizmos()
    {
    }

    public void OnDrawGizmosSelected()
    {
    }

    void Update()
    {
        if (!_entered)
        {
            // With the object at x = 10, Entered fires once the camera passes x = 11. If the
            // camera is already past on the first frame, it fires then.
            if (Camera.main.transform.position.x - 1 > transform.position.x)
            {
                _entered = true;
                _left = false;
                EventHub.Invoke(this, new CameraEventsArgs(CameraEvents.Entered));
            }
        }
        else
        {
            if (!_left)
            {
                // Left needs the camera below x = 9 for an object at 10. Between 9 and 11 nothing
                // changes, so small back-and-forth moves do not flicker.
                if (Camera.main.transform.position.x + 1 < transform.position.x)
                {
                    _left = true;
                    _entered = false;
                    EventHub.Invoke(this, new CameraEventsArgs(CameraEvents.Left));
                }
            }    
        }
    }
}
