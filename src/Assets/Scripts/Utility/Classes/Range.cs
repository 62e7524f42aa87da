using UnityEngine;

/// <summary>A float range (not Unity's Range attribute).</summary>
[System.Serializable]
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

    public float RandomValue { get { return Random.Range(Min, Max); } }

    public float Lerp(float t)
    {
        return Mathf.Lerp(Min, Max, t);
    }

    public bool IsWithin(float value)
    {
        return value >= Min && value <= Max;
    }
}
