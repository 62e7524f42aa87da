/*
 * TextMeshPro variant of messagesBrain that also toggles a whole Canvas. ShowMessage enables the
 * Canvas and writes to TextPro. The timeout override resets the tween, position and text, and
 * disables the Canvas last. The outline and text colour setters are overridden to do nothing, and
 * ShowMessage ignores glyph and actionId. The base Update still counts the timeout down and calls
 * the override.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class messagesBrainPro : messagesBrain
{
    public TextMeshProUGUI TextPro;
    public Canvas Canvas;

    public override void SetOutlineColor(Color color)
    {
    }

    public override void SetTextColor(Color color)
    {
    }

    public override void ShowMessage(string text, float timeout = 2, Sprite glyph = null, int actionId = -1, bool ignoreIsAliveCheck = false)
    {
        if (_actor == null || _actor.IsAlive() || ignoreIsAliveCheck)
        {
            Canvas.enabled = true;

            this.EventHub.Invoke(this, new MessageBrainEventsArgs(MessageBrainEvents.Show));

            showing = true;
            this.timeout = timeout;
            Image.enabled = true;
            if (TextPro != null)
            {
                TextPro.text = text;
                TextPro.gameObject.SetActive(true);
                TextParent.SetActive(true);
            }
        }
    }

    protected override void OnTextTimeout()
    {
        LeanTween.cancel(Image.gameObject);
        rectTransf.anchoredPosition = startPos;
        this.EventHub.Invoke(this, new MessageBrainEventsArgs(MessageBrainEvents.Timeout));
        TextPro.text = string.Empty;
        TextParent.SetActive(false);
        TextPro.gameObject.SetActive(false);
        Image.enabled = false;
        showing = false;
        Canvas.enabled = false;
    }
}
