/// <summary>The Rewired action ids of the input setup (the ids the game reads by number).</summary>
public enum ActionId
{
    Interact = 0,
    Attack = 1,
    Defend = 2,
    Ultimate = 3,
    Horizontal = 4,
    Vertical = 5,
    Pause = 6,
    MainMenuCancel = 20,
    MainMenuDelete = 21,
    Leave = 28,
    Mastery = 49,
}
