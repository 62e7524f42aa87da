/*
 * Per-player HUD outside deathmatch: Init binds a VikingPlayer, colors the score label and hooks
 * Valkyrie events so the power-up, effect and XP displays follow whichever brain the player
 * currently controls.
 */
using UnityEngine;
using UnityEngine.UI;
using MCStorage;
using Rewired;
using TeamUtility.IO;
using TMPro;
using System.Globalization;

public class PlayerPointsPanel : MonoBehaviour
{
	public TextMeshProUGUI pointsLabel;
	public XpBarUI expSlider;
	[HideInInspector]
	public bool initialized;
	private int _previousPoints = -1;
	private int _vikingLevel = -1;

	public PowerUpDisplayManager displayManager;
	public EffectUI EffectUI;

	private VikingPlayer player;

	CultureInfo cultureInfo;

	public void Clean()
	{
		initialized = false;
		gameObject.SetActive(false);
	}

	public void Init(VikingPlayer player)
	{
		cultureInfo = LocalizationDictionary.I.CurrentLanguage.cultureInfo;

		gameObject.SetActive(true);
		pointsLabel.color = player.PlayerProfile.playerColor;

		this.player = player;
		initialized = true;
		player.Valkyrie.EventHub.Add(valkyrieEvent);

		if (player.Viking != null)
		{
			displayManager.Init(player.Viking);
			EffectUI.Init(player.Actor);
			expSlider.gameObject.SetActive(true);
			expSlider.Init(player.Viking);
		}
	}

	/// <summary>
	/// On possession the displays move to the possessed brain, and the XP bar only when it is a
	/// PossessableActorBrain; on forced-out they return to player.Actor, leaving the XP bar as it
	/// was.
	/// </summary>
	private void valkyrieEvent(Valkyrie arg1, EventHubArgument<ValkyrieEvents> arg2)
	{
		if (arg2.Event == ValkyrieEvents.PlayerPossessed)
		{
			ActorBrain brain = player.Possessed;
			displayManager.Clean();
			displayManager.Init(brain);
			EffectUI.Init(brain);
			if (brain is PossessableActorBrain)
			{
				expSlider.gameObject.SetActive(true);
				expSlider.Init(brain as PossessableActorBrain);

			}
		}
		else if (arg2.Event == ValkyrieEvents.PlayerForcedOut)
		{
			displayManager.Clean();
			ActorBrain brain = player.Actor;
			displayManager.Init(brain);
			EffectUI.Init(brain);
		}
	}

	private void Update()
	{
		if (initialized)
		{
			// The label is rebuilt only when points change; "#,0" groups thousands in the current
			// language's culture, so 12345 shows as 12,345 in English.
			if(_previousPoints != player.points){
				pointsLabel.text = player.points.ToString("#,0", cultureInfo);
			}

			_previousPoints = player.points;
		}
	}
}
