/*
 * A persistent singleton that lets people join by pressing Start on a Rewired player, and keeps
 * the resulting LobbyPlayer list across scene loads. Joining assigns the first unused profile from
 * GameProfileManager and marks it used; removal frees the profile again. Both join and removal are
 * announced through events. The class also forwards Rewired controller connect and pre-disconnect
 * notices, switches players' input maps back to gameplay, and plays rumble settings on a player's
 * joysticks.
 */
using System.Collections.Generic;
using MCStorage;
using Rewired;
using UnityEngine;

/// <summary>Keeps the people who joined (controller + profile) across scenes, and their controllers' connections.</summary>
public class LobbyPlayersManager : MonoBehaviour
{
    public static LobbyPlayersManager Instance;

    public bool allowToJoin = true;

    public List<LobbyPlayer> LobbyPlayers = new List<LobbyPlayer>();

    public GenericEvent<LobbyPlayer> PlayerJoined = new GenericEvent<LobbyPlayer>();
    public GenericEvent<LobbyPlayer> PlayerDisconnected = new GenericEvent<LobbyPlayer>();
    public GenericEvent<LobbyPlayer> ControllerPreDisconnected = new GenericEvent<LobbyPlayer>();
    public GenericEvent<Controller> ControllerConnected = new GenericEvent<Controller>();

    void Awake()
    {
        // A later copy destroys itself, so only the first instance survives scene loads and holds
        // the Rewired subscriptions.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        ReInput.ControllerConnectedEvent += OnControllerConnected;
        ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;
    }

    void OnDestroy()
    {
        // Copies destroyed in Awake never subscribed, so only the live instance unsubscribes and
        // clears Instance.
        if (Instance != this)
        {
            return;
        }
        ReInput.ControllerConnectedEvent -= OnControllerConnected;
        ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
        Instance = null;
    }

    void Update()
    {
        if (!allowToJoin || ReInput.players == null || GameProfileManager.Instance == null || GameProfileManager.Instance.gameProfile == null)
        {
            return;
        }
        IList<Player> players = ReInput.players.Players;
        for (int i = 0; i < players.Count; i++)
        {
            // A Rewired player already in the lobby is ignored, and when no profile is free the
            // press does nothing.
            if (players[i].GetButtonDown("Start") && FindLobbyPlayer(players[i]) == null)
            {
                var profile = GameProfileManager.Instance.GetFirstUnusedProfile();
                if (profile != null)
                {
                    AddLobbyPlayer(players[i], profile);
                }
            }
        }
    }

    public LobbyPlayer FindLobbyPlayer(Player player)
    {
        for (int i = 0; i < LobbyPlayers.Count; i++)
        {
            if (LobbyPlayers[i].InputPlayer == player)
            {
                return LobbyPlayers[i];
            }
        }
        return null;
    }

    public LobbyPlayer AddLobbyPlayer(Player player, PlayerProfile profile)
    {
        // Adding the same Rewired player twice returns the existing entry without marking a
        // profile or firing PlayerJoined again.
        var existing = FindLobbyPlayer(player);
        if (existing != null)
        {
            return existing;
        }
        var lobbyPlayer = new LobbyPlayer(player, profile);
        LobbyPlayers.Add(lobbyPlayer);
        if (GameProfileManager.Instance != null)
        {
            GameProfileManager.Instance.AddUsedProfile(profile);
        }
        // Controllers are lit and the profile is marked used before PlayerJoined listeners run.
        lobbyPlayer.ColorizeGameControler();
        PlayerJoined.Invoke(lobbyPlayer);
        return lobbyPlayer;
    }

    public void RemoveLobbyPlayer(LobbyPlayer player)
    {
        // Players not in the list are ignored, so the profile is freed and PlayerDisconnected
        // fires only once per player.
        if (!LobbyPlayers.Remove(player))
        {
            return;
        }
        if (GameProfileManager.Instance != null)
        {
            GameProfileManager.Instance.RemoveUsedProfile(player.profile);
        }
        PlayerDisconnected.Invoke(player);
    }

    public void ClearLobbyPlayers()
    {
        // Works on a copy, since RemoveLobbyPlayer removes from LobbyPlayers while the loop runs.
        var players = LobbyPlayers.ToArray();
        for (int i = 0; i < players.Length; i++)
        {
            RemoveLobbyPlayer(players[i]);
        }
    }

    /// <summary>Gives every player back the gameplay input (after a menu or the rune board took it).</summary>
    public void Reset()
    {
        for (int i = 0; i < LobbyPlayers.Count; i++)
        {
            var maps = LobbyPlayers[i].InputPlayer.controllers.maps;
            maps.SetMapsEnabled(false, "Menu");
            maps.SetMapsEnabled(false, "RuneBoard");
            maps.SetMapsEnabled(true, "Gameplay");
        }
    }

    public void Vibrate(VibrationSetting setting, LobbyPlayer player)
    {
        if (setting == null || player == null || player.InputPlayer == null)
        {
            return;
        }
        foreach (Joystick joystick in player.InputPlayer.controllers.Joysticks)
        {
            if (!joystick.supportsVibration)
            {
                continue;
            }
            // Motor 0 gets the left speed, and a second motor, when present, gets the right speed,
            // both for the same duration.
            joystick.SetVibration(0, setting.LeftMotorSpeed, setting.Duration);
            if (joystick.vibrationMotorCount > 1)
            {
                joystick.SetVibration(1, setting.RightMotorSpeed, setting.Duration);
            }
        }
    }

    private void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        // Resolves the controller from the type and id in the event arguments before raising
        // ControllerConnected.
        ControllerConnected.Invoke(ReInput.controllers.GetController(args.controllerType, args.controllerId));
    }

    private void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
    {
        // Only players' joysticks are compared by id, and the search stops at the first match, so
        // the event fires at most once per disconnect.
        for (int i = 0; i < LobbyPlayers.Count; i++)
        {
            var player = LobbyPlayers[i];
            foreach (Joystick joystick in player.InputPlayer.controllers.Joysticks)
            {
                if (joystick.id == args.controllerId)
                {
                    ControllerPreDisconnected.Invoke(player);
                    return;
                }
            }
        }
    }
}
