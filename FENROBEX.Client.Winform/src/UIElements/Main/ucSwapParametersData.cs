/*
 * Lets the user pick two parameters from matching lookup lists and a start/end time range, then
 * asks the node record to swap those parameters' data over that range. OnLoad first adds the
 * lookup columns, then binds both lists to one shared key/value table and selects key 0 in each.
 * Swap checks the input in a set order, asks the user to confirm, and only then calls the node's
 * SwapParametersData. It returns true only when that call has been made. NodeComponent must be set
 * before Swap, or Swap returns false and does nothing.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class ucSwapParametersData : ucBase
    {
        /// <summary>
        /// Target of the swap; Swap returns false while this is null.
        /// </summary>
        SolsaVelNodeRecord _NodeComponent;

        public SolsaVelNodeRecord NodeComponent
        {
            get { return _NodeComponent; }
            set { _NodeComponent = value; }
        }

        /// <summary>
        /// Returns the time picker's value as entered, without the UTC conversion that Swap applies
        /// before calling the node.
        /// </summary>
        public DateTime StartTime
        {
            get { return this.ucStartEndDateTime1.StartDateTime; }
        }

        public DateTime EndTime
        {
            get { return this.ucStartEndDateTime1.EndDateTime; }
        }

        #region Constructor

        public ucSwapParametersData()
        {
            InitializeComponent();
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// CreateCombos must run before DataSource is set, so that the hidden "key" and visible
        /// "value" columns exist when the table is bound. Both lookups share the same DataTable.
        /// Each row pairs a BinaryParameter value, stored in the Int32 "key" column, with its
        /// translated display name.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            CreateCombos();

            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("key", typeof(Int32)));
            dt.Columns.Add(new DataColumn("value", typeof(String)));
            dt.Rows.Add(new Object[] { BinaryParameter.V1, LanguagePack.Instance.Translate("Parameter_V1") });
            dt.Rows.Add(new Object[] { BinaryParameter.V2, LanguagePack.Instance.Translate("Parameter_V2") });
            dt.Rows.Add(new Object[] { BinaryParameter.V3, LanguagePack.Instance.Translate("Parameter_V3") });
            dt.Rows.Add(new Object[] { BinaryParameter.VN, LanguagePack.Instance.Translate("Parameter_VN") });
            dt.Rows.Add(new Object[] { BinaryParameter.I1, LanguagePack.Instance.Translate("Parameter_I1") });
            dt.Rows.Add(new Object[] { BinaryParameter.I2, LanguagePack.Instance.Translate("Parameter_I2") });
            dt.Rows.Add(new Object[] { BinaryParameter.I3, LanguagePack.Instance.Translate("Parameter_I3") });
            dt.Rows.Add(new Object[] { BinaryParameter.I5, LanguagePack.Instance.Translate("Parameter_I5") });
            dt.Rows.Add(new Object[] { BinaryParameter.IN, LanguagePack.Instance.Translate("Parameter_IN") });

            cboSourceParam.Properties.DataSource = dt;
            cboSourceParam.Properties.DisplayMember = "value";
            cboSourceParam.Properties.ValueMember = "key";

            cboDestParameter.Properties.DataSource = dt;
            cboDestParameter.Properties.DisplayMember = "value";
            cboDestParameter.Properties.ValueMember = "key";

            // Both lists start on key 0. If neither is changed, CheckBinaryParametersSelections
            // sees equal values and Swap shows the parameters error.
            cboSourceParam.EditValue = 0;
            cboDestParameter.EditValue = 0;
        }

        /// <summary>
        /// Replaces the designer's fixed English label texts with translated ones and passes the
        /// language reload on to the embedded time picker.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            lblDesc.Text = LanguagePack.Instance.Translate("SwapParametersData_Description");
            lblSwap.Text = LanguagePack.Instance.Translate("SwapParametersData_SwapParameter");
            lblWith.Text = LanguagePack.Instance.Translate("SwapParametersData_With");

            ucStartEndDateTime1.LoadLanguage();
        }

        #endregion
        
        #region Public Methods

        /// <summary>
        /// Returns false with no message when the node, either selection, or an integer parse is
        /// missing. It shows an error and returns false when the range is reversed or the parameter
        /// pair is rejected, and returns false when the user cancels.
        /// </summary>
        public Boolean Swap()
        {
            String message;

            if (_NodeComponent == null)
            {
                return false;
            }

            if (cboSourceParam.EditValue == null || cboDestParameter.EditValue == null)
                return false;

            Int32 sourceParamNumber, destParamNumber;
            if (!Int32.TryParse(cboSourceParam.EditValue.ToString(), out sourceParamNumber) ||
                !Int32.TryParse(cboDestParameter.EditValue.ToString(), out destParamNumber))
            {
                return false;
            }

            if (ucStartEndDateTime1.StartDateTime > ucStartEndDateTime1.EndDateTime)
            {
                //Start time is greater than end time
                message = LanguagePack.Instance.Translate("General_TimeErrorMsg");
                MessageBox.Show(this, message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (!CheckBinaryParametersSelections())
            {
                // Voltage and current parameters cannot be swapped with each other
                message = LanguagePack.Instance.Translate("SwapParametersData_ParametersErrMsg");
                MessageBox.Show(this, message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (cboSourceParam.EditValue == cboDestParameter.EditValue)
            {
                //Source and Dest parameter are the same. Nothing to do.
                return false;
            }

            // Enum.Parse accepts the numeric string form, so a stored key such as 3 becomes the
            // BinaryParameter whose value is 3.
            BinaryParameter sourceParam = (BinaryParameter)Enum.Parse(typeof(BinaryParameter), cboSourceParam.EditValue.ToString());
            BinaryParameter destParam = (BinaryParameter)Enum.Parse(typeof(BinaryParameter), cboDestParameter.EditValue.ToString());

            // Button2 is Cancel in an OKCancel box, so pressing Enter cancels the swap.
            if (MessageBox.Show(this, LanguagePack.Instance.Translate("SwapParametersData_ConfirmationMsg"), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
            {
                return false;
            }

            // The picker values are converted with Globals.FromLocalTimeToUTC before being passed
            // to the node.
            DateTime startTime = Globals.FromLocalTimeToUTC(ucStartEndDateTime1.StartDateTime);
            DateTime endTime = Globals.FromLocalTimeToUTC(ucStartEndDateTime1.EndDateTime); ; 

            _NodeComponent.SwapParametersData(startTime, endTime, sourceParam, destParam);
            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each lookup gets two columns bound to the DataTable fields: "key" is hidden and is used
        /// as the value, and "value" is the only column shown in the dropdown.
        /// </summary>
        private void CreateCombos()
        {
            LookUpColumnInfo col;
            int c;

            c = cboSourceParam.Properties.Columns.Add(new LookUpColumnInfo());
            col = cboSourceParam.Properties.Columns[c];
            col.FieldName = "key";
            col.Caption = "key";
            col.Visible = false;

            c = cboSourceParam.Properties.Columns.Add(new LookUpColumnInfo());
            col = cboSourceParam.Properties.Columns[c];
            col.FieldName = "value";
            col.Caption = "value";
            col.Visible = true;

            c = cboDestParameter.Properties.Columns.Add(new LookUpColumnInfo());
            col = cboDestParameter.Properties.Columns[c];
            col.FieldName = "key";
            col.Caption = "key";
            col.Visible = false;

            c = cboDestParameter.Properties.Columns.Add(new LookUpColumnInfo());
            col = cboDestParameter.Properties.Columns[c];
            col.FieldName = "value";
            col.Caption = "value";
            col.Visible = true;
        }

        private Boolean CheckBinaryParametersSelections()
        {
            //check that source and dest parameters are both voltage or both current parameters, and that they differ.
            Boolean rslt = true;
            // These casts need EditValue to hold a boxed Int32. Any other boxed type makes the
            // cast throw.
            Int32 sourceVal = (int)cboSourceParam.EditValue;
            Int32 destVal = (int)cboDestParameter.EditValue;

            // Keys below 4 and keys above 4 form two groups that may not be mixed. Example: source
            // 1 with destination 6 is rejected by the first test, and source 6 with destination 3
            // by the second. Source 1 with destination 2 passes because the keys differ.
            if (sourceVal < 4 && destVal > 4)
                rslt = false;
            else if (sourceVal > 4 && destVal < 5)
                rslt = false;
            else if (sourceVal == destVal)
                rslt = false;

            return rslt;
        }
        #endregion
    }
}
