/*
 * Adds every story status in its list to the game profile's story statuses, in list order.
 */
using System.Collections.Generic;
using StoryStatusUpdate;

public class SetStoryStatusesAction : EventAction
{
    public List<StoryStatus> StoryStatuses = new List<StoryStatus>();
    protected override void Act(EventActionArgs args = null)
    {
        // An empty list adds nothing.
        foreach (var storyStatus in StoryStatuses)
        {
            GameProfileManager.Instance.gameProfile.storyStatuses.Add(storyStatus);
        }
    }
}
