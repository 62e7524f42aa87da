/*
 * Switches a text between its starting color and a chosen color as the parent button's
 * interactable state changes, acting only when the state differs from the last one seen.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextColorOnInteractable : MonoBehaviour {

    public Color color;
    private Color normalColor;

    private Text text;
    private Button button;
    bool previousInteractableState = true;

	void Update () {
        if ( previousInteractableState != button.interactable )
        {
            previousInteractableState = button.interactable;
            if ( !button.interactable )
            {
                text.color = color;
            }
            else
            {
                text.color = normalColor;
            }
        }
	}

    void Awake()
    {
        text = GetComponent<Text>();
        button = GetComponentInParent<Button>();
        normalColor = text.color;
    }
}
