/*
 * Hosts the template definition panel. LoadData keeps the component and hands it to the events
 * lister, OnGetData fetches the events that a site record makes available, and OnUILoadData fills
 * the events lister with them. TemplateName and TemplateID are plain values kept in backing
 * fields.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraEditors;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Event;
using System.Windows.Forms;


namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class ucTemplateDefinition : ucComponentConfigBase
    {
        /// <summary>
        /// Set only by LoadData; until then the data fetch returns null.
        /// </summary>
        private SolsaVelRecord _Component;
        public string TemplateName
        {
            get { return _TemplateName; }
            set { _TemplateName = value; }
        }

        public string TemplateID
        {
            get { return _TemplateID; }
            set { _TemplateID = value; }
        } 

        private string _TemplateName;
        private string _TemplateID;

        public ucTemplateDefinition()
        {
            InitializeComponent();
        }

        public void LoadData(SolsaVelRecord component)
        {
            _Component = component;
            ucSelectedEvents.LoadData(component);
        }  

        private object OnPhysicalTreeGetData(Progress Progress, params object[] Parameters)
        {
            // Components that are not site records produce no event list, and OnUILoadData then
            // adds nothing.
            SolsaVelSiteRecord site = _Component as SolsaVelSiteRecord;
            if (site == null)
                return null;

            // Returns the List<EventCode> shape that OnUILoadData casts Data back to.
            List<EventCode> eventCodes = site.GetJobAvailableEvents(5);
            return eventCodes;
        }

        protected override object OnGetData(Progress Progress, params object[] Parameters)
        {
            return OnPhysicalTreeGetData(Progress, Parameters);
        }

        /// <summary>
        /// Data is read as a list of event codes; each code serves as both the item key and its
        /// displayed text, and the lister reloads once after all are added.
        /// </summary>
        protected override void OnUILoadData(Progress Progress, object Data, params object[] Parameters)
        {
            List<EventCode> decendantList = Data as List<EventCode>;

            // A null or differently typed Data skips the adds, but the lister still reloads.
            if (decendantList != null)
            foreach (EventCode code in decendantList)
            {
                ucSelectedEvents.Items.Add(code.ToString(), code.ToString());
            }

            ucSelectedEvents.LoadData();
        }


    }
}
