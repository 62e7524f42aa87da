using UnityEngine;

/// <summary>
/// Stops the attached audio source, which is required
/// </summary>
public class StopSoundAction : EventAction
{
    public AudioSource audioSource;

    protected override void Start()
    {
        base.Start();

     
    }

    protected override void Act(EventActionArgs args = null)
    {
        // With no source assigned, an error is logged and nothing else happens.
        if (audioSource == null)
        {
            Debug.LogError("No sound effects present");
            return;
        }

        audioSource.Stop();
    }
}
