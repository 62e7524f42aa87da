using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is the minimalistic version of the SoundActionBrain
/// Plays a random sound from its list of sounds
/// </summary>
public class PlaySoundAction : EventAction
{
    public List<SoundEffect> Sounds;

    public bool AddChildrenSounds = true;

    protected override void Start()
    {
        base.Start();

        // Runs once in Start. Sound effects added to children later are not picked up.
        if (AddChildrenSounds)
        {
            GetComponentsInChildren<SoundEffect>(Sounds);
        }
    }
    protected override void Act(EventActionArgs args = null)
    {
        if (Sounds.Count == 0)
        {
            Debug.LogError("No sound effects present");
            return;
        }
        // Picks independently on each call, so the same sound can repeat.
        SoundEffect randomSound = Sounds.RandomElement();
        randomSound.Play();
    }
}
