/*
 * Full-screen fades built on two images and their LeanTweenColor tweens. FadeOut shows a
 * transparent black image and tweens it, and FadeIn shows an opaque black image, then hides the
 * tween's object and calls the callback. Each fade hides the other image first.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeTools : MonoBehaviour // biblioteka do fadeoutinow
{
    public LeanTweenColor FadeOutTween;
    public Image FadeOutImage;

    public LeanTweenColor FadeInTween;
    public Image FadeInImage;

    public static FadeTools I { get; private set; }

    private void Awake()
    {
        if (I != null)
        {
            Debug.LogError("More than one FadeTools defined in the scene.");
            return;
        }

        I = this;
    }

    /// <summary>
    /// Passes onComplete, so the fade image is hidden when done.
    /// </summary>
    public void FadeIn()
    {
        FadeIn(onComplete);
    }

    public void FadeIn(float time)
    {
        FadeIn(onComplete, time);
    }

    void onComplete()
    {
        FadeInImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// A time of -1 keeps the tween's own duration.
    /// </summary>
    public void FadeOut(System.Action a = null, float time = -1)
    {
        FadeInImage.gameObject.SetActive(false);

        FadeOutImage.color = new Color32(0, 0, 0, 0);
        FadeOutImage.gameObject.SetActive(true);

        var ltd = FadeOutTween.TweenColor().setOnComplete(a);
        if (time != -1)
        {
            ltd.setTime(time);
        }
    }

    public void FadeIn(System.Action a = null, float time = -1)
    {
        FadeOutImage.gameObject.SetActive(false);

        // Starts fully opaque black so the tween can reveal the scene.
        FadeInImage.color = new Color32(0, 0, 0, 255);
        FadeInImage.gameObject.SetActive(true);

        var ltd = FadeInTween.TweenColor().setOnComplete(() =>
        {
            FadeInTween.gameObject.SetActive(false);
            a?.Invoke();
        });

        if (time != -1)
        {
            ltd.setTime(time);
        }
    }

    /// <summary>
    /// Covers the screen with opaque black at once, with no tween.
    /// </summary>
    public void EnableFadeInImage()
    {
        FadeInImage.color = new Color32(0, 0, 0, 255);
        FadeInImage.gameObject.SetActive(true);
    }
}
