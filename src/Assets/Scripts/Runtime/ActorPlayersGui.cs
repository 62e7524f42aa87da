/*
 * Drives the possession and resurrection hint UI shown for an actor. Start subscribes OnAdded to
 * the sliders' Added events, so a tiered sound plays whenever a slider reports a tier. The Show
 * methods enable DifferentAxisFollower, make the matching slider visible and set its button sprite
 * to the glyph of the valkyrie's input player. Hide turns the canvas, the resurrection hints and
 * the follower back off.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActorPlayersGui : MonoBehaviour
{
    public SoundEffectSFXClipTiered TieredSoundEffect;

    public Canvas possessionHints;
    public GameObject ressurectionHints;

    public PossessionSlider possessionSlider;
    public PossessionSlider ressurectionSlider;

    public DifferentAxisFollower DifferentAxisFollower;

    public Image[] buttons;
    
    /// <summary>
    /// Set on the first ShowPossessionHints call; after that, showing and hiding the hints only
    /// toggles the Canvas component instead of reactivating its GameObject.
    /// </summary>
    private bool _werePossessionHintsEverVisible;

    public void Start()
    {
        possessionSlider.Added.Add(OnAdded);
        // The resurrection slider is subscribed only when resurrection hints are assigned; Hide
        // applies the same check before touching that slider.
        if (ressurectionHints != null)
        {
            ressurectionSlider.Added.Add(OnAdded);
        }
    }

    /// <summary>
    /// Matches the slider's Added event signature and passes the reported tier straight to the
    /// tiered sound effect.
    /// </summary>
    private void OnAdded(PossessionSlider slider, int tier)
    {
        TieredSoundEffect.PlayTiered(tier);
    }

    public void Hide()
    {
        if (possessionHints != null)
        {
            possessionHints.enabled = false;
        }

        if (ressurectionHints != null)
        {
            ressurectionSlider.SetVisibility(false);
            ressurectionHints.gameObject.SetActive(false);
        }

        DifferentAxisFollower.enabled = false;
    }

    /// <summary>
    /// possessionHints is used without a null check here, unlike in Hide, so this path requires it
    /// to be assigned.
    /// </summary>
    public void ShowPossessionHints(Valkyrie valkyrie)
    {
        DifferentAxisFollower.enabled = true;

        if (!_werePossessionHintsEverVisible)
        {
            possessionHints.gameObject.SetActive(true);
            _werePossessionHintsEverVisible = true;
        }

        possessionHints.enabled = true;
        
        possessionSlider.SetVisibility(true);
        
        possessionSlider.standardButton.sprite = GlyphHelper.GlyphData.instance
            .GetGlyphForPlayer(valkyrie.Player._player.InputPlayer);
    }

    public void ShowRessurectionHints(Valkyrie valkyrie)
    {
        ressurectionHints.gameObject.SetActive(true);
        
        DifferentAxisFollower.enabled = true;
        ressurectionSlider.SetVisibility(true);
        
        ressurectionSlider.standardButton.sprite = GlyphHelper.GlyphData.instance
            .GetGlyphForPlayer(valkyrie.Player._player.InputPlayer);
    }

    /// <summary>
    /// Turns the possession canvas off but keeps the slider visible and the follower active, so
    /// only the slider is shown.
    /// </summary>
    public void ShowCantPossess()
    {
        possessionHints.enabled = false;
        possessionSlider.SetVisibility(true);

        DifferentAxisFollower.enabled = true;
    }
}
