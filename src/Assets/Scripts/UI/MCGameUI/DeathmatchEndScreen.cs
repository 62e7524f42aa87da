/*
 * End-of-round deathmatch screen. Start picks the player with the most vikings killed, shows that
 * player's name and fills one points panel per player, index for index. Panels with no matching
 * player are hidden. AssignPointToWinner then gives that player a point and marks the deathmatch
 * finished once the win limit is reached.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class DeathmatchEndScreen : MonoBehaviour {
	public Text winnerPlayerName;
	public List<PlayerDeathmatchPoints> otherPlayers;
	private int topPlayerId = -1;
	// Use this for initialization
	void Start () {
		var playersList = GameplayPlayersManager.Instance.VikingPlayers;
		for (int i = 0; i < playersList.Count; ++i) {
			// The strict less-than keeps the earlier player on a tie: kills of 3, 5, 5 pick index
			// 1.
			if (topPlayerId==-1 || playersList[topPlayerId].Valkyrie.CountVikingsKilled < playersList [i].Valkyrie.CountVikingsKilled) {
				topPlayerId = i;
			}
		}
		winnerPlayerName.text = playersList[topPlayerId].PlayerProfile.profileName;
		for (int i = 0; i < otherPlayers.Count; ++i) {
			if (i < playersList.Count) {
				otherPlayers[i].Init(GameProfileManager.Instance.gameProfile.deathMatchProfile.WinsLimit, playersList[i], playersList[i].PlayerProfile.DeathMatchPoint);
				otherPlayers[i].points = playersList[i].PlayerProfile.DeathMatchPoint;
			} else {
				otherPlayers[i].gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Relies on topPlayerId having been set in Start. With WinsLimit 3, a winner at 2 points
	/// reaches 3 and finishes the deathmatch.
	/// </summary>
	public void AssignPointToWinner() {
		GameplayPlayersManager.Instance.VikingPlayers[topPlayerId].PlayerProfile.DeathMatchPoint++;
		otherPlayers[topPlayerId].points++;
		if (otherPlayers[topPlayerId].points >= GameProfileManager.Instance.gameProfile.deathMatchProfile.WinsLimit) {
			GameProfileManager.Instance.gameProfile.deathMatchProfile.isFinished = true;
		}
	}
}
