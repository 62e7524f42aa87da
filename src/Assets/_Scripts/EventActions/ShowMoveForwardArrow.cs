/// <summary>
/// Shows the UI's move forward arrow by activating its game object.
/// </summary>
public class ShowMoveForwardArrow : EventAction
{
    protected override void Act(EventActionArgs args = null)
    {
        UIGod.I.MoveForwardArrow.SetActive(true);
    }
}
