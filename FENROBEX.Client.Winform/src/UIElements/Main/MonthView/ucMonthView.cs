/*
 * Runs a fixed grid of 31 day buttons, laid out in rows of seven, that lets the user mark days of
 * a month. The constructor copies the designer fields chk_1…chk_31 into _MonthDays, so day n sits
 * at index n-1, and every bulk operation walks that array. Each button's Click and MouseHover
 * handler forwards a fixed 1-based day number to one shared routine; the click routine updates the
 * button image and raises eMonthViewMouseClicked unless the control is read-only. Callers load
 * state with SetMonthDays, read it back with GetSelectedDays or IsAnyDaySelected, and reset it
 * with ClearWeekDays. The ReadOnly flag also drives border styling in OnLoad and on hover, and
 * raises eNotifyReadOnly when it is turned on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FENROBEX.Client.Winform.UIElements.Main.WeekView;

namespace FENROBEX.Client.Winform.UIElements.Main.MonthView
{
    public partial class ucMonthView : UserControl
    {
        #region Partial Code
        /// <summary>
        /// The designer-created buttons only exist after InitializeComponent, so the array must be
        /// filled after that call; filling it first would store 31 nulls and make every
        /// array-walking method throw.
        /// </summary>
        public ucMonthView()
        {
            InitializeComponent();

            // Index i holds the button for day i+1 (index 0 is chk_1, index 30 is chk_31);
            // SetMonthDays, the indexer and GetSelectedDays all rely on this order.
            _MonthDays[0] = chk_1; _MonthDays[1] = chk_2; _MonthDays[2] = chk_3; _MonthDays[3] = chk_4; _MonthDays[4] = chk_5;
            _MonthDays[5] = chk_6; _MonthDays[6] = chk_7; _MonthDays[7] = chk_8; _MonthDays[8] = chk_9; _MonthDays[9] = chk_10;
            _MonthDays[10] = chk_11; _MonthDays[11] = chk_12; _MonthDays[12] = chk_13; _MonthDays[13] = chk_14; _MonthDays[14] = chk_15;
            _MonthDays[15] = chk_16; _MonthDays[16] = chk_17; _MonthDays[17] = chk_18; _MonthDays[18] = chk_19; _MonthDays[19] = chk_20;
            _MonthDays[20] = chk_21; _MonthDays[21] = chk_22; _MonthDays[22] = chk_23; _MonthDays[23] = chk_24; _MonthDays[24] = chk_25;
            _MonthDays[25] = chk_26; _MonthDays[26] = chk_27; _MonthDays[27] = chk_28; _MonthDays[28] = chk_29; _MonthDays[29] = chk_30;
            _MonthDays[30] = chk_31;
        }
        #endregion
        #region Events
        /// <summary>
        /// Signature of eMonthViewMouseClicked; o is this ucMonthView and e carries the day that
        /// was clicked.
        /// </summary>
        public delegate void MonthViewMouseClickedHandler(object o, MonthViewMouseClickedEvent e);
        /// <summary>
        /// Event data for a day click; SelectedDay is 1-based, so clicking chk_15 yields 15, not
        /// the array index 14.
        /// </summary>
        public class MonthViewMouseClickedEvent : EventArgs
        {
            private int _SelectedDay;

            public int SelectedDay
            {
                get { return _SelectedDay; }
            }

            public MonthViewMouseClickedEvent(int day)
            {
                _SelectedDay = day;
            }
        }

        /// <summary>
        /// Signature of eNotifyReadOnly; it receives the control itself and the new ReadOnly value.
        /// </summary>
        public delegate void NotifyReadOnlyHandler(ucMonthView Sender, bool NotifyReadOnly);
        #endregion
        #region Private Variables
        /// <summary>
        /// Checked by the click routine, the hover routine and OnLoad; while false, clicks update
        /// images and raise the click event.
        /// </summary>
        private bool _ReadOnly = false;

        /// <summary>
        /// Holds the 1-based day of the last accepted click; it stays 0 until the first click while
        /// not read-only, and only chkDay_Click writes it.
        /// </summary>
        private int _CurrentSelectedDay = 0;

        /// <summary>
        /// Fixed at 31 slots, one per possible day; every loop uses Length, so all slots must be
        /// filled by the constructor before any public method runs.
        /// </summary>
        private ucExtendedCheckBox[] _MonthDays = new ucExtendedCheckBox[31];
        #endregion
        #region Public Properties
        /// <summary>
        /// Switches the control between editable and display-only; clicks are ignored and borders
        /// blend into the background while it is true.
        /// </summary>
        [Category("Behavior"), Description("Defines whether or not the control is read only.")]
        public bool ReadOnly
        {
            get
            {
                return _ReadOnly;
            }
            set
            {
                // The field is stored before the notification so that handlers reading ReadOnly
                // during the event already see the new value.
                _ReadOnly = value;
                // Only a change to true raises eNotifyReadOnly; setting false updates the field
                // silently and leaves any border colours already changed as they are.
                if (_ReadOnly)
                {
                    NotifyReadOnlyChanged(_ReadOnly);
                }
            }
        }
        #endregion
        #region Public Indexer Property
        /// <summary>
        /// Zero-based access to the day buttons: this[0] is the button for day 1 and this[30] the
        /// one for day 31; any index outside 0..30 throws IndexOutOfRangeException.
        /// </summary>
        public ucExtendedCheckBox this[int index]
        {
            get
            {
                if (index >= 0 && index < _MonthDays.Length)
                {
                    return _MonthDays[index];
                }
                else
                    throw new IndexOutOfRangeException("MonthView exception");
            }
        }
        #endregion
        #region Loaded_Event
        /// <summary>
        /// Runs when the control first loads; only the ReadOnly value at that moment matters here,
        /// and a later switch to read-only is applied per button only when it is hovered.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (_ReadOnly)
            {
                for (int i = 0; i < _MonthDays.Length; i++)
                {
                    // Painting the flat border in the button's own back colour makes it disappear,
                    // so read-only days show no outline.
                    _MonthDays[i].FlatAppearance.BorderColor = _MonthDays[i].BackColor;
                }
            }
        }
        #endregion
        #region Public Functions
        /// <summary>
        /// Returns true as soon as any day reports Checked; with the standard CheckBox behaviour,
        /// the Indeterminate state set by ClearWeekDays also reads as Checked.
        /// </summary>
        public bool IsAnyDaySelected()
        {
            foreach (ucExtendedCheckBox ucExtendChkBox in _MonthDays)
            {
                if(ucExtendChkBox.Checked)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a comma-led string of the checked buttons' Text values and splits it; with days 3
        /// and 15 checked it grows to ",3,15", becomes "3,15" and returns {"3","15"}.
        /// </summary>
        public string[] GetSelectedDays()
        {
            string days = string.Empty;
            for (int i = 0; i < _MonthDays.Length; i++)
            {
                if (_MonthDays[i].Checked && i >= 0)
                {
                    // Text comes from the designer labels "1".."31", so the returned strings are
                    // day numbers in ascending order, not array indexes.
                    days += "," + _MonthDays[i].Text;
                }
            }
            // Callers must handle null here, because no checked day returns null rather than an
            // empty array.
            if (String.IsNullOrEmpty(days))
            {
                return null;
            }
            else
            {
                // Drops the leading comma that every append adds; without it Split would return an
                // empty first element.
                days = days.Remove(0, 1);
                return days.Split(',');
            }
        }

        /// <summary>
        /// Applies a per-day mask where character i stands for day i+1: '1' checks the day and
        /// shows the V_shape2 image, any other character unchecks it and shows NoEntrance; "101"
        /// followed by 28 zeros checks days 1 and 3.
        /// </summary>
        public void SetMonthDays(string days)
        {
            for (int i = 0; i < _MonthDays.Length; i++)
            {
                // The string must be at least 31 characters long, or indexing throws
                // IndexOutOfRangeException; a null string throws NullReferenceException, and
                // characters past the 31st are ignored.
                if (days[i] == '1')
                {
                    // State and image are set directly, so no Click handler runs and
                    // eMonthViewMouseClicked is not raised while loading a mask.
                    _MonthDays[i].CheckState = CheckState.Checked;
                    _MonthDays[i].Image = FENROBEX.Client.Winform.Properties.Resources.V_shape2;
                }
                else
                {
                    _MonthDays[i].CheckState = CheckState.Unchecked;
                    _MonthDays[i].Image = FENROBEX.Client.Winform.Properties.Resources.NoEntrance;
                }
            }
        }

        /// <summary>
        /// Puts every day into the third, neutral state with no image, distinct from both states
        /// SetMonthDays produces.
        /// </summary>
        public void ClearWeekDays()
        {
            for (int i = 0; i < _MonthDays.Length; i++)
            {
                _MonthDays[i].CheckState = CheckState.Indeterminate;
                _MonthDays[i].Image = null;
            }
        }
        #endregion
        #region Add Mouse click and mouse hower event here
        /// <summary>
        /// Shared handler behind all 31 Click handlers; Control is the clicked button and Day its
        /// 1-based number, and in read-only mode it changes nothing and raises nothing.
        /// </summary>
        private void chkDay_Click(ucExtendedCheckBox Control, int Day)
        {
            if (!_ReadOnly)
            {
                // The image follows the CheckState the button has when its Click handler runs:
                // Checked shows V_shape2, Unchecked or Indeterminate shows NoEntrance.
                if (Control.CheckState == CheckState.Checked)
                {
                    Control.Image = FENROBEX.Client.Winform.Properties.Resources.V_shape2;
                }
                else
                {
                    Control.Image = FENROBEX.Client.Winform.Properties.Resources.NoEntrance;
                }
                // The day is recorded before the event is raised so that handlers see the same
                // value as the event data.
                _CurrentSelectedDay = Day;
                OnMonthViewMouseClicked(new MonthViewMouseClickedEvent(_CurrentSelectedDay));
            }
        }
        /// <summary>
        /// Raises eMonthViewMouseClicked; it is protected virtual so a derived control can
        /// intercept clicks, and with no subscribers it does nothing.
        /// </summary>
        protected virtual void OnMonthViewMouseClicked(MonthViewMouseClickedEvent e)
        {
            if (eMonthViewMouseClicked != null)
            {
                eMonthViewMouseClicked(this, e);
            }
        }

        /// <summary>
        /// Shared handler behind all 31 MouseHover handlers; in read-only mode it reapplies the
        /// border blending from OnLoad to the hovered button, which also covers read-only set after
        /// load.
        /// </summary>
        private void chkDay_MouseHover(ucExtendedCheckBox Control, int Day)
        {
            if (_ReadOnly)
            {
                Control.FlatAppearance.BorderColor = Control.BackColor;
            }
        }
        #endregion
        /// <summary>
        /// Raised after each accepted click with the clicked day; not raised by SetMonthDays or
        /// ClearWeekDays.
        /// </summary>
        public event MonthViewMouseClickedHandler eMonthViewMouseClicked;

        /// <summary>
        /// Raised only from the ReadOnly setter and only when the new value is true.
        /// </summary>
        public event NotifyReadOnlyHandler eNotifyReadOnly;

        /// <summary>
        /// With no subscribers this does nothing.
        /// </summary>
        protected void NotifyReadOnlyChanged(bool NotifyReadOnly)
        {
            if (eNotifyReadOnly != null)
            {
                eNotifyReadOnly(this, NotifyReadOnly);
            }
        }
        #region Mouse Click Events
        /// <summary>
        /// Each Click handler is wired to its own button in the designer and passes that button's
        /// fixed day number; the sender is that button.
        /// </summary>
        private void chk_1_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 1);
        }

        private void chk_2_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 2);
        }

        private void chk_3_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 3);
        }

        private void chk_4_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 4);
        }

        private void chk_5_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 5);
        }

        private void chk_6_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 6);
        }

        private void chk_7_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 7);
        }

        private void chk_8_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 8);
        }

        private void chk_9_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 9);
        }

        private void chk_10_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 10);
        }

        private void chk_11_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 11);
        }

        private void chk_12_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 12);
        }

        private void chk_13_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 13);
        }

        private void chk_14_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 14);
        }

        private void chk_15_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 15);
        }

        private void chk_16_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 16);
        }

        private void chk_17_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 17);
        }

        private void chk_18_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 18);
        }

        private void chk_19_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 19);
        }

        private void chk_20_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 20);
        }

        private void chk_21_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 21);
        }

        private void chk_22_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 22);
        }

        private void chk_23_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 23);
        }

        private void chk_24_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 24);
        }

        private void chk_25_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 25);
        }

        private void chk_26_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 26);
        }

        private void chk_27_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 27);
        }

        private void chk_28_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 28);
        }

        private void chk_29_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 29);
        }

        private void chk_30_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 30);
        }

        private void chk_31_Click(object sender, EventArgs e)
        {
            chkDay_Click((sender as ucExtendedCheckBox), 31);
        }
        #endregion
        #region Mouse Hover Events
        /// <summary>
        /// Each MouseHover handler mirrors the Click handler for the same button, passing its fixed
        /// day number to chkDay_MouseHover.
        /// </summary>
        private void chk_1_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 1);
        }

        private void chk_2_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 2);
        }

        private void chk_3_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 3);
        }

        private void chk_4_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 4);
        }

        private void chk_5_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 5);
        }

        private void chk_6_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 6);
        }

        private void chk_7_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 7);
        }

        private void chk_8_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 8);
        }

        private void chk_9_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 9);
        }

        private void chk_10_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 10);
        }

        private void chk_11_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 11);
        }

        private void chk_12_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 12);
        }

        private void chk_13_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 13);
        }

        private void chk_14_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 14);
        }

        private void chk_15_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 15);
        }

        private void chk_16_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 16);
        }

        private void chk_17_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 17);
        }

        private void chk_18_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 18);
        }

        private void chk_19_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 19);
        }

        private void chk_20_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 20);
        }

        private void chk_21_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 21);
        }

        private void chk_22_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 22);
        }

        private void chk_23_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 23);
        }

        private void chk_24_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 24);
        }

        private void chk_25_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 25);
        }

        private void chk_26_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 26);
        }

        private void chk_27_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 27);
        }

        private void chk_28_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 28);
        }

        private void chk_29_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 29);
        }

        private void chk_30_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 30);
        }

        private void chk_31_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover((sender as ucExtendedCheckBox), 31);
        }
        #endregion
    }
}
