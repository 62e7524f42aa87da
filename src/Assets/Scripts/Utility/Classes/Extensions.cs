using System;

/// <summary>The extension methods the game's files call on enums, collections and components.</summary>
public static class Extensions
{
    /// <summary>Whether any of the flag's bits is set in the value.</summary>
    public static bool IsFlagSet<T>(this T value, T flag) where T : Enum
    {
        long v = Convert.ToInt64(value);
        long f = Convert.ToInt64(flag);
        return (v & f) != 0;
    }
}
