/*
 * Plays a random SoundEffect whenever a Spine animation fires an event named EventName. It listens
 * on the SkeletonAnimation if one is set, otherwise on the SkeletonGraphic. Start subscribes to
 * that animation state and gathers the sounds, and OnEnable resets an optional budget that each
 * matching event uses up.
 */
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

public class SoundOnEvent : MonoBehaviour
{
    public SkeletonAnimation Skeleton;
    public SkeletonGraphic SkeletonGraphic;

    public List<SoundEffect> Sounds;
    public string EventName;

    public bool AddChildrenSounds = true;

    public int SoundCount = -1;
    public bool ResetCountOnEnable = true;

    private int _soundCounter = -1;

    private void Start()
    {
        var state = Skeleton != null ? Skeleton.state : SkeletonGraphic.AnimationState;
        state.GenericEvent.Add(State_Event);

        // The list overload clears Sounds and refills it from this object and its active children,
        // so entries assigned in the Inspector are replaced.
        GetComponentsInChildren(Sounds);
    }

    private void OnEnable()
    {
        _soundCounter = SoundCount;
    }

    private void State_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name.Equals(EventName))
        {
            if (Sounds.Count == 0)
            {
                Debug.LogError("No sound effects present");
                return;
            }

            // The budget only applies when SoundCount is positive. With 3, the counter runs 3, 2,
            // 1, 0 and the fourth event is skipped; with -1, every event plays and the counter
            // just keeps falling.
            if (SoundCount > 0 && _soundCounter <= 0) return;
            _soundCounter--;
            Sounds.RandomElement().Play();
        }
    }

    private void OnDestroy()
    {
        if (Skeleton == null) return;

        if (Skeleton.state == null) return;

        Skeleton.state.GenericEvent.Remove(State_Event);
    }
}
