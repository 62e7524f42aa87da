using System.Collections.Generic;

/// <summary>A pool of plain objects: New hands out a stored one (or a new one), Store resets it and keeps it.</summary>
public class ObjectPool<T> where T : IResetable, new()
{
    private readonly Stack<T> _items;

    public ObjectPool(int capacity)
    {
        _items = new Stack<T>(capacity);
        for (int i = 0; i < capacity; i++)
        {
            var item = new T();
            item.Init();
            _items.Push(item);
        }
    }

    public T New()
    {
        T item;
        if (_items.Count > 0)
        {
            item = _items.Pop();
        }
        else
        {
            item = new T();
            item.Init();
        }
        item.OnTakenFromPool();
        return item;
    }

    public void Store(T item)
    {
        item.Reset();
        _items.Push(item);
    }
}
