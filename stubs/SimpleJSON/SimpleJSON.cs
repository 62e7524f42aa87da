// Stand-in for SimpleJSON (UnityPlugins.SimpleJSON): the namespace only. src imports it (MainMenuButtonHandlers) but calls nothing from it.
namespace UnityPlugins.SimpleJSON
{
    /// <summary>
    /// Has no members here, unlike SimpleJSON, whose JSON class offers Parse.
    /// </summary>
    public static class JSON { }
}
