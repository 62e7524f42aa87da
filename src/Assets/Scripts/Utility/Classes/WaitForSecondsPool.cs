/*
 * Caches WaitForSeconds objects per exact float duration. New reuses a stored object when one
 * exists and otherwise creates one. Only objects handed to Store are ever reused.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Reuses WaitForSeconds objects by their duration.</summary>
public static class WaitForSecondsPool
{
    private static readonly Dictionary<float, Stack<WaitForSeconds>> _pool = new Dictionary<float, Stack<WaitForSeconds>>();

    public static WaitForSeconds New(float seconds)
    {
        Stack<WaitForSeconds> stack;
        // The key is the exact float, so 0.1f and a computed 0.1000001f use separate stacks.
        if (_pool.TryGetValue(seconds, out stack) && stack.Count > 0)
        {
            return stack.Pop();
        }
        return new WaitForSeconds(seconds);
    }

    public static void Store(WaitForSeconds wait, float seconds)
    {
        Stack<WaitForSeconds> stack;
        if (!_pool.TryGetValue(seconds, out stack))
        {
            stack = new Stack<WaitForSeconds>();
            _pool[seconds] = stack;
        }
        // No check for duplicates, so storing the same object twice lets New return it twice.
        stack.Push(wait);
    }
}
