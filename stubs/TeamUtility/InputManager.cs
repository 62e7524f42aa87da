// Stand-in for TeamUtility Input Manager (TeamUtility.IO): the namespace only. src imports it (PauseMenuScript and the in-game player panels) but calls nothing from it; input goes through Rewired.
namespace TeamUtility.IO
{
    /// <summary>
    /// This is empty, unlike TeamUtility's InputManager, a MonoBehaviour with static input methods.
    /// </summary>
    public static class InputManager { }
}
