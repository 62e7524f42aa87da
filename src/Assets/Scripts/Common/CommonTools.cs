using Rewired;

namespace Assets.Scripts.Common
{
    public static class CommonTools
    {
        /// <summary>The Rewired player with the given id (the cutscene viewer joins all four).</summary>
        public static Player GetPlayersById(int id)
        {
            return ReInput.players.GetPlayer(id);
        }
    }
}
