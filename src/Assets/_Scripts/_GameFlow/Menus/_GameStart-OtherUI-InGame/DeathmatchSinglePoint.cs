using UnityEngine;
using UnityEngine.UI;

/// <summary>One kill pip of a deathmatch score: coloured by its player, lit when the kill is scored.</summary>
public class DeathmatchSinglePoint : MonoBehaviour
{
    public Image PointImage;
    public GameObject ActiveMark;
    public Animator Animator;
    public string ActivateTrigger = "Activate";

    public bool isActive { get; private set; }

    public void SetColor(Color color)
    {
        if (PointImage != null)
        {
            PointImage.color = color;
        }
    }

    /// <summary>Lit without the animation (points scored before the screen showed).</summary>
    public void SetActivePassive()
    {
        isActive = true;
        if (ActiveMark != null)
        {
            ActiveMark.SetActive(true);
        }
    }

    public void SetActive()
    {
        SetActivePassive();
        if (Animator != null)
        {
            Animator.SetTrigger(ActivateTrigger);
        }
    }

    public void SetInactive()
    {
        isActive = false;
        if (ActiveMark != null)
        {
            ActiveMark.SetActive(false);
        }
    }
}
