// Written from its callers (frmSnoozeSelect, frmMain's popups; the original control is not in the sources): the
// list of snooze periods of a popup message, with Snooze and Cancel. SnoozePeriod's order is the one
// frmMain.ConvertSnoozeValuesToTimeSpan reads (5, 15, 30 minutes, 1, 4, 8, 12 hours).
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

namespace FENROBEX.Client.Winform
{
    public class ucSnoozeSelect : ucBase
    {
        public enum SnoozePeriod
        {
            FiveMinutes,
            FifteenMinutes,
            ThirtyMinutes,
            OneHour,
            FourHours,
            EightHours,
            TwelveHours
        }

        public delegate void NotifySnoozeClicked__delegate(int messageID, SnoozePeriod period);
        public event NotifySnoozeClicked__delegate eSnoozeClicked;

        public delegate void NotifySnoozeCancelled__delegate();
        public event NotifySnoozeCancelled__delegate eSnoozeCancelled;

        private static readonly string[] PeriodTexts = { "5 minutes", "15 minutes", "30 minutes", "1 hour", "4 hours", "8 hours", "12 hours" };

        private ListBox lstPeriods;
        private SimpleButton cmdSnooze;
        private SimpleButton cmdCancel;

        public int MessageID { get; set; }

        public ucSnoozeSelect()
        {
            lstPeriods = new ListBox();
            lstPeriods.Dock = DockStyle.Fill;
            lstPeriods.Items.AddRange(PeriodTexts);
            lstPeriods.SelectedIndex = 0;
            lstPeriods.DoubleClick += (s, e) => Snooze();

            cmdSnooze = new SimpleButton();
            cmdSnooze.Dock = DockStyle.Bottom;
            cmdSnooze.Text = "Snooze";
            cmdSnooze.Click += (s, e) => Snooze();

            cmdCancel = new SimpleButton();
            cmdCancel.Dock = DockStyle.Bottom;
            cmdCancel.Text = "Cancel";
            cmdCancel.Click += (s, e) => { if (eSnoozeCancelled != null) eSnoozeCancelled(); };

            Controls.Add(lstPeriods);
            Controls.Add(cmdSnooze);
            Controls.Add(cmdCancel);
        }

        private void Snooze()
        {
            if (lstPeriods.SelectedIndex < 0) return;
            if (eSnoozeClicked != null)
                eSnoozeClicked(MessageID, (SnoozePeriod)lstPeriods.SelectedIndex);
        }
    }
}
