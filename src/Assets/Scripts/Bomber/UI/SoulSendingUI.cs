/*
 * Drives the sending UI for the VikingSoul on a parent object. Start subscribes to the soul's
 * events, sets up the slider and hands it to the soul. The sent event is subscribed only once.
 * Events only set a visibility flag, and Update then matches the canvas to that flag and to the
 * global input block.
 */
using UnityEngine;

public class SoulSendingUI : MonoBehaviour
{
    public SoundEffectSFXClipTiered SendingSoundEffect;

    public SendingInstructionsUI SendingToFreya;

    public PossessionSlider SendingSlider;

    public GameObject Canvas;

    private VikingSoul _soul;

    private bool shouldBeVisible = false;

    private void Start()
    {
        _soul = GetComponentInParent<VikingSoul>();
        _soul.OnValkyrieNearbyChanged.Add(OnValkyrieNearbyChanged);
        _soul.OnVikingSoulSent.AddOneTime(OnVikingSoulSent);
        _soul.OnVikingSoulRewardsDefined.Add(OnVikingSoulRewardsDefined);
        SendingSlider.Init(1f / GameGod.I.PossessionBaseTime, 1f);
        SendingSlider.SetVisibility(visible: true);
        // The soul holds this slider from here on, so it and this UI share the same progress.
        _soul.SendingSlider = SendingSlider;
        SendingSlider.Added.Add(OnAdded);
    }

    /// <summary>
    /// The tier reported by the slider picks which tiered sound plays.
    /// </summary>
    private void OnAdded(PossessionSlider slider, int tier)
    {
        SendingSoundEffect.PlayTiered(tier);
    }

    private void OnValkyrieNearbyChanged(VikingSoul soul, bool visible)
    {
        if (visible)
        {
            SendingSlider.standardButton.sprite = GlyphHelper.GlyphData.instance.GetGlyphForPlayer(soul.nearbyValkyrie.Player._player.InputPlayer, 0);
            SendingSlider.masteringButton.sprite = GlyphHelper.GlyphData.instance.GetGlyphForPlayer(soul.nearbyValkyrie.Player._player.InputPlayer, 49);
            Show();
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// Show and Hide only set the flag; the canvas changes on the next Update.
    /// </summary>
    private void Hide()
    {
        shouldBeVisible = false;
    }

    private void Show()
    {
        shouldBeVisible = true;
    }

    private void OnVikingSoulSent(VikingSoul soul, VikingGods god)
    {
        Hide();
    }

    private void OnVikingSoulRewardsDefined(VikingSoul soul)
    {
        SendingToFreya.SetViking(soul.FreyaReward);
    }

    private void OnDestroy()
    {
        _soul = null;
    }

    /// <summary>
    /// While user input is blocked the canvas stays off even when it should be visible. It comes
    /// back on the first frame after the block lifts, if the flag is still set.
    /// </summary>
    public void Update()
    {
        if (GameGlobals.Global.blockUserInput && Canvas.activeInHierarchy)
        {
            Canvas.SetActive(false);
        }
        if (shouldBeVisible && !GameGlobals.Global.blockUserInput && !Canvas.activeInHierarchy)
        {
            Canvas.SetActive(true);
        }
        if (!shouldBeVisible && Canvas.activeInHierarchy)
        {
            Canvas.SetActive(false);
        }
    }
}
