/*
 * Shows the player's Steam persona name in a child text each time the object is enabled.
 */
using UnityEngine;
using Steamworks;
using TMPro;

public class GamerTagRefresh : MonoBehaviour {

	private TextMeshProUGUI text;
	// Use this for initialization
	void OnEnable () {
		text = GetComponentInChildren<TextMeshProUGUI>();
		var name = SteamFriends.GetPersonaName();
		text.text = name;
	}
}
