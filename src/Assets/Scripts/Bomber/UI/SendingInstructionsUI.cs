/*
 * Puts the icon of a reward viking on an image; a null reward logs an error and leaves the current
 * sprite in place.
 */
using UnityEngine;
using UnityEngine.UI;

public class SendingInstructionsUI : MonoBehaviour
{
    public Image God;

    public Image VikingIcon;

    public Image ButtonIcon;

    public void SetViking(VikingDefinition reward)
    {
        if (reward == null)
        {
            Debug.LogErrorFormat("SendingInstructionsUI.SetViking reward is null.");
            return;
        }
        VikingIcon.sprite = reward.Icon;
    }
}
