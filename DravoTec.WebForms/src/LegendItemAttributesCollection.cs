/*
 * Stores legend item attributes in a hashtable keyed by a legend item list and an item index,
 * where index -1 stands for the whole list. When no ambient is set, keys cannot be resolved to
 * lists, so raw index pairs are stored and m_flag records that; setting the ambient later rebuilds
 * those keys and hands the ambient to every stored attribute. The IListPersist members turn keys
 * into a pair of numbers (the list's position in the ambient's LegendBoxItems, then the item
 * index) and back again. The comparer orders lists by the OrderIndex of their list-level
 * attributes.
 */
namespace DravoTec.WebForms
{
    using DravoTec.WebForms.Internal;
    using System;
    using System.Collections;
    using System.ComponentModel.Design;

    /// <summary>
    /// Represents a collection of legend items within plot.
    /// </summary>
    public class LegendItemAttributesCollection : IRequiresAmbient, ICollection, IListPersist
    {
        private IAmbient m_ambient;
        private Hashtable m_table;
        /// <summary>
        /// True while the table may hold raw int[] keys that GetKey stored because there was no
        /// ambient to resolve them.
        /// </summary>
        private bool m_flag;

        /// <summary>
        /// Creates a new instance of the <see cref="LegendItemAttributesCollection"/> class.
        /// </summary>
        public LegendItemAttributesCollection() : this(null)
        {
        }

        internal LegendItemAttributesCollection(IAmbient ambient)
        {
            m_ambient = ambient;
            m_table = new Hashtable();
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            m_ambient = ambient;
            // m_ambient is assigned before this runs, so GetKey now returns ItemKey objects; if
            // the order were reversed, every key would stay an int[] and the flag would be set
            // again.
            if (m_flag)
            {
                Hashtable old = m_table;
                m_table = new Hashtable();
                foreach (DictionaryEntry entry in old)
                {
                    int[] link = (int[])entry.Key;
                    m_table[GetKey(link)] = entry.Value;
                }
                m_flag = false;
            }
            // Each attribute needs the ambient so that its setters can request repaints.
            foreach (DictionaryEntry entry in m_table)
            {
                ((IRequiresAmbient)entry.Value).SetAmbient(ambient);
            }
        }

