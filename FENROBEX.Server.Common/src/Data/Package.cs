/*
 * Holds an ordered, untyped list of records that can be merged from other packages, filtered and
 * shallow-copied. Items hands out the live inner list, so callers that add through it change the
 * package directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Common.Data
{
    public class Package : ICloneable
    {
        private List<Object> _Items;

        public Package()
        {
            this._Items = new List<object>();
        }

        public int Count
        {
            get
            {
                return this.Items.Count;
            }
        }

        public List<Object> Items
        {
            get
            {
                return this._Items;
            }
        }

        public void RemoveAllEventRecords()
        {
            // A new list replaces _Items, so a list reference taken from Items before this call
            // keeps the event records and no longer tracks the package.
            List<object> NewItems = new List<object>(this._Items.Count);
            for (int i = 0; i < this._Items.Count; i++)
            {
                if (!(this._Items[i] is FENROBEX.Server.Common.Data.FromStorage.EventRecord) && !(this._Items[i] is FENROBEX.Server.Common.Data.ToStorage.EventRecord))
                    NewItems.Add(this._Items[i]);
            }
            this._Items = NewItems;
        }

        public void Add(Package PackageToMerge)
        {
            // Enumerates the other package's list while appending; passing this same package
            // throws InvalidOperationException because its list changes during the loop.
            foreach (object Item in PackageToMerge._Items)
            {
                _Items.Add(Item);
            }
        }

        public void Add(List<Object> Records)
        {
            this._Items.AddRange(Records);
        }

        public void Add(Object Record)
        {
            this._Items.Add(Record);
        }

        public void ClearRecords()
        {
            this._Items.Clear();
        }

        #region ICloneable Members

        public object Clone()
        {
            // Shallow copy: the new package gets its own list, but the record objects are shared
            // with this one.
            Package Pkg = new Package();
            for (int i = 0; i < this._Items.Count; i++)
            {
                Pkg._Items.Add(this._Items[i]);
            }
            return Pkg;
        }

        #endregion
    }
}
