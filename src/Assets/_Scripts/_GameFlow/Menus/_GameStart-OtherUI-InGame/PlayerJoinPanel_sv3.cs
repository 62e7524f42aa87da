/*
 * Subscribes to the lobby manager's PlayerJoined on Start and unsubscribes on destroy; each join
 * only writes a log line.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerJoinedPanel : MonoBehaviour
{
	public LobbyPlayersManager PlayersManager;

	void Start()
	{
		PlayersManager.PlayerJoined.Add(PlayersManager_PlayerJoined);
	}

	void Update()
	{

	}

	private void PlayersManager_PlayerJoined(LobbyPlayer player)
	{
		Debug.Log("Player Joined");
	}

	private void OnDestroy()
	{
		PlayersManager.PlayerJoined.Remove(PlayersManager_PlayerJoined);
	}
}
