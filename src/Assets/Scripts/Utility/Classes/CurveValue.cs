using UnityEngine;

/// <summary>A value read from a curve over a range of inputs, scaled to a range of outputs.</summary>
[System.Serializable]
public class CurveValue
{
    public AnimationCurve Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    public float MinInput = 0f;
    public float MaxInput = 1f;
    public float MinValue = 0f;
    public float MaxValue = 1f;

    public float GetValue(float input)
    {
        float t = Mathf.InverseLerp(MinInput, MaxInput, input);
        return Mathf.LerpUnclamped(MinValue, MaxValue, Curve.Evaluate(t));
    }
}
