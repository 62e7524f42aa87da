/*
 * Wraps one player's HUD slot: Init shows the kill panel in deathmatch or the points panel
 * otherwise and stores the input player, and Clean clears the same one.
 */
using UnityEngine;
using UnityEngine.UI;
using MCStorage;
using Rewired;
using TeamUtility.IO;

namespace InGameJoinPanel
{
	public class PlayerPanel : MonoBehaviour
	{
		public PlayerPointsPanel pointsPanel;
		public PlayerJoinPanel joinPanel;
		public PlayerDeathmatchPoints killPanel;


		public Player player;
		public bool initialized;


		public void Init(VikingPlayer vikingPlayer)
		{
			if (!GameProfileManager.Instance.gameProfile.deathMatchProfile.isDeathMatch)
			{
				pointsPanel.Init(vikingPlayer);
			}
			else
			{
				killPanel.Init(GameStateWatchman.Instance.dm_pointToWin, vikingPlayer);
			}

			player = vikingPlayer._player.InputPlayer;
			initialized = true;
		}

		public void Clean()
		{
			initialized = false;
			player = null;

			// Clean picks the panel by reading the deathmatch flag again, so that flag must still
			// match the value Init saw.
			if (!GameProfileManager.Instance.gameProfile.deathMatchProfile.isDeathMatch)
			{
				pointsPanel.Clean();
			}
			else
			{
				killPanel.Clean();
			}
		}
	}
}
