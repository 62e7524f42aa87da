/*
 * Small helpers that the rest of the code calls on enums, lists, linked lists, transforms, game
 * objects and cameras.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>The extension methods the game's files call on enums, collections and components.</summary>
public static class Extensions
{
    /// <summary>Whether any of the flag's bits is set in the value.</summary>
    public static bool IsFlagSet<T>(this T value, T flag) where T : Enum
    {
        // Both values are widened to long, so any enum size works. For example, value 0b0101 and
        // flag 0b0110 share bit 0b0100, so the result is true.
        long v = Convert.ToInt64(value);
        long f = Convert.ToInt64(flag);
        return (v & f) != 0;
    }

    public static T RandomElement<T>(this IList<T> list)
    {
        if (list == null || list.Count == 0)
        {
            return default(T);
        }
        // The int overload of Random.Range excludes its maximum, so the index lies between 0 and
        // Count - 1.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>Fisher-Yates shuffle in place.</summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // j may equal i, so an element can stay where it is; each arrangement is equally
            // likely.
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    public static LinkedListNode<T> NextOrFirst<T>(this LinkedListNode<T> node)
    {
        // Wraps around to the head of the list after the last node.
        return node.Next ?? node.List.First;
    }

    /// <summary>The element with the greatest value; elements valued null are skipped.</summary>
    public static T MaxElement<T>(this IEnumerable<T> source, Func<T, float?> value)
    {
        T best = default(T);
        float? bestValue = null;
        foreach (var item in source)
        {
            float? v = value(item);
            // The strict comparison keeps the earliest of equal values; an empty source, or one
            // whose values are all null, gives default(T).
            if (v.HasValue && (!bestValue.HasValue || v.Value > bestValue.Value))
            {
                best = item;
                bestValue = v;
            }
        }
        return best;
    }

    /// <summary>Picks an item by weight.</summary>
    public static T GetRandomByChance<T, TItem>(this IList<T> list) where T : IChance<TItem>
    {
        float total = 0;
        for (int i = 0; i < list.Count; i++)
        {
            // Negative chances count as zero, both here and in the subtraction below.
            total += Mathf.Max(0, list[i].Chance);
        }
        // For example, chances 1 and 3 give a total of 4; a roll of 2.5 leaves 1.5 after the first
        // item and -1.5 after the second, so the second is picked. When the total is 0 the roll is
        // 0, and the first item is returned.
        float roll = UnityEngine.Random.Range(0f, total);
        for (int i = 0; i < list.Count; i++)
        {
            roll -= Mathf.Max(0, list[i].Chance);
            if (roll <= 0)
            {
                return list[i];
            }
        }
        // Reached when the subtractions leave the roll above zero; an empty list gives default(T).
        return list.Count > 0 ? list[list.Count - 1] : default(T);
    }

    public static IChance<TItem> GetRandomByChance<TItem>(this IEnumerable<IChance<TItem>> source)
    {
        // Copies the sequence into a list so the indexed overload can make its two passes.
        return new List<IChance<TItem>>(source).GetRandomByChance<IChance<TItem>, TItem>();
    }


    /// <summary>The transform's path from the root, for log messages.</summary>
    public static string GetHierarchyForDebug(this Transform transform)
    {
        if (transform == null)
        {
            return "<null>";
        }
        var sb = new StringBuilder(transform.name);
        // Each parent's name is put in front, giving for example "Root/Arm/Hand".
        for (var t = transform.parent; t != null; t = t.parent)
        {
            sb.Insert(0, t.name + "/");
        }
        return sb.ToString();
    }

    public static void SetLayerRecursively(this GameObject gameObject, int layer)
    {
        gameObject.layer = layer;
        // Recurses through every descendant, not only direct children.
        foreach (Transform child in gameObject.transform)
        {
            child.gameObject.SetLayerRecursively(layer);
        }
    }

    /// <summary>The world-space box an orthographic camera sees.</summary>
    public static Bounds OrthographicBounds(this Camera camera)
    {
        // orthographicSize is half the visible height. For example, size 5 with aspect 16/9 gives
        // a 17.78 by 10 box of zero depth around the camera's position.
        float height = camera.orthographicSize * 2f;
        return new Bounds(camera.transform.position, new Vector3(height * camera.aspect, height, 0f));
    }
}
