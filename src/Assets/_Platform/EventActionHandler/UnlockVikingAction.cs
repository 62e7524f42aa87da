/*
 * Marks the configured viking type as discovered in the global profile when invoked.
 */
using StoryStatusUpdate;

public class UnlockVikingAction : EventAction
{
    public VikingTypes vikingType;
    protected override void Act(EventActionArgs args = null)
    {
        GameProfileManager.Instance.globalProfile.DiscoverViking(vikingType);
    }

}
