using System.Collections.Generic;

/// <summary>A pool of plain (non-GameObject) items: New reuses a stored item or makes one, Store resets it and keeps it.</summary>
public class ObjectPool<T> where T : class, IResetable, new()
{
    private readonly Stack<T> _items;

    public ObjectPool(int capacity)
    {
        _items = new Stack<T>(capacity);
    }

    public T New()
    {
        T item = _items.Count > 0 ? _items.Pop() : new T();
        item.OnTakenFromPool();
        return item;
    }

    public void Store(T item)
    {
        if (item == null)
            return;
        item.Reset();
        _items.Push(item);
    }
}
