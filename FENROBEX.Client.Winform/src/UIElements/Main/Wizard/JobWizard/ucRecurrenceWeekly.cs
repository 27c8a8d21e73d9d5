/*
 * Edits a weekly job recurrence: a start time plus seven day toggle buttons inside a week view,
 * Sunday at the left through Saturday at the right. SetValues takes a tick count and a DayOfWeek
 * array, and turns the days into a seven-character 0/1 string for the week view. GetValues returns
 * the time ticks and the week view's selected day names. GetSelectedDays maps those names back to
 * DayOfWeek values. Each change to the time is reported through the base class.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using FENROBEX.Client.Winform.UIElements.Main.WeekView;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    public class ucRecurrenceWeekly : ucRecurrenceTimeBase
    {
		private IContainer components;

		private ucWeekView ucWeekView1;

		private ucExtendedCheckBox chkMon;

		private ucExtendedCheckBox chkSun;

		private ucExtendedCheckBox chkSat;

		private ucExtendedCheckBox chkFri;
         
        private ucExtendedCheckBox chkThu;

		private ucExtendedCheckBox chkWed;

		private ucExtendedCheckBox chkTue;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			components = new Container();
			ucWeekView1 = new ucWeekView();
			chkMon = new ucExtendedCheckBox(components);
			chkSun = new ucExtendedCheckBox(components);
			chkSat = new ucExtendedCheckBox(components);
			chkFri = new ucExtendedCheckBox(components);
			chkThu = new ucExtendedCheckBox(components);
			chkWed = new ucExtendedCheckBox(components);
			chkTue = new ucExtendedCheckBox(components);
			((System.ComponentModel.ISupportInitialize)(deStartDate.Properties.VistaTimeProperties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(deStartDate.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(teStartTime.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(pnlRecurrenceFill)).BeginInit();
			pnlRecurrenceFill.SuspendLayout();
			ucWeekView1.SuspendLayout();
			SuspendLayout();
			deStartDate.EditValue = null;
			DevExpress.XtraEditors.Repository.RepositoryItemDateEdit deStartDateProperties = this.deStartDate.Properties;
			deStartDateProperties.Appearance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			deStartDateProperties.Appearance.Options.UseFont = true;
			deStartDateProperties.VistaTimeProperties.Buttons.AddRange(new EditorButton[] {
				new EditorButton(),
				new EditorButton(),
				new EditorButton(),
				new EditorButton(),
				new EditorButton(),
				new EditorButton(),
				new EditorButton()});
			teStartTime.EditValue = new System.DateTime(2009, 1, 29, 0, 0, 0, 0);
			DevExpress.XtraEditors.Repository.RepositoryItemTextEdit teStartTimeProperties = this.teStartTime.Properties;
			teStartTimeProperties.Appearance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			teStartTimeProperties.Appearance.Options.UseFont = true;
			teStartTimeProperties.Mask.EditMask = "t";
			teStartTime.EditValueChanged += new EventHandler(teStart_EditValueChanged);
			lblTitle.Appearance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			lblTitle.Appearance.Options.UseFont = true;
			lblTitle.Size = new Size(25, 13);
			pnlRecurrenceFill.Appearance.BackColor = Color.Transparent;
			pnlRecurrenceFill.Appearance.Options.UseBackColor = true;
			pnlRecurrenceFill.Controls.Add(ucWeekView1);
			ucWeekView1.BackColor = SystemColors.ControlLight;
			ucWeekView1.BorderStyle = BorderStyle.FixedSingle;
			ucWeekView1.Controls.Add(chkMon);
			ucWeekView1.Controls.Add(chkSun);
			ucWeekView1.Controls.Add(chkSat);
			ucWeekView1.Controls.Add(chkFri);
			ucWeekView1.Controls.Add(chkThu);
			ucWeekView1.Controls.Add(chkWed);
			ucWeekView1.Controls.Add(chkTue);
			ucWeekView1.Cursor = Cursors.Hand;
			ucWeekView1.Location = new Point(4, 10);
			ucWeekView1.Name = "ucWeekView1";
			ucWeekView1.ReadOnly = false;
			ucWeekView1.Size = new Size(247, 22);
			ucWeekView1.TabIndex = 0;
			chkMon.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
			chkMon.Appearance = System.Windows.Forms.Appearance.Button;
			chkMon.BackColor = SystemColors.ControlLight;
			chkMon.FlatStyle = FlatStyle.Flat;
			chkMon.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			chkMon.Location = new Point(35, 0);
			chkMon.Name = "chkMon";
			chkMon.Size = new Size(35, 20);
			chkMon.TabIndex = 1;
			chkMon.Tag = "Monday";
			chkMon.Text = "Mon";
			chkMon.TextAlign = ContentAlignment.MiddleCenter;
			chkMon.UseVisualStyleBackColor = false;
			chkSun.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
			chkSun.Appearance = System.Windows.Forms.Appearance.Button;
			chkSun.BackColor = SystemColors.ControlLight;
			chkSun.FlatStyle = FlatStyle.Flat;
			chkSun.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			chkSun.Location = new Point(0, 0);
			chkSun.Name = "chkSun";
			chkSun.Size = new Size(35, 20);
			chkSun.TabIndex = 0;
			chkSun.Tag = "Sunday";
			chkSun.Text = "Sun";
			chkSun.TextAlign = ContentAlignment.MiddleCenter;
			chkSun.UseMnemonic = false;
			chkSun.UseVisualStyleBackColor = false;
			chkSat.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
			chkSat.Appearance = System.Windows.Forms.Appearance.Button;
			chkSat.BackColor = SystemColors.ControlLight;
			chkSat.FlatAppearance.CheckedBackColor = Color.White;
			chkSat.FlatStyle = FlatStyle.Flat;
			chkSat.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			chkSat.Location = new Point(210, 0);
			chkSat.Name = "chkSat";
			chkSat.Size = new Size(35, 20);
			chkSat.TabIndex = 6;
			chkSat.Tag = "Saturday";
			chkSat.Text = "Sat";
			chkSat.TextAlign = ContentAlignment.MiddleCenter;
			chkSat.UseVisualStyleBackColor = false;
			chkFri.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
			chkFri.Appearance = System.Windows.Forms.Appearance.Button;
			chkFri.BackColor = SystemColors.ControlLight;
			chkFri.FlatStyle = FlatStyle.Flat;
			chkFri.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			chkFri.Location = new Point(175, 0);
			chkFri.Name = "chkFri";
			chkFri.Size = new Size(35, 20);
			chkFri.TabIndex = 5;
			chkFri.Tag = "Friday";
			chkFri.Text = "Fri";
			chkFri.TextAlign = ContentAlignment.MiddleCenter;
			chkFri.UseVisualStyleBackColor = false;
			chkThu.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
			chkThu.Appearance = System.Windows.Forms.Appearance.Button;
			chkThu.BackColor = SystemColors.ControlLight;
			chkThu.FlatStyle = FlatStyle.Flat;
			chkThu.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			chkThu.Location = new Point(140, 0);
			chkThu.Name = "chkThu";
			chkThu.Size = new Size(35, 20);
			chkThu.TabIndex = 4;
			chkThu.Tag = "Thursday";
			chkThu.Text = "Thu";
			chkThu.TextAlign = ContentAlignment.MiddleCenter;
			chkThu.UseVisualStyleBackColor = false;
			chkWed.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
			chkWed.Appearance = System.Windows.Forms.Appearance.Button;
			chkWed.BackColor = SystemColors.ControlLight;
			chkWed.FlatStyle = FlatStyle.Flat;
			chkWed.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			chkWed.Location = new Point(105, 0);
			chkWed.Name = "chkWed";
			chkWed.Size = new Size(35, 20);
			chkWed.TabIndex = 3;
			chkWed.Tag = "Wednesday";
			chkWed.Text = "Wed";
			chkWed.TextAlign = ContentAlignment.MiddleCenter;
			chkWed.UseVisualStyleBackColor = false;
			chkTue.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
			chkTue.Appearance = System.Windows.Forms.Appearance.Button;
			chkTue.BackColor = SystemColors.ControlLight;
			chkTue.FlatStyle = FlatStyle.Flat;
			chkTue.Font = new Font("Microsoft Sans Serif", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			chkTue.Location = new Point(70, 0);
			chkTue.Name = "chkTue";
			chkTue.Size = new Size(35, 20);
			chkTue.TabIndex = 2;
			chkTue.Tag = "Tuesday";
			chkTue.Text = "Tue";
			chkTue.TextAlign = ContentAlignment.MiddleCenter;
			chkTue.UseVisualStyleBackColor = false;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Name = "ucRecurrenceWeekly";
			((System.ComponentModel.ISupportInitialize)(deStartDate.Properties.VistaTimeProperties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(deStartDate.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(teStartTime.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(pnlRecurrenceFill)).EndInit();
			pnlRecurrenceFill.ResumeLayout(false);
			ucWeekView1.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
		public ucRecurrenceWeekly()
		{
            InitializeComponent();			
        }

		protected override void OnLoad(EventArgs e)
		{
			deStartDate.Visible = false;
			// Seven characters, Sunday first, each 0 or 1; all zeros clears every day, so days set
			// before the control loads are reset here.
			string personSelectedWeekDays = "0000000";
			ucWeekView1.SetWeekDays(personSelectedWeekDays);
		}


		protected override void OnUILoadLanguage()
		{
			base.OnUILoadLanguage();
		}

		public override void SetValues(params object[] parameters)
		{
			// parameters[0] must be a boxed long and parameters[1] a DayOfWeek array, or these
			// casts throw.
			teStartTime.EditValue = new DateTime((long)parameters[0]);
			List<DayOfWeek> WeeklyOccurrenceByDay = ((DayOfWeek[])parameters[1]).ToList();
			// Slots follow DayOfWeek order, Sunday at 0 to Saturday at 6; Monday and Friday give
			// "0100010", and repeated days fill the same slot.
			int[] selectedWeekDays = new int[7];
            if (WeeklyOccurrenceByDay.Contains(DayOfWeek.Sunday)) 
			{ 
				selectedWeekDays[0] = 1; 
			}
			if (WeeklyOccurrenceByDay.Contains(DayOfWeek.Monday))
			{
				selectedWeekDays[1] = 1;
			}
			if (WeeklyOccurrenceByDay.Contains(DayOfWeek.Tuesday))
			{
				selectedWeekDays[2] = 1;
			}
			if (WeeklyOccurrenceByDay.Contains(DayOfWeek.Wednesday))
			{
				selectedWeekDays[3] = 1;
			}
			if (WeeklyOccurrenceByDay.Contains(DayOfWeek.Thursday))
			{
				selectedWeekDays[4] = 1;
			}
			if (WeeklyOccurrenceByDay.Contains(DayOfWeek.Friday))
			{
				selectedWeekDays[5] = 1;
			}
			if (WeeklyOccurrenceByDay.Contains(DayOfWeek.Saturday))
			{
				selectedWeekDays[6] = 1;
			}
			string personSelectedWeekDays = string.Empty;
            for (int i = 0; i < selectedWeekDays.Length; i++)
            {
                personSelectedWeekDays += selectedWeekDays[i].ToString();
            }
			ucWeekView1.SetWeekDays(personSelectedWeekDays);

		}

		/// <summary>
		/// Passes only when a time is set and at least one day is selected.
		/// </summary>
		public override bool ValidateData()
		{
			bool result = true;
			if (teStartTime.EditValue == null) 
			{
				result = false;
			}
			else if(!ucWeekView1.IsAnyDaySelected()){
				result=false;
			}
			
			return result;
		}


		public override Dictionary<string, object> GetValues()
		{
			Dictionary<string,object> dictDate=new Dictionary<string,object>();
			dictDate.Add("time",teStartTime.Time.Ticks);
			// Holds the week view's day strings, not DayOfWeek values; GetSelectedDays does that
			// conversion.
			dictDate.Add("week", ucWeekView1.GetSelectedDays());
			
			return dictDate;
		}

		public DayOfWeek[] GetSelectedDays()
		{
			List<DayOfWeek> ret = new List<DayOfWeek>();
			string[] selectedDays = ucWeekView1.GetSelectedDays();
			// A null from the week view is passed on as null, not as an empty array.
			if (selectedDays == null)
			{
				return null;
			}
			foreach(string day in selectedDays)
			{
				switch(day)
				{
					case "Sunday": ret.Add(DayOfWeek.Sunday);
						break;
					case "Monday": ret.Add(DayOfWeek.Monday);
						break;
					case "Tuesday": ret.Add(DayOfWeek.Tuesday);
						break;
					case "Wednesday": ret.Add(DayOfWeek.Wednesday);
						break;
					case "Thursday": ret.Add(DayOfWeek.Thursday);
						break;
					case "Friday": ret.Add(DayOfWeek.Friday);
						break;
					case "Saturday": ret.Add(DayOfWeek.Saturday);
						break;
					// Strings that name no day are skipped, so the result can be shorter than the
					// input.
					default: continue;
				}
			}
			return ret.ToArray();
		}

		private void teStart_EditValueChanged(object sender, EventArgs e)
		{
			// Reports only the new start time, as ticks under the key "start" for the weekly type.
			base.NotifyValueChanged(OccurrenceType.Weekly, new object[]{"start",teStartTime.Time.Ticks});
		}
    }
}
