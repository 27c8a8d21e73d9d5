/*
 * A tree item for one scatter (XY) parameter series. It keeps the chart view model it belongs to
 * and turns the series' status into display text and a visibility flag for that text.
 */
using FENROBEX.Client.Infrastructers.Enums;
using System;
using System.ComponentModel;
using FENROBEX.Data.Common;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Measurements;
using FENROBEX.Translator;


namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// ScatterParameterSeriesTreeViewModel class.
    /// </summary>
    public class ScatterParameterSeriesTreeViewModel : InvestigationValueTreeItem<MeasurementParametersXYDataSource>
    {
        /// <summary>
        /// Always passes ScatterDataParameters as the item type to the base, together with the
        /// series data source and the optional check settings.
        /// </summary>
        public ScatterParameterSeriesTreeViewModel(string serverURL, Guid compID, Guid chartID, Guid viewID, MeasurementParametersXYDataSource parameterSource, string displayName,
            CommonInvestigationTreeViewModel parentTreeItem, ChartViewModelBase chartVM, IsCheckSettings ischeckSettings = null)
            : base(serverURL, compID, chartID, viewID, InvestigationTreeItemType.ScatterDataParameters, parameterSource, displayName, parentTreeItem, ischeckSettings)
        {
            ParentChart = chartVM;
        }

        /// <summary>
        /// Set only by the constructor, so the item keeps the chart it was created for.
        /// </summary>
        public ChartViewModelBase ParentChart { get; private set; }

        public string Status
        {
            get
            {
                // The text shown is the description of the series status value.
                return EnumHelper.Description(Value.Status);
            }
        }

        /// <summary>
        /// Read together with Status: the text is shown only when the status is not OK.
        /// </summary>
        public bool IsStatusVisible
        {
            get
            {
                // Any status other than Success shows the status text, including NoData.
                return Value.Status != PQZStatus.OK;
            }
        }
    }
}
