using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime;

namespace FENROBEX.Client.Winform.UIElements.Node
{
    /// <summary>
    /// ucNodeRecalculateData: User control for recalculating data, this user control holds the recalculation range. 
    /// </summary>
    public partial class ucNodeRecalculateData : ucComponentConfigBase
    {
        /// <summary>
        /// Sentinel matching the 1900-01-01 midnight value the designer assigns to both child
        /// pickers, so a field still holding it means no change event has been stored yet.
        /// </summary>
        private readonly DateTime DEFAULT_DATE = new DateTime(1900, 1, 1);

        private DateTime _StartDateTime;
        private DateTime _EndDateTime;

        /// <summary>
        /// Constructor
        /// </summary>
        public ucNodeRecalculateData()
        {
            this.InitializeComponent();

            this._StartDateTime = this.ucStartEndDateTime1.StartDateTime;
            this._EndDateTime = this.ucStartEndDateTime1.EndDateTime;
        }

        /// <summary>
        /// Get start datetime.
        /// </summary>
        public DateTime StartDateTime
        {
            get
            {
                // Until a start change event arrives, the child control is read on each access, so
                // a value it holds after construction is still picked up; the child value is
                // returned converted to UTC.
                if (this._StartDateTime == this.DEFAULT_DATE)
                {
                    return Globals.FromLocalTimeToUTC(this.ucStartEndDateTime1.StartDateTime);
                }

                return this._StartDateTime;
            }
        }
    
        /// <summary>
        /// Get end datetime.
        /// </summary>
        public DateTime EndDateTime
        {
            get
            {
                // Same fallback as StartDateTime: the end value is read from the child until an
                // end change event is stored.
                if (this._EndDateTime == this.DEFAULT_DATE)
                {
                    return Globals.FromLocalTimeToUTC(this.ucStartEndDateTime1.EndDateTime);
                }

                return this._EndDateTime;
            }
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();

            ucStartEndDateTime1.GroupControlText = LanguagePack.Instance.Translate("Node_RecalculateData_Group");
            // The colon is appended after translation so that language packs hold only the bare
            // label text.
            ucStartEndDateTime1.StartDateTimeLabel = LanguagePack.Instance.Translate("Node_RecalculateData_StartDateTime") + ":";
            ucStartEndDateTime1.EndDateTimeLabel = LanguagePack.Instance.Translate("Node_RecalculateData_EndDateTime") + ":";
        }

        /// <summary>
        /// Occurs when start datetime is changed, the stored datetime is converted to UTC.
        /// </summary>
        private void ucStartEndDateTime1_eNotifyStartDateTimeChanged(object Sender, DateTime StartDateTime)
        {
            this._StartDateTime = StartDateTime;

            // Values that arrive through the change event are converted to UTC, so a chosen
            // local time is returned in UTC, as is a value read straight from the child.
            this._StartDateTime = Globals.FromLocalTimeToUTC(this._StartDateTime);
        }

        /// <summary>
        /// Occurs when end datetime is changed, the stored datetime is converted to UTC.
        /// </summary>
        private void ucStartEndDateTime1_eNotifyEndDateTimeChanged(object Sender, DateTime EndDateTime)
        {
            this._EndDateTime = EndDateTime;

            this._EndDateTime = Globals.FromLocalTimeToUTC(this._EndDateTime);
        }
    }
}
