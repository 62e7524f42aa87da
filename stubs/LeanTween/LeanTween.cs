// Stand-in for LeanTween (global namespace): value tweens of floats and colours advanced each frame by a hidden runner that calls their update and complete callbacks; the easing equations.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInOutQuart }

/// <summary>One tween: from, to, duration, easing and callbacks. The setters return the tween so calls can be chained.</summary>
public class LTDescr
{
    static int nextId;
    public readonly int id = ++nextId;
    internal GameObject owner;
    internal float time, passed, delay;
    internal bool ignoreTimeScale;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal float fromF, toF;
    internal Color fromC, toC;
    internal bool isColor;
    Action<float> onUpdateFloat;
    Action<Color> onUpdateColor;
    Action onComplete;

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<Color> onUpdate) { onUpdateColor = onUpdate; return this; }
    public LTDescr setTime(float time) { this.time = time; return this; }
    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }

    /// <summary>Advances by dt and applies the eased value; returns true when the tween has finished.</summary>
    internal bool Step(float dt)
    {
        if (delay > 0f) { delay -= dt; if (delay > 0f) return false; dt = -delay; delay = 0f; }
        passed += dt;
        float ratio = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
        float k = LeanTween.Ease(ease, ratio);
        if (isColor)
        {
            var c = fromC + (toC - fromC) * k;
            if (onUpdateColor != null) onUpdateColor(c);
        }
        else if (onUpdateFloat != null) onUpdateFloat(fromF + (toF - fromF) * k);
        return ratio >= 1f;
    }

    internal void Complete() { if (onComplete != null) onComplete(); }
}

public static class LeanTween
{
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(new LTDescr { owner = gameObject, fromF = from, toF = to, time = time });
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        return Add(new LTDescr { owner = gameObject, fromC = from, toC = to, time = time, isColor = true });
    }

    /// <summary>Stops every tween on the object without calling their complete callbacks.</summary>
    public static void cancel(GameObject gameObject)
    {
        var runner = LeanTweenRunner.Find();
        if (runner != null) runner.tweens.RemoveAll(t => t.owner == (object)gameObject);
    }

    public static float easeInOutQuart(float start, float end, float val)
    {
        return start + (end - start) * Ease(LeanTweenType.easeInOutQuart, val);
    }

    internal static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * Mathf.Pow(1f - t, 4f);
            default: return t;
        }
    }

    static LTDescr Add(LTDescr tween)
    {
        LeanTweenRunner.Get().tweens.Add(tween);
        return tween;
    }
}

/// <summary>The hidden object that advances the tweens each frame, created on first use.</summary>
sealed class LeanTweenRunner : MonoBehaviour
{
    static LeanTweenRunner current;
    internal readonly List<LTDescr> tweens = new List<LTDescr>();

    /// <summary>The live runner, or null (a runner left over from a reset host no longer counts).</summary>
    internal static LeanTweenRunner Find()
    {
        if (current != null && Array.IndexOf(FindObjectsOfType<LeanTweenRunner>(true), current) < 0) current = null;
        return current;
    }

    internal static LeanTweenRunner Get()
    {
        if (Find() == null)
        {
            var go = new GameObject("~LeanTween") { hideFlags = HideFlags.HideAndDontSave };
            DontDestroyOnLoad(go);
            current = go.AddComponent<LeanTweenRunner>();
        }
        return current;
    }

    void Update()
    {
        foreach (var tween in tweens.ToArray())
        {
            if (!tweens.Contains(tween)) continue;
            if (tween.owner == null && !ReferenceEquals(tween.owner, null)) { tweens.Remove(tween); continue; }
            if (!tween.Step(tween.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime)) continue;
            tweens.Remove(tween);
            tween.Complete();
        }
    }
}