        internal IComparer CreateComparer()
        {
            return new OrderIndexComparer(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_table.GetEnumerator();
        }

        int ICollection.Count => m_table.Count;

        void ICollection.CopyTo(Array array, int index)
        {
            m_table.CopyTo(array, index);
        }

        object ICollection.SyncRoot => m_table.SyncRoot;

        bool ICollection.IsSynchronized => m_table.IsSynchronized;

        /// <summary>
        /// Copies the elements of current collection into an Array, starting at a particular Array index.
        /// </summary>
        /// <param name="items">The one-dimensional Array that is the destination of the elements copied from current collection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(LegendItemAttributes[] items, int index)
        {
            // Only the values are copied, in hashtable order rather than by list or index.
            m_table.Values.CopyTo(items, index);
        }

        int IListPersist.GetIndexes(out string[] names)
        {
            // The first level is the list's position in LegendBoxItems and the second is the item
            // index within that list.
            names = new string[] { "list", "index" };
            return 2;
        }

        void IListPersist.SetItem(int[] indexes, object item)
        {
            // A later item stored under an equal key replaces the earlier one.
            object link = GetKey(indexes);
            m_table[link] = item;
        }

        void IListPersist.EnumeratedItemToIndex(object item, out int[] indexes, out object value)
        {
            if (item == null)
            {
                // A null enumerated item yields the pair {0, 0} with a null value.
                value = null;
                indexes = new int[2];
                return;
            }
            DictionaryEntry entry = (DictionaryEntry)item;
            value = entry.Value;
            // GetIndexes returns null when the key's list is no longer in LegendBoxItems.
            indexes = GetIndexes((ItemKey)entry.Key);
        }

        /// <summary>
        /// The reader fills the item it gets back, so a missing entry is created here.
        /// </summary>
        object IListPersist.ItemFromIndex(int[] indexes)
        {
            // The private indexer creates and stores a fresh LegendItemAttributes when none exists
            // for the key.
            return this[GetKey(indexes)];
        }

        private object GetKey(int[] indexes)
        {
            // For example, indexes {1, 3} resolve to the list at LegendBoxItems[1] with item index
            // 3.
            if (m_ambient != null)
            {
                ILegendItemCollection items = m_ambient.LegendBoxItems[indexes[0]];
                return new ItemKey(items, indexes[1]);
            }
            m_flag = true;
            return indexes;
        }

        private int[] GetIndexes(ItemKey link)
        {
            ILegendItemCollection[] array = m_ambient.LegendBoxItems;
            ILegendBoxItemCollection c = link.List;
            int a = -1;
            // A linear search that compares by reference; its result becomes the first persisted
            // index.
            for (int i = 0; i < array.Length; i++)
                if (array[i] == c)
                {
                    a = i;
                    break;
                }
            if (a >= 0)
                return new int[] { a, link.Index };
            return null;
        }

        private void Put(object key, LegendItemAttributes value)
        {
            // The ambient is passed on before storing, so the attribute's setters can trigger
            // repaints.
            AmbientUtils.SetAmbient(value, m_ambient);
            m_table[key] = value;
        }

        internal LegendItemAttributes GetItem(ILegendBoxItemCollection list, int index)
        {
            return (LegendItemAttributes)m_table[new ItemKey(list, index)];
        }

        /// <summary>
        /// Index -1 selects the attributes that apply to the list as a whole.
        /// </summary>
        internal LegendItemAttributes GetItem(ILegendBoxItemCollection list)
        {
            return GetItem(list, -1);
        }

        private LegendItemAttributes this[object key]
        {
            get
            {
                LegendItemAttributes opt = (LegendItemAttributes)m_table[key];
                if (opt == null)
                {
                    opt = new LegendItemAttributes();
                    Put(key, opt);
                }
                return opt;
            }
        }

        /// <summary>
        /// Sets a <see cref="LegendItemAttributes"/> under a specified key.
        /// </summary>
        public LegendItemAttributes this[ILegendBoxItemCollection list, int index]
        {
            set
            {
                ItemKey link = new ItemKey(list, index);
                // Assigning null deletes the entry, while any other value replaces it.
                if (value == null)
                    m_table.Remove(link);
                else
                    Put(link, value);
            }
        }

        /// <summary>
        /// Sets a <see cref="LegendItemAttributes"/> under a specified key.
        /// </summary>
        public LegendItemAttributes this[ILegendBoxItemCollection list]
        {
            set
            {
                this[list, -1] = value;
            }
        }

        /// <summary>
        /// Removes all attributes from the collection.
        /// </summary>
        public void Clear()
        {
            m_table.Clear();
        }

        /// <summary>
        /// Removes a specified item from the collection.
        /// </summary>
        public void RemoveItemFromList(ILegendBoxItemCollection list, int index)
        {
            // Later items in the same list shift down by one. For example, with entries at indexes
            // 1, 2 and 4, removing 2 leaves 1 unchanged and moves 4 to 3. List-level entries (-1)
            // stay put, because -1 is not greater than any index of -1 or above.
            ItemKey item = new ItemKey(list, index);
            m_table.Remove(item);
            ArrayList set = new ArrayList();
            foreach (DictionaryEntry entry in m_table)
            {
                ItemKey link = (ItemKey)entry.Key;
                if (link.List == list && link.Index > index)
                {
                    set.Add(entry);
                }
            }
            // The matches are collected first because a Hashtable cannot be changed while it is
            // being enumerated. All of them are removed before any is re-added, so that Add does
            // not fail on a key that has not yet been moved.
            foreach (DictionaryEntry entry in set)
            {
                m_table.Remove(entry.Key);
            }
            foreach (DictionaryEntry entry in set)
            {
                ItemKey link = (ItemKey)entry.Key;
                m_table.Add(new ItemKey(link.List, link.Index - 1), entry.Value);
            }
        }

        private class OrderIndexComparer : IComparer
        {
            private LegendItemAttributesCollection m_collection;

            internal OrderIndexComparer(LegendItemAttributesCollection collection)
            {
                m_collection = collection;
            }

            public int Compare(object ao, object bo)
            {
                // Lists without list-level attributes count as -1. For example, OrderIndex 2
                // against a missing entry gives 2 - (-1) = 3, which sorts the list with attributes
                // after the one without.
                LegendItemAttributes a = m_collection.GetItem(ao as ILegendBoxItemCollection);
                LegendItemAttributes b = m_collection.GetItem(bo as ILegendBoxItemCollection);
                int av = -1;
                if (a != null)
                    av = a.OrderIndex;
                int bv = -1;
                if (b != null)
                    bv = b.OrderIndex;
                return av - bv;
            }
        }

        private class ItemKey
        {
            private ILegendBoxItemCollection m_list;
            private int m_index;

            public ItemKey(ILegendBoxItemCollection list, int index)
            {
                m_list = list;
                m_index = index;
            }

            /// <summary>
            /// Equality needs the same list and the same index, and the hash sums both parts, so
            /// equal keys get equal hashes.
            /// </summary>
            public override bool Equals(object other)
            {
                ItemKey item = other as ItemKey;
                if (item == null)
                    return false;
                if (!item.m_list.Equals(m_list))
                    return false;
                return item.m_index == m_index;
            }

            public override int GetHashCode()
            {
                return m_list.GetHashCode() + m_index.GetHashCode();
            }

            public ILegendBoxItemCollection List { get => m_list; }

            public int Index { get => m_index; }
        }
    }
}
