namespace InGameJoinPanel.VisualRepresentation
{
    /// <summary>The states a join slot is drawn in.</summary>
    public enum SlotVisualState
    {
        Enabled,
        Selected,
        Disabled,
    }
}
