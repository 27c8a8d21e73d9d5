/*
 * Lets a wizard user pick one PCC unit and one MSC unit from the job's selected components, and
 * treats each remaining component as a WTG unit. The caller sets SelectedComponents (physical name
 * to virtual name) and calls LoadData, which fills a master table and gives each dropdown its own
 * copy. The two EditValueChanged handlers keep those copies apart: choosing a unit in one dropdown
 * removes it from the other and puts back the unit it replaced. InitializePage preselects both
 * units from report parameters. ValidateData requires both choices before building WTGUnits from
 * the rest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Reports;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobReportWizard
{
    public partial class ucJobPageReportPriredorComponents : ucWizardPageBase
    {
        #region Attributes
        /// <summary>
        /// Keyed by physical name, with the virtual name as value. LoadData and ValidateData both
        /// read it, so it must be set before either runs.
        /// </summary>
        private Dictionary<string, string> _SelectedComponents;
        private List<UnitData> _WTGUnits;
        private UnitData _PCCUnit;
        private UnitData _MSCUnit;

        /// <summary>
        /// Master list of all selected components. The handlers never remove rows from it, so they
        /// can look up the virtual name of a previously chosen unit and restore it to the other
        /// dropdown.
        /// </summary>
        private DataTable _Table;
        #endregion

        #region Properties
        public List<UnitData> WTGUnits
        {
            get { return _WTGUnits; } 
            private set { _WTGUnits = value; }
        }

        public Dictionary<string, string> SelectedComponents
        {
            get { return _SelectedComponents; }
            set { _SelectedComponents = value; }
        }

        public UnitData PCCUnit
        {
            get { return _PCCUnit; }
        }

        public UnitData MSCUnit
        {
            get { return _MSCUnit; }
        }
        #endregion

        #region Constructors
        public ucJobPageReportPriredorComponents()
        {
            InitializeComponent();

            _WTGUnits = new List<UnitData>();
            _PCCUnit = null;
            _MSCUnit = null;

            // Create the DataTable.
            _Table = new DataTable();

            // Declare DataColumn variable.
            DataColumn column;

            // Create new DataColumn, set DataType, ColumnName and add to DataTable.
            column = new DataColumn("VirtualName", Type.GetType("System.String"));
            _Table.Columns.Add(column);

            // Create second column.
            column = new DataColumn("PhysicalName", Type.GetType("System.String"));
            _Table.Columns.Add(column);

            // Make the PhysicalName column the primary key column.
            DataColumn[] PrimaryKeyColumns = new DataColumn[1];
            // PhysicalName is the key so that Rows.Find and Rows.Contains can look units up by the
            // value each dropdown stores as EditValue.
            PrimaryKeyColumns[0] = column;
            _Table.PrimaryKey = PrimaryKeyColumns;
        }
        #endregion

        #region Events
        /// <summary>
        /// Column indexes 0 and 1 follow the designer's column order, VirtualName then
        /// PhysicalName.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            cboPCCunit.Properties.Columns[0].Caption = LanguageManager.Translate("WizardJobReport_PageReportPriredorComponents_Column_VirtualName");
            cboPCCunit.Properties.Columns[1].Caption = LanguageManager.Translate("WizardJobReport_PageReportPriredorComponents_Column_PhysicalName");

            cboMSCunit.Properties.Columns[0].Caption = LanguageManager.Translate("WizardJobReport_PageReportPriredorComponents_Column_VirtualName");
            cboMSCunit.Properties.Columns[1].Caption = LanguageManager.Translate("WizardJobReport_PageReportPriredorComponents_Column_PhysicalName");

            lblDescription.Text = LanguageManager.Translate("WizardJobReport_PageReportPriredorComponents_Description");
            lblPCCUnit.Text = LanguageManager.Translate("WizardJobReport_PageReportPriredorComponents_PCCUnit") + ":";
            lblMSCunit.Text = LanguageManager.Translate("WizardJobReport_PageReportPriredorComponents_MSCUnit") + ":";
        }

        public override bool ValidateData()
        {
            bool ok = true;
            string msg = string.Empty;

            // PCC is checked first, so when both are empty only the PCC message appears.
            if (cboPCCunit.EditValue == null)
            {
                msg = LanguageManager.Translate("WizardJobReport_PageReportPriredorComponents_PCCSelectionErrorMsg");
                ok = false;
            }
            else if (cboMSCunit.EditValue == null)
            {
                msg = LanguageManager.Translate("WizardJobReport_PageReportPriredorComponents_MSCSelectionErrorMsg");
                ok = false;
            }

            if (!ok)
            {
                MessageBox.Show(this, msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return ok;
            }

            // Cleared before rebuilding so that repeated validation does not append duplicates.
            WTGUnits.Clear();

            // Search WTG units.
            foreach (KeyValuePair<string, string> comp in SelectedComponents)
            {
                // Example: with components N1, N2 and N3, PCC N3 and MSC N2, only N1 becomes a WTG
                // unit. This reads _PCCUnit and _MSCUnit, which are set only by the two handlers.
                if (_PCCUnit.PhysicalName != comp.Key && _MSCUnit.PhysicalName != comp.Key)
                {
                    UnitData unitData = new UnitData() { PhysicalName = comp.Key, VirtualName = comp.Value };
                    WTGUnits.Add(unitData);
                }
            }                              

            return ok;         
        }

        /// <summary>
        /// parameters[0] is cast to JobReportParameters, and the preset physical names are read
        /// from its parameter values.
        /// </summary>
        public override void InitializePage(params object[] parameters)
        {
            try
            {
                string pccUnit = string.Empty;
                string mscUnit = string.Empty;

                JobReportParameters repParams = parameters[0] as JobReportParameters;

                // If a name appears more than once, the last value wins. A name that is absent
                // leaves its variable at string.Empty.
                foreach (ReportParamValue paramValue in repParams.ParameterValues)
                {
                    if (paramValue.Name == "PCC_NODE_PHYSICAL_NAME")
                    {
                        pccUnit = (string)paramValue.Value;
                    }
                    else if (paramValue.Name == "MSC_NODE_PHYSICAL_NAME")
                    {
                        mscUnit = (string)paramValue.Value;
                    }
                }

                // Assigning EditValue raises EditValueChanged, so the handlers run and update the
                // other dropdown and _PCCUnit/_MSCUnit. LoadData must already have set both data
                // sources.
                cboPCCunit.EditValue = pccUnit;                
                cboMSCunit.EditValue = mscUnit;                
            }
            catch
            {
                
            }
        }

        public void LoadData() 
        {
            // An empty selection returns early and leaves the previous table and data sources in
            // place.
            if (_SelectedComponents.Count == 0)
            {
                return;
            }

            // Rows from an earlier call are dropped. Dictionary keys are unique, so the
            // PhysicalName primary key is not violated when the rows are refilled.
            _Table.Clear();

            foreach (var item in _SelectedComponents)
            {
                DataRow row;
                // Create new DataRow objects and add to DataTable.
                row = _Table.NewRow();
                row["VirtualName"] = item.Value;
                row["PhysicalName"] = item.Key;
                _Table.Rows.Add(row);
            }

            // Each dropdown gets its own copy, so removing a row from one list leaves the other
            // list and _Table intact.
            DataTable pccTable = _Table.Copy();
            cboPCCunit.Properties.DataSource = pccTable;
            cboPCCunit.Properties.ValueMember = "PhysicalName";
            cboPCCunit.Properties.DisplayMember = "VirtualName";

            DataTable mscTable = _Table.Copy();
            cboMSCunit.Properties.DataSource = mscTable;
            cboMSCunit.Properties.ValueMember = "PhysicalName";
            cboMSCunit.Properties.DisplayMember = "VirtualName";
        }

        /// <summary>
        /// Reruns the handler without a value change, reapplying the exclusion to the MSC list and
        /// rebuilding _PCCUnit from the current selection. The handler does not use the null
        /// sender.
        /// </summary>
        public void RefreshSelectedPCCUnit()
        {
            cboPCCunit_EditValueChanged(null, EventArgs.Empty);
        }

        public void RefreshSelectedMSCUnit()
        {
            cboMSCunit_EditValueChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// The MSC data source is cast to DataTable and used directly, so LoadData must have run
        /// first.
        /// </summary>
        private void cboPCCunit_EditValueChanged(object sender, EventArgs e)
        {
            // Discards a WTG list built from an earlier complete selection once either choice is
            // empty.
            if (cboMSCunit.EditValue == null || cboPCCunit.EditValue == null)
            {
                _WTGUnits.Clear();
            }

            // Previous PCC unit.
            if (cboPCCunit.OldEditValue != null)
            {
                // The previous PCC unit is looked up in the master table to recover its virtual
                // name, so it can be re-added to the MSC list.
                DataRow foundRecord = _Table.Rows.Find((string)cboPCCunit.OldEditValue);
                if (foundRecord != null)
                {
                    // The Contains check avoids adding a duplicate key, which the primary key
                    // would reject. The restored row is appended to the end of the list.
                    if (!((DataTable)cboMSCunit.Properties.DataSource).Rows.Contains((string)cboPCCunit.OldEditValue))
                    {
                        ((DataTable)cboMSCunit.Properties.DataSource).Rows.Add(new object[] { foundRecord["VirtualName"], (string)cboPCCunit.OldEditValue });
                    }
                }
            }

            // A new UnitData is built on each change. VirtualName stays unset when the value is
            // not in the master table.
            _PCCUnit = new UnitData();
            _PCCUnit.PhysicalName = (string)cboPCCunit.EditValue;                        
            DataRow selectedPCCUnit = _Table.Rows.Find(_PCCUnit.PhysicalName);
            if (selectedPCCUnit != null)
            {
                _PCCUnit.VirtualName = (string)selectedPCCUnit["VirtualName"];
            }

            // Remove selected unit in the next dropdown.
            DataRow selectedRecord = ((DataTable)cboMSCunit.Properties.DataSource).Rows.Find(_PCCUnit.PhysicalName);
            // Example: PCC changes from N1 to N3. N1 was restored to the MSC list above, and N3 is
            // removed here so it cannot also be picked as MSC.
            if (selectedRecord != null)
            {
                ((DataTable)cboMSCunit.Properties.DataSource).Rows.Remove(selectedRecord);
            }           
        }

        /// <summary>
        /// Mirrors the PCC handler with the roles swapped. It edits the PCC dropdown's data source,
        /// so the two handlers together keep the two lists from sharing a unit.
        /// </summary>
        private void cboMSCunit_EditValueChanged(object sender, EventArgs e)
        {
            if (cboMSCunit.EditValue == null || cboPCCunit.EditValue == null)
            {
                _WTGUnits.Clear();
            }

            // Previous MSC unit.
            if (cboMSCunit.OldEditValue != null)
            {
                DataRow foundRecord = _Table.Rows.Find((string)cboMSCunit.OldEditValue);
                if (foundRecord != null)
                {
                    if (!((DataTable)cboPCCunit.Properties.DataSource).Rows.Contains((string)cboMSCunit.OldEditValue))
                    {
                        ((DataTable)cboPCCunit.Properties.DataSource).Rows.Add(new object[] { foundRecord["VirtualName"], (string)cboMSCunit.OldEditValue });
                    }
                }
            }

            _MSCUnit = new UnitData();
            _MSCUnit.PhysicalName = (string)cboMSCunit.EditValue;
            DataRow selectedMSCUnit = _Table.Rows.Find(_MSCUnit.PhysicalName);
            if (selectedMSCUnit != null)
            {
                _MSCUnit.VirtualName = (string)selectedMSCUnit["VirtualName"];
            }

            // Remove selected unit in the other dropdown.
            DataRow selectedRecord = ((DataTable)cboPCCunit.Properties.DataSource).Rows.Find(_MSCUnit.PhysicalName);
            if (selectedRecord != null)
            {
                ((DataTable)cboPCCunit.Properties.DataSource).Rows.Remove(selectedRecord);
            }           
        }
        #endregion
    }
}
