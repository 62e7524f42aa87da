// Stand-in for Apex Path (Apex.DataStructures): a binary heap ordered by a comparer, the base of the game's FloatPriorityQueue<T>.
using System;
using System.Collections.Generic;

namespace Apex.DataStructures
{
    public enum QueueType { Min, Max }

    /// <summary>A binary heap: the item the comparer ranks highest is always on top.</summary>
    public abstract class BinaryHeapBase<T>
    {
        readonly IComparer<T> _comparer;
        T[] _heap;
        int _used;

        protected BinaryHeapBase(int capacity, IComparer<T> comparer)
        {
            _heap = new T[Math.Max(1, capacity)];
            _comparer = comparer ?? Comparer<T>.Default;
        }

        public int Count { get { return _used; } }

        public T Peek()
        {
            if (_used == 0) throw new InvalidOperationException("The heap is empty.");
            return _heap[0];
        }

        protected void AddInternal(T item)
        {
            if (_used == _heap.Length) Resize();
            _heap[_used] = item;
            SiftUp(_used++);
        }

        protected T RemoveInternal()
        {
            if (_used == 0) throw new InvalidOperationException("The heap is empty.");
            return RemoveAt(0);
        }

        /// <summary>Removes the first item the predicate accepts and returns it; default(T) when none does.</summary>
        public T Remove(Func<T, bool> predicate)
        {
            for (int i = 0; i < _used; i++)
                if (predicate(_heap[i])) return RemoveAt(i);
            return default(T);
        }

        public bool Remove(T item)
        {
            int i = IndexOf(item);
            if (i < 0) return false;
            RemoveAt(i);
            return true;
        }

        /// <summary>Restores the order after the item's rank went up.</summary>
        public void ReheapifyUpFrom(T item)
        {
            int i = IndexOf(item);
            if (i >= 0) SiftUp(i);
        }

        /// <summary>Restores the order after the item's rank went down.</summary>
        public void ReheapifyDownFrom(T item)
        {
            int i = IndexOf(item);
            if (i >= 0) SiftDown(i);
        }

        public void Resize()
        {
            Array.Resize(ref _heap, _heap.Length * 2);
        }

        public void Clear()
        {
            Array.Clear(_heap, 0, _used);
            _used = 0;
        }

        int IndexOf(T item)
        {
            var eq = EqualityComparer<T>.Default;
            for (int i = 0; i < _used; i++)
                if (eq.Equals(_heap[i], item)) return i;
            return -1;
        }

        T RemoveAt(int index)
        {
            var item = _heap[index];
            _used--;
            if (index != _used)
            {
                _heap[index] = _heap[_used];
                _heap[_used] = default(T);
                SiftDown(index);
                SiftUp(index);
            }
            else
            {
                _heap[_used] = default(T);
            }
            return item;
        }

        void SiftUp(int i)
        {
            var item = _heap[i];
            while (i > 0)
            {
                int parent = (i - 1) / 2;
                if (_comparer.Compare(item, _heap[parent]) <= 0) break;
                _heap[i] = _heap[parent];
                i = parent;
            }
            _heap[i] = item;
        }

        void SiftDown(int i)
        {
            var item = _heap[i];
            while (true)
            {
                int child = 2 * i + 1;
                if (child >= _used) break;
                if (child + 1 < _used && _comparer.Compare(_heap[child + 1], _heap[child]) > 0) child++;
                if (_comparer.Compare(_heap[child], item) <= 0) break;
                _heap[i] = _heap[child];
                i = child;
            }
            _heap[i] = item;
        }
    }
}
