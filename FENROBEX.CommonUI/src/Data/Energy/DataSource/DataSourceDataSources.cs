/*
 * Provides data sources for energy widgets through a shared base class. The base holds plot
 * series, comparison series, billing spreadsheet rows and headers, and an export delegate. Each
 * subclass only fixes the chart display type passed to the base. Items cannot be added or removed
 * one by one; data is assigned through the list properties instead. The base also converts the
 * first and last timestamps of the last series from UTC to local time, using the localization
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;
using TelroLor;

namespace FENROBEX.CommonUI.Data.Energy.DataSource
{
    public class BarsWidgetChartDataSource : CustomWidgetChartDataSourceBase
    {
        public BarsWidgetChartDataSource() : base(ChartDisplayType.EnergyBars) { }
    }

    public class BillingWidgetGridDataSource : CustomWidgetChartDataSourceBase
    {
        public BillingWidgetGridDataSource() : base(ChartDisplayType.EnergyBilling) { }
    }

    public class CustomWidgetChartDataSourceBase : ChartDataSourceBase
    {
        public CustomWidgetChartDataSourceBase(ChartDisplayType type) : base(type) { }

        protected CustomWidgetChartDataSourceBase(CustomWidgetChartDataSourceBase other) : base(other) { }

        public List<SeriesData> Series { get; set; } = new List<SeriesData>();

        public List<SeriesData> CompareSeries { get; set; } = new List<SeriesData>();

        /// <summary>
        /// Unsupported: this source is filled through Series and the other lists, not item by item.
        /// </summary>
        public override void AddDataSourceItem(IDataSourceBase dataSourceItem)
        {
            throw new NotSupportedException();
        }

        public override object Clone()
        {
            return new CustomWidgetChartDataSourceBase(this);
        }

        /// <summary>
        /// Only Series is checked, so a source that has comparison data but no Series still counts
        /// as empty; a null Series also counts as empty.
        /// </summary>
        public override bool IsEmpty()
        {
            if (this.Series == null || this.Series.Count == 0)
            {
                return true;
            }
            return false;
        }

        public override void RemoveDataSourceItem(IDataSourceBase dataSourceItem)
        {
            throw new NotSupportedException();
        }

        public List<List<string>> BillingExcelData { get; set; } = new List<List<string>>();
        public List<string> BillingExcelHeaders { get; set; } = new List<string>();

        /// <summary>
        /// Uses the first point of the last series. When there is no series, or that point has no
        /// UTC timestamp, a default PQZDateTime is returned.
        /// </summary>
        internal PQZDateTime GetLocalStartTime(List<SeriesData> sd)
        {
            if (sd != null && sd.Count > 0)
            {
                var p = sd.Last().Points[0];
                if (p.UtcTimeStamp.HasValue)
                {
                    IUtcOffsetSettings utcOffset = LocalizationSettings.Instance.UtcOffset;
                    var startTime = sd.Last().Points[0];
                    return utcOffset.ConvertFromUTC(startTime.UtcTimeStamp.Value);
                }
            }
            return new PQZDateTime();
        }

        /// <summary>
        /// Same rule as GetLocalStartTime, but taken from the last point of the last series.
        /// </summary>
        internal PQZDateTime GetLocalEndTime(List<SeriesData> sd)
        {
            if (sd != null && sd.Count > 0)
            {
                var p = sd.Last().Points.Last();
                if (p.UtcTimeStamp.HasValue)
                {
                    IUtcOffsetSettings utcOffset = LocalizationSettings.Instance.UtcOffset;
                    var endTime = sd.Last().Points.Last();
                    return utcOffset.ConvertFromUTC(endTime.UtcTimeStamp.Value);
                }
            }
            return new PQZDateTime();
        }

        /// <summary>
        /// Caller-supplied export routine that takes the output stream and the export type and
        /// returns a status; it stays null until assigned.
        /// </summary>
        public Func<System.IO.Stream, ExportDataType, PQZStatus> ExportData { get; set; }
    }

    public class PieWidgetChartDataSource : CustomWidgetChartDataSourceBase
    {
        public PieWidgetChartDataSource() : base(ChartDisplayType.EnergyPie) { }
    }

    public class TableWidgetDataSource : CustomWidgetChartDataSourceBase
    {
        public TableWidgetDataSource() : base(ChartDisplayType.EnergyTable) { }
    }

    public class TrendWidgetChartDataSource : CustomWidgetChartDataSourceBase
    {
        public TrendWidgetChartDataSource() : base(ChartDisplayType.EnergyTrend) { }
    }
}
