/*
 * Adds one configured story status to the current game profile's story status collection.
 */
using StoryStatusUpdate;

public class SetStoryStatusAction : EventAction
{
    public StoryStatus StoryStatus;

    protected override void Act(EventActionArgs args = null)
    {
        GameProfileManager.Instance.gameProfile.storyStatuses.Add(StoryStatus);
    }
}
