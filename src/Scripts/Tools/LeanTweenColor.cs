using UnityEngine;
using UnityEngine.UI;

/// <summary>A colour tween set in the inspector: TweenColor() runs it on the graphic (this object's by default).</summary>
public class LeanTweenColor : MonoBehaviour
{
    public Graphic Target;
    public Color From = new Color(0, 0, 0, 0);
    public Color To = Color.black;
    public float Duration = 1f;
    public LeanTweenType Ease = LeanTweenType.linear;

    public LTDescr TweenColor()
    {
        var target = Target != null ? Target : GetComponent<Graphic>();
        if (target != null)
        {
            target.color = From;
        }

        return LeanTween.value(gameObject, From, To, Duration).setEase(Ease).setOnUpdate((Color c) =>
        {
            if (target != null)
            {
                target.color = c;
            }
        });
    }
}
