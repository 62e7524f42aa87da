/*
 * Keeps its items in a list whose end is the top of the stack. Pop and Peek act on the last
 * element, and the indexer reaches any depth, with index 0 at the bottom. Remove takes out the
 * topmost equal item, wherever it sits.
 */
using System.Collections.Generic;

/// <summary>A stack over a list that can also reach and remove items below its top.</summary>
public class AlmostStack<T>
{
    private readonly List<T> _items;

    public AlmostStack()
    {
        _items = new List<T>();
    }

    public AlmostStack(int capacity)
    {
        _items = new List<T>(capacity);
    }

    public int Count { get { return _items.Count; } }

    public T this[int index] { get { return _items[index]; } }

    public void Push(T item)
    {
        _items.Add(item);
    }

    public T Pop()
    {
        // On an empty stack this index is -1, and the list indexer throws
        // ArgumentOutOfRangeException; Peek does the same.
        int last = _items.Count - 1;
        T item = _items[last];
        _items.RemoveAt(last);
        return item;
    }

    public T Peek()
    {
        return _items[_items.Count - 1];
    }

    public bool Remove(T item)
    {
        // LastIndexOf finds the copy nearest the top, so with duplicates only that one is removed.
        int index = _items.LastIndexOf(item);
        if (index < 0)
        {
            return false;
        }
        _items.RemoveAt(index);
        return true;
    }

    public bool Contains(T item)
    {
        return _items.Contains(item);
    }

    public void Clear()
    {
        _items.Clear();
    }
}
