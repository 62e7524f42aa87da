/*
 * Plays a random SoundEffect on every EveryXth occurrence of the Spine event named EventName,
 * listening on the SkeletonAnimation if set, otherwise on the SkeletonGraphic. The counter starts
 * at a random phase, so the first play can come on any of the first EveryXth events.
 */
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

public class SoundOnEventEveryXTimes : MonoBehaviour
{
    public SkeletonAnimation Skeleton;
    public SkeletonGraphic SkeletonGraphic;

    public List<SoundEffect> Sounds;
    public string EventName;

    public bool AddChildrenSounds = true;

    public int EveryXth = 2;
    private int _xthCounter = 0;

    void Start()
    {
        var state = Skeleton != null ? Skeleton.state : SkeletonGraphic.AnimationState;
        state.GenericEvent.Add(State_Event);

        GetComponentsInChildren(Sounds);

        // Integer Range excludes its maximum. With EveryXth 3 the start is 0, 1 or 2, and the
        // first sound plays on the third, second or first matching event.
        _xthCounter = UnityEngine.Random.Range(0, EveryXth);
    }

    private void State_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name.Equals(EventName))
        {
            _xthCounter++;
            if (_xthCounter % EveryXth != 0)
            {
                return;
            }

            // The reset and the increment above both run before the empty-list check, so the cycle
            // still advances when no sounds exist.
            _xthCounter = 0;

            if (Sounds.Count == 0)
            {
                Debug.LogError("No sound effects present");
                return;
            }


            Sounds.RandomElement().Play();
        }
    }

    void OnDestroy()
    {
        if (Skeleton == null) return;

        if (Skeleton.state == null) return;

        Skeleton.state.GenericEvent.Remove(State_Event);
    }
}
