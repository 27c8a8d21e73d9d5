/*
 * Lets the user pick a date range of site data to delete, and exposes the chosen bounds as
 * read-only properties. The constructor seeds both bounds from the picker's initial values. After
 * that, the picker's change events replace each bound with the new value converted from local time
 * to UTC. Language loading relabels the picker.
 */
#region Using directives

using System;
using System.Windows.Forms;

#endregion

namespace FENROBEX.Client.Winform.UIElements.Site
{
    public partial class ucSiteDeleteData : ucComponentConfigBase
    {
        public ucSiteDeleteData() 
        {
            InitializeComponent();
            // These seeded values are taken from the picker without UTC conversion; only later
            // change events convert.
            _StartDateTime = ucStartEndDateTime1.StartDateTime;
            _EndDateTime = ucStartEndDateTime1.EndDateTime;
        }

        private DateTime _StartDateTime;
        private DateTime _EndDateTime;

        public DateTime StartDateTime
        {
            get { return _StartDateTime; }
        }
        public DateTime EndDateTime
        {
            get { return _EndDateTime; }
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();

            // The colon is appended here, matching the designer's default label format.
            ucStartEndDateTime1.StartDateTimeLabel = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Site_DeleteData_StartDateTime") + ":";
            ucStartEndDateTime1.EndDateTimeLabel = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Site_DeleteData_EndDateTime") + ":";
        }


        private void ucStartEndDateTime1_eNotifyStartDateTimeChanged(object Sender, DateTime StartDateTime)
        {
            _StartDateTime = StartDateTime;
            // From now on StartDateTime returns UTC rather than local time.
            _StartDateTime = Globals.FromLocalTimeToUTC(_StartDateTime);
        }

        private void ucStartEndDateTime1_eNotifyEndDateTimeChanged(object Sender, DateTime EndDateTime)
        {
            _EndDateTime = EndDateTime;
            _EndDateTime = Globals.FromLocalTimeToUTC(_EndDateTime);
        }
    }
}
