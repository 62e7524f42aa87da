/*
 * Shakes the main camera with a named ProCamera2D shake preset whenever the Spine skeleton fires
 * the configured event.
 */
using UnityEngine;
using Spine;
using Com.LuisPedroFonseca.ProCamera2D;

public class ScreenShakeOnEvent : MonoBehaviour
{
    public SkeletonAnimation Skeleton;
    public string EventName;
    public string shakePresetName;

    // Use this for initialization
    void Start()
    {
        // Uses the parent actor's skeleton when none was assigned in the inspector.
        if (Skeleton == null)
        {
            var actor = GetComponentInParent<ActorBrain>();
            Skeleton = actor.SpineSkeletonAnimation;
        }

        Skeleton.state.Event += State_Event;
    }

    private void State_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name == EventName)
        {
            // The shake component is looked up on every matching event. If the main camera has
            // none, the event is ignored.
            var shake = Camera.main.GetComponent<ProCamera2DShake>();
            if (shake != null)
            {
                shake.ShakeUsingPreset(shakePresetName);
            }
        }
    }

    private void OnDestroy()
    {
        if (Skeleton == null) { return; }
        if (Skeleton.state == null) { return; }

        Skeleton.state.Event -= State_Event;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
