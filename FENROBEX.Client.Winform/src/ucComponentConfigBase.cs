/*
 * Specialises the configuration control for a list of SolsaVelRecord items. LoadData hands the
 * list to the base loader, and the three untyped load hooks unpack it and forward it to typed
 * virtual hooks that derived controls override. The list is remembered in OnUIBeforeGetData, so
 * RefreshData can reload it and ApplyData can send the records' PhysicalName values to the base
 * apply logic. After each apply, the inherited data-changed path also raises this class's own
 * eDataChanged with the list. The control also records a selected tab name and offers
 * load-complete and tab events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using DevExpress.XtraTab;


namespace FENROBEX.Client.Winform
{
    public partial class ucComponentConfigBase : ucConfigBase
    {

        /// <summary>
        /// Records from the most recent load. The list starts empty and is replaced in
        /// OnUIBeforeGetData, so RefreshData and ApplyData act on whatever list was loaded last.
        /// </summary>
        protected List<SolsaVelRecord> _ComponentRecords;
        protected string _SelectedTab;

        /////////////////////
        // driven subscription
        public delegate void DataChangedHandler(Object Sender, List<SolsaVelRecord> Components);
        /// <summary>
        /// This event is separate from the base class's eDataChanged of the same name. It carries
        /// the record list and fires from OnDataChanged, which the apply worker reaches from its
        /// finally block.
        /// </summary>
        public event DataChangedHandler eDataChanged;
        protected void NotifyDataChanged(List<SolsaVelRecord> Components)
        {
            if (eDataChanged != null)
            {
                eDataChanged(this, Components);
            }
        }

        protected enum ControlMultiSupport
        {
            True,
            False,
        }
        //////////////////
        // UI control management methods

        public ucComponentConfigBase()
        {
            InitializeComponent();
            this._ComponentRecords = new List<SolsaVelRecord>();
            this._SelectedTab = null;
        }
        protected List<SolsaVelRecord> ComponentRecords
        {
            get
            {
                return _ComponentRecords;
            }
        }

        /////////////
        // user defined actions

        /// <summary>
        /// if IsLoadingData TRUE, this function does nothing and return null
        /// </summary>
        /// <returns></returns>
        public Progress RefreshData()
        {
            // Returns null rather than starting a second load while one is running.
            if (IsLoadingData)
            {
                return null;
            }

            // With nothing loaded yet there is no list to reload, so null is returned here too.
            if (_ComponentRecords == null || _ComponentRecords.Count == 0)
            {
                return null;
            }


            // Reloads the same list instance. The call can still return null while an apply is in
            // progress, because the base LoadData refuses to start then.
            return LoadData(_ComponentRecords);
        }

        //ucBase requirements

        // user control actions


        public virtual Progress LoadData(List<SolsaVelRecord> ComponentDescs)
        {
            // A null or empty list never reaches the base loader, and the caller gets null instead
            // of a Progress.
            if (ComponentDescs == null || ComponentDescs.Count == 0)
            {
                return null;
            }
            else
            {
                // Under params, the list becomes the single element of the object array, which is
                // why the hooks below read Parameters[0].
                return base.LoadData(ComponentDescs);
            }



        }
        protected override void OnUIBeforeGetData(Progress Progress, params object[] Parameters)
        {
            // The as cast yields null for anything other than a record list, and that null is then
            // stored as the current records.
            List<SolsaVelRecord> Components = Parameters[0] as List<SolsaVelRecord>;
            _ComponentRecords = Components;
            // Overload resolution prefers the typed hook (normal form) over the params form here,
            // so this call does not recurse.
            OnUIBeforeGetData(Progress, Components);
        }
        protected override object OnGetData(Progress Progress, params object[] Parameters)
        {
            List<SolsaVelRecord> Components = Parameters[0] as List<SolsaVelRecord>;
            return OnGetData(Progress, Components);
        }
        protected override void OnUILoadData(Progress Progress, object Data, params object[] Parameters)
        {
            List<SolsaVelRecord> Components = Parameters[0] as List<SolsaVelRecord>;
            // The derived UI is filled first, and eLoadingComplete listeners are told only
            // afterwards.
            OnUILoadData(Progress, Data, Components);
            NotifyLoadingComplete();


        }

        protected virtual void OnUIBeforeGetData(Progress Progress, List<SolsaVelRecord> Components) { }
        protected virtual object OnGetData(Progress Progress, List<SolsaVelRecord> Components) { return null; }
        protected virtual void OnUILoadData(Progress Progress, Object Data, List<SolsaVelRecord> Components) { }

        public void ApplyData()
        {
            // Sends one name per record. With 0 or 1 records the base takes its single-component
            // path, while records named "A" and "B" give two names and the multi-component path.
            base.ApplyData(ComponentsPhysicalName);
        }

        protected List<String> ComponentsPhysicalName
        {
            get
            {
                List<String> lstComponents = new List<String>();
                foreach (SolsaVelRecord item in this._ComponentRecords)
                {
                    lstComponents.Add(item.PhysicalName);
                }
                return lstComponents;
            }
        }

        protected override void OnDataChanged()
        {
            base.OnDataChanged();
            // Raised after the base hook and before ucConfigBase raises its own eDataChanged.
            NotifyDataChanged(_ComponentRecords);
        }


        //////////////////
        // control handling methods

        protected virtual void SetControlsMultiFlag()
        {
        }
        protected virtual void EnableControlsAccordingToMultiFlag()
        {
        }

        /// <summary>
        /// RETURNS TRUE IF THE STRING IS NULL OR CONTAINS AN SPECIAL NULL VALUE
        /// </summary>
        /// <param name="Value"></param>
        /// <returns></returns>
        protected bool IsNullOrEmpty(string Value)
        {
            if (string.IsNullOrEmpty(Value))
                return true;

            // This is an exact, case-sensitive match: "#NULL#" counts as empty, but "#null#" does
            // not.
            if (Value == "#NULL#")
                return true;

            return false;
        }

        public event NotifyLoadingComplete__delegate eLoadingComplete;
        protected void NotifyLoadingComplete()
        {
            if (eLoadingComplete != null)
            {
                eLoadingComplete();
            }
        }
        public delegate void NotifyLoadingComplete__delegate();

        /// <summary>
        /// The last name recorded by a SetSelectedTab overload, or null until one is recorded.
        /// </summary>
        public string SelectedTab
        {
            get
            {
                return _SelectedTab;
            }
        }

        public event NotifySelectedTabChanged__delegate eSelectedTabChanged;
        /// <summary>
        /// Neither SetSelectedTab overload raises this, so callers must raise it themselves.
        /// </summary>
        protected void NotifySelectedTabChanged(string tabName)
        {
            if (eSelectedTabChanged != null)
            {
                eSelectedTabChanged(tabName);
            }
        }
        public delegate void NotifySelectedTabChanged__delegate(String tabName);

        protected virtual void SetSelectedTab(Control TabControl, String TabName)
        {
            // Anything other than an XtraTabControl, including null, is ignored and _SelectedTab
            // is left unchanged.
            XtraTabControl tab = TabControl as XtraTabControl;
            if (tab == null)
            {
                return;
            }
            foreach (XtraTabPage p in tab.TabPages)
            {
                // Matches on the page's Name. The first match wins, and when nothing matches, both
                // the selection and _SelectedTab stay as they were.
                if (p.Name == TabName)
                {
                    tab.SelectedTabPage = p;
                    _SelectedTab = TabName;
                    return;
                }
            }

            
        }
        /// <summary>
        /// Only records the name and touches no control. Derived controls can override it to also
        /// select the page.
        /// </summary>
        public virtual void SetSelectedTab(string TabName) { _SelectedTab = TabName; }
        
    }
}
