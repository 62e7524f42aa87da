using System.Collections.Generic;

/// <summary>A pool of plain objects: New takes one out (or makes one), Store resets and puts it back.</summary>
public class ObjectPool<T> where T : class, new()
{
    private readonly Stack<T> _items;

    public ObjectPool(int capacity)
    {
        _items = new Stack<T>(capacity);
        for (int i = 0; i < capacity; i++)
        {
            _items.Push(new T());
        }
    }

    public int Count { get { return _items.Count; } }

    public T New()
    {
        var item = _items.Count > 0 ? _items.Pop() : new T();
        var resetable = item as IResetable;
        if (resetable != null)
        {
            resetable.OnTakenFromPool();
        }
        return item;
    }

    public void Store(T item)
    {
        if (item == null)
        {
            return;
        }
        var resetable = item as IResetable;
        if (resetable != null)
        {
            resetable.Reset();
        }
        _items.Push(item);
    }
}
