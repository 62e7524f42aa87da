/*
 * Join screen that empties the lobby when enabled and then polls every Rewired player each frame.
 * A player not yet in the lobby joins with the first unused profile on UISubmit. A joined player
 * leaves on UICancel or starts the game on Start. Labels list the game profile's player profiles,
 * in player colour when taken and gray when free. Starting closes joining and loads the chosen
 * scene through the loading screen.
 */
using System.Collections.Generic;
using MCStorage;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The join screen after a slot is chosen: each person presses Submit on a controller to take the next free
/// valkyrie profile (Cancel gives it back); Start, once somebody joined, starts the game.</summary>
public class PlayerProfileSelector : MonoBehaviour
{
    public bool newGame;
    public Text[] profileLabels = new Text[0];
    public SceneField newGameScene;
    public SceneField continueScene;
    public SceneField deathMatchScene;

    void OnEnable()
    {
        if (LobbyPlayersManager.Instance != null)
        {
            LobbyPlayersManager.Instance.ClearLobbyPlayers();
        }
        Refresh();
    }

    void Update()
    {
        // Skips the frame while Rewired's player list or the lobby manager is missing.
        if (ReInput.players == null || LobbyPlayersManager.Instance == null)
        {
            return;
        }
        var lobby = LobbyPlayersManager.Instance;
        IList<Player> players = ReInput.players.Players;
        for (int i = 0; i < players.Count; i++)
        {
            var player = players[i];
            var joined = lobby.FindLobbyPlayer(player);
            if (joined == null && player.GetButtonDown("UISubmit"))
            {
                // A null profile leaves the press without effect.
                PlayerProfile profile = GameProfileManager.Instance.GetFirstUnusedProfile();
                if (profile != null)
                {
                    lobby.AddLobbyPlayer(player, profile);
                    Refresh();
                }
            }
            else if (joined != null && player.GetButtonDown("UICancel"))
            {
                lobby.RemoveLobbyPlayer(joined);
                Refresh();
            }
            else if (joined != null && player.GetButtonDown("Start"))
            {
                StartGame();
                // Returning stops polling the other players once the scene load has begun.
                return;
            }
        }
    }

    private void Refresh()
    {
        var used = GameProfileManager.Instance.GetUsedProfileNames();
        var profiles = GameProfileManager.Instance.gameProfile.playerProfiles;
        for (int i = 0; i < profileLabels.Length && i < profiles.Length; i++)
        {
            profileLabels[i].text = profiles[i].profileName;
            profileLabels[i].color = used.Contains(profiles[i].profileName) ? profiles[i].playerColor : Color.gray;
        }
    }

    /// <summary>Loads the first level of a new game, the map of a continued one, or the deathmatch arena.</summary>
    public void StartGame()
    {
        var profile = GameProfileManager.Instance.gameProfile;
        string scene;
        // Deathmatch and survival both use the deathmatch scene; otherwise newGame chooses between
        // the new-game scene and the continue scene.
        if (profile.deathMatchProfile != null && (profile.deathMatchProfile.isDeathMatch || profile.deathMatchProfile.isSurvivalMode))
        {
            scene = deathMatchScene;
        }
        else
        {
            scene = newGame ? newGameScene : continueScene;
        }
        LobbyPlayersManager.Instance.allowToJoin = false;
        GameGlobals.CustomSceneManager.LoadWithLoading(scene, false);
    }
}
