// Stand-in for Quantum's frame-heap collections: a *Ptr is a handle kept in frame state, resolved to the list or dictionary through its Frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Quantum
{
    [Serializable]
    public struct QListPtr<T>
    {
        public int Ptr;
    }

    public sealed class QList<T> : IEnumerable<T>
    {
        readonly List<T> items;

        internal QList(List<T> items) { this.items = items; }

        public int Count => items.Count;

        public T this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        public bool Contains(T item) => items.Contains(item);

        public void Add(T item) => items.Add(item);

        public List<T>.Enumerator GetEnumerator() => items.GetEnumerator();
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}

namespace Quantum.Collections
{
    [Serializable]
    public struct QDictionaryPtr<K, V>
    {
        public int Ptr;
    }

    public sealed class QDictionary<K, V> : IEnumerable<KeyValuePair<K, V>>
    {
        readonly Dictionary<K, V> items;

        internal QDictionary(Dictionary<K, V> items) { this.items = items; }
        public void Add(K key, V value) => items.Add(key, value);

        public Dictionary<K, V>.Enumerator GetEnumerator() => items.GetEnumerator();
        IEnumerator<KeyValuePair<K, V>> IEnumerable<KeyValuePair<K, V>>.GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
