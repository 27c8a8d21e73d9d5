using System.Collections.Generic;

namespace FENROBEX.CommonDataStructures
{
    /// <summary>
    /// Written for the build: SynchronizedMap implements it and no file held it. The
    /// dictionary-like interface of a SynchronizedMap.
    /// </summary>
    public interface ISynchronizedMap<TKey, TValue>
    {
        TValue this[TKey key] { get; }

        int Count { get; }

        IEnumerable<TKey> Keys { get; }

        IEnumerable<TValue> Values { get; }

        bool HasValues { get; }

        void Clear();

        bool Contains(TKey key);

        bool Remove(TKey key);

        void Add(TValue value);

        void AddRange(TValue[] values);
    }
}
