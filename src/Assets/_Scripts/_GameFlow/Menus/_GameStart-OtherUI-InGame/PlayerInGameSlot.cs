/*
 * One selectable slot of the join panel: Start applies the skeleton asset and skin from its
 * PlayerDefinitionScriptable, SetName binds a profile and shows its name and level, and Select and
 * Deselect swap the looping animation on track 0 while toggling the button.
 */
using MCStorage;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInGameSlot : MonoBehaviour
{
	public PlayerDefinitionScriptable playerDefinition;
	public SkeletonGraphic            skeletonGraphic;

	[HideInInspector] 
	public PlayerProfile profile;

	public RewiredButton button;
	public TextMeshProUGUI lvl;
	public TextMeshProUGUI charName;

	void Start()
	{
		skeletonGraphic.skeletonDataAsset = playerDefinition.skeletonDataAsset;
		skeletonGraphic.Skeleton.SetSkin(playerDefinition.skinName);
		skeletonGraphic.Skeleton.SetToSetupPose();
	}

	void Update()
	{
	}

	public void SetName(PlayerProfile profile)
	{
		this.profile = profile;
		charName.text = profile.profileName;
		lvl.text = LocalizationDictionary.I.Get("menu.lvlShortcut") + " " + profile.GetPlayerLevel();
	}

	/// <summary>
	/// Track 0 is replaced by the looping highlight, so the idle loop stops until Deselect sets it
	/// back.
	/// </summary>
	public void Select()
	{
		skeletonGraphic.AnimationState.SetAnimation(0, playerDefinition.menuHighLightAnim, true);
		button.Select();
	}

	public void Deselect()
	{
		skeletonGraphic.AnimationState.SetAnimation(0, playerDefinition.menuIdleAnim, true);
		button.Deselect();
	}

	public void Disable()
	{
		gameObject.SetActive(false);
	}

	public void Enable()
	{
		gameObject.SetActive(true);
	}
}
