using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;

using FENROBEX.CommonDataStructures;
using FENROBEX.Common.Xml;


namespace FENROBEX.CommonDataStructures
{
    /// <summary>
    /// SynchronizedMap<TKey, TValue>
    /// Base class for a serializable map that can be accessed either 
    ///  1) through an IDictionary interface ...or ...
    ///  2) through an array property that supports the XmlSerializer
    /// Use this when you need a collection of key-value pairs that you would like to have defined
    /// in an array, but you want to manage them in a dictionary so you could do fast lookups.
    /// Note that TValue has to be something that implements an interface of type INamedItem<TKey>,
    /// because the Key value for each item needs to be built into each item (this simplifies access)
    /// </summary>
    /// 
    public abstract class SynchronizedMap<TKey, TValue> : 
        ISynchronizedMap<TKey, TValue>, IInitializeAfterDeSerialization
    {

        /*******************************************************
         * 
         *  C O N S T R U C T O R S 
         * 
         *******************************************************/

        /*********************************************
         * 
         * Current approach is to simiate an array
         * by implementing an abstract getter and setter property
         * on top of the main dictionary that we store the data in
         * in order to gain faster look up by key....
         *********************************************/
        protected abstract TValue[] InternalValues { get; set; }

        /// <summary>
        /// Called by the serializer hook after the XmlSerializer has filled InternalValues, so a
        /// subclass can rebuild the dictionary from the array, for example through
        /// SynchronizeToMap.
        /// </summary>
        public abstract void InitializeAfterDeSerialization(params object[] args);

        /// <summary>
        /// The dictionary is the working store; InternalValues is rebuilt from it after every
        /// change, and the order of that array follows the dictionary's value order rather than
        /// insertion into the array.
        /// </summary>
        private IDictionary<TKey, TValue> _dict = new Dictionary<TKey, TValue>();



        /*
         * The parent c-tor 
         **/
        protected SynchronizedMap()
            : base()
        {
        }


        /*
        * The copy c-tor that copies everything from one map to another
        **/
        protected SynchronizedMap(SynchronizedMap<TKey, TValue> map)
            : this(map,true)
        {
        }

        /*
        * The copy c-tor that copies everything from one map to another
        **/
        protected SynchronizedMap(SynchronizedMap<TKey, TValue> map, bool deep)
        {
            // The check has to happen before map.InternalValues is read, or the caller would get a
            // NullReferenceException instead of an ArgumentNullException.
            if (map == null)
            {
                throw new ArgumentNullException("map", "SynchronizedMap: map cannot be null at copy c-tor");

            }

            // The values are cloned first and the dictionary is then built from the cloned array,
            // so this map never shares item instances with the source unless an item's Clone
            // returns itself.
            CloneValuesFrom(map.InternalValues, deep);
            SynchronizeToMap();
        }


        /*************************************************
         * 
         *  I N D E X E R 
         * 
         **************************************************/

        public virtual TValue this[TKey key]
        {
            get
            {
                if (_dict.ContainsKey(key))
                    return _dict[key];

                // A missing key returns default(TValue), which is null for reference types, rather
                // than throwing as Dictionary does.
                return default(TValue);

            }
            //Note: we implemented the setter as internal, so that whoever
            //uses it, would use the Add() method
            internal set
            {
                // This writes only the dictionary and does not call SynchronizeToArray, so
                // InternalValues lags until the next Add, Remove or Clear. The key is also not
                // checked against the item's Name.
                _dict[key] = value;
            }
        }
        //---------------------------------------





        /*******************************************************
         * 
         * Instance Methods
         * 
         ******************************************************/
        public int Count
        {
            get
            {
                return _dict.Count;
            }
        }

        //---------------------------------------

        public void Clear()
        {
            _dict.Clear();

            // Clearing leaves InternalValues null, not an empty array.
            SynchronizeToArray();
        }

        protected void SynchronizeToMap()
        {
            //synchronize the map from the array

            _dict.Clear();
            // A null array means an empty map. A non-null array with a null item or a null Name
            // makes AddRange throw, and the dictionary is left already cleared.
            if (InternalValues != null)
            {
                // AddRange reassigns InternalValues from the dictionary, so items with duplicate
                // Names collapse to the last one and the array shrinks to match.
                AddRange(InternalValues);
            }
            


        }
        //---------------------------------------

        /// <summary>
        /// Synchronizes _dict to InternalValues. 
        /// This method is protected virtual because if inheriting class must override indexer getter,
        /// then it (this method) becomes impossible to implement and private.
        /// </summary>
        /// 
        protected virtual void SynchronizeToArray()
        {

            // An empty map is stored as null rather than as a zero-length array, and callers of
            // InternalValues must handle that.
            if (_dict.Count > 0)
            {
                InternalValues = new TValue[_dict.Count];
                _dict.Values.CopyTo(InternalValues, 0);
            }
            else
            {
                InternalValues = null;
            }
        }
        //---------------------------------------

        static public void Validate(TValue value)
        {
            // For a value type the null test never succeeds, so only the INamedItem and Name
            // checks apply.
            if (value == null)
            {
                throw new ArgumentNullException(@"(SynchronizedMap.Validate): The value cannot be null");
            }

            // TValue is not constrained to INamedItem at compile time, so the check is made here
            // at run time.
            if (!(value is INamedItem<TKey>))
            {
                throw new ArgumentException(@"(SynchronizedMap.Validate): The value is not an instance of INamedItem");
            }

            INamedItem<TKey> item = (INamedItem<TKey>)value;
            if (item.Name == null)
            {
                throw new ArgumentNullException(@"(SynchronizedMap.Validate): The value's Name cannot be null");
            }
        }
        
        //---------------------------------------

        static public void Validate(TValue[] values)
        {
            if (values == null)
            {
                throw new ArgumentNullException(@"(SynchronizedMap.Validate): The value cannot be null");
            }

            // Validation stops at the first bad item, so AddRange adds nothing when any item
            // fails.
            foreach (TValue value in values)
            {

                SynchronizedMap<TKey, TValue>.Validate(value);
            }
        }


        /*********************************************************
         * 
         * New generic Dictionary-like interface
         * 
         * 
         *********************************************************/

        public virtual bool Contains(TKey key)
        {
            // Dictionary.ContainsKey throws on a null key; this returns false instead.
            if (key == null)
            {
                return false;
            }

            return _dict.ContainsKey(key);
        }
        //-----------------------------------------

        public virtual bool Remove(TKey key)
        {

            // A null key is logged with a stack trace and reported as not removed instead of
            // throwing.
            if (key == null)
            {
                Trace.TraceError("SynchronizedMap.Remove: key supplied is NULL\n{0}", new StackTrace());
                return false;
            }


            bool removed = _dict.Remove(key);

            // The array is rebuilt only when something was actually removed.
            if (removed)
            {
                SynchronizeToArray();
            }

            return removed;
        }
        //-----------------------------------------

        public virtual void Add(TValue value)
        {
            Validate(value);

            INamedItem<TKey> item = (INamedItem<TKey>)value;
            // An item whose Name is already present replaces the old item instead of throwing.
            _dict[item.Name] = value;

            SynchronizeToArray();
        }
        //-----------------------------------------

        public virtual void AddRange(TValue[] values)
        {
            // A null array throws here, so every caller that can pass a null array must check for
            // it first.
            Validate(values);

            INamedItem<TKey> item;

            foreach (TValue value in values)
            {

                item = (INamedItem<TKey>)value;
                // Later items overwrite earlier ones that have the same Name. The array is rebuilt
                // once after the loop rather than once per item.
                _dict[item.Name] = value;
            }

            SynchronizeToArray();
        }
        //----------------------------------------

        public virtual void MergeValuesFromOtherMap(SynchronizedMap<TKey, TValue> other)
        {
            if (other == null) return;
            // Without this check an empty other map would fail, because its InternalValues is null
            // and Validate throws on a null array.
            if (other.InternalValues != null)
            {
                AddRange(other.InternalValues);
            }
        }
        /************************************************
         * 
         * Some accessors
         *      KEYS
         *      VALUES
         *      HasValues
         * 
         ************************************************/
        /// <summary>
        /// Returns an enumerator of unique keys
        /// </summary>
        public IEnumerable<TKey> Keys
        {
            get
            {
                return _dict.Keys;
            }
        }

        //----------------------------------------

        /// <summary>
        /// Returns true only when the map contains a non zero number of UNIQUE name values
        /// </summary>
        public bool HasValues
        {
            get
            {
                return _dict != null && _dict.Count > 0;
            }
        }

        //-------------------------------------------

        /// <summary>
        /// Returns an IEnumeration or an array of values, if a method returning items has been explicetly defined
        /// </summary>
        public IEnumerable<TValue> Values
        {
            get
            {
                return _dict.Values;
            }
        }



        /*********************************************
         * 
         *  Cloning implementation
         * 
         **********************************************/
        protected virtual void CloneValuesFrom(TValue[] src, bool deep)
        {

            // A null source gives a null array; the constructor then builds an empty dictionary
            // from it.
            if (src == null)
            {
                InternalValues = null;
                return;
            }

            InternalValues = new TValue[src.Length];
            for (int i = 0; i < src.Length; i++)
            {
                // Every item must be ICloneable, even when a shallow copy is asked for; otherwise
                // the copy fails part way.
                if (!(src[i] is ICloneable))
                {
                    throw new ArgumentException(string.Format("Synchronized.DeepCopyValues: argument {0} is not ICloneable", src[i]), string.Format("dest[{0}]", i));
                }

                // Plain Clone is used for a deep copy, and also for items that only support
                // ICloneable. Clone(false) is used only for a shallow copy of IDeepCloneable
                // items.
                if (deep || !(src[i] is IDeepCloneable))
                {
                    InternalValues[i] = (TValue)((ICloneable)src[i]).Clone();

                }
                else//items cloned are clones and deepclonables - DeepCloneable items down one level
                {
                    InternalValues[i] = (TValue)((IDeepCloneable)src[i]).Clone(false);
                }

            }
        }

    }

        
        
}
