/*
 * Shows seven button-style check boxes, one per day, so the user can pick days of a week, and
 * turns that choice into day names or loads it from a string of seven flags. The constructor lays
 * out the buttons, then stores them in an array ordered by DayOfWeek, and every later member
 * reaches a button through that array. A click on a day sets the day's image from its check state,
 * records the day, then raises eWeekViewMouseClicked. Read-only mode skips all of that on click
 * and keeps the button borders hidden. ClearWeekDays runs at construction, so no day counts as
 * selected until SetWeekDays or a click sets one.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows.Forms;

using FENROBEX.Client.Winform.Properties;
using FENROBEX.Server.Common;

#endregion

namespace FENROBEX.Client.Winform.UIElements.Main.WeekView
{
    public class ucWeekView :
        UserControl
    {
        #region Data Members

        /// <summary>
        /// Indexed by the integer value of DayOfWeek, so Sunday is 0 and Saturday is 6. The
        /// constructor fills it in that order, and TranslateDay, GetClickedDay, SetWeekDays and the
        /// indexer all rely on it.
        /// </summary>
        private ucExtendedCheckBox[] _WeekDays = new ucExtendedCheckBox[7];
        /// <summary>
        /// These seven fields are assigned only in InitializeComponent, so the constructor must
        /// call it before copying them into _WeekDays, or the array would hold nulls.
        /// </summary>
        private ucExtendedCheckBox chkMon;
        private ucExtendedCheckBox chkTue;
        private ucExtendedCheckBox chkWed;
        private ucExtendedCheckBox chkThu;
        private ucExtendedCheckBox chkFri;
        private ucExtendedCheckBox chkSat;
        private ucExtendedCheckBox chkSun;
        /// <summary>
        /// Written only in chkDay_Click and only when not read-only, so a click in read-only mode
        /// leaves the previously recorded day in place.
        /// </summary>
        private DayOfWeek _CurrentSelectedDay;
        /// <summary>
        /// Read by the click, hover and load paths. It starts false, so a fresh control accepts
        /// clicks until ReadOnly is set.
        /// </summary>
        private bool _ReadOnly = false;

        #endregion

        #region Events & Delegates

        /// <summary>
        /// Carries the day whose button was clicked.
        /// </summary>
        public class WeekViewMouseClickedEvent :
            EventArgs
        {
            #region Public Read-Only Properties

            public DayOfWeek SelectedDay
            {
                get { return _SelectedDay; }
            }

            #endregion

            #region Data Members

            private DayOfWeek _SelectedDay;

            #endregion

            #region Construction

            public WeekViewMouseClickedEvent(DayOfWeek day)
            {
                _SelectedDay = day;
            }

            #endregion
        }

        /// <summary>
        /// The sender is always this control, and the flag is the ReadOnly value that was just
        /// stored.
        /// </summary>
        public delegate void NotifyReadOnlyHandler(ucWeekView Sender, bool NotifyReadOnly);

        public delegate void WeekViewMouseClickedHandler(object o, WeekViewMouseClickedEvent e);

        /// <summary>
        /// Called only from chkDay_Click, after _CurrentSelectedDay is updated. If no handler is
        /// attached, nothing happens.
        /// </summary>
        protected virtual void OnWeekViewMouseClicked(WeekViewMouseClickedEvent e)
        {
            if (eWeekViewMouseClicked != null)
                eWeekViewMouseClicked(this, e);
        }

        public event WeekViewMouseClickedHandler eWeekViewMouseClicked;

        public event NotifyReadOnlyHandler eNotifyReadOnly;

        /// <summary>
        /// Called only from the ReadOnly setter.
        /// </summary>
        protected void NotifyReadOnlyChanged(bool NotifyReadOnly)
        {
            if (eNotifyReadOnly != null)
                eNotifyReadOnly(this, NotifyReadOnly);
        }

        #endregion

        #region Designer Code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();

            this.chkMon = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chkSun = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chkSat = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chkFri = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chkThu = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chkWed = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.chkTue = new FENROBEX.Client.Winform.UIElements.Main.WeekView.ucExtendedCheckBox(this.components);
            this.SuspendLayout();
            //
            // chkMon
            //
            this.chkMon.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left));
            this.chkMon.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkMon.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chkMon.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkMon.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkMon.Location = new System.Drawing.Point(35, 0);
            this.chkMon.Name = "chkMon";
            this.chkMon.Size = new System.Drawing.Size(35, 20);
            this.chkMon.TabIndex = 1;
            this.chkMon.Tag = "Monday";
            this.chkMon.Text = "Mon";
            this.chkMon.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkMon.UseVisualStyleBackColor = false;
            this.chkMon.Click += new System.EventHandler(this.chkMon_Click);
            this.chkMon.MouseHover += new System.EventHandler(this.chkMon_MouseHover);
            //
            // chkSun
            //
            this.chkSun.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left));
            this.chkSun.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkSun.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chkSun.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkSun.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkSun.Location = new System.Drawing.Point(0, 0);
            this.chkSun.Name = "chkSun";
            this.chkSun.Size = new System.Drawing.Size(35, 20);
            this.chkSun.TabIndex = 0;
            this.chkSun.Tag = "Sunday";
            this.chkSun.Text = "Sun";
            this.chkSun.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkSun.UseMnemonic = false;
            this.chkSun.UseVisualStyleBackColor = false;
            this.chkSun.Click += new System.EventHandler(this.chkSun_Click);
            this.chkSun.MouseHover += new System.EventHandler(this.chkSun_MouseHover);
            //
            // chkSat
            //
            this.chkSat.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left));
            this.chkSat.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkSat.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chkSat.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.chkSat.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkSat.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkSat.Location = new System.Drawing.Point(210, 0);
            this.chkSat.Name = "chkSat";
            this.chkSat.Size = new System.Drawing.Size(35, 20);
            this.chkSat.TabIndex = 6;
            this.chkSat.Tag = "Saturday";
            this.chkSat.Text = "Sat";
            this.chkSat.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkSat.UseVisualStyleBackColor = false;
            this.chkSat.Click += new System.EventHandler(this.chkSat_Click);
            this.chkSat.MouseHover += new System.EventHandler(this.chkSat_MouseHover);
            //
            // chkFri
            //
            this.chkFri.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left));
            this.chkFri.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkFri.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chkFri.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkFri.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkFri.Location = new System.Drawing.Point(175, 0);
            this.chkFri.Name = "chkFri";
            this.chkFri.Size = new System.Drawing.Size(35, 20);
            this.chkFri.TabIndex = 5;
            this.chkFri.Tag = "Friday";
            this.chkFri.Text = "Fri";
            this.chkFri.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkFri.UseVisualStyleBackColor = false;
            this.chkFri.Click += new System.EventHandler(this.chkFri_Click);
            this.chkFri.MouseHover += new System.EventHandler(this.chkFri_MouseHover);
            //
            // chkThu
            //
            this.chkThu.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left));
            this.chkThu.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkThu.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chkThu.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkThu.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkThu.Location = new System.Drawing.Point(140, 0);
            this.chkThu.Name = "chkThu";
            this.chkThu.Size = new System.Drawing.Size(35, 20);
            this.chkThu.TabIndex = 4;
            this.chkThu.Tag = "Thursday";
            this.chkThu.Text = "Thu";
            this.chkThu.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkThu.UseVisualStyleBackColor = false;
            this.chkThu.Click += new System.EventHandler(this.chkThu_Click);
            this.chkThu.MouseHover += new System.EventHandler(this.chkThu_MouseHover);
            //
            // chkWed
            //
            this.chkWed.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left));
            this.chkWed.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkWed.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chkWed.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkWed.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkWed.Location = new System.Drawing.Point(105, 0);
            this.chkWed.Name = "chkWed";
            this.chkWed.Size = new System.Drawing.Size(35, 20);
            this.chkWed.TabIndex = 3;
            this.chkWed.Tag = "Wednesday";
            this.chkWed.Text = "Wed";
            this.chkWed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkWed.UseVisualStyleBackColor = false;
            this.chkWed.Click += new System.EventHandler(this.chkWed_Click);
            this.chkWed.MouseHover += new System.EventHandler(this.chkWed_MouseHover);
            //
            // chkTue
            //
            this.chkTue.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left));
            this.chkTue.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkTue.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chkTue.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkTue.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkTue.Location = new System.Drawing.Point(70, 0);
            this.chkTue.Name = "chkTue";
            this.chkTue.Size = new System.Drawing.Size(35, 20);
            this.chkTue.TabIndex = 2;
            this.chkTue.Tag = "Tuesday";
            this.chkTue.Text = "Tue";
            this.chkTue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkTue.UseVisualStyleBackColor = false;
            this.chkTue.Click += new System.EventHandler(this.chkTue_Click);
            this.chkTue.MouseHover += new System.EventHandler(this.chkTue_MouseHover);
            //
            // ucWeekView
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.chkMon);
            this.Controls.Add(this.chkSun);
            this.Controls.Add(this.chkSat);
            this.Controls.Add(this.chkFri);
            this.Controls.Add(this.chkThu);
            this.Controls.Add(this.chkWed);
            this.Controls.Add(this.chkTue);
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DoubleBuffered = true;
            this.Name = "ucWeekView";
            this.Size = new System.Drawing.Size(247, 22);
            this.ResumeLayout(false);
        }

        #endregion

        #endregion

        #region Construction

        /// <summary>
        /// InitializeComponent has to run first because it creates the buttons that the next lines
        /// place into the array.
        /// </summary>
        public ucWeekView()
        {
            // Required for Windows.Forms Class Composition Designer support
            InitializeComponent();

            // Initialize the week collection
            _WeekDays[0] = chkSun;
            // This order must match DayOfWeek; moving a line would attach translations, clicks and
            // loaded values to the wrong button.
            _WeekDays[1] = chkMon;
            _WeekDays[2] = chkTue;
            _WeekDays[3] = chkWed;
            _WeekDays[4] = chkThu;
            _WeekDays[5] = chkFri;
            _WeekDays[6] = chkSat;
            // Runs last because it walks every slot of _WeekDays, and an unfilled slot would throw
            // a NullReferenceException here.
            ClearWeekDays();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// These attributes place the property in the designer's property grid under Behavior.
        /// </summary>
        [Category("Behavior"), Description("Defines whether or not the control is read only.")]
        public bool ReadOnly
        {
            get { return _ReadOnly; }
            // The notification is raised only when the value is set to true. Setting it to false
            // raises nothing.
            set
            {
                // The field is stored before the notification, so a handler that reads ReadOnly
                // sees the new value.
                _ReadOnly = value;
                if (_ReadOnly)
                    NotifyReadOnlyChanged(_ReadOnly);
            }
        }
        /// <summary>
        /// Index 0 is Sunday and 6 is Saturday, following DayOfWeek. Any other index throws.
        /// </summary>
        public ucExtendedCheckBox this[int index]
        {
            get
            {
                // The valid range is 0 to 6. For example, 7 or -1 falls through to the throw.
                if (index >= 0 && index < _WeekDays.Length)
                    return _WeekDays[index];
                throw new IndexOutOfRangeException("WeekView exception");
            }
        }
        #endregion

        #region Overridden Windows Functionality

        /// <summary>
        /// The borders take the button back color so that read-only buttons show no frame. This
        /// runs only at load, so setting ReadOnly later leaves the borders until the next hover.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Reads the field set through ReadOnly before the control loads. A value set after
            // load takes effect here only if the control loads again.
            if (_ReadOnly)
            {
                for (int x = 0; x < _WeekDays.Length; x++)
                    _WeekDays[x].FlatAppearance.BorderColor = _WeekDays[x].BackColor;
            }
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Replaces the short button captions from the designer with the translated names. Tags
        /// keep their English day names, so GetSelectedDays is unaffected.
        /// </summary>
        public void TranslateWeek()
        {
            // Nothing in this control calls TranslateWeek, so the owner has to call it after
            // construction for the captions to change. Each key goes through LanguagePack, and the
            // result replaces only the Text of the matching button.
            TranslateDay(DayOfWeek.Sunday, LanguagePack.Instance.Translate("NodeFileFetcher_Config_DownloadSchedule_Sunday"));
            TranslateDay(DayOfWeek.Monday, LanguagePack.Instance.Translate("NodeFileFetcher_Config_DownloadSchedule_Monday"));
            TranslateDay(DayOfWeek.Tuesday, LanguagePack.Instance.Translate("NodeFileFetcher_Config_DownloadSchedule_Tuesday"));
            TranslateDay(DayOfWeek.Wednesday, LanguagePack.Instance.Translate("NodeFileFetcher_Config_DownloadSchedule_Wednesday"));
            TranslateDay(DayOfWeek.Thursday, LanguagePack.Instance.Translate("NodeFileFetcher_Config_DownloadSchedule_Thursday"));
            TranslateDay(DayOfWeek.Friday, LanguagePack.Instance.Translate("NodeFileFetcher_Config_DownloadSchedule_Friday"));
            TranslateDay(DayOfWeek.Saturday, LanguagePack.Instance.Translate("NodeFileFetcher_Config_DownloadSchedule_Saturday"));
        }
        /// <summary>
        /// Only Checked counts. Indeterminate boxes, as left by ClearWeekDays, and Unchecked boxes
        /// are both treated as not selected.
        /// </summary>
        public bool IsAnyDaySelected()
        {
            foreach (ucExtendedCheckBox box in _WeekDays)
            {
                if (box.Checked)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the Tag names of the checked days in Sunday-to-Saturday order, or null rather
        /// than an empty array when none is checked. For example, with Monday and Wednesday
        /// checked, the string is built as ",Monday,Wednesday", and removing the first character
        /// gives {"Monday", "Wednesday"}.
        /// </summary>
        public string[] GetSelectedDays()
        {
            // Names are appended with a leading comma each time, so the string always starts with
            // one extra comma once any day is found.
            string Days = string.Empty;
            for (int x = 0; x < _WeekDays.Length; x++)
            {
                if (_WeekDays[x].Checked && x >= 0)
                    Days = Days + "," + _WeekDays[x].Tag.ToString();
            }
            if (string.IsNullOrEmpty(Days))
                return null;
            // Drops that leading comma. Without this step, Split would return an empty first
            // element.
            Days = Days.Remove(0, 1);
            return Days.Split(',');

        }
        /// <summary>
        /// Reads one character per day, Sunday first, and needs at least seven characters. '1'
        /// checks the day and any other character unchecks it. For example, "0101000" checks Monday
        /// and Wednesday. A shorter string throws IndexOutOfRangeException, and a null string
        /// throws NullReferenceException.
        /// </summary>
        public void SetWeekDays(string days)
        {
            for (int x = 0; x < _WeekDays.Length; x++)
            {
                // Index x here means the same day as _WeekDays[x]. For example, days[0] is Sunday
                // and days[6] is Saturday.
                if (days[x] == '1')
                {
                    _WeekDays[x].CheckState = CheckState.Checked;
                    // These are the same images chkDay_Click assigns, so a loaded day looks the
                    // same as one the user just set by clicking.
                    _WeekDays[x].Image = Resources.V_shape2;
                }
                else
                {
                    _WeekDays[x].CheckState = CheckState.Unchecked;
                    _WeekDays[x].Image = Resources.NoEntrance;
                }
            }
        }
        /// <summary>
        /// Indeterminate with no image marks a day as not loaded yet. IsAnyDaySelected and
        /// GetSelectedDays count only Checked, so a cleared week reports no days.
        /// </summary>
        public void ClearWeekDays()
        {
            for (int x = 0; x < _WeekDays.Length; x++)
            {
                _WeekDays[x].CheckState = CheckState.Indeterminate;
                _WeekDays[x].Image = null;
            }
        }
        /// <summary>
        /// Before any click, _CurrentSelectedDay holds its default of Sunday, so this returns the
        /// Sunday button.
        /// </summary>
        public ucExtendedCheckBox GetClickedDay()
        {
            // The DayOfWeek cast gives 0 to 6, which lines up with the array slots.
            return _WeekDays[(int)_CurrentSelectedDay];
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Indexes by the enum's integer value, so Day selects the button in the same slot the
        /// constructor filled for it.
        /// </summary>
        private void TranslateDay(DayOfWeek Day, string Translation)
        {
            _WeekDays[(int)Day].Text = Translation;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Each per-day handler only adds its fixed DayOfWeek. The sender is cast back to the
        /// button that raised the event.
        /// </summary>
        private void chkSun_Click(object sender, EventArgs e)
        {
            chkDay_Click(sender as ucExtendedCheckBox, DayOfWeek.Sunday);
        }

        private void chkMon_Click(object sender, EventArgs e)
        {
            chkDay_Click(sender as ucExtendedCheckBox, DayOfWeek.Monday);
        }

        private void chkTue_Click(object sender, EventArgs e)
        {
            chkDay_Click(sender as ucExtendedCheckBox, DayOfWeek.Tuesday);
        }

        private void chkWed_Click(object sender, EventArgs e)
        {
            chkDay_Click(sender as ucExtendedCheckBox, DayOfWeek.Wednesday);
        }

        private void chkThu_Click(object sender, EventArgs e)
        {
            chkDay_Click(sender as ucExtendedCheckBox, DayOfWeek.Thursday);
        }

        private void chkFri_Click(object sender, EventArgs e)
        {
            chkDay_Click(sender as ucExtendedCheckBox, DayOfWeek.Friday);
        }

        private void chkSat_Click(object sender, EventArgs e)
        {
            chkDay_Click(sender as ucExtendedCheckBox, DayOfWeek.Saturday);
        }

        /// <summary>
        /// In read-only mode a click changes neither the image nor raises the event. The image
        /// follows the CheckState the box holds when Click is raised.
        /// </summary>
        private void chkDay_Click(ucExtendedCheckBox Control, DayOfWeek Day)
        {
            if (!_ReadOnly)
            {
                // Any state other than Checked takes the else branch. That includes Unchecked and
                // Indeterminate, so both get the NoEntrance image.
                if (Control.CheckState == CheckState.Checked)
                {
                    Control.Image = Resources.V_shape2;
                }
                else
                {
                    Control.Image = Resources.NoEntrance;
                }
                // Set before the event is raised so that handlers can call GetClickedDay.
                _CurrentSelectedDay = Day;
                // Handlers receive the day both in the event argument and through GetClickedDay,
                // and the two agree.
                OnWeekViewMouseClicked(new WeekViewMouseClickedEvent(_CurrentSelectedDay));
            }
        }

        /// <summary>
        /// The hover handlers follow the same pattern as the click handlers, passing a fixed day to
        /// one shared method.
        /// </summary>
        private void chkSun_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover(sender as ucExtendedCheckBox, DayOfWeek.Sunday);
        }

        private void chkMon_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover(sender as ucExtendedCheckBox, DayOfWeek.Monday);
        }

        private void chkTue_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover(sender as ucExtendedCheckBox, DayOfWeek.Tuesday);
        }

        private void chkWed_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover(sender as ucExtendedCheckBox, DayOfWeek.Wednesday);
        }

        private void chkThu_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover(sender as ucExtendedCheckBox, DayOfWeek.Thursday);
        }

        private void chkFri_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover(sender as ucExtendedCheckBox, DayOfWeek.Friday);
        }

        private void chkSat_MouseHover(object sender, EventArgs e)
        {
            chkDay_MouseHover(sender as ucExtendedCheckBox, DayOfWeek.Saturday);
        }

        /// <summary>
        /// Reapplies the hidden border on hover for read-only buttons.
        /// </summary>
        private void chkDay_MouseHover(ucExtendedCheckBox Control, DayOfWeek Day)
        {
            // When the control is not read-only, hovering leaves the border as it is.
            if (_ReadOnly)
            {
                Control.FlatAppearance.BorderColor = Control.BackColor;
            }
        }

        #endregion

        /// <summary>
        /// Routes to the same shared click logic as chkSun_Click, with Sunday as the day.
        /// </summary>
        private void chkSun_MouseClick(object sender, MouseEventArgs e)
        {
            chkDay_Click(sender as ucExtendedCheckBox, DayOfWeek.Sunday);
        }

    }
}
