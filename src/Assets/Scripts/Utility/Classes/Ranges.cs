using System;
using UnityEngine;

/// <summary>A float set in the inspector: a fixed Value, or a random pick between Min and Max when IsRange.</summary>
[Serializable]
public class FloatOptionalRange
{
    public bool IsRange;
    public float Value;
    public float Min;
    public float Max;

    public float RandomValue
    {
        get { return IsRange ? UnityEngine.Random.Range(Min, Max) : Value; }
    }

    public static implicit operator float(FloatOptionalRange range)
    {
        return range == null ? 0f : range.RandomValue;
    }

    public static implicit operator FloatOptionalRange(float value)
    {
        return new FloatOptionalRange { Value = value };
    }
}

/// <summary>An int range, both ends included.</summary>
[Serializable]
public class IntRange
{
    public int Min;
    public int Max;

    public IntRange()
    {
    }

    public IntRange(int min, int max)
    {
        Min = min;
        Max = max;
    }

    public int RandomValue
    {
        get { return UnityEngine.Random.Range(Min, Max + 1); }
    }
}

/// <summary>Shows an enum field as flags in the inspector.</summary>
public class EnumFlagAttribute : PropertyAttribute
{
}
