// Stand-in for Candlelight's ListPool (Candlelight): reuses cleared List<T> instances.
using System.Collections.Generic;

namespace Candlelight
{
    public static class ListPool<T>
    {
        static readonly Stack<List<T>> pool = new Stack<List<T>>();

        /// <summary>An empty list, reused from the pool when one was released.</summary>
        public static List<T> Get() { return pool.Count > 0 ? pool.Pop() : new List<T>(); }

        /// <summary>Clears the list and keeps it for the next Get.</summary>
        public static void Release(List<T> list)
        {
            if (list == null || pool.Contains(list)) return;
            list.Clear();
            pool.Push(list);
        }
    }
}
