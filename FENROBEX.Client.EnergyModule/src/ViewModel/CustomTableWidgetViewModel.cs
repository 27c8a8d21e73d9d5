/*
 * Presents energy series as a text table. RebuildChart fetches the primary series and, if
 * requested, the compare series, then lays them out on the dispatcher thread in a DataTable with
 * one row per time stamp and one column per series, with compare columns interleaved beside their
 * primary ones. The table is stored in the widget's WidgetTableData, so ParametersTable and
 * ParametersView read whatever the last rebuild left there. A TableWidgetDataSource holding the
 * same series as numeric points is rebuilt alongside the table. The remaining accessors derive a
 * name, a time range, resolutions and the compare offset from the stored table and resolution
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Energy.DataSource;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.Measurements;
using FENROBEX.Translator;
using TelroLor;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    [Serializable]
    public class CustomTableWidgetViewModel : CustomChartWidgetViewModel, IWidgetTableLayoutProvider, IWidgetCommonLayoutProvider
    {
        private readonly string TIME_STAMP_TITLE = TranslationManager.Instance.TranslateOrSetDefault("Investigation_GridChart_TimeStampColumnCaption", "Time Stamp");

        private WidgetTableData WidgetTableData => WidgetData.Item2 as WidgetTableData;

        /// <summary>
        /// The notification state is set before any fetch. Only the dispatcher block is inside the
        /// try, so an exception from BuildSeries propagates to the caller instead of setting the
        /// error state.
        /// </summary>
        public override async Task RebuildChart(ResolutionObject resolution, string notificationMessage)
        {
            VisualState= WizardVisualState.NotificationMessage;
            NotificationMessage = notificationMessage;
            // The stored resolution follows the parent's sub-resolution only when the parent is
            // not comparing; whether a comparison is built depends on the resolution argument.
            if (!Parent.ResolutionObject.CompareTo)
            {
                WidgetTableData.Resolution = Parent.ResolutionObject.SubResolution;
            }
            // Both builds run one after the other on the caller's context; compareSeries stays
            // null when there is no comparison.
            var series = await BuildSeries(false);
            List<SeriesBase> compareSeries = resolution.CompareTo
                ? await BuildSeries(true)
                : null;

            _dispatcher.Invoke(() =>
            {
                try
                {
                    // Assigning through ParametersTable writes WidgetTableData.TableData, so a
                    // missing table is created and stored before it is emptied.
                    if (WidgetTableData.TableData == null)
                    {
                        ParametersTable = new DataTable();
                    }
                    else
                    {
                        ParametersTable = WidgetTableData.TableData;
                    }

                    ParametersTable.Rows.Clear();
                    ParametersTable.Columns.Clear();

                    var dataTable = new DataTable();
                    dataTable.TableName = "chartTable";
                    dataTable.Columns.Add(TIME_STAMP_TITLE, typeof(string));

                    // Columns run Time Stamp first, then for each series its primary column and,
                    // when comparing, its compare column. For units kWh and name Total the caption
                    // is "[kWh] Total ", and a compare caption also appends the compare series'
                    // first time stamp. compareSeries is read by the same index i, so it needs at
                    // least as many entries as series, and each entry must be a SeriesDateTime.
                    var captionTemplate = "[{0}] {1} ";
                    for (var i = 0; i < series.Count; i++)
                    {
                        var currSeries = (SeriesDateTime)series[i];
                        var caption = string.Format(captionTemplate, currSeries.Units, currSeries.Name);
                        dataTable.Columns.Add(caption, typeof(string));
                        if (resolution.CompareTo)
                        {
                            currSeries = (SeriesDateTime)compareSeries[i];
                            caption = string.Format(captionTemplate, currSeries.Units, currSeries.Name) + currSeries.TimeStamps[0];
                            dataTable.Columns.Add(caption, typeof(string));
                        }
                    }

                    if (series.Count > 0)
                    {
                        // Rows come from the first series' time stamps, converted from UTC with
                        // the configured offset and formatted as text. Every other series is
                        // written into these rows by position, so none may have more values than
                        // the first series has time stamps.
                        var chartTable = series[0] as SeriesDateTime;

                        for (var r = 0; r < chartTable.TimeStamps.Count; r++)
                        {
                            var row = dataTable.NewRow();
                            var format = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.D_MM_YYYY_HH_MM_SS_OLD, true);
                            row[0] = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(chartTable.TimeStamps[r]).ToString(format);
                            dataTable.Rows.Add(row);
                        }

                        var columnIndex = 1;
                        
                        
                        // The grid source is replaced only when series exist. With no series, the
                        // table keeps just the time-stamp column and no rows, and the previous
                        // grid source stays in place.
                        _gridDataSource= new TableWidgetDataSource();
                        
                        
                        
                        for (var i = 0; i < series.Count; i++)
                        {
                            var currSeries = series[i];

                            for (var r = 0; r < currSeries.Values.Count; r++)
                            {
                                dataTable.Rows[r][columnIndex] = currSeries.Values[r].FormatEnergyValue(currSeries.Units);
                            }

                            columnIndex++;


                            var commonSeriesData= CreateCommonSeriesData(currSeries as SeriesDateTime);
                            _gridDataSource.Series.Add(commonSeriesData);

                            if (resolution.CompareTo)
                            {
                                currSeries = compareSeries[i];

                                for (var r = 0; r < currSeries.Values.Count; r++)
                                {
                                    // Compare values are formatted with the units of the matching
                                    // primary series.
                                    dataTable.Rows[r][columnIndex] = currSeries.Values[r].FormatEnergyValue(series[i].Units);
                                }

                                columnIndex++;
                                
                                 commonSeriesData= CreateCommonSeriesData(currSeries as SeriesDateTime);
                                _gridDataSource.CompareSeries.Add(commonSeriesData);
                            }
                        }
                    }

                    // The newly built table replaces the cleared one in TableData. ParametersView
                    // is derived from it, so its change is raised by name.
                    ParametersTable = dataTable;
                    RaisePropertyChanged("ParametersView");

                    VisualState = WizardVisualState.Normal;
                    NotificationMessage = "";
                }
                catch (Exception ex)
                {
                    // Any failure while laying out the table shows the translated error message
                    // and is logged.
                    VisualState = WizardVisualState.Error;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Energy_FailToBuildChart_Message", "Fail to build chart");
                    UILoggerUtils.LogException(ex);
                }
            });
        }

        protected override IEnumerable<SelectedParametersData> GetSelectedParametes()
        {
            return WidgetTableData.SelectedParameters;
        }
              
        /// <summary>
        /// Converts a series into CommonUI points, one per value, each marked as a value, with Y
        /// narrowed to float and the time stamp taken from the same position. TimeStamps must
        /// therefore be at least as long as Values. A null series gives an empty SeriesData.
        /// </summary>
        private static FENROBEX.CommonUI.Data.SeriesData CreateCommonSeriesData(SeriesDateTime CurrentProjectSeries)
        {
            var result= new FENROBEX.CommonUI.Data.SeriesData();

            if (  CurrentProjectSeries == null)
                return result;
            
            result.SeriesName=CurrentProjectSeries.Name;
            result.Units=CurrentProjectSeries.Units;
            
            for (var r = 0; r < CurrentProjectSeries.Values.Count; r++)
            {
                var point= new Point
                {
                    Status = DataValueStatus.Value,
                    Y = (float)CurrentProjectSeries.Values[r] ,
                    UtcTimeStamp = CurrentProjectSeries.TimeStamps[r]
                };

                result.Points.Add(point);
            }
            return result;
        }

        /// <summary>
        /// Backed by WidgetTableData.TableData, so the table lives with the widget data rather than
        /// in this view model.
        /// </summary>
        public DataTable ParametersTable
        {
            get
            {
                return WidgetTableData.TableData;
            }
            set
            {
                WidgetTableData .TableData = value;
            }
        }

        /// <summary>
        /// Null when no table is stored.
        /// </summary>
        public DataView ParametersView => ParametersTable?.DefaultView;

        /// <summary>
        /// Shifts a time back by the compare offset and renders it as a short date in parentheses
        /// with a leading space. For example, with a seven-day offset the result is the date one
        /// week earlier.
        /// </summary>
        public string GetCompareToDate(PQZDateTime time)
        {
            var date = new DateTime(time.TicksDateTimeFormat - WidgetTableData.CompareOffset.TicksDateTimeFormat);
            var format = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.ShortDate, true);
            return " (" + date.ToString(format) + ")";
        }

        public DataTable GetDataTable()
        {
            return ParametersTable;
        }

        public List<MeasurementParameterBase> GetSelectedParameters()
        {
            return WidgetTableData.GetSelectedParameters();
        }

        /// <summary>
        /// Reads the first row's formatted time-stamp text back with DateTime.TryParse. If parsing
        /// fails, the out value is default(DateTime), and that is what gets wrapped. An empty table
        /// gives PQZDateTime.MinValue.
        /// </summary>
        public PQZDateTime GetWidgetStartTime()
        {
            if (ParametersTable.Rows.Count > 0)
            {

                DateTime startDateTime = new DateTime();
                DateTime.TryParse(ParametersTable.Rows[0].ItemArray[0].ToString(), out startDateTime);
                return new PQZDateTime(startDateTime);
            }

            return PQZDateTime.MinValue;
        }

        /// <summary>
        /// Works like GetWidgetStartTime but reads the last row.
        /// </summary>
        public PQZDateTime GetWidgetEndTime()
        {
            if (ParametersTable.Rows.Count > 0)
            {
                DateTime endDateTime = new DateTime();
                DateTime.TryParse(ParametersTable.Rows[ParametersTable.Rows.Count - 1].ItemArray[0].ToString(), out endDateTime);
                return new PQZDateTime(endDateTime);
            }
            return PQZDateTime.MinValue;
        }

        /// <summary>
        /// When comparing, returns the start time moved back by the compare offset, measured in
        /// TicksTelroLor; otherwise returns PQZDateTime.MinValue.
        /// </summary>
        public PQZDateTime GetWidgetCompareStartTime()
        {
            if (WidgetData != null && WidgetData.Item2.ResolutionObject != null && WidgetData.Item2.ResolutionObject.CompareTo)
            {
                return new PQZDateTime(GetWidgetStartTime().TicksTelroLor - WidgetData.Item2.CompareOffset.TicksTelroLor);
            }
            return PQZDateTime.MinValue;
        }

        /// <summary>
        /// Mirrors GetWidgetCompareStartTime for the end time, but returns PQZDateTime.MaxValue
        /// when not comparing.
        /// </summary>
        public PQZDateTime GetWidgetCompareEndTime()
        {
            if (WidgetData != null && WidgetData.Item2.ResolutionObject != null && WidgetData.Item2.ResolutionObject.CompareTo)
            {
                return new PQZDateTime(GetWidgetEndTime().TicksTelroLor - WidgetData.Item2.CompareOffset.TicksTelroLor);
            }
            return PQZDateTime.MaxValue;
        }

        /// <summary>
        /// Column 0 holds time stamps, so column 1 is the first series' column. The name uses that
        /// column's caption when at least two columns exist and falls back to the plural label
        /// otherwise.
        /// </summary>
        public string GetWidgetName()
        {
            var chartTable = GetDataTable();
            if (chartTable != null && chartTable.Columns != null && chartTable.Columns.Count > 1)
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Common_Export_ReportTable_STR", "Table") + " - " + chartTable.Columns[1].ColumnName;
            }
            return TranslationManager.Instance.TranslateOrSetDefault("Common_Export_ReportTables_STR", "Tables");
        }

        public string GetResolution()
        {
            if (WidgetData != null && WidgetData.Item2.ResolutionObject != null)
            {
                return WidgetData.Item2.ResolutionObject.Resolution.Description();
            }

            return string.Empty;
        }

        /// <summary>
        /// When comparing, this returns CompareToResolution while GetCompareResolution returns
        /// SubResolution. Without a comparison, this returns SubResolution and GetCompareResolution
        /// returns an empty string.
        /// </summary>
        public string GetSubResolution()
        {
            if (WidgetData != null && WidgetData.Item2.ResolutionObject != null && WidgetData.Item2.ResolutionObject.CompareTo)
            {
                return WidgetData.Item2.ResolutionObject.CompareToResolution.Description();
            }

            if (WidgetData != null && WidgetData.Item2.ResolutionObject != null)
            {
                return WidgetData.Item2.ResolutionObject.SubResolution.Description();
            }

            return string.Empty;
        }

        public string GetCompareResolution()
        {
            if (WidgetData != null && WidgetData.Item2.ResolutionObject != null && WidgetData.Item2.ResolutionObject.CompareTo)
            {
                return WidgetData.Item2.ResolutionObject.SubResolution.Description();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns zero when no widget data is set.
        /// </summary>
        public PQZTimeSpan GetCompareOffset()
        {
            if (WidgetData != null && WidgetData.Item2 != null)
            {
                return WidgetData.Item2.CompareOffset;
            }

            return PQZTimeSpan.Zero;
        }
    }
}
