/*
 * Lets the user scale a node's stored binary data, over a chosen time range, by a factor for each
 * parameter. On load the grid gets three columns whose field names match a DataTable holding one
 * row per parameter, each starting at factor 1.0. AddFactor reads the edited factors back into a
 * dictionary keyed by parameter and checks the start/end range. It then converts both ends from
 * local time to UTC, passes them to NodeComponent.AddFactorToParameters and reports the result in
 * a message box.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime;

#endregion

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class ucAddFactor : ucBase
  {
    #region Private Members
    /// <summary>
    /// Node whose data is changed; it must be assigned before AddFactor is called, since AddFactor
    /// calls into it directly.
    /// </summary>
    private SolsaVelNodeRecord _NodeComponent;
    #endregion

    #region Properties
    public SolsaVelNodeRecord NodeComponent { get { return _NodeComponent; } set { _NodeComponent = value; } }
    /// <summary>
    /// Both dates are local time as entered in the picker; AddFactor converts them to UTC before
    /// sending.
    /// </summary>
    public DateTime StartDate { get { return ucStartEndDateTime1.StartDateTime;} }
    public DateTime EndDate { get { return ucStartEndDateTime1.EndDateTime; } }
    #endregion


    #region Main Methods
    public ucAddFactor()
    {
      InitializeComponent();
    }
    #endregion

    #region Handled Events

    protected override void OnLoad(EventArgs e)
    {
      // Columns are created before the DataTable is bound, and each grid column maps to the table
      // column with the same FieldName.
      CreateGridColumns();
      PopulateGrid();
    }

    protected override void OnUILoadLanguage()
    {
      ucStartEndDateTime1.LoadLanguage();
      // Translated texts replace the designer's default English captions.
      grpFactorSettings.Text = LanguagePack.Instance.Translate("AddFactorToParameters_Grp_FactorSettings");
      lblDesc.Text = LanguagePack.Instance.Translate("AddFactorToParameters_Description");
      lblTimeRangeInstructions.Text = LanguagePack.Instance.Translate("AddFactorToParameters_TimeRangeInstructrions");

    }
    #endregion

    #region Buttons Click

    public void AddFactor()
    {
      Dictionary<BinaryParameter, float> paramsFactorsList = GetParametersValues();
      // Equal start and end pass this check; only a start later than the end is refused.
      if(this.StartDate > this.EndDate)
      {
        MessageBox.Show(this, LanguagePack.Instance.Translate("AddFactorToParameters_TimeErrMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;  
      }

      // Rows with an empty factor are skipped, so this is empty only when every factor cell was
      // cleared; unchanged rows are still sent with 1.0.
      if(paramsFactorsList.Count == 0)
        return;

      DateTime startDate = Globals.FromLocalTimeToUTC(StartDate);
      DateTime endDate = Globals.FromLocalTimeToUTC(EndDate);

      bool results =  _NodeComponent.AddFactorToParameters(startDate,endDate ,paramsFactorsList);
      if(results == true)
      {
        MessageBox.Show(this, LanguagePack.Instance.Translate("AddFactorToParameters_SuccessMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
        return;
      }

      MessageBox.Show(this, LanguagePack.Instance.Translate("AddFactorToParameters_FailMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    #endregion

    #region Grid Methods
    private enum GridColumns { Parameter, ParameterName, Factor}

    private void CreateGridColumn(GridColumns caption, string translation, bool allowEdit)
    {
      GridColumn col = gvParameters.Columns.Add();
      // The enum member name serves as both column name and FieldName, so it must match the
      // DataTable column names used in PopulateGrid.
      col.Name = caption.ToString();
      col.Caption = translation;
      col.FieldName = caption.ToString();
      // Read after Add, so the count already includes this column: the indexes run 1, 2, 3 in
      // creation order, which sets the display order.
      col.VisibleIndex = gvParameters.Columns.Count;
      col.OptionsColumn.AllowMove = false;
      col.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
      // Every column starts read-only and only Factor is reopened below, so allowEdit alone does
      // not make a cell writable.
      col.OptionsColumn.ReadOnly = true;
      col.OptionsColumn.AllowEdit = allowEdit;
      col.OptionsFilter.AllowFilter = false;
      if(caption == GridColumns.Factor)
      {
        col.OptionsColumn.ReadOnly = false;
      }
      else if (caption == GridColumns.Parameter)
      {
        // Hidden column holding the parameter's enum value as an int, which GetParametersValues
        // reads back.
        col.Visible = false;
      }
    }

    private void CreateGridColumns()
    {
      CreateGridColumn(GridColumns.Parameter, LanguagePack.Instance.Translate("Parameter"), false);
      CreateGridColumn(GridColumns.ParameterName, LanguagePack.Instance.Translate("AddFactorToParameters_Grid_Column_ParameterName"), false);
      CreateGridColumn(GridColumns.Factor, LanguagePack.Instance.Translate("AddFactorToParameters_Grid_Column_Factor"), true);
    }

    private void PopulateGrid()
    {
      DataTable dt = new DataTable();
      DataColumn dtCol = new DataColumn("Parameter", typeof(int));
      dt.Columns.Add(dtCol);
      dtCol = new DataColumn("ParameterName", typeof(string));
      dt.Columns.Add(dtCol);
      dtCol = new DataColumn("Factor", typeof(float));
      dt.Columns.Add(dtCol);
      // Each parameter appears once, which keeps the dictionary keys in GetParametersValues
      // unique, since Dictionary.Add throws on a duplicate key.
      dt.Rows.Add(new object[] { (int)BinaryParameter.V1, LanguagePack.Instance.Translate("Parameter_V1"), 1.0f });
      dt.Rows.Add(new object[] { (int)BinaryParameter.V2, LanguagePack.Instance.Translate("Parameter_V2"), 1.0f });
      dt.Rows.Add(new object[] { (int)BinaryParameter.V3, LanguagePack.Instance.Translate("Parameter_V3"), 1.0f });
      dt.Rows.Add(new object[] { (int)BinaryParameter.VN, LanguagePack.Instance.Translate("Parameter_VN"), 1.0f });
      dt.Rows.Add(new object[] { (int)BinaryParameter.I1, LanguagePack.Instance.Translate("Parameter_I1"), 1.0f });
      dt.Rows.Add(new object[] { (int)BinaryParameter.I2, LanguagePack.Instance.Translate("Parameter_I2"), 1.0f });
      dt.Rows.Add(new object[] { (int)BinaryParameter.I3, LanguagePack.Instance.Translate("Parameter_I3"), 1.0f });
      dt.Rows.Add(new object[] { (int)BinaryParameter.I5, LanguagePack.Instance.Translate("Parameter_I5"), 1.0f });
      dt.Rows.Add(new object[] { (int)BinaryParameter.IN, LanguagePack.Instance.Translate("Parameter_IN"), 1.0f });

      grdParameters.DataSource = dt;
      gvParameters.BestFitColumns();
    }

    private Dictionary<BinaryParameter, float> GetParametersValues()
    {
      Dictionary<BinaryParameter, float> paramsFactors = new Dictionary<BinaryParameter, float>();
      for (int i = 0; i < gvParameters.RowCount; i++)
      {
        DataRow dr = gvParameters.GetDataRow(i);
        // The stored int becomes a numeric string, which Enum.Parse accepts and maps back to the
        // same member; for example, the V1 row yields BinaryParameter.V1.
        BinaryParameter parameter = (BinaryParameter)Enum.Parse(typeof(BinaryParameter), dr["Parameter"].ToString());
        // The cast unboxes, so it succeeds only while the Factor column stays typed as float; an
        // empty cell (DBNull) is left out of the dictionary.
        if (dr.IsNull("Factor"))
          continue;
        paramsFactors.Add(parameter, (float)dr["Factor"]);
      }
      return paramsFactors;
    }
    #endregion

    #region Events Members
        public delegate void NotifySelectionChanged__delegate(bool isAnySelected);
        public event NotifySelectionChanged__delegate eSelectionChanged;
        private void NotifySelectionChanged(bool isAnySelected)
        {
            // The event is raised only when at least one handler is attached.
            if (this.eSelectionChanged != null)
                this.eSelectionChanged(isAnySelected);
        }
        #endregion
    }
}
