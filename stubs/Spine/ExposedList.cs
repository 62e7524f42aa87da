// Stand-in for the Spine runtime (Spine): ExposedList<T>, a list whose backing array is public (Items) for index loops up to Count.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T> : IEnumerable<T>
    {
        /// <summary>The backing array: may be longer than Count; only [0, Count) is in the list.</summary>
        public T[] Items;
        /// <summary>
        /// Count is a property with a private setter here; in the Spine runtime it is a public
        /// field.
        /// </summary>
        public int Count { get; private set; }

        public ExposedList() : this(4) { }
        public ExposedList(int capacity) { Items = new T[Math.Max(0, capacity)]; }

        public T this[int index]
        {
            get { if ((uint)index >= (uint)Count) throw new ArgumentOutOfRangeException(nameof(index)); return Items[index]; }
            set { if ((uint)index >= (uint)Count) throw new ArgumentOutOfRangeException(nameof(index)); Items[index] = value; }
        }

        public void Add(T item)
        {
            if (Count == Items.Length) Array.Resize(ref Items, Math.Max(4, Items.Length * 2));
            Items[Count++] = item;
        }

        public int IndexOf(T item) { return Array.IndexOf(Items, item, 0, Count); }
        public bool Contains(T item) { return IndexOf(item) >= 0; }

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0) return false;
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            if ((uint)index >= (uint)Count) throw new ArgumentOutOfRangeException(nameof(index));
            Count--;
            Array.Copy(Items, index + 1, Items, index, Count - index);
            Items[Count] = default(T);
        }

        /// <summary>Empties the list; clearArray also drops the references held by the backing array.</summary>
        public void Clear(bool clearArray = true)
        {
            if (clearArray) Array.Clear(Items, 0, Items.Length);
            Count = 0;
        }

        public T[] ToArray()
        {
            var result = new T[Count];
            Array.Copy(Items, result, Count);
            return result;
        }

        /// <summary>Shrinks the backing array to Count, so Items holds exactly the list.</summary>
        internal void TrimExcess() { if (Items.Length != Count) Array.Resize(ref Items, Count); }

        public IEnumerator<T> GetEnumerator() { for (int i = 0; i < Count; i++) yield return Items[i]; }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
