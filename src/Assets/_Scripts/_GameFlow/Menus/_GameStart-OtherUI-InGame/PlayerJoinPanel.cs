/*
 * Lets a player joining mid-game pick a free profile slot with horizontal input and confirm it,
 * which copies the slot's color and skin into the profile and adds a lobby player. availableSlots
 * holds the enabled slots in array order and currentSelect indexes into it. Profile-used events
 * from GameProfileManager add or remove slots while the panel is open and shift currentSelect so
 * the same slot stays highlighted. Subscriptions are made in PlayerJoining and dropped in
 * OnDisable.
 */
using System;
using System.Linq;
using MCStorage;
using Rewired;
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using InGameJoinPanel.VisualRepresentation;
using Rewired.Utils;
using TMPro;

namespace InGameJoinPanel
{
	public class PlayerJoinPanel : MonoBehaviour
	{
		private Player player;

		public PlayerInGameSlot[] players;
		private int currentSelect;
		private int prevSelect = -1;
		private List<PlayerInGameSlot> availableSlots = new List<PlayerInGameSlot>();

		public PlaySoundAction selectSound;
		public PlaySoundAction confirmSound;

		/// <summary>
		/// Resets the selection and rebuilds availableSlots; slot i shows profile i, so players
		/// needs at least as many entries as there are profiles. Profiles already in use are
		/// disabled.
		/// </summary>
		public void PlayerJoining(Player player)
		{
			availableSlots = new List<PlayerInGameSlot>();
			currentSelect = 0;
			prevSelect = -1;
			GameProfileManager.Instance.OnUsedProfilesAdded += Instance_OnUsedProfilesAdded;
			GameProfileManager.Instance.OnUsedProfilesRemoved += Instance_OnUsedProfilesRemoved;

			gameObject.SetActive(true);
			this.player = player;				

			for (int i = 0; i < GameProfileManager.Instance.gameProfile.playerProfiles.Length; i++)
			{
				PlayerProfile profile = GameProfileManager.Instance.gameProfile.playerProfiles[i];

				players[i].SetName(profile);

				if (GameProfileManager.Instance.GetUsedProfileNames().Contains(profile.profileName))
				{
					players[i].Disable();
				}
				else
				{		
					players[i].Enable();
					players[i].Deselect();
					availableSlots.Add(players[i]);
				}
			}
		}

		/// <summary>
		/// The sender is the freed profile. With slots A, B, C and A, C available, freeing B gives
		/// insertAt 1 and the list A, B, C; a currentSelect of 1 (C) becomes 2, still C.
		/// </summary>
		private void Instance_OnUsedProfilesRemoved(object sender, EventArgs e)
		{
			PlayerInGameSlot slot = null;

			int i = 0;
			for (int j = 0; j < players.Length; j++)
			{
				if (players[j].profile == ((PlayerProfile)sender))
				{
					slot = players[j];
					i = j;
				}
			}

			if (slot != null)
			{
				slot.Enable();

				int insertAt = 0;
				while (insertAt < availableSlots.Count && Array.IndexOf(players, availableSlots[insertAt]) < i)
				{
					insertAt++;
				}
				availableSlots.Insert(insertAt, slot);

				if (currentSelect >= insertAt && availableSlots.Count > 1)
				{
					currentSelect++;
				}

				slot.Deselect();
				prevSelect = -1;
			}

		}

		/// <summary>
		/// With A, B, C available and C selected at 2, taking B removes index 1 and currentSelect
		/// drops to 1, still C; taking C itself moves the selection back to B.
		/// </summary>
		private void Instance_OnUsedProfilesAdded(object sender, EventArgs e)
		{
			PlayerInGameSlot slot = null;

			foreach (PlayerInGameSlot playerSlot in availableSlots)
			{
				if (playerSlot.profile == ((PlayerProfile)sender))
				{
					slot = playerSlot;
				}
			}

			if (slot != null)
			{
				slot.Disable();
				int removedAt = availableSlots.IndexOf(slot);
				availableSlots.Remove(slot);

				if (currentSelect > 0 && (removedAt < currentSelect || currentSelect >= availableSlots.Count))
				{
					currentSelect--;
				}

				// this will cause a repaint
				prevSelect = -1;
			}
		}

		public void Update()
		{
			if (availableSlots.Count == 0)
			{
				return;
			}

			if(player.GetButtonDown("UIHorizontal") && currentSelect < availableSlots.Count - 1){
				availableSlots[currentSelect].Deselect();
				currentSelect++;
			}else if(player.GetNegativeButtonDown("UIHorizontal") && currentSelect > 0){
				availableSlots[currentSelect].Deselect();
				currentSelect--;
			}

			if(prevSelect != currentSelect ){
				prevSelect = currentSelect;
				availableSlots[currentSelect].Select();

				selectSound.ForceInvoke();
			}

			// Confirming turns off the player's Menu maps and hides the panel, which also
			// unsubscribes through OnDisable.
			if (player.GetButtonDown("UISubmit"))
			{
				player.controllers.maps.SetMapsEnabled (false, "Menu");
				PlayerProfile playerProfile = availableSlots[currentSelect].profile;
				playerProfile.playerColor = availableSlots[currentSelect].playerDefinition.playerColor;
				playerProfile.colorType = availableSlots[currentSelect].playerDefinition.colorType;
				playerProfile.valkiriaSkinName = availableSlots[currentSelect].playerDefinition.skinName;

				confirmSound.ForceInvoke();

				LobbyPlayersManager.Instance.AddLobbyPlayer(player, playerProfile);
				gameObject.SetActive(false);
			}
		}

		private void OnDisable()
		{
			GameProfileManager.Instance.OnUsedProfilesAdded -= Instance_OnUsedProfilesAdded;
			GameProfileManager.Instance.OnUsedProfilesRemoved -= Instance_OnUsedProfilesRemoved;
		}
	}
}
