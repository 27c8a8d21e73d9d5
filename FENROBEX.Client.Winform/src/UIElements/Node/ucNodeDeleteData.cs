/*
 * Wraps a start/end date-time picker and exposes the chosen range as StartDateTime and
 * EndDateTime. The constructor seeds both values from the picker. Afterwards, the picker's change
 * events overwrite them with the new value converted from local time to UTC by
 * Globals.FromLocalTimeToUTC. OnUILoadLanguage replaces the designer's group and label texts with
 * translations.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using FENROBEX.Logger;

namespace FENROBEX.Client.Winform.UIElements.Node
{
    public class ucNodeDeleteData : ucComponentConfigBase
    {

        private FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime.ucStartEndDateTime ucStartEndDateTime1;

        private DateTime _StartDateTime = new DateTime();
        public DateTime StartDateTime
        {
            get
            {
                return _StartDateTime;
            }
        }

        private DateTime _EndDateTime = new DateTime();
        public DateTime EndDateTime
        {
            get
            {
                return _EndDateTime;
            }
        }


        public ucNodeDeleteData()
        {
            InitializeComponent();
            // The designer assigns the picker's values before subscribing to its change events, so
            // the handlers never see those values. They are copied here as the picker reports
            // them, without the UTC conversion the handlers apply.
            _StartDateTime = ucStartEndDateTime1.StartDateTime;
            _EndDateTime = ucStartEndDateTime1.EndDateTime; 
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();

            ucStartEndDateTime1.GroupControlText = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Node_DeleteData_Group");
            // A colon is appended to each translated label text; the designer's English labels are
            // only in place until this runs.
            ucStartEndDateTime1.StartDateTimeLabel = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Node_DeleteData_StartDateTime") + ":";
            ucStartEndDateTime1.EndDateTimeLabel = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Node_DeleteData_EndDateTime") + ":";        

        }



        private void ucStartEndDateTime1_eNotifyStartDateTimeChanged(object Sender, DateTime StartDateTime)
        {
            _StartDateTime = StartDateTime;
            _StartDateTime = Globals.FromLocalTimeToUTC(_StartDateTime);
        }

        private void ucStartEndDateTime1_eNotifyEndDateTimeChanged(object Sender, DateTime EndDateTime)
        {
            _EndDateTime = EndDateTime;
            _EndDateTime = Globals.FromLocalTimeToUTC(_EndDateTime);
        }



        #region Designer Code

        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ucStartEndDateTime1 = new FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime.ucStartEndDateTime();
            this.SuspendLayout();
            // 
            // ucStartEndDateTime1
            // 
            this.ucStartEndDateTime1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ucStartEndDateTime1.Border = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.ucStartEndDateTime1.EndDateTime = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.ucStartEndDateTime1.EndDateTimeLabel = "End date and time:";
            this.ucStartEndDateTime1.GroupControlText = "";
            this.ucStartEndDateTime1.Location = new System.Drawing.Point(12, 5);
            this.ucStartEndDateTime1.Name = "ucStartEndDateTime1";
            this.ucStartEndDateTime1.Size = new System.Drawing.Size(264, 82);
            this.ucStartEndDateTime1.StartDateTime = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.ucStartEndDateTime1.StartDateTimeLabel = "Start date and time:";
            this.ucStartEndDateTime1.TabIndex = 3;
            this.ucStartEndDateTime1.eNotifyStartDateTimeChanged += new FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime.ucStartEndDateTime.NotifyStartDateTimeChanged__delegate(this.ucStartEndDateTime1_eNotifyStartDateTimeChanged);
            this.ucStartEndDateTime1.eNotifyEndDateTimeChanged += new FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime.ucStartEndDateTime.NotifyEndDateTimeChanged__delegate(this.ucStartEndDateTime1_eNotifyEndDateTimeChanged);
            // 
            // ucNodeDeleteData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.ucStartEndDateTime1);
            this.Name = "ucNodeDeleteData";
            this.Size = new System.Drawing.Size(288, 90);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
