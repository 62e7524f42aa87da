using UnityEngine;
using UnityEngine.UI;

namespace SummaryScreen
{
    /// <summary>The end-of-level screen: shows the panel of its type (won, lost, deathmatch, survival) with the players'
    /// statistics; Continue saves a won game and goes on to the rune board, starts a deathmatch's next round until a
    /// player has won its rounds, or goes back to the menu.</summary>
    public class SummaryScreenEvents : MonoBehaviour
    {
        public ScreenType type;
        public GameObject[] Trees = new GameObject[0];
        public Text[] PlayerLines = new Text[0];
        public string WonScene = "UpgradeScreen";
        public string MenuScene = "Menu";

        public GenericEvent<ScreenType> Shown = new GenericEvent<ScreenType>();

        /// <summary>
        /// Set once per showing, so Continue called again after a failed save does not add a second
        /// upgrade level. OnEnable clears it.
        /// </summary>
        private bool upgradeGranted;

        /// <summary>Puts every type's panel away until the screen is shown.</summary>
        public void LoadTrees()
        {
            for (int i = 0; i < Trees.Length; i++)
            {
                if (Trees[i] != null)
                {
                    Trees[i].SetActive(false);
                }
            }
        }

        void OnEnable()
        {
            LoadTrees();
            upgradeGranted = false;
            // The screen type's numeric value indexes Trees, so Trees must follow ScreenType's
            // order. A short array or a null entry shows no panel.
            int index = (int)type;
            if (index < Trees.Length && Trees[index] != null)
            {
                Trees[index].SetActive(true);
            }
            var players = GameplayPlayersManager.Instance != null ? GameplayPlayersManager.Instance.VikingPlayers : null;
            for (int i = 0; i < PlayerLines.Length; i++)
            {
                // Lines past the last joined player are hidden. With no players manager, every
                // line is hidden.
                bool used = players != null && i < players.Count;
                PlayerLines[i].gameObject.SetActive(used);
                if (used)
                {
                    var stats = players[i].PlayerProfile.levelStatistics;
                    // The hit ratio is shown as a whole percent: 0.456 gives 46.
                    PlayerLines[i].text = string.Format("{0}: {1} / {2} / {3}", players[i].PlayerProfile.profileName, stats.enemiesKilled, stats.collectedGlorry, Mathf.RoundToInt(stats.HitRatio * 100f));
                    PlayerLines[i].color = players[i].GetPlayerColor();
                }
            }
            Shown.Invoke(type);
        }

        public void Continue()
        {
            var manager = GameProfileManager.Instance;
            if (type == ScreenType.GameWon)
            {
                // Continue runs again when the save-failed indicator retries, and this flag keeps
                // the upgrade to one per showing.
                if (!upgradeGranted)
                {
                    upgradeGranted = true;
                    manager.gameProfile.levelsToUpgrade++;
                }
                manager.SaveGame(() => GameGlobals.CustomSceneManager.LoadWithLoading(WonScene, false),
                    () => SaveFailedIndicator.I.Show(Continue));
                return;
            }
            if (type == ScreenType.DeathMatch && !manager.gameProfile.deathMatchProfile.isFinished)
            {
                // the next round: this arena again, with the same players and their points
                GameGlobals.CustomSceneManager.LoadWithLoading(gameObject.scene.name, false);
                return;
            }
            // A lost roguelike run is marked finished and saved before the menu loads.
            if (type == ScreenType.GameLost && manager.gameProfile.itsRoguelike)
            {
                manager.gameProfile.isFinished = true;
                manager.gameProfile.Save();
            }
            GameGlobals.CustomSceneManager.LoadWithLoading(MenuScene, false);
        }
    }
}
