/*
 * Lists the events available for a site record and lets the user choose among them. LoadData
 * stores the record and any preselected items, then hands the record to the base LoadData.
 * OnGetData turns the record into a list of event-code strings, and OnUILoadData adds those
 * strings to the tree-list selector and then applies the stored preselection.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class ucSelectComponentEvents : ucBase
    {
        SolsaVelRecord _Component;
        private System.Collections.Generic.List<string> _SelectedItems;

        public ucSelectComponentEvents()
        {
            this.InitializeComponent();

            this._SelectedItems = new List<string>();
        }

        /// <summary>
        /// Returns the selector's own list rather than _SelectedItems, so it shows the choices as
        /// they stand in the selector.
        /// </summary>
        public List<string> SelectedItems
        {
            get
            {
                return this.ucMultiItemTreeListSelector1.SelectedItems;
            }
        }

        /// <summary>
        /// Returns null when no parameter is given, when it is not a site record, or when the
        /// selector already has keys, so the events are fetched only once per control.
        /// </summary>
        protected override object OnGetData(Progress Progress, params object[] Parameters)
        {
            if (Parameters.Length == 0)
                return null;

            SolsaVelRecord pComponent = Parameters[0] as SolsaVelRecord;

            if (pComponent == null) return null;

            if (!(pComponent is SolsaVelSiteRecord))
                return null;

            if (this.ucMultiItemTreeListSelector1.ItemsKeys.Count > 0)
                return null;

            List<FENROBEX.Server.Common.Data.Event.EventCode> evnts = ((SolsaVelSiteRecord)pComponent).GetJobAvailableEvents(5);

            // Each event code becomes its ToString text, which OnUILoadData uses as both key and
            // value.
            return evnts == null ? null : evnts.ConvertAll(e => e.ToString());
        }

        protected override void OnUILoadData(Progress Progress, object Data, params object[] Parameters)
        {
            if (Data == null) 
                return;
            List<string> Items = Data as List<string>;

            foreach (var result in Items)
            {
                // Duplicate codes are skipped, so each code is added only once.
                if (!this.ucMultiItemTreeListSelector1.ItemsKeys.ContainsKey(result))
                {
                    this.ucMultiItemTreeListSelector1.ItemsKeys.Add(result, result);
                }
            }

            this.ucMultiItemTreeListSelector1.LoadData();

             // The stored preselection is added only after the selector has loaded its items.
             this.ucMultiItemTreeListSelector1.SelectedItems.AddRange(this._SelectedItems);
            
        }

        public void LoadData(SolsaVelRecord componentRecord)
        {
            _Component = componentRecord;

            base.LoadData(_Component);
        }

        /// <summary>
        /// Clears _SelectedItems and copies the caller's items in, replacing any earlier
        /// preselection instead of keeping the caller's list.
        /// </summary>
        public void LoadData(SolsaVelRecord componentRecord, List<string> selectedItems)
        {
            this._Component = componentRecord;
            this._SelectedItems.Clear();
            this._SelectedItems.AddRange(selectedItems);

            base.LoadData(_Component);
        }

    }
}
