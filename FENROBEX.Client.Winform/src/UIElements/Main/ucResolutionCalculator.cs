/*
 * Converts a count entered for a chosen time unit into a per-second value, inside a user control.
 * OnLoad fills the unit lookup with five keyed units, takes their display text from the language
 * pack and selects milliseconds. Any edit to the value box or the unit lookup reruns Calculate.
 * Calculate maps the unit key to its length in seconds and divides. It then shows the result and
 * raises eCalculateDone so a host can use the number.
 */
namespace FENROBEX.Client.Winform.UIElements.Main
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;
    using FENROBEX.Server.Common;

    public class ucResolutionCalculator : ucBase
    {
        private IContainer components;
        private LabelControl lblInstructions;
        private GroupControl grpCalculator;
        private LabelControl lblValue;
        private TextEdit txtValue;
        private TableLayoutPanel tableLayoutPanel1;
        private LookUpEdit cboUnit;
        private LabelControl lblUnit;
        private LabelControl lblResult;
        private LabelControl txtResult;

        /// <summary>
        /// Raised after each successful calculation with the per-second value; it is not raised
        /// when the input is empty or unparsable.
        /// </summary>
        public event NotifyCalculateDone__delegate eCalculateDone;

        public ucResolutionCalculator()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Does nothing unless there is text, a selected unit and text that double.TryParse accepts
        /// in the current culture. For example, 500 with "minute" gives 500 / 60 = 8.333..., and 2
        /// with "millisecond" gives 2 / 0.001 = 2000.
        /// </summary>
        private void Calculate()
        {
            double num;
            double samplesPerSecond;
            if (!string.IsNullOrEmpty(this.txtValue.Text) && (this.cboUnit.EditValue != null))
            {
                if (double.TryParse(this.txtValue.Text, out num))
                {
                    double secondsPerUnit = 1.0;
                    string text = this.cboUnit.EditValue.ToString();
                    // These case strings must match the Key values that OnLoad puts in the unit
                    // table. Any other key falls back to one second per unit.
                    switch (text)
                    {
                        case "millisecond":
                            secondsPerUnit = 0.001;
                            break;
                        case "second":
                            secondsPerUnit = 1.0;
                            break;
                        case "minute":
                            secondsPerUnit = 60.0;
                            break;
                        case "hour":
                            secondsPerUnit = 3600.0;
                            break;
                        case "day":
                            secondsPerUnit = 86400.0;
                            break;
                        default:
                            secondsPerUnit = 1.0;
                            break;
                    }
                    samplesPerSecond = num / secondsPerUnit;
                    // Uses the invariant culture, so the result always has a dot as the decimal
                    // separator, whatever the user's locale.
                    this.txtResult.Text = samplesPerSecond.ToString(CultureInfo.InvariantCulture);
                    this.NotifyCalculateDone(samplesPerSecond);
                }
            }
        }

        private void cboUnit_EditValueChanged(object sender, EventArgs e)
        {
            this.Calculate();
        }

        /// <summary>
        /// Sets the drop-down height to the number of rows in the bound table, so the five units
        /// from OnLoad all show without a scrollbar. It expects the data source to be a DataTable.
        /// </summary>
        private void cboUnit_QueryPopUp(object sender, CancelEventArgs e)
        {
            DevExpress.XtraEditors.LookUpEdit edit = sender as DevExpress.XtraEditors.LookUpEdit;
            if (edit.Properties.DataSource != null)
            {
                edit.Properties.DropDownRows = (edit.Properties.DataSource as DataTable).Rows.Count;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Row 0 of the table layout holds the value and unit inputs. Row 1 holds the result label.
        /// The numeric mask limits txtValue to number entry.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblInstructions = new LabelControl();
            this.grpCalculator = new GroupControl();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.lblValue = new LabelControl();
            this.txtValue = new TextEdit();
            this.lblUnit = new LabelControl();
            this.cboUnit = new LookUpEdit();
            this.lblResult = new LabelControl();
            this.txtResult = new LabelControl();
            this.grpCalculator.BeginInit();
            this.grpCalculator.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.txtValue.Properties.BeginInit();
            this.cboUnit.Properties.BeginInit();
            base.SuspendLayout();
            this.lblInstructions.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblInstructions.Appearance.Options.UseFont = true;
            this.lblInstructions.Location = new System.Drawing.Point(0x13, 0x20);
            this.lblInstructions.Margin = new System.Windows.Forms.Padding(4);
            this.lblInstructions.Name = "lblInstructions";
            this.lblInstructions.Size = new System.Drawing.Size(0xfe, 0x11);
            this.lblInstructions.TabIndex = 0;
            this.lblInstructions.Text = "Enter a value and select the proper unit.";
            this.grpCalculator.AppearanceCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.grpCalculator.AppearanceCaption.Options.UseFont = true;
            this.grpCalculator.Controls.Add(this.tableLayoutPanel1);
            this.grpCalculator.Controls.Add(this.lblInstructions);
            this.grpCalculator.Dock = DockStyle.Fill;
            this.grpCalculator.Location = new System.Drawing.Point(0, 0);
            this.grpCalculator.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpCalculator.LookAndFeel.UseWindowsXPTheme = true;
            this.grpCalculator.Margin = new System.Windows.Forms.Padding(4);
            this.grpCalculator.Name = "grpCalculator";
            this.grpCalculator.Size = new System.Drawing.Size(0x24d, 0x88);
            this.grpCalculator.TabIndex = 1;
            this.grpCalculator.Text = "Calculator";
            this.tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lblValue, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtValue, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblUnit, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.cboUnit, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblResult, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtResult, 1, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0x13, 0x38);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(0x227, 0x44);
            this.tableLayoutPanel1.TabIndex = 5;
            this.lblValue.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.lblValue.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblValue.Appearance.Options.UseFont = true;
            this.lblValue.Location = new System.Drawing.Point(4, 7);
            this.lblValue.Margin = new System.Windows.Forms.Padding(4);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(126, 0x11);
            this.lblValue.TabIndex = 2;
            this.lblValue.Text = "Number of samples:";
            this.txtValue.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.txtValue.Location = new System.Drawing.Point(0x8a, 4);
            this.txtValue.Margin = new System.Windows.Forms.Padding(4);
            this.txtValue.Name = "txtValue";
            this.txtValue.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.txtValue.Properties.Appearance.Options.UseFont = true;
            this.txtValue.Properties.Mask.EditMask = "########.###########;";
            this.txtValue.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtValue.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.txtValue.Size = new System.Drawing.Size(0xb8, 0x17);
            this.txtValue.TabIndex = 1;
            this.txtValue.EditValueChanged += new EventHandler(this.txtValue_EditValueChanged);
            this.lblUnit.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.lblUnit.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblUnit.Appearance.Options.UseFont = true;
            this.lblUnit.Location = new System.Drawing.Point(0x14a, 7);
            this.lblUnit.Margin = new System.Windows.Forms.Padding(4);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(0x1d, 0x11);
            this.lblUnit.TabIndex = 4;
            this.lblUnit.Text = "Unit:";
            this.cboUnit.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.cboUnit.Location = new System.Drawing.Point(0x16f, 4);
            this.cboUnit.Margin = new System.Windows.Forms.Padding(4);
            this.cboUnit.Name = "cboUnit";
            this.cboUnit.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.cboUnit.Properties.Appearance.Options.UseFont = true;
            this.cboUnit.Properties.BestFitMode = BestFitMode.BestFit;
            this.cboUnit.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            this.cboUnit.Properties.Columns.AddRange(new LookUpColumnInfo[] { new LookUpColumnInfo("Text", "Text"), new LookUpColumnInfo("Key", "Key", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default) });
            this.cboUnit.Properties.DisplayMember = "Text";
            this.cboUnit.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboUnit.Properties.NullText = "";
            this.cboUnit.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cboUnit.Properties.PopupSizeable = false;
            this.cboUnit.Properties.ShowFooter = false;
            this.cboUnit.Properties.ShowHeader = false;
            this.cboUnit.Properties.ShowLines = false;
            this.cboUnit.Properties.ValueMember = "Key";
            this.cboUnit.Size = new System.Drawing.Size(0xb4, 0x17);
            this.cboUnit.TabIndex = 3;
            this.cboUnit.QueryPopUp += new CancelEventHandler(this.cboUnit_QueryPopUp);
            this.cboUnit.EditValueChanged += new EventHandler(this.cboUnit_EditValueChanged);
            this.lblResult.Anchor = AnchorStyles.Left;
            this.lblResult.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblResult.Appearance.Options.UseFont = true;
            this.lblResult.Location = new System.Drawing.Point(4, 0x29);
            this.lblResult.Margin = new System.Windows.Forms.Padding(4);
            this.lblResult.Name = "lblResult";
            this.lblResult.Size = new System.Drawing.Size(0x2c, 0x11);
            this.lblResult.TabIndex = 6;
            this.lblResult.Text = "Result:";
            this.txtResult.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.txtResult.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.txtResult.Appearance.Options.UseFont = true;
            this.txtResult.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            this.txtResult.Location = new System.Drawing.Point(0x8a, 0x23);
            this.txtResult.Margin = new System.Windows.Forms.Padding(4);
            this.txtResult.Name = "txtResult";
            this.txtResult.Size = new System.Drawing.Size(0xb8, 30);
            this.txtResult.TabIndex = 5;
            base.AutoScaleDimensions = new System.Drawing.SizeF(120f, 120f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.Controls.Add(this.grpCalculator);
            base.Margin = new System.Windows.Forms.Padding(5);
            base.Name = "ucResolutionCalculator";
            base.Size = new System.Drawing.Size(0x24d, 0x88);
            this.grpCalculator.EndInit();
            this.grpCalculator.ResumeLayout(false);
            this.grpCalculator.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.txtValue.Properties.EndInit();
            this.cboUnit.Properties.EndInit();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Calls the handlers only when at least one is attached.
        /// </summary>
        private void NotifyCalculateDone(double val)
        {
            if (this.eCalculateDone != null)
            {
                this.eCalculateDone(val);
            }
        }

        /// <summary>
        /// The Key column is the value that Calculate switches on. The Text column is the
        /// translated display name.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            DataTable table = new DataTable("PeriodTable");
            table.Columns.Add("Key", typeof(string));
            table.Columns.Add("Text", typeof(string));
            table.Rows.Add(new object[] { "millisecond", LanguagePack.Instance.Translate("General_Milliseconds") });
            table.Rows.Add(new object[] { "second", LanguagePack.Instance.Translate("General_Seconds") });
            table.Rows.Add(new object[] { "minute", LanguagePack.Instance.Translate("General_Minutes") });
            table.Rows.Add(new object[] { "hour", LanguagePack.Instance.Translate("General_Hours") });
            table.Rows.Add(new object[] { "day", LanguagePack.Instance.Translate("General_Days") });
            this.cboUnit.Properties.DataSource = table;
            this.cboUnit.Properties.DisplayMember = "Text";
            this.cboUnit.Properties.ValueMember = "Key";
            // Setting EditValue fires cboUnit_EditValueChanged, which runs Calculate. That call
            // produces nothing while txtValue is still empty.
            this.cboUnit.EditValue = "millisecond";
        }

        /// <summary>
        /// Replaces the designer's English texts with translations. The result caption ends with
        /// "=" rather than ":".
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            this.grpCalculator.Text = LanguagePack.Instance.Translate("ResolutionCalculator_Group_Calculator");
            this.lblInstructions.Text = LanguagePack.Instance.Translate("ResolutionCalculator_Group_Instructions");
            this.lblValue.Text = LanguagePack.Instance.Translate("ResolutionCalculator_Group_Value") + ":";
            this.lblUnit.Text = LanguagePack.Instance.Translate("ResolutionCalculator_Group_Unit") + ":";
            this.lblResult.Text = LanguagePack.Instance.Translate("ResolutionCalculator_Group_Result") + "=";
        }

        private void txtValue_EditValueChanged(object sender, EventArgs e)
        {
            this.Calculate();
        }

        /// <summary>
        /// The handler receives the computed value in units per second.
        /// </summary>
        public delegate void NotifyCalculateDone__delegate(double val);
    }
}
