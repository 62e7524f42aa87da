/*
 * A serializable float range with Min and Max, from which it draws random values, interpolates and
 * tests for containment.
 */
using System;

/// <summary>A float range set in the inspector, both ends included.</summary>
[Serializable]
public class Range
{
    public float Min;
    public float Max;

    public Range()
    {
    }

    public Range(float min, float max)
    {
        Min = min;
        Max = max;
    }

    public float RandomValue
    {
        // Unity's float Random.Range can return either end.
        get { return UnityEngine.Random.Range(Min, Max); }
    }

    public float Lerp(float t)
    {
        // Mathf.Lerp clamps t to 0..1, so the result stays between Min and Max.
        return UnityEngine.Mathf.Lerp(Min, Max, t);
    }

    public bool IsWithin(float value)
    {
        // When Min is greater than Max, no value is within the range.
        return value >= Min && value <= Max;
    }
}
