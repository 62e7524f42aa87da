/*
 * Runs the rune board screen. Start uses up one pending upgrade, instantiates the board set chosen
 * by player count, binds each lobby player to a board in order and switches their input from
 * Gameplay to RuneBoard. Update waits until every board reports done, switches input back, then
 * saves the profile. On success it resets the lobby and fades to UpgradeScreen while upgrades
 * remain, or to Map otherwise; a failed save offers a retry.
 */
using System.Collections.Generic;
using UnityEngine;

public class RunesUIPlayersManager : MonoBehaviour
{
    public LobbyPlayersManager LobbyPlayersManagerPrefab;
    public GameObject autosaveIcon;
    private List<BoardManager> playerBoards = new List<BoardManager>();
    public List<BoardCompositeManager> playerBoardsPref;
    private GameObject currentBoards;
    public static RunesUIPlayersManager Instance;
    /// <summary>
    /// Set once the save starts, so Update never repeats the switch back or the save.
    /// </summary>
    private bool _isRestarting;
    public LeanTweenColor fadeOut;

    void Start()
    {
        if (Instance != null)
        {
            Debug.LogError("More than one GameplayPlayersManagers Instance in the scene.");
        }
        else
        {
            Instance = this;
            GameProfileManager.Instance.SetRichStatus("Runes");
            // The decrement happens before the boards are built, so the later check sees only the
            // upgrades that remain after this screen.
            if (GameProfileManager.Instance.gameProfile.levelsToUpgrade > 0)
            {
                GameProfileManager.Instance.gameProfile.levelsToUpgrade--;
            }
            else
            {
                Debug.LogError("levelsToUpgrade <=0... dziwne?");
            }
            if (LobbyPlayersManager.Instance != null)
            {
                List<LobbyPlayer> lobbyPlayersCopy = LobbyPlayersManager.Instance.LobbyPlayers;
                int numberOfPlayers = lobbyPlayersCopy.Count;
                // The prefab list is indexed by player count minus one; three players need at
                // least three entries and use entry 2.
                if (playerBoardsPref.Count < numberOfPlayers)
                {
                    Debug.LogError("Brak konfiguracji boardow dla liczby graczy=" + numberOfPlayers);
                    return;
                }
                currentBoards = Instantiate(playerBoardsPref[numberOfPlayers - 1].gameObject, Vector3.zero, Quaternion.identity) as GameObject;
                for (int i = 0; i < lobbyPlayersCopy.Count; i++)
                {
                    // Lobby player i is paired with board i of the instantiated set.
                    lobbyPlayersCopy[i].InputPlayer.controllers.maps.SetMapsEnabled(true, "RuneBoard");
                    lobbyPlayersCopy[i].InputPlayer.controllers.maps.SetMapsEnabled(false, "Gameplay");
                    GameObject playerBoardGO = currentBoards.GetComponent<BoardCompositeManager>().boards[i];
                    BoardManager playerBoard = playerBoardGO.GetComponent<BoardManager>();
                    playerBoard.Init(lobbyPlayersCopy[i]);
                    playerBoards.Add(playerBoard);
                }
            }
            else
            {
            }
        }
    }

    void LobbyManager_PlayerJoined(LobbyPlayer player)
    {

    }

    void OnDisable()
    {
        if (LobbyPlayersManager.Instance != null)
        {
            LobbyPlayersManager.Instance.PlayerJoined.Remove(LobbyManager_PlayerJoined);
        }
        Instance = null;
    }


    void Update()
    {
        if (_isRestarting) return;
        foreach (var playerBoard in playerBoards)
        {
            // A single unfinished board stops the whole frame.
            if (playerBoard.playerIsDone == false) return;
        }

        foreach (var playerBoard in playerBoards)
        {
            playerBoard.lobbyPlayer.InputPlayer.controllers.maps.SetMapsEnabled(false, "RuneBoard");
            playerBoard.lobbyPlayer.InputPlayer.controllers.maps.SetMapsEnabled(true, "Gameplay");
        }

        // With no boards (for example, no lobby manager), the loops do nothing and nothing is
        // saved.
        if (playerBoards.Count > 0)
        {
            _isRestarting = true;
            playerBoards.Clear();

            autosaveIcon.SetActive(true);

            SaveProfile();
        }
    }

    void SaveProfile()
    {
        // The failure callback passes SaveProfile itself, so the indicator can retry the whole
        // save.
        GameProfileManager.Instance.gameProfile.Save(() => 
        {
            RestartNow();
        }, ()=>
        {
            SaveFailedIndicator.I.Show(SaveProfile);
        });
    }

    void RestartNow()
    {
        LobbyPlayersManager.Instance.Reset();
        fadeOut.TweenColor().setOnComplete(() =>
        {
            // Runs after the fade finishes, using the count already reduced in Start.
            if (GameProfileManager.Instance.gameProfile.levelsToUpgrade > 0)
            {
                GameGlobals.CustomSceneManager.LoadWithLoading("UpgradeScreen", false);
            }
            else
            {
                GameGlobals.CustomSceneManager.LoadWithLoading("Map", false);
            }

        });
    }
}
