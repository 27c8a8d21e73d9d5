namespace FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Forms;

    using FENROBEX.Server.Common;

    public partial class ucStartEndDateTime : UserControl
    {
        /// <summary>
        /// Start date and time.
        /// </summary>
        private DateTime? _StartDateTime;

        /// <summary>
        /// End date and time.
        /// </summary>
        private DateTime? _EndDateTime;

        #region Constructor

        /// <summary>
        /// Panel with two date-time editors. Each editor reports a change once, when focus leaves
        /// it and its value differs from the one recorded on Enter.
        /// </summary>
        public ucStartEndDateTime()
        {
            // This must run first because the editors configured below are created here.
            InitializeComponent();

            // Init. private fields
            _StartDateTime = null;
            _EndDateTime = null;

            // set the mask
            this.teStartDateTime.Properties.Mask.EditMask =
                Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern + " HH:mm:ss";
            // Like the start mask, this replaces the designer mask "G" with the culture's short
            // date plus a 24-hour time, e.g. "M/d/yyyy HH:mm:ss" under en-US. It is set after
            // InitializeComponent so the designer value does not overwrite it.
            this.teEndDateTime.Properties.Mask.EditMask =
                Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern + " HH:mm:ss";

            // allow empty/null dates
            this.teStartDateTime.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            // With null input allowed, emptying a field sets EditValue to null, which the DateTime
            // properties read as DateTime.MinValue.
            this.teEndDateTime.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get/Set the text of the group control.
        /// </summary>
        [   Category("Behavior")]
        [Description("The text of the group control")]
        public string GroupControlText
        {
            get
            {
                return this.grpControl.Text;
            }
            set
            {
                this.grpControl.Text = value;
            }
        }

        /// <summary>
        /// Get/Set the start date and time.
        /// </summary>
        [Category("Behavior")]
        [Description("The start date and time.")]
        public System.DateTime StartDateTime
        {
            get
            {
                // Convert.ToDateTime returns DateTime.MinValue for a null EditValue, so an empty
                // field reads as MinValue rather than throwing.
                return (System.Convert.ToDateTime(teStartDateTime.EditValue));
            }
            set
            {
                this.teStartDateTime.EditValue = value;
            }
        }

        /// <summary>
        /// Get/Set the end date and time.
        /// </summary>
        [Category("Behavior")]
        [Description("The end date and time.")]
        public System.DateTime EndDateTime
        {
            get
            {
                // As with StartDateTime, an empty field yields DateTime.MinValue.
                return (System.Convert.ToDateTime(teEndDateTime.EditValue));
            }
            set
            {
                this.teEndDateTime.EditValue = value;
            }
        }

        /// <summary>
        /// Get/Set start date and time label.
        /// </summary>
        [Category("Behavior")]
        [Description("The start date and time label.")]
        public string StartDateTimeLabel
        {
            get
            {
                return lblStartDateTime.Text;
            }
            set
            {
                lblStartDateTime.Text = value;
            }
        }

        /// <summary>
        /// Get/Set end date and time label.
        /// </summary>        
        [Category("Behavior")]
        [Description("The end date and time label.")]        
        public string EndDateTimeLabel
        {
            get
            {
                return lblEndDateTime.Text;
            }
            set
            {
                lblEndDateTime.Text = value;
            }
        }

        /// <summary>
        /// Get/Set the border of the user control.
        /// </summary>
        [Category("Behavior")]
        [Description("The border style.")]
        public DevExpress.XtraEditors.Controls.BorderStyles Border
        {
            get
            {
                return grpControl.BorderStyle;
            }
            set
            {
                this.grpControl.BorderStyle = value;
            }
        }

        #endregion

        /// <summary>
        /// This overwrites any text set through StartDateTimeLabel and EndDateTimeLabel.
        /// </summary>
        public void LoadLanguage()
        {
            lblStartDateTime.Text = LanguagePack.Instance.Translate("General_StartDateTime");
            lblEndDateTime.Text = LanguagePack.Instance.Translate("General_EndDateTime");
        }

        /// <summary>
        /// Always save the teStartDateTime time value
        /// when entering the teStartDateTime.
        /// </summary>
        private void teStartDateTime_Enter(object sender, EventArgs e)
        {
            // A snapshot is taken only when none is pending. After an unchanged leave the old
            // snapshot stays, and it equals the current value.
            if (_StartDateTime != null)
            {
                return;
            }
            _StartDateTime = this.teStartDateTime.Time;
        }

        /// <summary>
        /// Check for any changes on the teStartDateTime 
        /// date and time when we leave the teStartDateTime.
        /// If changed, raise an event.
        /// </summary>
        private void teStartDateTime_Leave(object sender, EventArgs e)
        {
            // If the value is unchanged, keep the snapshot and raise nothing. A null snapshot,
            // from a Leave without a prior Enter, always counts as a change.
            if (_StartDateTime != null && (DateTime)_StartDateTime == this.teStartDateTime.Time)
            {
                return;
            }
            // Clear the snapshot so the next Enter records a fresh baseline. The event carries the
            // editor's Time, and its sender is the editor, not this control.
            _StartDateTime = null;
            NotifyStartDateTimeChanged(sender, this.teStartDateTime.Time);
        }

        /// <summary>
        /// Callback used to notify any changes to the start date and time.
        /// </summary>
        public delegate void NotifyStartDateTimeChanged__delegate(Object Sender, DateTime StartDateTime);

        /// <summary>
        /// Event that will indicates to the user which start date and time that has changed.
        /// </summary>
        public event NotifyStartDateTimeChanged__delegate eNotifyStartDateTimeChanged;

        /// <summary>
        /// Notifies the user if the start date and time has changed.
        /// </summary>
        private void NotifyStartDateTimeChanged(Object Sender, DateTime StartDateTime)
        {
            // With no subscribers nothing is raised, but the snapshot has already been cleared, so
            // the change is not reported again.
            if (eNotifyStartDateTimeChanged != null)
            {
                eNotifyStartDateTimeChanged(Sender,StartDateTime);
            }
        }

        /// <summary>
        /// Always save the end date and time value
        /// when entering the end date and time.
        /// </summary>
        private void teEndDateTime_Enter(object sender, EventArgs e)
        {
            // As for the start field, a pending snapshot is never overwritten.
            if (_EndDateTime != null)
            {
                return;
            }
            _EndDateTime = this.teEndDateTime.Time;
        }

        /// <summary>
        /// Check for any changes on the End
        /// date and time when we leave the end date and time.
        /// If changed, raise an event.
        /// </summary>
        private void teEndDateTime_Leave(object sender, EventArgs e)
        {
            // The same rules apply as for the start field: an equal value keeps the snapshot
            // silently, and a missing snapshot always notifies.
            if (_EndDateTime != null && (DateTime)_EndDateTime == this.teEndDateTime.Time)
            {
                return;
            }
            // Reset the baseline, then report the editor's current Time.
            _EndDateTime = null;
            NotifyEndDateTimeChanged(sender, this.teEndDateTime.Time);
        }

        /// <summary>
        /// Callback used to notify any changes to the End date and time.
        /// </summary>
        public delegate void NotifyEndDateTimeChanged__delegate(Object Sender, DateTime EndDateTime);

        /// <summary>
        /// Event that will indicates to the user if the end date and time has changed.
        /// </summary>
        public event NotifyEndDateTimeChanged__delegate eNotifyEndDateTimeChanged;

        /// <summary>
        /// Notifies the user function if the End date and time has changed.
        /// </summary>
        private void NotifyEndDateTimeChanged(Object Sender, DateTime EndDateTime)
        {
            // As with the start event, nothing happens when no handler is attached.
            if (eNotifyEndDateTimeChanged != null)
            {
                eNotifyEndDateTimeChanged(Sender, EndDateTime);
            }
        }
    }
}
