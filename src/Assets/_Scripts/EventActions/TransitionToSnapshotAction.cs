/*
 * Moves the audio mixer to a snapshot over transitionTime. When backToPreviousInSec is not -1, it
 * goes back after that many seconds to the snapshot that was current when Act ran.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class TransitionToSnapshotAction : EventAction
{
    public AudioMixerSnapshot snapshot;
    private AudioMixerSnapshot previousSnapshot;
    public float transitionTime = 1f;
    public float backToPreviousInSec = -1f;

    protected override void Act(EventActionArgs args = null)
    {
        // Captured before the transition. A second Act before the return overwrites it with the
        // snapshot current at that time.
        previousSnapshot = MainSoundPlayer.Instance.currentSnapshot;
        MainSoundPlayer.Instance.SnapshotTransmit(snapshot, transitionTime);
        if (backToPreviousInSec != -1f)
        {
            StartCoroutine(BackToPrevious(backToPreviousInSec));
        }
    }

    IEnumerator BackToPrevious(float time)
    {
        yield return new WaitForSeconds(time);
        MainSoundPlayer.Instance.SnapshotTransmit(previousSnapshot, transitionTime);
    }
}
