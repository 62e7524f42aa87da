/*
 * Plays one randomly chosen SoundEffect each time the configured hub event arrives.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Plays a random one of its sounds when the event comes (the hub-event SoundOnEvent).</summary>
public class SoundOnEvent<T1, T2, T3> : OnEventHandler<T1, T2, T3>
    where T1 : MonoBehaviour, IHaveEventHub<T1, T2, T3>
    where T2 : IEventHubArgument<T3>
{
    public List<SoundEffect> Sounds = new List<SoundEffect>();
    public bool AddChildrenSounds = true;

    protected override void Start()
    {
        base.Start();

        // Child effects are appended to the inspector list once, in Start. GetComponentsInChildren
        // also returns this object's own SoundEffect components.
        if (AddChildrenSounds)
        {
            Sounds.AddRange(GetComponentsInChildren<SoundEffect>());
        }
    }

    protected override void OnEvent(T1 actor, T2 args)
    {
        if (Sounds.Count == 0)
        {
            Debug.LogError("No sound effects present");
            return;
        }

        Sounds.RandomElement().Play();
    }
}
