/*
 * Passes a configured rich presence identifier to the game profile manager when invoked.
 */
using StoryStatusUpdate;
using UnityEngine;

public class SetRichPresenceAction : EventAction
{
    public string richPresenceId;
    protected override void Act(EventActionArgs args = null)
    {
        GameProfileManager.Instance.SetRichStatus(richPresenceId);
    }
}
