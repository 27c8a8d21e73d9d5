/*
 * Monthly recurrence editor: a user control that pairs the time editor from its base class with a
 * month-day grid. It converts between an array of day numbers and a string of '0'/'1' flags that
 * the grid reads, and reports back the chosen time and days. Callers load state with SetValues,
 * check it with ValidateData, then read it with GetValues or GetSelectedMonthDays. Each time edit
 * is forwarded to the base notification as a Monthly "start" change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using FENROBEX.Client.Winform.UIElements.Main.MonthView;
/*
DESCRIPTION: User that contains the parameters of the job to be run on a monthly bases
*/
namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    public class ucRecurrenceMonthly : FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.ucRecurrenceTimeBase
    {
        /// <summary>
        /// Length of the flag string built by SetValues, one flag per day 1 to 31.
        /// </summary>
        private const int DAYS_IN_MONTH = 31;

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.PanelControl pnlRecurrenceMonthly;
        private FENROBEX.Client.Winform.UIElements.Main.MonthView.ucMonthView ucMonthView1;

        public ucRecurrenceMonthly()
        {
            InitializeComponent();
            // Initial grid state with every day flag cleared.
            string daysTaxas = "0000000000000000000000000000000";
            this.ucMonthView1.SetMonthDays(daysTaxas);
        }

        /// <summary>
        /// hides the start date editor
        /// </summary>
        /// <param name="e">event arguments</param>
        protected override void OnLoad(EventArgs e)
        {
            // Only the time editor and day grid are shown for this recurrence; the date editor is
            // hidden.
            this.deStartDate.Visible = false;
        }
        /// <summary>
        /// language UI event
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
        }
        /// <summary>
        /// set the values for this control
        /// </summary>
        /// <param name="parameters"></param>
        public override void SetValues(params object[] parameters)
        {
            // parameters[0] must be a boxed long of ticks and parameters[1] an int[] of 1-based
            // day numbers; any other type throws InvalidCastException.
            DateTime startTime = new DateTime((long)parameters[0]);
            this.teStartTime.EditValue = startTime.ToShortTimeString();

            List<int> days = ((int[])parameters[1]).ToList();

            string daysTaxas = string.Empty;
            // Index i holds the flag for day i+1. For example, days {1, 15} give '1' at indexes 0
            // and 14 and '0' everywhere else. Day numbers outside 1 to 31 are ignored.
            for (int i = 0; i < DAYS_IN_MONTH; i++)
            {
                if (days.Contains(i + 1))
                {
                    daysTaxas += "1";
                }
                else
                {
                    daysTaxas += "0";
                }
            }
            this.ucMonthView1.SetMonthDays(daysTaxas);
        }
        
        /// <summary>
        /// validate data for monthly control
        /// </summary>
        /// <returns><c>true</c> if data has been validated</returns>
        public override bool ValidateData()
        {
            bool validate = true;

            // Valid only when a time is set and at least one day is selected.
            if (this.teStartTime.EditValue == null)
            {
                validate = false;
            }
            else if (!this.ucMonthView1.IsAnyDaySelected())
            {
                validate = false;
            }

            return validate;
        }

        /// <summary>
        /// get days from month view control
        /// </summary>
        /// <returns>int[] containing values of the selected month days</returns>
        public int[] GetSelectedMonthDays()
        {
            List<int> selectedDays = new List<int>();

            string[] days = this.ucMonthView1.GetSelectedDays();

            // A null from the grid is passed on as null, not as an empty array.
            if (days == null)
            {
                return null;
            }

            for (int i = 0; i < days.Length; i++)
            {
                // Throws FormatException if the grid returns a non-numeric entry.
                selectedDays.Add(int.Parse(days[i]));
            }

            return selectedDays.ToArray();
        }

        /// <summary>
        /// returns the ocurrence values in a Dictionary
        /// </summary>
        /// <returns>Dictionary containing the values of the monthly ocurrence</returns>
        public override Dictionary<string, object> GetValues()
        {
            Dictionary<string, object> ocurrenceValues = new Dictionary<string, object>();

            // Time is stored as ticks, the same form SetValues reads from parameters[0].
            ocurrenceValues.Add("time", this.teStartTime.Time.Ticks);
            // The "week" key holds the grid's raw string array, not the int[] that
            // GetSelectedMonthDays builds.
            ocurrenceValues.Add("week", this.ucMonthView1.GetSelectedDays());

            return ocurrenceValues;
        }

        /// <summary>
        /// start date value changed event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void teStart_EditValueChanged(object sender, EventArgs e)
        {
            // Runs on each edit of the time editor and passes its current time as ticks.
            this.NotifyValueChanged(OccurrenceType.Monthly, "start", this.teStartTime.Time.Ticks);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The component container is released only on an explicit dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlRecurrenceMonthly = new DevExpress.XtraEditors.PanelControl();
            this.ucMonthView1 = new FENROBEX.Client.Winform.UIElements.Main.MonthView.ucMonthView();
            ((System.ComponentModel.ISupportInitialize)(this.deStartDate.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deStartDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teStartTime.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlRecurrenceFill)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlRecurrenceMonthly)).BeginInit();
            this.pnlRecurrenceMonthly.SuspendLayout();
            this.SuspendLayout();
            // 
            // deStartDate
            // 
            this.deStartDate.EditValue = null;
            this.deStartDate.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deStartDate.Properties.Appearance.Options.UseFont = true;
            this.deStartDate.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(),
            new DevExpress.XtraEditors.Controls.EditorButton(),
            new DevExpress.XtraEditors.Controls.EditorButton(),
            new DevExpress.XtraEditors.Controls.EditorButton(),
            new DevExpress.XtraEditors.Controls.EditorButton(),
            new DevExpress.XtraEditors.Controls.EditorButton(),
            new DevExpress.XtraEditors.Controls.EditorButton(),
            new DevExpress.XtraEditors.Controls.EditorButton()});
            // 
            // teStartTime
            // 
            this.teStartTime.EditValue = new System.DateTime(2009, 1, 29, 0, 0, 0, 0);
            this.teStartTime.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.teStartTime.Properties.Appearance.Options.UseFont = true;
            this.teStartTime.Properties.Mask.EditMask = "t";
            this.teStartTime.EditValueChanged += new System.EventHandler(this.teStart_EditValueChanged);
            // 
            // lblTitle
            // 
            this.lblTitle.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Appearance.Options.UseFont = true;
            this.lblTitle.Size = new System.Drawing.Size(25, 13);
            // 
            // pnlRecurrenceFill
            // 
            this.pnlRecurrenceFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlRecurrenceFill.Appearance.Options.UseBackColor = true;
            this.pnlRecurrenceFill.Location = new System.Drawing.Point(0, 40);
            this.pnlRecurrenceFill.Size = new System.Drawing.Size(250, 122);
            // 
            // pnlRecurrenceMonthly
            // 
            this.pnlRecurrenceMonthly.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlRecurrenceMonthly.Appearance.Options.UseBackColor = true;
            this.pnlRecurrenceMonthly.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlRecurrenceMonthly.Controls.Add(this.ucMonthView1);
            this.pnlRecurrenceMonthly.Location = new System.Drawing.Point(3, 43);
            this.pnlRecurrenceMonthly.Name = "pnlRecurrenceMonthly";
            this.pnlRecurrenceMonthly.Size = new System.Drawing.Size(244, 116);
            this.pnlRecurrenceMonthly.TabIndex = 2;
            // 
            // ucMonthView1
            // 
            this.ucMonthView1.Location = new System.Drawing.Point(22, 3);
            this.ucMonthView1.MaximumSize = new System.Drawing.Size(197, 111);
            this.ucMonthView1.MinimumSize = new System.Drawing.Size(197, 111);
            this.ucMonthView1.Name = "ucMonthView1";
            this.ucMonthView1.ReadOnly = false;
            this.ucMonthView1.Size = new System.Drawing.Size(197, 111);
            this.ucMonthView1.TabIndex = 0;
            // 
            // ucRecurrenceMonthly
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlRecurrenceMonthly);
            this.Name = "ucRecurrenceMonthly";
            this.Size = new System.Drawing.Size(250, 162);
            this.Controls.SetChildIndex(this.lblTitle, 0);
            this.Controls.SetChildIndex(this.teStartTime, 0);
            this.Controls.SetChildIndex(this.deStartDate, 0);
            this.Controls.SetChildIndex(this.pnlRecurrenceFill, 0);
            this.Controls.SetChildIndex(this.pnlRecurrenceMonthly, 0);
            ((System.ComponentModel.ISupportInitialize)(this.deStartDate.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deStartDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teStartTime.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlRecurrenceFill)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlRecurrenceMonthly)).EndInit();
            this.pnlRecurrenceMonthly.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
