/*
 * Holds a mixed list of record objects that can be merged, filtered and shallow-copied as one
 * unit. Items exposes the live list. RemoveAllEventRecords swaps in a new list, so a reference
 * taken from Items before that call still holds the removed records.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.ToStorage;
using FENROBEX.Server.Common.Data.FromStorage;

namespace FENROBEX.Server.Common.Data
{
    public class Package : ICloneable
    {
        private List<object> _Items;

        #region Contructors
        public Package()
        {
            _Items = new List<object>(); 
        }
        #endregion

        #region Properties
        public int Count { get { return Items.Count; } }
        public List<object> Items { get { return _Items; } }
        #endregion

        #region Methods
        /// <summary>
        /// Removes EventRecords between ToStorageManager and FromStorageManager
        /// </summary>
        public void RemoveAllEventRecords()
        {
            // Keeps, in order, every item that is neither kind of EventRecord; both the
            // FromStorage and the ToStorage variants are dropped.
            List<object> Records = new List<object>(_Items.Count); 

            for (int i = 0; i < _Items.Count; i++)
            {
                if (!(_Items[i] is FromStorage.EventRecord) &&
                    !(_Items[i] is ToStorage.EventRecord))
                {
                    Records.Add(_Items[i]); 
                }
            }

            _Items = Records;
        }

        /// <summary>
        /// Appends the other package's items by reference. Passing the package itself fails,
        /// because the foreach would change the list it is enumerating.
        /// </summary>
        public void Add(Package PackageToMerge) 
        {
            foreach( object Item in PackageToMerge._Items ) 
            {
                _Items.Add( Item ); 
            }
        }

        public void Add( List<object> Records ) 
        {
            _Items.AddRange( Records );             
        }

        public void Add(object Record) 
        {
            _Items.Add(Record); 
        }

        public void ClearRecords() 
        {
            _Items.Clear(); 
        }

        /// <summary>
        /// Shallow copy: the new package gets its own list, but its items are the same objects.
        /// </summary>
        public object Clone()
        {
            Package Rtn = new Package(); 
            for (int i = 0; i < _Items.Count; i++)
            {
                Rtn._Items.Add(_Items[i]); 
            }

            return Rtn; 
        }
        #endregion
    }
}
