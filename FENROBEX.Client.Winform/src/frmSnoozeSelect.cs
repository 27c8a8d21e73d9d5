/*
 * A small snooze dialog that wraps ucSnoozeSelect. The control's snooze and cancel events set
 * flags, and a snooze pick is relayed through eSnoozeClicked before the form closes. Afterward,
 * IsCancelled tells the caller how the dialog ended: false after a snooze pick, and true after the
 * control's cancel, the X button or the owner closing. _UserClosedFormByClickingX starts true and
 * only the two control handlers clear it, so any other close counts as a cancel.
 */
using System;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform {
    public partial class frmSnoozeSelect : frmModalFormBase {

        public delegate void NotifySnoozeClicked__delegate(int messageID, ucSnoozeSelect.SnoozePeriod period);
        public event NotifySnoozeClicked__delegate eSnoozeClicked;
        private void NotifySnoozeClicked(int messageID, ucSnoozeSelect.SnoozePeriod period) {
            if (eSnoozeClicked != null) {
                eSnoozeClicked(messageID, period);
            }
        }

        public delegate void NotifySnoozeCancelled__delegate();
        public event NotifySnoozeCancelled__delegate eSnoozeCancelled;
        private void NotifySnoozeCancelled() {
            if (eSnoozeCancelled != null) {
                eSnoozeCancelled();
            }
        }

        private bool _IsCancelled;
        /// <summary>
        /// The message ID is kept on the inner control, which passes it back together with the
        /// chosen period.
        /// </summary>
        public int MessageID { get { return ucSnoozeSelect1.MessageID; } set { ucSnoozeSelect1.MessageID = value; } }
        public bool IsCancelled { get { return _IsCancelled; } }

        bool _UserClosedFormByClickingX;

        public frmSnoozeSelect() {
            InitializeComponent();

            Text = LanguageManager.Translate("Popup_Title_Snooze");
            _IsCancelled = false;
            ucSnoozeSelect1.eSnoozeClicked += new ucSnoozeSelect.NotifySnoozeClicked__delegate(ucSnoozeSelect1_eSnoozeClicked);
            ucSnoozeSelect1.eSnoozeCancelled += new ucSnoozeSelect.NotifySnoozeCancelled__delegate(ucSnoozeSelect1_eSnoozeCancelled);
            _UserClosedFormByClickingX = true;
        }

        /// <summary>
        /// Loads the control's translated texts when the form loads.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            ucSnoozeSelect1.LoadLanguage();
        }

        private void ucSnoozeSelect1_eSnoozeClicked(int messageID, ucSnoozeSelect.SnoozePeriod period) {
            _IsCancelled = false;
            // Cleared before Close so that FormClosing does not mark this close as a cancel;
            // subscribers are notified while the form is still open.
            _UserClosedFormByClickingX = false;
            NotifySnoozeClicked(messageID, period);
            Close();
        }

        private void ucSnoozeSelect1_eSnoozeCancelled() {
            _UserClosedFormByClickingX = false;
            _IsCancelled = true;
            Close();
        }

        private void frmSnoozeSelect_FormClosed(object sender, FormClosedEventArgs e) {
        }

        private void frmSnoozeSelect_FormClosing(object sender, FormClosingEventArgs e) {
            // A close forced by the owner form counts as a cancel whatever the flag holds.
            if (e.CloseReason == CloseReason.FormOwnerClosing) {
                _IsCancelled = true;
            }
            else {
                if (_UserClosedFormByClickingX) {
                    _IsCancelled = true;
                }
            }
        }
    }
}
