/*
 * Collects an Excel template path, a TOU file path, a GMT offset and an energy record duration for
 * an energy job wizard page, and exposes the offset and duration as TimeSpan tick counts. OnLoad
 * builds the lookup lists and sets defaults. InitializePage copies values from a
 * JobEnergyMeterParameters into the controls. The record duration is not read from its combo on
 * demand; it is cached in a field by the combo's EditValueChanged handler. ValidateData checks
 * both paths and shows only the first failure in a message box.
 */
using System;
using System.Data;
using System.Windows.Forms;

using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobEnergyWizard
{
    public partial class ucJobPageEnergyData : ucWizardPageBase
    {
        #region --enum-------------------------
        /// <summary>
        /// Selects the filter and default extension that OpenFileDialogSelection applies.
        /// </summary>
        internal enum FileType
        {
            Excel,
            TOU
        }
        #endregion
        #region --Members----------------------
        /// <summary>
        /// Written only by cboRecordDuration_EditValueChanged, so it stays zero until the duration
        /// combo receives a non-null value.
        /// </summary>
        private TimeSpan _RecordDuration;
        #endregion
        #region --Properties-------------------
        public string ExcelFilePath
        {
            get
            {
                return txtExcelTemplateFile.Text;
            }
        }

        public string TOUFilePath
        {
            get
            {
                return txtTOUFile.Text;
            }
        }

        public long GMTOffset
        {
            get
            {
                // The minutes take the sign of the hours so both parts point the same way, e.g.
                // hours "-05" and minutes "30" give TimeSpan(-5, -30, 0), which is -5:30. Hours
                // "00" count as positive.
                TimeSpan tsGMTOffset = new TimeSpan(
                    Convert.ToInt32(cboGMTHours.EditValue),
                    (Convert.ToInt32(cboGMTHours.EditValue) < 0 ? -1 : 1) * Convert.ToInt32(cboGMTMins.EditValue),
                    0);
                return tsGMTOffset.Ticks;                
            }
        }

        public long RecordDuration
        {
            get
            {
                return _RecordDuration.Ticks;
            }
        }
        #endregion
        #region --Constructor------------------
        public ucJobPageEnergyData()
        {
            InitializeComponent();             
        }
        #endregion
        #region --Base class methods-----------
        protected override void OnLoad(EventArgs e)
        {
            _PageIndex = 6;
            _PageName = "PageEnergyData";

            //Fill the GMT controls
            FillGMTList();

            // Hours are formatted with D2 so they match the string rows of the hour list, e.g. -5
            // becomes "-05". Minutes use the absolute value because the minute list only holds
            // "00" to "59".
            TimeSpan knownGMT = FENROBEX.Client.Winform.Globals.GetGMTOffset();
            cboGMTHours.EditValue = knownGMT.Hours.ToString("D2");
            cboGMTMins.EditValue = Math.Abs(knownGMT.Minutes).ToString("D2");

            //fill the measure period list
            FillDurationList();
            // Uses an int to match the int Duration column. Setting EditValue raises
            // EditValueChanged, which sets _RecordDuration to 15 minutes.
            cboRecordDuration.EditValue = 15;            
        }

        protected override void OnUILoadLanguage()
        {
            // Each label shows the translated text followed by a colon.
            lblDescription.Text =  LanguagePack.Instance.Translate("WizardJobEnergy_PageEnergyData_Description");
            lblExcelTemplateFile.Text = LanguagePack.Instance.Translate("WizardJobEnergy_PageEnergyData_PathToExcel") + ":";
            lblTOUFile.Text = LanguagePack.Instance.Translate("WizardJobEnergy_PageEnergyData_PathToTOU") + ":";
            lblGMTOffset.Text = LanguagePack.Instance.Translate("WizardJobEnergy_PageEnergyData_GMTOffset") + ":";
            lblRecordDuration.Text = LanguagePack.Instance.Translate("WizardJobEnergy_PageEnergyData_EnergyRecordDuration") + ":";
        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure, so only one message is
        /// shown. The EndsWith checks are case-sensitive, so a path ending in ".XLSX" fails.
        /// </summary>
        public override bool ValidateData()
        {
            bool rtn = true;
            string errMsg = String.Empty;

            if (String.IsNullOrEmpty(txtExcelTemplateFile.Text))
            {
                errMsg = LanguagePack.Instance.Translate("WizardJobEnergy_PageEnergyData_ExcelPathErrorMsg");
                rtn = false;
            }              
            else if(!txtExcelTemplateFile.Text.EndsWith(".xlsx"))
            {
                errMsg = LanguagePack.Instance.Translate("WizardJobEnergy_PageEnergyData_ExcelFileErrorMsg");
                rtn = false;
            }
            else if (String.IsNullOrEmpty(txtTOUFile.Text))
            {
                errMsg = LanguagePack.Instance.Translate("WizardJobEnergy_PageEnergyData_TOUPathErrorMsg");
                rtn = false;
            }
            else if (!txtTOUFile.Text.EndsWith(".tou"))
            {
                errMsg = LanguagePack.Instance.Translate("WizardJobEnergy_PageEnergyData_TOUFileErrorMsg");
                rtn = false;
            }

            if (!rtn)
            {
                MessageBox.Show(this, errMsg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            return rtn;
        }

        public override void InitializePage(params object[] parameters)
        {
            // parameters[0] must be a JobEnergyMeterParameters. With any other value, the `as`
            // cast yields null and the next line throws.
            JobEnergyMeterParameters jobInfo = (parameters[0] as JobEnergyMeterParameters);

            txtExcelTemplateFile.Text = jobInfo.TemplatePath;
            txtTOUFile.Text = jobInfo.TOUPath;

            //GMT
            long ticks = jobInfo.GMTOffset;
            int h, m;
            // For a stored offset of -5:30, Hours is -5 and Minutes is -30, which become "-05" and
            // "30" below.
            TimeSpan ts = TimeSpan.FromTicks(ticks);
            h = ts.Hours;
            m = TimeSpan.FromTicks(ticks).Minutes ;
            // Any failure while setting the combos is swallowed, so the controls keep whatever
            // values they held before.
            try
            {
                cboGMTHours.EditValue = h.ToString("D2");
                cboGMTMins.EditValue = Math.Abs(m).ToString("D2");
            }
            catch
            {
            }

            //Energy Record Duration
            try
            {
                // Ticks are converted to whole minutes, e.g. 9,000,000,000 ticks is 15 minutes.
                // The int cast drops any fractional minutes, and the result must equal a Duration
                // row to match one.
                TimeSpan measurementPeriod = new TimeSpan(jobInfo.EnergyRecordDuration);
                cboRecordDuration.EditValue = (int)measurementPeriod.TotalMinutes;
            }
            catch
            {
            }            
        }
        #endregion
        #region --Methods----------------------
        /// <summary>
        /// The Duration column is typed int, so EditValue is an int, which the EditValueChanged
        /// handler's (int) cast relies on.
        /// </summary>
        private void FillDurationList()
        {
            DataTable data = new DataTable();
            DataColumn dcMinutes = new DataColumn("Duration", typeof(int));
            data.Columns.Add(dcMinutes);
            DataColumn dcText = new DataColumn("Text", typeof(string));
            data.Columns.Add(dcText);
            data.Rows.Add(new object[] { 5, LanguagePack.Instance.Translate("WizardJobEnergy_PageEnergyData_RecordDuration5Min") });
            data.Rows.Add(new object[] { 10, LanguagePack.Instance.Translate("WizardJobEnergy_PageEnergyData_RecordDuration10Min") });
            data.Rows.Add(new object[] { 15, LanguagePack.Instance.Translate("WizardJobEnergy_PageEnergyData_RecordDuration15Min") });
            data.Rows.Add(new object[] { 30, LanguagePack.Instance.Translate("WizardJobEnergy_PageEnergyData_RecordDuration30Min") });
            data.Rows.Add(new object[] { 60, LanguagePack.Instance.Translate("WizardJobEnergy_PageEnergyData_RecordDuration60Min") });
            cboRecordDuration.Properties.DataSource = data;
            cboRecordDuration.Properties.ValueMember = "Duration";
            cboRecordDuration.Properties.DisplayMember = "Text";
        }

        private void FillGMTList()
        {
            #region --GMT Hours--
            DataTable dtGMTHours = new DataTable();
            DataColumn dcGMTHours = new DataColumn("GMTHours");
            dtGMTHours.Columns.Add(dcGMTHours);
            // One array is reused for every row, because Rows.Add copies the values into the new
            // row.
            string[] dataHours = new string[1];
            // Produces "-12" down to "-01"; the next loop adds "00" to "13", giving 25 hour rows
            // in total.
            for (int i = 12; i > 0; i--)
            {
                dataHours[0] = "-" + i.ToString("D2");
                dtGMTHours.Rows.Add(dataHours);
            }
            for (int i = 0; i < 14; i++)
            {
                if (i == 0)
                {
                    // Gives "00", the same text that D2 would produce.
                    dataHours[0] = "0" + i.ToString();
                }
                else
                {
                    dataHours[0] = i.ToString("D2");
                }
                
                dtGMTHours.Rows.Add(dataHours);
            }
            cboGMTHours.Properties.DataSource = dtGMTHours;
            // This int placeholder is replaced by OnLoad with a string that matches a row.
            cboGMTHours.EditValue = 0;

            #endregion
            #region --GMT Minutes--
            DataTable dtGMTMins = new DataTable();
            DataColumn dcGMTMins = new DataColumn("GMTMins");
            dtGMTMins.Columns.Add(dcGMTMins);
            for (int i = 0; i < 60; i++)
            {
                dataHours[0] = i.ToString("D2");
                dtGMTMins.Rows.Add(dataHours);
            }
            cboGMTMins.Properties.DataSource = dtGMTMins;
            cboGMTMins.EditValue = 0;
            #endregion
        }

        private string OpenFileDialogSelection(FileType fType)
        {
            openFileDialog1.FileName = string.Empty;                                
            // An enum value other than Excel or TOU would keep the previous filter settings.
            if (fType == FileType.Excel)
            {
                openFileDialog1.Filter = "Excel (*.xlsx)|*.xlsx|All files (*.*)|*.*";
                openFileDialog1.DefaultExt = "xlsx";
            }
            else if (fType == FileType.TOU)
            {
                openFileDialog1.Filter = "TOU|*.tou|All files (*.*)|*.*";
                openFileDialog1.DefaultExt = "tou";
            }
            openFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
            openFileDialog1.Multiselect = false;
            DialogResult dlgResult = openFileDialog1.ShowDialog();
            // A cancelled dialog returns an empty string, so the calling click handler clears its
            // text box.
            if (dlgResult == DialogResult.Cancel)
                return string.Empty;

            return openFileDialog1.FileName;
        }
        #endregion             
        #region --Events-----------------------
        private void cboRecordDuration_EditValueChanged(object sender, EventArgs e)
        {
            // Returns early on a null value, which keeps the last duration.
            if(cboRecordDuration.EditValue == null)
                return;
            // Converts the selected minutes to a TimeSpan, e.g. 30 becomes 00:30:00, which
            // RecordDuration returns as ticks.
            _RecordDuration = TimeSpan.FromMinutes((int)cboRecordDuration.EditValue);
        }

        private void cmdBrowseExcelFile_Click(object sender, EventArgs e)
        {
            txtExcelTemplateFile.Text = OpenFileDialogSelection(FileType.Excel);
        }

        private void cmdBrowseTOU_Click(object sender, EventArgs e)
        {
            txtTOUFile.Text = OpenFileDialogSelection(FileType.TOU); ;
        }
        #endregion

        
    }
}
