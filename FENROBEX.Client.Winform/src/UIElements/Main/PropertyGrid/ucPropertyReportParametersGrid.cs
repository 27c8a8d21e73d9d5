/*
 * A property-grid control that lists report parameters as rows of a DataTable, picks an editor for
 * each row from the parameter's type, and reads the edited values back into a dictionary keyed by
 * parameter code. PopuplatePropertyGrid builds the table from the base class's _Properties and
 * records every ReportParameter by code in _ReportParameters. The grid's overrides for cell
 * editing, cell drawing, editor showing and row clicks then look parameters up in that map.
 * LoadValuesIntoPropertyGrig and ReportValues move values in and out through the same table,
 * converting UTC_OFFSET between a TimeSpan and a signed "HH:MM" string. The table must be
 * populated before any other member runs, because they all read the map and the grid's data
 * source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

using FENROBEX.Server.Common.Reports;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main.PropertyGrid
{
    /// <summary>
    /// Columns are reached by name, and the Property and Value columns are named by translated
    /// captions. Every access therefore translates the same language key again to find the column,
    /// which relies on the translation not changing while the control is alive.
    /// </summary>
    public class ucPropertyReportParametersGrid : ucPropertyGridBase
    {
        #region Constants
        /// <summary>
        /// The report parameter prefix used for ITW.
        /// </summary>
        public const string REPORT_PARAMETER_PREFIX = "ReportParameter";

        /// <summary>
        /// The report parameter post fix used for ITW.
        /// </summary>
        private const string REPORT_PARAMETER_POSTFIX = "Desc";
        #endregion

        #region Fields
        /// <summary>
        /// The report parameters used by the report.
        /// </summary>
        private Dictionary<string, ReportParameter> _ReportParameters;

        /// <summary>
        /// The report values used to create the report.
        /// </summary>
        private Dictionary<string, object> _ReportValues;

        /// <summary>
        /// The site component.
        /// </summary>
        private SolsaVelSiteRecord _SiteComponent;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        #endregion        

        #region Properties
        /// <summary>
        /// Gets the report parameter values input by user.
        /// </summary>
        /// <value>The report parameter values.</value>
        public Dictionary<string, object> ReportValues
        {
            // Rebuilds the shared _ReportValues dictionary on each read and returns that same
            // instance, so a caller holding an earlier result sees it replaced by the next read.
            get
            {
                // Cleared first so codes from an earlier read don't linger; Add would otherwise
                // throw on any code that is already present.
                _ReportValues.Clear();
                // The grid exposes the table built in PopuplatePropertyGrid through a DataView;
                // walking view.Table.Rows visits every row in table order, ignoring any sorting or
                // filtering in the view.
                DataView view = (DataView)gvProperties.DataSource;
                foreach (DataRow row in view.Table.Rows)
                {
                    if (row[LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value")] != null)
                    {
                        // A non-null EditorValue marks a row whose sign was set by
                        // te_eSignChanged. Only DateTime, TimeSpan and string values are handled
                        // on this path; a value of any other type adds nothing for that code.
                        if (!(row.IsNull("EditorValue")))
                        {
                            if (row[LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value")] is DateTime)
                            {
                                DateTime dtValue = (DateTime)row[LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value")];

                                // The DateTime's tick count is taken as the length of a TimeSpan,
                                // so the result is a duration measured from DateTime.MinValue.
                                TimeSpan duration = new TimeSpan(dtValue.Ticks);

                                if (duration.Ticks > 0)
                                {
                                    long ticks = duration.Ticks;

                                    // A true EditorValue flips the sign. For example, 2 hours
                                    // (72,000,000,000 ticks) becomes -72,000,000,000 ticks, which
                                    // is -02:00. Zero and negative spans skip this block and keep
                                    // their sign.
                                    if ((bool)row["EditorValue"])
                                        ticks = ticks * -1;

                                    duration = TimeSpan.FromTicks(ticks);
                                }

                                _ReportValues.Add((string)row["PropertyCode"], duration);
                            }
                            else if (row[LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value")] is TimeSpan)
                            {
                                TimeSpan value = (TimeSpan)row[LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value")];

                                if (value.Ticks > 0)
                                {
                                    long ticks = value.Ticks;

                                    if ((bool)row["EditorValue"])
                                        ticks = ticks * -1;

                                    value = TimeSpan.FromTicks(ticks);
                                }

                                _ReportValues.Add((string)row["PropertyCode"], value);
                            }
                            else if (row[LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value")] is string)
                            {
                                // String values go through TimeSpan.Parse, so text such as "05:30"
                                // becomes 5 h 30 min. Text that TimeSpan.Parse can't read throws a
                                // FormatException out of the getter, and the EditorValue sign is
                                // not applied here.
                                TimeSpan value = TimeSpan.Parse((string)row[LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value")]);

                                _ReportValues.Add((string)row["PropertyCode"], value);
                            }
                        }
                        else
                        {
                            // UTC_OFFSET is stored in the grid as the lookup string, for example
                            // "-03:30", and is turned back into a TimeSpan here. Other codes are
                            // copied as they are, unless the cell holds DBNull.
                            if ((string)row["PropertyCode"] == "UTC_OFFSET")
                            {
                                TimeSpan value = TranslateToTimeSpan((string)row[LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value")]);
                                _ReportValues.Add((string)row["PropertyCode"], value);
                            }
                            else if (row[LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value")] != DBNull.Value)
                            {
                                _ReportValues.Add((string)row["PropertyCode"], row[LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value")]);
                            }
                        }
                    }
                }
                return _ReportValues;
            }
        }

        /// <summary>
        /// Gets or sets the site component.
        /// </summary>
        /// <value>The site component.</value>
        public SolsaVelSiteRecord SiteComponent
        {
            get { return _SiteComponent; }
            set { _SiteComponent = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor of this class.
        /// </summary>
        public ucPropertyReportParametersGrid()
        {
            // Both dictionaries are created here and only cleared afterwards, so the getter and
            // PopuplatePropertyGrid can call Clear without a null check.
            _ReportParameters = new Dictionary<string, ReportParameter>();
            _ReportValues = new Dictionary<string, object>();

            // Keeps editor buttons, such as lookup drop-down arrows, visible on every row without
            // first focusing the cell.
            gvProperties.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainerControl1.BeginInit();
            this.splitContainerControl1.SuspendLayout();

            this.propertyGrid.BeginInit();

            this.gvProperties.BeginInit();
            this.SuspendLayout();
            // 
            // splitContainerControl1
            this.splitContainerControl1.Size = new System.Drawing.Size(307, 244);

            // propertyGrid
            this.propertyGrid.Size = new System.Drawing.Size(303, 170);

            // gvProperties
            
            this.gvProperties.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseUp;
            this.gvProperties.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gvProperties.OptionsFilter.AllowFilterEditor = false;
            this.gvProperties.OptionsFilter.AllowMRUFilterList = false;
            this.gvProperties.OptionsMenu.EnableColumnMenu = false;
            this.gvProperties.OptionsMenu.EnableFooterMenu = false;
            this.gvProperties.OptionsMenu.EnableGroupPanelMenu = false;
            this.gvProperties.OptionsMenu.ShowGroupSortSummaryItems = false;
            this.gvProperties.OptionsView.ShowColumnHeaders = false;
            this.gvProperties.OptionsView.ShowGroupPanel = false;
            this.gvProperties.OptionsView.ShowIndicator = false;

            // lblDescriptionTitle
            this.lblDescriptionTitle.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblDescriptionTitle.Appearance.Options.UseFont = true;

            // lblDescription
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Appearance.Options.UseFont = true;

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "ucPropertyReportParametersGrid";

            this.splitContainerControl1.EndInit();
            this.splitContainerControl1.ResumeLayout(false);

            this.propertyGrid.EndInit();
            this.gvProperties.EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region implemented abstract members of ucPropertyGridBase
        /// <summary>
        /// Clears the report parameters from <see cref="ucPropertyGridBase._Properties"/> and loads
        /// the values given in the dictionary into the property grid.
        /// </summary>
        /// <param name="propertiesValues">A dictionary containing the properties code and their 
        /// respective value.</param>
        public override void LoadValuesIntoPropertyGrig(Dictionary<string, object> propertiesValues)
        {
            // A null or empty dictionary, or a grid with no properties, leaves the table
            // untouched.
            if (propertiesValues == null || propertiesValues.Count == 0)
                return;

            if (_Properties.Count == 0)
                return;

            // Codes in propertiesValues that have no row are ignored, and rows whose code is not
            // in the dictionary keep their current value.
            DataView view = (DataView)gvProperties.DataSource;
            foreach (DataRow row in view.Table.Rows)

            {
                string code = (string)row["PropertyCode"];

                if (propertiesValues.ContainsKey(code))
                {
                    // The value for UTC_OFFSET must be a TimeSpan, or the cast throws. It is
                    // written as the same "+HH:MM" text the lookup offers, so that the matching
                    // entry is selected. For example, 5 h 30 min becomes "+05:30".
                    if (code == "UTC_OFFSET")
                    {
                        string duration = TranslateFromTimeSpan((TimeSpan)propertiesValues[code]);
                        row[LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value")] = duration;
                    }
                    else
                    {
                        row[LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value")] = propertiesValues[code];
                    }
                }
            }
        }

        /// <summary>
        /// Populates the property grid with the report parameters given in <see cref="ucPropertyGridBase._Properties"/>
        /// </summary>
        protected override void PopuplatePropertyGrid()
        {
            // Both maps are cleared because this method rebuilds them from _Properties and adds
            // with Add, which would throw on codes left from an earlier call.
            _ReportParameters.Clear();
            _PropertiesAsLists.Clear();

            // Table layout: PropertyCode (hidden key), translated Property caption, Value,
            // IsMandatory, IsEditable and EditorValue. Code elsewhere reads these columns by name.
            DataTable table = new DataTable();
            DataColumn column = new DataColumn("PropertyCode", typeof(string));
            table.Columns.Add(column);
            column = new DataColumn(LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Property"), typeof(string));
            table.Columns.Add(column);
            column = new DataColumn(LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value"), typeof(object));
            table.Columns.Add(column);
            column = new DataColumn("IsMandatory", typeof(bool));
            table.Columns.Add(column);
            column = new DataColumn("IsEditable", typeof(bool));
            table.Columns.Add(column);
            column = new DataColumn("EditorValue", typeof(object));
            table.Columns.Add(column);

            foreach (KeyValuePair<string, object> obj in _Properties)
            {
                // Each entry in _Properties is expected to be a ReportParameter; any other type
                // gives null here, and the next lines then throw.
                ReportParameter reportParam = obj.Value as ReportParameter;
                Type rparamType = TranslateToType(reportParam);
                // The caption is looked up under the key "ReportParameter_<code>", the same key
                // the description title uses.
                string description = LanguagePack.Instance.Translate(
                    "ReportParameter_" + reportParam.Code);
                bool isEditable = IsParameterEditable(reportParam.Code);
                object rparamValue = null;

                // UTC_OFFSET starts at the local GMT offset, formatted like the lookup entries,
                // for example "+01:00".
                if (reportParam.Code == "UTC_OFFSET")
                {
                    TimeSpan span = Globals.GetGMTOffset();
                    rparamValue = TranslateFromTimeSpan(span);
                }

                // Boolean parameters start as false rather than null, so the check editor shows an
                // unchecked box.
                if (rparamType == typeof(bool))
                {
                    rparamValue = false;
                }

                //Add the row.
                table.Rows.Add(obj.Key, description, rparamValue, reportParam.IsMandatory,
                    isEditable);

                if (rparamType == typeof(List<string>))
                {
                    _PropertiesAsLists.Add(obj.Key, obj.Value);
                }

                // The discrete values are copied into a List<string> kept under the property key,
                // and the lookup branch of gvProperties_CustomRowCellEdit later reads that list as
                // its entries.
                if (reportParam.DiscreteValues != null)
                {
                    List<String> paramValues = new List<string>();
                    foreach (string item in reportParam.DiscreteValues)
                    {
                        paramValues.Add(item);
                    }
                    _PropertiesAsLists.Add(obj.Key, paramValues);
                }

                // Later handlers read this map with the indexer, so a code shown in the grid must
                // be present here or they throw KeyNotFoundException.
                _ReportParameters.Add(obj.Key, reportParam);
            }

            // Assigning the data source makes the grid rebuild its rows and ask for cell editors
            // through gvProperties_CustomRowCellEdit.
            propertyGrid.DataSource = table;
        }

        /// <summary>
        /// Handles the GridRowClicked event of the GridControl object. This method is responsible
        /// for showing a description of the property in the lower area of this widget.
        /// </summary>
        /// <param name="e">An <see cref="RowClickEventArgs"/> that contains the event data.</param>
        protected override void OnGridRowClicked(RowClickEventArgs e)
        {
            // The clicked row's hidden PropertyCode selects the parameter, and its title and
            // description come from the keys "ReportParameter_<code>" and
            // "ReportParameter_<code>_Desc". For VERSION, for example, that is
            // "ReportParameter_VERSION_Desc".
            int row = e.RowHandle;
            string param_code = (string)gvProperties.GetRowCellValue(row, "PropertyCode");
            ReportParameter reportParam = _ReportParameters[param_code];
            lblDescriptionTitle.Text = LanguagePack.Instance.Translate(
                "ReportParameter_" + reportParam.Code);

            string description = LanguagePack.Instance.Translate(
                "ReportParameter_" + reportParam.Code + 
                "_Desc");
            lblDescription.Text = description;
        }

        /// <summary>
        /// Raises the <see cref="E:ShowingEditor"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        protected override void OnShowingEditor(System.ComponentModel.CancelEventArgs e)
        {
            // Only the Value column is guarded. Because IsParameterEditable currently returns true
            // for every code, the editor is never cancelled here.
            DataRow row = gvProperties.GetDataRow(gvProperties.FocusedRowHandle);
            string prop_code = (string)row["PropertyCode"];

            if (gvProperties.FocusedColumn.FieldName == LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value"))
            {
                if (!IsParameterEditable(prop_code))
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:CustomDrawCell"/> event.
        /// </summary>
        /// <param name="e">The <see cref="DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs"/> instance containing the event data.</param>
        protected override void OnCustomDrawCell(DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            // Only the Property column is recoloured. Mandatory rows get red text, so required
            // parameters stand out before validation.
            if (e.Column.Name != LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Property"))
                return;

            int row = e.RowHandle;

            bool isMandatory = (bool)gvProperties.GetRowCellValue(row, "IsMandatory");

            if (isMandatory)
                e.Appearance.ForeColor = Color.Red;
        }
        #endregion

        #region Public members
        /// <summary>
        /// Validates the input parameters taking in consideration the mandatory
        /// ones.
        /// </summary>
        /// <returns>Null if all parameters are ok. Otherwise a list of the report parameters
        /// with errors.</returns>
        public List<ReportParameter> ValidateParameters()
        {
            // The base validation's result is converted item by item. The method always returns a
            // new list, which is empty when no item is reported, and an item that is not a
            // ReportParameter makes the cast throw.
            List<object> parameters = ValidateProperties();
            List<ReportParameter> result = new List<ReportParameter>();
            foreach (object o in parameters)
            {
                result.Add((ReportParameter)o);
            }

            return result;
        }

        /// <summary>
        /// Resets the description labels to the currently selected property. This method
        /// is called whenevent this widget is shown.
        /// </summary>
        public void ResetDescLabels()
        {
            // Reads the focused row rather than a clicked one. If no row is focused or the code is
            // unknown, the lookup in _ReportParameters throws.
            int row = gvProperties.FocusedRowHandle;
            string param_code = (string)gvProperties.GetRowCellValue(row, "PropertyCode");
            ReportParameter reportParam = _ReportParameters[param_code];
            lblDescriptionTitle.Text = LanguagePack.Instance.Translate(
                "ReportParameter_" + reportParam.Code);

            string description = LanguagePack.Instance.Translate(
                "ReportParameter_" + reportParam.Code +
                "_Desc");
            lblDescription.Text = description;
        }
        #endregion

        #region Private Utility functions
        /// <summary>
        /// Gets a visual uniform parameter style.
        /// </summary>
        /// <param name="param">The report parameter to be uniformed.</param>
        /// <returns>The result value type.</returns>
        private Type TranslateToType(ReportParameter param)
        {
            // Maps the server-side parameter type to the CLR type that
            // gvProperties_CustomRowCellEdit switches on to choose an editor. Discrete parameters
            // with values, and any unlisted type, fall back to string.
            switch (param.ParameterType)
            {
                case FENROBEX.Server.Common.Reports.ParameterType.BooleanParam:
                    return typeof(bool);

                case FENROBEX.Server.Common.Reports.ParameterType.CharParam:
                    return typeof(char);

                case FENROBEX.Server.Common.Reports.ParameterType.DateTimeParam:
                    return typeof(DateTime);

                case FENROBEX.Server.Common.Reports.ParameterType.DecimalParam:
                    return typeof(decimal);

                case FENROBEX.Server.Common.Reports.ParameterType.DoubleParam:
                    return typeof(double);

                case FENROBEX.Server.Common.Reports.ParameterType.FloatParam:
                    return typeof(float);

                case FENROBEX.Server.Common.Reports.ParameterType.IntegerParam:
                    return typeof(int);

                case FENROBEX.Server.Common.Reports.ParameterType.StringParam:
                    return typeof(string);

                case FENROBEX.Server.Common.Reports.ParameterType.TimeSpanParam:
                    return typeof(TimeSpan);

                case FENROBEX.Server.Common.Reports.ParameterType.DiscreteParamWithValsId:
                    return typeof(List<>);

                case FENROBEX.Server.Common.Reports.ParameterType.DiscreteParamWithVals:
                    return typeof(string);

                default:
                    return typeof(string);
            }

        }

        /// <summary>
        /// Translates a GMT string that represents the offset of our local
        /// time zone with respect to the GMT time zone into a timespan.
        /// </summary>
        /// <param name="gmtString">The GMT string.</param>
        /// <returns>A <see cref="TimeSpan"/></returns>
        private TimeSpan TranslateToTimeSpan(string gmtString)
        {
            // Expects "[+|-]HH:MM". For example, "-03:30" splits into "-03" and "30", the leading
            // '-' is stripped and remembered, and the result is 3 h 30 min negated to -03:30. An
            // empty string, or text without a colon, throws an index exception, and non-numeric
            // parts make Int32.Parse throw.
            string[] tokens = gmtString.Split(':');
            string hourPart = string.Empty, minsPart = string.Empty;
            bool isNegative = false;
            if (gmtString[0] == '-')
            {
                hourPart = tokens[0].Substring(1);
                isNegative = true;
            }
            else if (gmtString[0] == '+')
            {
                hourPart = tokens[0].Substring(1);
            }
            else
            {
                hourPart = tokens[0];
            }
            minsPart = tokens[1];

            int hour = Int32.Parse(hourPart);
            int minutes = Int32.Parse(minsPart);

            TimeSpan span = new TimeSpan(hour, minutes, 0);
            // The whole span is negated rather than each part, so the minutes take the hour's
            // sign. "-03:30" is therefore -(3 h 30 min) and not -3 h + 30 min.
            if (isNegative)
                span = TimeSpan.FromTicks(span.Ticks * -1);

            return span;
        }

        /// <summary>
        /// Translates a timespan that represents the offset of our local
        /// time zone with respect to the GMT time zone into a string.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <returns>A <see cref="String"/></returns>
        private string TranslateFromTimeSpan(TimeSpan span)
        {
            // Produces the same text as the UTC lookup entries. -3 h 30 min gives hours -3 and
            // minutes -30, so "-03:30"; a zero span gives "00:00" with no sign; 5 h 45 min gives
            // "+05:45". Days are not included, so only offsets under 24 hours keep their value.
            string result = string.Empty;
            int hour = span.Hours;
            int mins = span.Minutes;
            if (span.Ticks <= 0)
            {
                // Math.Abs is needed because Hours and Minutes are negative for a negative span,
                // and "D2" would otherwise print the sign after zero padding.
                result = (span.Ticks < 0 ? "-" : string.Empty) + Math.Abs(hour).ToString("D2") + ":" + Math.Abs(mins).ToString("D2");
            }
            else
            {
                result = "+" + hour.ToString("D2") + ":" + mins.ToString("D2");
            }
            return result;
        }

        /// <summary>
        /// Fillups the predefined values.
        /// </summary>
        private void FillupPredefinedValues()
        {
            // Walks the grid's visible row handles from 0 to RowCount - 1 and writes each row's
            // predefined value, if its code has one.
            for (int i = 0; i < gvProperties.RowCount; i++)
            {
                DataRow row = gvProperties.GetDataRow(i);
                string param_code = (string)row["PropertyCode"];

                FillupPredefinedValue(param_code, row);
            }
        }

        /// <summary>
        /// Fillups the predefined value.
        /// </summary>
        private void FillupPredefinedValue(string parameterCode, DataRow row)
        {
            // A null row is skipped. For the VERSION, URL and VIRTUAL_NAME codes, _SiteComponent
            // must already be set, or these cases throw.
            if (row == null)
                return;

            switch (parameterCode)
            {
                case "VERSION":
                    row[LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value")] = _SiteComponent.Version;
                    break;
                case "URL":
                    row[LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value")] = _SiteComponent.ServerURL;
                    break;
                case "VIRTUAL_NAME":
                    row[LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value")] = _SiteComponent.VirtualName;
                    break;
                case "UTC_OFFSET":
                    // Here UTC_OFFSET is written as the TimeSpan itself, not as the formatted
                    // string that PopuplatePropertyGrid stores.
                    row[LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value")] = Globals.GetGMTOffset();
                    break;
            }
        }

        /// <summary>
        /// Gets the predefined value.
        /// </summary>
        /// <param name="parameterCode">The parameter code.</param>
        /// <returns>An object that represents the value.</returns>
        private object GetPredefinedValue(string parameterCode)
        {
            // Returns the value for the four known codes and null for any other code; the
            // site-based codes need _SiteComponent to be set.
            switch (parameterCode)
            {
                case "VERSION":
                    return _SiteComponent.Version;

                case "URL":
                    return _SiteComponent.ServerURL;

                case "VIRTUAL_NAME":
                    return _SiteComponent.VirtualName;

                case "UTC_OFFSET":
                    return Globals.GetGMTOffset();
            }
            return null;
        }

        /// <summary>
        /// Determines whether the specified parameter code is editable.
        /// </summary>
        /// <param name="parameterCode">The parameter code.</param>
        /// <returns>
        /// 	<c>true</c> if the specified parameter code is editable; otherwise, <c>false</c>.
        /// </returns>
        private bool IsParameterEditable(string parameterCode)
        {
            // Every listed code, and the default, returns true, so all parameters are currently
            // editable.
            switch (parameterCode)
            {
                case "VERSION":
                    return true;

                case "URL":
                    return true;

                case "VIRTUAL_NAME":
                    return true;

                case "UTC_OFFSET":
                    return true;

            }
            return true;
        }
        #endregion

        #region Custom Row CellEdit
        /// <summary>
        /// Gvs the properties_ custom row cell edit.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs"/> instance containing the event data.</param>
        protected override void gvProperties_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            // The base handler runs first, so the editor chosen below replaces whatever the base
            // assigned. The Property column keeps the base's editor.
            base.gvProperties_CustomRowCellEdit(sender, e);
            int row = e.RowHandle;
            if (e.Column.Name == LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Property"))
                return;

            // The row's code selects the ReportParameter and its CLR type, and the branches below
            // are tried in order: plain string, int, floating or decimal, DateTime, TimeSpan,
            // bool, then list lookups.
            string param_code = (string)gvProperties.GetRowCellValue(row, "PropertyCode");
            object paramValue = gvProperties.GetRowCellValue(row, LanguagePack.Instance.Translate("WizardJobReport_PageReportParameter_TableColumn_Value"));
            object controlValue = gvProperties.GetRowCellValue(row, "EditorValue");
            ReportParameter reportParam = _ReportParameters[param_code];
            Type paramType = TranslateToType(reportParam);

            string code = (string)gvProperties.GetRowCellValue(e.RowHandle, "PropertyCode");

            if (paramType == typeof(string) && !(_PropertiesAsLists.ContainsKey(code)))
            {
                if (reportParam.DiscreteValues != null)
                {
                    RepositoryItemLookUpEdit lookUp = new RepositoryItemLookUpEdit();
                    lookUp.PopupSizeable = false;
                    lookUp.PopupBorderStyle = PopupBorderStyles.Default;
                    lookUp.BestFitMode = BestFitMode.BestFit;
                    lookUp.ShowFooter = false;
                    lookUp.ShowHeader = false;
                    lookUp.ShowLines = false;
                    lookUp.NullText = string.Empty;

                    LookUpColumnInfo col = new LookUpColumnInfo("key");
                    col.Visible = false;
                    lookUp.Columns.Add(col);
                    col = new LookUpColumnInfo("text");
                    lookUp.Columns.Add(col);

                    DataTable source = new DataTable();
                    DataColumn idk = new DataColumn("key", typeof(string));
                    source.Columns.Add(idk);
                    idk = new DataColumn("text", typeof(string));
                    source.Columns.Add(idk);

                    foreach (string key in ((ReportParameter)_PropertiesAsLists[code]).DiscreteValues)
                    {
                        source.Rows.Add(key, LanguagePack.Instance.Translate("ReportParameter_" + code + "_" + key));
                    }

                    lookUp.ValueMember = "key";
                    lookUp.DisplayMember = "text";
                    lookUp.DataSource = source;

                    e.RepositoryItem = lookUp;
                }
                else
                {
                    // Plain strings without discrete values get an ordinary text editor with no
                    // mask.
                    RepositoryItemTextEdit regularTextControl = new RepositoryItemTextEdit();
                    e.RepositoryItem = regularTextControl;
                }
            }
            else if (paramType == typeof(int))
            {
                //Integer Mask Control
                RepositoryItemTextEdit intControl = new RepositoryItemTextEdit();
                DevExpress.XtraEditors.Controls.MaskData mdi = new DevExpress.XtraEditors.Controls.MaskData();
                mdi.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
                // Each '#' is an optional digit, so whole numbers of up to six digits can be
                // typed.
                mdi.EditMask = @"######";
                intControl.Mask.Assign(mdi);
                e.RepositoryItem = intControl;
            }
            else if (paramType == typeof(float) || paramType == typeof(double) || paramType == typeof(decimal))
            {
                //Numeric Mask Control
                RepositoryItemTextEdit positControl = new RepositoryItemTextEdit();
                // A numeric mask with no EditMask set, so the editor's default numeric format
                // applies to float, double and decimal values.
                DevExpress.XtraEditors.Controls.MaskData mdp = new DevExpress.XtraEditors.Controls.MaskData();
                mdp.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
                
                positControl.Mask.Assign(mdp);
                e.RepositoryItem = positControl;
            }
            else if (paramType == typeof(DateTime))
            {
                RepositoryItemDateEdit dateControl = new RepositoryItemDateEdit();
                e.RepositoryItem = dateControl;
            }
            else if (paramType == typeof(TimeSpan))
            {
                // TimeSpan parameters get a fixed list of UTC offsets, with the same string as
                // both key and text. The text matches TranslateFromTimeSpan's format, so values
                // loaded from a TimeSpan select an entry.
                RepositoryItemLookUpEdit lookUp = new RepositoryItemLookUpEdit();
                lookUp.PopupSizeable = false;
                lookUp.PopupBorderStyle = PopupBorderStyles.Default;
                lookUp.BestFitMode = BestFitMode.BestFit;
                lookUp.ShowFooter = false;
                lookUp.ShowHeader = false;
                lookUp.ShowLines = false;
                lookUp.NullText = string.Empty;

                LookUpColumnInfo col = new LookUpColumnInfo("key");
                col.Visible = false;
                lookUp.Columns.Add(col);
                col = new LookUpColumnInfo("text");
                lookUp.Columns.Add(col);

                DataTable source = new DataTable();
                DataColumn idk = new DataColumn("key", typeof(string));
                source.Columns.Add(idk);
                idk = new DataColumn("text", typeof(string));
                source.Columns.Add(idk);

                string tmp = string.Empty;
                // Negative offsets run from -12:00 down to 00:00. The iterations i = 4 and i = 3
                // first add the half hour, giving "-04:30" before "-04:00" and "-03:30" before
                // "-03:00". The entry "00:00" has no sign.
                for (int i = 12; i >= 0; i--)
                {
                    if (i == 4 || i == 3)
                    {
                        tmp = "-" + i.ToString("D2") + ":30";
                        source.Rows.Add(tmp, tmp);

                        tmp = "-" + i.ToString("D2") + ":00";
                    }
                    else
                    {
                        if (i == 0)
                        {
                            tmp = i.ToString("D2") + ":00";
                        }
                        else
                        {
                            tmp = "-" + i.ToString("D2") + ":00";
                        }
                    }

                    source.Rows.Add(tmp, tmp);
                }

                // Positive offsets run from +01:00 to +13:00. For i = 3, 4, 6 and 9 a ":30" entry
                // follows the whole hour, and for i = 5 both "+05:30" and "+05:45" follow
                // "+05:00".
                for (int i = 1; i < 14; i++)
                {
                    if (i == 3 || i == 4 || i == 5 || i == 6 || i == 9)
                    {
                        tmp = "+" + i.ToString("D2") + ":00";
                        source.Rows.Add(tmp, tmp);

                        tmp = "+" + i.ToString("D2") + ":30";
                        if (i == 5)
                        {
                            source.Rows.Add(tmp, tmp);
                            tmp = "+" + i.ToString("D2") + ":45";
                        }
                    }
                    else
                    {
                        tmp = "+" + i.ToString("D2") + ":00";
                    }

                    source.Rows.Add(tmp, tmp);
                }

                lookUp.ValueMember = "key";
                lookUp.DisplayMember = "text";
                lookUp.DataSource = source;

                e.RepositoryItem = lookUp;
            }
            else if (paramType == typeof(bool))
            {
                RepositoryItemCheckEdit boolControl = new RepositoryItemCheckEdit();
                // AutoHeight is turned off so the check box does not change the row height.
                boolControl.AutoHeight = false;
                e.RepositoryItem = boolControl;
            }
            else if (paramType == typeof(List<string>) || _PropertiesAsLists.ContainsKey(code))
            {
                //LookUp Control
                RepositoryItemLookUpEdit lookUp = new RepositoryItemLookUpEdit();
                lookUp.PopupSizeable = false;
                lookUp.PopupBorderStyle = PopupBorderStyles.Default;
                lookUp.BestFitMode = BestFitMode.BestFit;
                lookUp.ShowFooter = false;
                lookUp.ShowHeader = false;
                lookUp.ShowLines = false;
                lookUp.NullText = string.Empty;

                LookUpColumnInfo col = new LookUpColumnInfo("key");
                col.Visible = false;
                lookUp.Columns.Add(col);
                col = new LookUpColumnInfo("text");
                lookUp.Columns.Add(col);

                DataTable source = new DataTable();
                DataColumn idk = new DataColumn("key", typeof(string));
                source.Columns.Add(idk);
                idk = new DataColumn("text", typeof(string));
                source.Columns.Add(idk);

                foreach (string key in (List<string>)_PropertiesAsLists[code])
                {
                    // The display text is translated from "ReportParameter_<code>_<VALUE>", with
                    // the value upper-cased. For example, code ORDER with value asc uses
                    // "ReportParameter_ORDER_ASC", while the stored key stays "asc".
                    string keyText = LanguagePack.Instance.Translate("ReportParameter_" +
                        code + "_" + key.ToUpperInvariant());
                    source.Rows.Add(key, keyText);
                }

                lookUp.ValueMember = "key";
                lookUp.DisplayMember = "text";
                lookUp.DataSource = source;

                e.RepositoryItem = lookUp;
            }
        }
        #endregion

        #region Editors events handling
        /// <summary>
        /// Tes the e sign changed.
        /// </summary>
        /// <param name="isNegative">if set to <c>true</c> if it's negative.</param>
        void te_eSignChanged(bool isNegative)
        {
            // Stores the sign flag in EditorValue for the focused row. ReportValues reads it there
            // and makes TimeSpan values negative when it is true.
            int row = gvProperties.FocusedRowHandle;
            DataTable table = (DataTable)propertyGrid.DataSource;
            table.Rows[row]["EditorValue"] = isNegative;
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Releases the unmanaged resources used by the Control and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the base class releases everything it
            // owns.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
