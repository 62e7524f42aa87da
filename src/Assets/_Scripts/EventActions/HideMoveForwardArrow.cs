/// <summary>
/// Hides the UI's move forward arrow by deactivating its game object.
/// </summary>
public class HideMoveForwardArrow : EventAction
{
    protected override void Act(EventActionArgs args = null)
    {
        UIGod.I.MoveForwardArrow.SetActive(false);
    }
}
