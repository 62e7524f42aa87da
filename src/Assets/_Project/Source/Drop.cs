using System;

/// <summary>One entry of a drop table: the pooled pickup's name, its chance and how many drop.</summary>
[Serializable]
public class Drop
{
    public string Name;
    /// <summary>
    /// A new entry defaults to a chance of 1 and a count of one.
    /// </summary>
    public float Chance = 1f;
    public int Count = 1;
}
