/*
 * Each frame it waits for the UISubmit button from the lobby player's input. On that press it
 * raises the player's profile level by one and marks the player done. After that, further presses
 * do nothing until Init is called again, which sets a new player and clears the done flag.
 */
using UnityEngine;

/// <summary>One player's rune board between levels: the player moves over it and confirms; then the player is done.</summary>
public class BoardManager : MonoBehaviour, IHaveEventHub<BoardManager, RuneBoardEventsArgs, RuneBoardEvents>
{
    public LobbyPlayer lobbyPlayer;
    public bool playerIsDone;

    private readonly EventHub<BoardManager, RuneBoardEventsArgs, RuneBoardEvents> _eventHub = new EventHub<BoardManager, RuneBoardEventsArgs, RuneBoardEvents>();

    public EventHub<BoardManager, RuneBoardEventsArgs, RuneBoardEvents> EventHub
    {
        get { return _eventHub; }
    }

    public void Init(LobbyPlayer player)
    {
        lobbyPlayer = player;
        playerIsDone = false;
    }

    void Update()
    {
        if (playerIsDone || lobbyPlayer == null || lobbyPlayer.InputPlayer == null)
        {
            return;
        }
        if (lobbyPlayer.InputPlayer.GetButtonDown("UISubmit"))
        {
            lobbyPlayer.profile.playerLevel++;
            // Setting the flag makes Update return early, so one board visit adds at most one
            // level.
            playerIsDone = true;
        }
    }
}
