/*
 * Shows or hides the interaction hints and slider of an InteractiveElement. On Start it waits for
 * an InteractiveElement to appear above it in the hierarchy and registers itself there. After that
 * the element calls Hide, ShowInteractionHints or ShowCantInteract to switch between three
 * mutually exclusive display states.
 */
using System.Collections;
using UnityEngine;

public class InteractionGUI : MonoBehaviour
{
    public GameObject InteractionHints;
    public GameObject CantInteractHints;
    public PossessionSlider InteractionSlider;

    IEnumerator Start()
    {
        var element = GetComponentInParent<InteractiveElement>();
        // Polls once per frame until a parent InteractiveElement exists; InteractiveElement.Start
        // waits for this assignment before it uses the slider.
        while (element == null)
        {
            yield return null;
            element = GetComponentInParent<InteractiveElement>();
        }

        element.InteractionGUI = this;
    }
    

    // Show/Hide InteractionSlider
    public void Hide()
    {
        InteractionHints.gameObject.SetActive(false);
        CantInteractHints.gameObject.SetActive(false);
        InteractionSlider.SetVisibility(false);
    }

    public void ShowInteractionHints(VikingPlayer actor)
    {
        InteractionHints.gameObject.SetActive(true);
        CantInteractHints.gameObject.SetActive(false);
        // Sets the slider's button sprite to the confirm glyph for this player's input.
        InteractionSlider.standardButton.sprite = GlyphHelper.GlyphData.instance.GetGlyphForPlayer(actor._player.InputPlayer, InputActions.Confirm);
        InteractionSlider.SetVisibility(true);
    }

    public void ShowCantInteract()
    {
        InteractionHints.gameObject.SetActive(false);
        CantInteractHints.gameObject.SetActive(true);
        // The slider stays visible in the can't-interact state, with only the hint objects
        // swapped.
        InteractionSlider.SetVisibility(true);
    }
}
