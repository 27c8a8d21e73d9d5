/*
 * Turns chart layouts into a spreadsheet model (ExcelData made of sheets, each holding ordered
 * blocks) and passes that model to ExcelEngine, which writes it to the caller's stream.
 * ExportFromView groups the visible charts by display type. It builds one ExcelData per chart with
 * a per-type builder, then folds the charts of a group into one base chart, either by appending
 * columns, by appending rows, or by moving image blocks onto the base image sheet. Most per-chart
 * builders put an image sheet at index 0 and a data sheet at index 1, and the merge code reads
 * blocks by those fixed indexes and by fixed column positions. ExportFromChart builds one chart
 * with no merging, or hands billing widgets to their own export delegate. Several builders write
 * start and end times back to the shared view data source, swap its time-sync object for a while,
 * or pad series in place, so call order affects what later readers see.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Excel;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Data.Energy.DataSource;
using DocumentFormat.OpenXml.Spreadsheet;
using System.IO;
using FENROBEX.Data.Common.Units;
using TelroLor;
using DevExpress.Data.Extensions;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// Only ExportFromView and ExportFromChart produce workbook content. The other IExportData
    /// members return OK straight away.
    /// </summary>
    public class ExportToMSExcel:IExportData
    {
        #region Constants
        private const double DEFAULT_COLUMN_WIDTH = 25d;
        /// <summary>
        /// These static readonly captions are looked up once, when the type is first initialized. A
        /// language change made after that does not reach them.
        /// </summary>
        private static readonly string IMAGE_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Common_Export_SheetTitle_Image", "Image");
        private static readonly string DATA_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Common_Export_SheetTitle_Data", "Data");
        private static readonly string COMPARE_DATA_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Common_Export_SheetTitle_CompareData", "CompareData");
        /// <summary>
        /// This value serves as the fallback top harmonic, as the row count and sample-column count
        /// of a cyclic histogram, and as the width of the spacer row placed between merged cyclic
        /// histograms.
        /// </summary>
        private const int HARMONIC_MAX_NUMBER = 1024;
        private const int HARMONIC_MIN_NUMBER = 0;
        /// <summary>
        /// This is a composite format with up to six optional decimals. Trailing zeros are dropped,
        /// so an angle of 90 prints as "90" and 12.3456789 prints as "12.345679".
        /// </summary>
        private const string DEFAULT_PHASOR_ANGLE_PRECISION_FORMAT = "{0:0.######}";
        private static readonly string NOMINAL_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Common_Caption_Nominal", "Nominal");
        private const double DEFAULT_ROW_HEGHT = 15.5;
        private const int DEFAULT_SPACING = 2;
        /// <summary>
        /// This factor is used for percent-of-nominal values and for the relative and cumulative
        /// shares in statistics. For example, 0.25 of nominal becomes 25.
        /// </summary>
        private const float ONE_HUNDRED_PERCENTAGE = 100f;
        /// <summary>
        /// This limit applies after consecutive duplicate rows have been removed. It caps one
        /// chart's scatter data sheet, not the merged sheet of a view.
        /// </summary>
        private const int SCATTER_CHART_EXPORT_MAX_ROWS = 70000;
        #endregion

        #region Private Methods
        /// <summary>
        /// Entry point for a whole view. When trendCharts is given and its count matches the trend
        /// group, its items replace the layouts' own data sources, matched by position.
        /// </summary>
        public PQZStatus ExportFromView(Stream stream, IViewLayoutProvider viewLayoutProvider, bool scaleUnits, string templatePath = null,
            IEnumerable<MeasurementParametersChartDataSource> trendCharts = null)
        {
            // The workbook status comes straight from ExcelEngine. A view with no exportable chart
            // still reaches the engine, with the placeholder sheet that CreateViewExportData adds.
            ExcelData excelData = CreateViewExportData(viewLayoutProvider, trendCharts, scaleUnits);
            return ExcelEngine.ExportToExcel(stream,excelData);
        }

        private ExcelData CreateViewExportData(IViewLayoutProvider viewLayoutProvider
            , IEnumerable<MeasurementParametersChartDataSource> trendCharts,bool scaleUnits)
        {
            // Sheets from every chart group go into this one ExcelData, in the order the groups
            // appear, which is the order GroupBy first meets each ChartType.
            ExcelData excelData = new ExcelData();
            // Only charts with display settings and IsChartVisible set are exported. They are
            // grouped by ChartType, so each group ends up as one shared image sheet and one shared
            // data sheet.
            IEnumerable<IGrouping<ChartDisplayType, IChartLayoutProvider>> chartDataSourceGroupByPageType =
                viewLayoutProvider.GetChartProviders().
                    Where(chartLayout => chartLayout.ChartDataSource.ChartDisplaySettings != null && chartLayout.ChartDataSource.ChartDisplaySettings.IsChartVisible).GroupBy
                    (chartDS => chartDS.ChartDataSource.ChartType);

            if (chartDataSourceGroupByPageType != null)
            {
                foreach (IGrouping<ChartDisplayType, IChartLayoutProvider> chartLayoutGroup in chartDataSourceGroupByPageType)
                {
                    // exportedData stays null when the builder throws, when the group is None, or
                    // when the group key matches no case below. In each of those cases nothing is
                    // added for the group.
                    ExcelData exportedData = null;
                    // A failure in one chart kind is logged and that kind is skipped, so the other
                    // kinds still reach the workbook.
                    try
                    {                     
                        // The switch has no default branch. A group whose ChartType is not listed,
                        // such as the energy widget kinds handled only in CreateChartExportData,
                        // leaves exportedData null, so that group adds no sheets.
                        switch (chartLayoutGroup.Key)
                        {
                            case ChartDisplayType.Trend:
                            case ChartDisplayType.RealTimeTrend:
                            case ChartDisplayType.RealTimeWaveform:
                                // The same trendCharts override goes to all three trend-like
                                // kinds. CreateExportDataForTrendCharts uses it only when its
                                // count equals the size of the group it receives.
                                exportedData = CreateExportDataForTrendCharts(chartLayoutGroup, trendCharts, scaleUnits);
                                break;
                            case ChartDisplayType.Spectrum:
                            case ChartDisplayType.RealTimeSpectrum:
                                exportedData = CreateExportDataForSpectrumCharts(chartLayoutGroup);
                                break;
                            case ChartDisplayType.Grid:
                                exportedData = CreateExportDataForGridCharts(chartLayoutGroup, scaleUnits);
                                break;
                            case ChartDisplayType.ScatterParameter:
                                exportedData = CreateExportDataForScatterParameterCharts(chartLayoutGroup, scaleUnits);
                                break;
                            case ChartDisplayType.ScatterEvent:
                                exportedData = CreateExportDataForScatterEventsCharts(chartLayoutGroup);
                                break;
                            // Unipede shares the scatter-events builder. That builder picks the
                            // events list by group key.
                            case ChartDisplayType.Unipede:
                                exportedData = CreateExportDataForScatterEventsCharts(chartLayoutGroup);
                                break;
                            case ChartDisplayType.Event:
                                exportedData = CreateExportDataForEventsCharts(chartLayoutGroup);
                                break;
                            case ChartDisplayType.Statistics:
                                exportedData = CreateExportDataForStatisticsCharts(chartLayoutGroup);
                                break;
                            case ChartDisplayType.Phasor:
                            case ChartDisplayType.RealTimePhasor:
                                exportedData = CreateExportDataForPhasorCharts(chartLayoutGroup, scaleUnits);
                                break;
                            case ChartDisplayType.CyclicHistogram:
                                exportedData = CreateExportDataForCyclicHistogramCharts(chartLayoutGroup);
                                break;
                            case ChartDisplayType.Summary:
                                exportedData = CreateExportDataForSummaryCharts(chartLayoutGroup);
                                break;
                            case ChartDisplayType.Energy:
                                exportedData = CreateExportDataForEnergyCharts(chartLayoutGroup, scaleUnits);
                                break;
                            case ChartDisplayType.None:
                                break;
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        // After logging, the loop moves on to the next group with exportedData
                        // still null.
                        UILoggerUtils.LogException(ex);
                    }

                    if (exportedData != null)
                    {
                        // The group's sheets are appended as built. Each builder has already
                        // prefixed the sheet names with its group description, which keeps the
                        // names of different kinds distinct.
                        excelData.ExcelSheets.AddRange(exportedData.ExcelSheets);
                    }
                }
                // Excel needs at least one sheet. If every group failed or was skipped, a
                // placeholder sheet with one spacing block is written, named after the status
                // description.
                if (excelData.ExcelSheets.Count == 0)
                {
                    // This placeholder is added only when the grouping produced no sheets at all.
                    ExcelDataSheet errorSheet = new ExcelDataSheet();
                    errorSheet.SheetName = PQZStatus.OperationInProgress.Description();
                    errorSheet.ExcelBlocks = new List<IExcelDataBlock>() { new ExcelSpacingBlock(1) };
                    excelData.ExcelSheets.Add(errorSheet);
                }
            }

            return excelData;
        }

        /// <summary>
        /// Create one sheet with one block of columns and data.
        /// </summary>
        /// <param name="chartLayoutGroup"></param>
        /// <returns></returns>
        private ExcelData CreateExportDataForGridCharts(IGrouping<ChartDisplayType, IChartLayoutProvider> chartLayoutGroup, bool scaleUnits)
        {
            // An empty group returns null. The caller treats null as nothing to add.
            if (chartLayoutGroup.Count() == 0)
            {
                return null;
            }

            // The grid builder adds no image sheet, so each chart's data block sits at
            // ExcelSheets[0].ExcelBlocks[0], which is where the code below reads it.
            List<ExcelData> charts = new List<ExcelData>();
            foreach (IChartLayoutProvider chartLayout in chartLayoutGroup)
            {
                ExcelData chartData = CreateChartExportDataForGridChartDataSource(chartLayout.ChartDataSource as GridChartDataSource, chartLayout, scaleUnits);
                charts.Add(chartData);
            }

            // The chart with the most rows becomes the base block, so every other chart's rows fit
            // below its row count. Shorter charts are padded with "" up to that count. When
            // several charts tie, the first one wins.
            int maxRowCount = charts.Max(x => (x.ExcelSheets[0].ExcelBlocks[0] as ExcelDataBlock).DataRows.Count);
            ExcelData sampleChart = charts.First(x => (x.ExcelSheets[0].ExcelBlocks[0] as ExcelDataBlock).DataRows.Count == maxRowCount);
            // The group description is prefixed once, to the base chart's sheet only, because the
            // other charts' sheets are dropped after merging.
            sampleChart.ExcelSheets[0].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[0].SheetName;
            // The base chart's block is changed in place. The ExcelData returned at the end is the
            // base chart, so every append below ends up in the exported sheet.
            ExcelDataBlock resultDataBlock = sampleChart.ExcelSheets[0].ExcelBlocks[0] as ExcelDataBlock;
            // Once the base is removed from the list, the loops below walk only the charts still
            // to be merged into it.
            charts.Remove(sampleChart);

            //Validate if params resolution is different.
            bool isParamResDiff = false;
            // One chart whose times differ is enough to switch on time-column copying for every
            // other chart, including charts whose times match the base. For example, with a
            // 1-minute base and two other charts at 1 minute and 10 minutes, both others get their
            // own time column.
            foreach (ExcelData ch in charts)
            {
                ExcelDataBlock dataBlock = (ExcelDataBlock)ch.ExcelSheets[0].ExcelBlocks[0];
                if (IsDifferentParamsResolution(dataBlock, resultDataBlock))
                {
                    isParamResDiff = true;
                    break;
                }
            }

            // paramsIndex counts the extra time columns. It is also the suffix for repeated value
            // headers, so a repeated column from the n-th copied chart carries the same number as
            // that chart's time column. While every resolution matches, it stays 0 and is not
            // used.
            int paramsIndex = 0;
            foreach (ExcelData ch in charts)
            {
                ExcelDataBlock dataBlock = (ExcelDataBlock)ch.ExcelSheets[0].ExcelBlocks[0];

                if (isParamResDiff)
                {
                    // The extra time column is named after the chart's first header plus a running
                    // index, so "Date and Time1", "Date and Time2" stay distinct.
                    resultDataBlock.ColumnsHeaders.Add(dataBlock.ColumnsHeaders[0] + ++paramsIndex);
                    // Every append to ColumnsHeaders is paired with an append to
                    // ColumnsCellValues, so the two lists stay the same length and column j's type
                    // sits at index j.
                    resultDataBlock.ColumnsCellValues.Add(dataBlock.ColumnsCellValues[0]);

                    int i = 0;
                    // Cells are copied row by row by index. The base has the most rows, so each
                    // DataRows[i] of the base exists for every i of the other chart.
                    for (; i < dataBlock.DataRows.Count; i++)
                    {
                        resultDataBlock.DataRows[i].Add(dataBlock.DataRows[i][0]);
                    }

                    // Let's add some empty cells.
                    for (; i < resultDataBlock.DataRows.Count; i++)
                    {
                        // Padding keeps every base row the same length, so the next appended
                        // column lands at the same cell index in every row.
                        resultDataBlock.DataRows[i].Add("");
                    }
                }

                // Column 0 is the time column, so merging starts at 1. A header that already
                // exists is skipped unless the resolutions differ; in that case it is re-added
                // with the current paramsIndex as a suffix.
                for (int j = 1; j < dataBlock.ColumnsHeaders.Count; j++)
                {
                    // Contains compares the full header text, so "V1" and "V1 " count as different
                    // headers.
                    bool isHeaderExist = resultDataBlock.ColumnsHeaders.Contains(dataBlock.ColumnsHeaders[j]);
                    // This re-checks this chart against the base, which already has columns
                    // appended from earlier charts.
                    if (IsDifferentParamsResolution(dataBlock, resultDataBlock) || !isHeaderExist)
                    {
                        //Add header and value to result block
                        string headerName = isHeaderExist ? (dataBlock.ColumnsHeaders[j] + paramsIndex) : (dataBlock.ColumnsHeaders[j]);
                        resultDataBlock.ColumnsHeaders.Add(headerName);
                        resultDataBlock.ColumnsCellValues.Add(dataBlock.ColumnsCellValues[j]);

                        int i = 0;
                        for (; i < dataBlock.DataRows.Count; i++)
                        {
                            resultDataBlock.DataRows[i].Add(dataBlock.DataRows[i][j]);
                        }

                        // Let's add some empty cells.
                        for (; i < resultDataBlock.DataRows.Count; i++)
                        {
                            resultDataBlock.DataRows[i].Add("");
                        }
                    }
                }
            }

            // The other charts' ExcelData objects are dropped here. Only cells copied into the
            // base survive, and grid rows that came from the grid view are shared lists, so they
            // have been extended in place.
            return sampleChart;
        }

        /// <summary>
        /// Two blocks count as different resolution when the first cell of row 0 or row 1 differs.
        /// These cells hold the time column when a block has the usual time-first layout.
        /// </summary>
        private bool IsDifferentParamsResolution(ExcelDataBlock excelDataBlock, ExcelDataBlock resultDataBlock)
        {
            // With an empty base block neither condition holds, so the result stays false and no
            // time columns are copied.
            bool isDiff = false;
            try
            {
                // If first computed date has different result
                if (resultDataBlock.DataRows.Count > 0 && resultDataBlock.DataRows[0].Count > 0
                    && excelDataBlock.DataRows[0][0] != resultDataBlock.DataRows[0][0] ||
                    // Or if any other computed date in the second col has different result.
                    resultDataBlock.DataRows.Count > 1 && resultDataBlock.DataRows[0].Count > 1 && excelDataBlock.DataRows[1][0] != resultDataBlock.DataRows[1][0])
                {
                    // The condition is parsed as (first-row test) || (second-row test), because &&
                    // binds tighter than ||. Either cell differing is enough. The cells are
                    // strings, so != compares their text.
                    isDiff = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example the other block having no row 0 or row 1 while the
                // base does, counts as a different resolution. The caller then copies that chart's
                // time column.
                isDiff = true;
                UILoggerUtils.LogException(ex);
            }
            return isDiff;
        }

        /// <summary>
        /// Create one sheet with one block of columns and data.
        /// </summary>
        /// <param name="chartLayoutGroup"></param>
        /// <returns></returns>
        private ExcelData CreateExportDataForSummaryCharts(IGrouping<ChartDisplayType, IChartLayoutProvider> chartLayoutGroup)
        {
            // Summary rows are keyed by component (column 0) and parameter (column 1). A row from
            // a later chart is appended only if that pair is not already in the base chart. New
            // rows are not added to the lookup, so the same pair coming from two later charts is
            // kept twice.
            if (chartLayoutGroup.Count() == 0)
            {
                return null;
            }

            // Each summary chart produces a single sheet, with no image, holding one block with
            // five text columns: component, parameter, min, max and average.
            List<ExcelData> charts = new List<ExcelData>();
            foreach (IChartLayoutProvider chartLayout in chartLayoutGroup)
            {
                ExcelData chartData = CreateChartDataForSummaryChart(chartLayout.ChartDataSource as MeasurementParametersChartDataSource, chartLayout);
                charts.Add(chartData);
            }

            // The first chart is the base. No max-row rule is needed here, because summaries are
            // merged by appending rows rather than columns.
            ExcelData sampleChart = charts.First();
            sampleChart.ExcelSheets[0].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[0].SheetName;
            ExcelDataBlock resultData = sampleChart.ExcelSheets[0].ExcelBlocks[0] as ExcelDataBlock;
            charts.Remove(sampleChart);

            // This map goes from component name to the parameter names already in the base. It is
            // filled from the base only, before any rows are appended.
            Dictionary<string, List<string>> uniqueData = new Dictionary<string, List<string>>();
            // A component can appear several times in the base chart, so each component keeps a
            // list of its parameter names.
            foreach (List<string> row in resultData.DataRows)
            {
                string component = row[0];
                string param = row[1];
                // Repeated components add to their existing list, so a component with three
                // parameters ends up with a three-item list.
                if (uniqueData.ContainsKey(component))
                {
                    uniqueData[component].Add(param);
                }
                else
                {
                    uniqueData[component] = new List<string>() { param };
                }
            }
            foreach (ExcelData chart in charts)
            {
                foreach (List<string> row in (chart.ExcelSheets[0].ExcelBlocks[0] as ExcelDataBlock).DataRows)
                {
                    string component = row[0];
                    string param = row[1];
                    // Example: the base holds ("Meter A", "V1 [V]"). A later row ("Meter A", "V2
                    // [V]") is appended, while ("Meter A", "V1 [V]") is skipped. The comparison
                    // uses the full parameter text, including any unit or nominal suffix.
                    if (!uniqueData.ContainsKey(component) || !uniqueData[component].Contains(param))
                    {
                        // The row is copied, so the base does not share a list instance with the
                        // chart it came from.
                        List<string> newRow = new List<string>(row);
                        resultData.DataRows.Add(newRow);
                    }
                }
            }

            return sampleChart;
        }

        /// <summary>
        /// Create one sheet with one block of columns and data.
        /// </summary>
        /// <param name="chartLayoutGroup"></param>
        /// <returns></returns>
        private ExcelData CreateExportDataForEventsCharts(IGrouping<ChartDisplayType, IChartLayoutProvider> chartLayoutGroup)
        {
            if (chartLayoutGroup.Count() == 0)
            {
                return null;
            }

            // For the Event kind, each chart here has only a data sheet at index 0. The
            // scatter-events builder is called only for ScatterEvent and Unipede groups, so inside
            // this method the ScatterEvent branch below is reached only if such a group is routed
            // here.
            List<ExcelData> charts = new List<ExcelData>();
            foreach (IChartLayoutProvider chartLayout in chartLayoutGroup)
            {
                ExcelData chartData = CreateChartExportDataForEventsChartDataSource(chartLayout.ChartDataSource as EventsChartDataSource, chartLayout);
                charts.Add(chartData);
            }

            // Events charts keep the first chart as the base, without the max-row rule. The data
            // sheet moves to index 1 only when the group is ScatterEvent, because only then did
            // the builder insert an image sheet before it.
            ExcelData sampleChart = charts.First();
            // The base is taken out of the list, so the image and row merges below walk only the
            // remaining charts.
            charts.Remove(sampleChart);

            // sheetIndex selects the data sheet. It is 0 for plain event charts and becomes 1 only
            // after the ScatterEvent image-sheet step.
            int sheetIndex = 0;
            if (chartLayoutGroup.Key == ChartDisplayType.ScatterEvent)
            {
                sampleChart.ExcelSheets[0].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[0].SheetName;
                ExcelDataSheet sampleSheet = sampleChart.ExcelSheets[0];
                foreach (ExcelData chart in charts)
                {
                    // Only each chart's first image block is moved onto the base image sheet. Its
                    // other blocks, such as the time caption, are dropped.
                    IExcelDataBlock image = chart.ExcelSheets[0].ExcelBlocks.First(x => x.GetType() == typeof(ExcelImageBlock));
                    sampleSheet.ExcelBlocks.Add(image);
                }
                ++sheetIndex;
            }

            // For a plain Event group this line prefixes the only sheet. For ScatterEvent it
            // prefixes the data sheet that follows the image sheet.
            sampleChart.ExcelSheets[sheetIndex].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[sheetIndex].SheetName;
            // The columns and their order come from each chart layout's ChartColumnsToExport list.
            // Merging row by row therefore assumes every chart in the group exports the same
            // column list.
            ExcelDataBlock resultDataBlock = sampleChart.ExcelSheets[sheetIndex].ExcelBlocks[0] as ExcelDataBlock;

            // Deduplication works on column 0, used as an event ID, and on the sixth column (index
            // 5). The first row with a given ID is only remembered. Later rows of the base with an
            // already seen ID are indexed by their index-5 value; when several share that value,
            // the last one wins.
            HashSet<string> uniqueData = new HashSet<string>();
            Dictionary<string, List<string>> sharedData = new Dictionary<string, List<string>>();
            foreach (List<string> row in resultDataBlock.DataRows)
            {
                string eventID = row[0];
                if (!uniqueData.Contains(eventID))
                {
                    uniqueData.Add(eventID);
                    continue;
                }
                // This is reached only for a repeated ID, and it needs the row to have at least
                // six cells. What index 5 holds depends on the layout's column list.
                string timeStamp = row[5];
                sharedData[timeStamp] = row;
            }
            
            foreach (ExcelData chart in charts)
            {
                // The base's sheetIndex is used for every chart. This holds because all charts in
                // a group share one ChartType, and so one sheet layout.
                foreach (List<string> row in (chart.ExcelSheets[sheetIndex].ExcelBlocks[0] as ExcelDataBlock).DataRows)
                {
                    string eventID = row[0];
                    // A row from another chart is appended when its ID is new, when its index-5
                    // value is not indexed, or when it differs in any cell from the indexed row.
                    // Only exact repeats of an indexed row are dropped. Appended rows are not
                    // added to the lookups, so repeats between two later charts both stay.
                    if (!uniqueData.Contains(eventID))
                    {
                        List<string> newRow = new List<string>(row);
                        resultDataBlock.DataRows.Add(newRow);
                        continue;
                    }
                    string timeStamp = row[5];
                    if (!sharedData.ContainsKey(timeStamp))
                    {
                        List<string> newRow = new List<string>(row);
                        resultDataBlock.DataRows.Add(newRow);
                        continue;
                    }
                    List<string> existingRow = sharedData[timeStamp];
                    bool isSame = true;
                    // The comparison runs over the incoming row's length. It assumes the indexed
                    // row is at least that long, which holds when all charts export the same
                    // columns.
                    for(int i = 0; i< row.Count; ++i)
                    {
                        if(existingRow[i] != row[i])
                        {
                            isSame = false;
                            break;
                        }
                    }
                    if (!isSame)
                    {
                        List<string> newRow = new List<string>(row);
                        // The differing row is copied and appended as a new row. The indexed row
                        // is left as it was.
                        resultDataBlock.DataRows.Add(newRow);
                    }
                }
            }

            return sampleChart;
        }

        /// <summary>
        /// Unipede and ScatterEvent charts always get an image sheet, so the data sheet is always
        /// at index 1 here. In the scatter-events builder, index 5 is the EndTime column.
        /// </summary>
        private ExcelData CreateExportDataForScatterEventsCharts(IGrouping<ChartDisplayType, IChartLayoutProvider> chartLayoutGroup)
        {
            if (chartLayoutGroup.Count() == 0)
            {
                return null;
            }

            List<ExcelData> charts = new List<ExcelData>();
            foreach (IChartLayoutProvider chartLayout in chartLayoutGroup)
            {
                // The events list is fetched per chart according to the group key. Any other key
                // leaves eventsDS null.
                IEnumerable<EventDataSource> eventsDS = null;
                switch (chartLayoutGroup.Key)
                {
                    case ChartDisplayType.ScatterEvent:
                        eventsDS = (chartLayout.ChartDataSource as ScatterEventsChartDataSource).GetAllEventsDataSourceList();
                        break;
                    case ChartDisplayType.Unipede:
                        eventsDS = (chartLayout.ChartDataSource as EventsChartDataSource).GetAllEventsDataSourceList();
                        break;
                }

                // The chart's own data source is passed as well, so component names and the image
                // sheet come from that chart even though the events list is supplied separately.
                ExcelData chartData = CreateChartExportDataForScatterEventsChartDataSource(chartLayout.ChartDataSource, eventsDS, chartLayout);
                charts.Add(chartData);
            }

            ExcelData sampleChart = charts.First();
            charts.Remove(sampleChart);

            int sheetIndex = 0;
           
            // The base's image sheet is renamed before the other charts' images are appended to
            // it.
            sampleChart.ExcelSheets[0].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[0].SheetName;
            ExcelDataSheet sampleSheet = sampleChart.ExcelSheets[0];
            foreach (ExcelData chart in charts)
            {
                // All image blocks are moved, not only the first one, because a Unipede chart
                // carries two images (dips/interruptions and swells) on one sheet.
                IEnumerable<IExcelDataBlock> images = chart.ExcelSheets[0].ExcelBlocks.Where(block => block.GetType() == typeof(ExcelImageBlock));
                sampleSheet.ExcelBlocks.AddRange(images);
            }
           
            // Move to the data sheet that follows the image sheet.
            ++sheetIndex;

            sampleChart.ExcelSheets[sheetIndex].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[sheetIndex].SheetName;
            // Column 0 is the ID and column 5 the EndTime in this builder's fixed 12-column
            // layout, which is what the deduplication below relies on.
            ExcelDataBlock resultDataBlock = sampleChart.ExcelSheets[sheetIndex].ExcelBlocks[0] as ExcelDataBlock;

            HashSet<string> uniqueData = new HashSet<string>();
            Dictionary<string, List<string>> sharedData = new Dictionary<string, List<string>>();
            foreach (List<string> row in resultDataBlock.DataRows)
            {
                string eventID = row[0];
                if (!uniqueData.Contains(eventID))
                {
                    uniqueData.Add(eventID);
                    continue;
                }
                // Later base rows that share an EndTime overwrite earlier ones in sharedData. Only
                // the last such row is kept as the comparison target.
                string timeStamp = row[5];
                sharedData[timeStamp] = row;
            }

            foreach (ExcelData chart in charts)
            {
                // Every chart built by the scatter-events builder has its data at index 1, which
                // matches sheetIndex.
                foreach (List<string> row in (chart.ExcelSheets[sheetIndex].ExcelBlocks[0] as ExcelDataBlock).DataRows)
                {
                    string eventID = row[0];
                    if (!uniqueData.Contains(eventID))
                    {
                        List<string> newRow = new List<string>(row);
                        resultDataBlock.DataRows.Add(newRow);
                        continue;
                    }
                    string timeStamp = row[5];
                    if (!sharedData.ContainsKey(timeStamp))
                    {
                        List<string> newRow = new List<string>(row);
                        resultDataBlock.DataRows.Add(newRow);
                        continue;
                    }
                    // The comparison runs over the incoming row's length. Both rows come from the
                    // same fixed 12-column builder, so their lengths match.
                    List<string> existingRow = sharedData[timeStamp];
                    bool isSame = true;
                    for (int i = 0; i < row.Count; ++i)
                    {
                        if (existingRow[i] != row[i])
                        {
                            isSame = false;
                            break;
                        }
                    }
                    if (!isSame)
                    {
                        List<string> newRow = new List<string>(row);
                        resultDataBlock.DataRows.Add(newRow);
                    }
                }
            }
            
            return sampleChart;
        }

        /// <summary>
        /// Create one sheets, first is chart view, second is table view.
        /// </summary>
        /// <param name="chartLayoutGroup"></param>
        /// <returns></returns>
        private ExcelData CreateExportDataForPhasorCharts(IGrouping<ChartDisplayType, IChartLayoutProvider> chartLayoutGroup,bool scaleUnits)
        {
            if (chartLayoutGroup.Count() == 0)
            {
                return null;
            }

            // Each phasor chart brings an image sheet at index 0 and a data sheet at index 1. The
            // merge code below reads fixed indexes 0 and 1.
            List<ExcelData> charts = new List<ExcelData>();
            foreach (IChartLayoutProvider chartLayout in chartLayoutGroup)
            {

                ExcelData chartData = CreateChartExportDataForPhasorChartDataSource(chartLayout.ChartDataSource as MeasurementParametersChartDataSource, chartLayout,scaleUnits);
                charts.Add(chartData);
            }

            // The phasor base is the chart with the most data rows, measured on the data sheet at
            // index 1, so padding never has to extend the base.
            int maxRowCount = charts.Max(x => (x.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock).DataRows.Count);
            ExcelData sampleChart = charts.First(x => (x.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock).DataRows.Count == maxRowCount);
            charts.Remove(sampleChart);

            sampleChart.ExcelSheets[0].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[0].SheetName;
            ExcelDataSheet imageSheet = sampleChart.ExcelSheets[0];
            foreach (ExcelData chart in charts)
            {
                // Only the first image block of each other chart is moved. That chart's time
                // caption block is not carried over, so the base image sheet shows only the base
                // chart's time range.
                IExcelDataBlock image = chart.ExcelSheets[0].ExcelBlocks.First(x => x.GetType() == typeof(ExcelImageBlock));
                imageSheet.ExcelBlocks.Add(image);
            }

            sampleChart.ExcelSheets[1].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[1].SheetName;
            ExcelDataBlock resultDataBlock = sampleChart.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock;

            foreach (ExcelData ch in charts)
            {
                // Phasor data blocks all start with a time column built from each chart's own view
                // time range. Only the base's time column is kept.
                ExcelDataBlock dataBlock = (ch.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock);
                // A column is merged only if its header text is new. Two charts showing the same
                // parameter and component produce one column, taken from the base chart.
                for (int j = 1; j < dataBlock.ColumnsHeaders.Count; j++)
                {
                    // Phasor headers come in pairs, angle then amplitude. A pair is merged only
                    // when its header texts are new, so both halves of a pair are kept or skipped
                    // together as long as the texts differ.
                    if (!resultDataBlock.ColumnsHeaders.Contains(dataBlock.ColumnsHeaders[j]))
                    {
                        resultDataBlock.ColumnsHeaders.Add(dataBlock.ColumnsHeaders[j]);
                        resultDataBlock.ColumnsCellValues.Add(dataBlock.ColumnsCellValues[j]);

                        int i = 0;
                        for (; i < dataBlock.DataRows.Count; i++)
                        {
                            // Cells are copied by row index. This assumes the base has at least as
                            // many rows, which choosing the chart with the most rows as base
                            // ensures.
                            resultDataBlock.DataRows[i].Add(dataBlock.DataRows[i][j]);
                        }

                        // Let's add some empty cells.
                        for (; i < resultDataBlock.DataRows.Count; i++)
                        {
                            resultDataBlock.DataRows[i].Add("");
                        }
                    }
                }
            }

            return sampleChart;
        }

        /// <summary>
        /// Create one sheets, first is chart view, second is table view.
        /// </summary>
        /// <param name="chartLayoutGroup"></param>
        /// <returns></returns>
        private ExcelData CreateExportDataForSpectrumCharts(IGrouping<ChartDisplayType, IChartLayoutProvider> chartLayoutGroup)
        {
            if (chartLayoutGroup.Count() == 0)
            {
                return null;
            }

            List<ExcelData> charts = new List<ExcelData>();
            foreach (IChartLayoutProvider chartLayout in chartLayoutGroup)
            {
                // Each spectrum chart yields an image sheet at index 0 and a data sheet at index
                // 1, whose first column holds harmonic numbers.
                ExcelData chartData = CreateChartExportDataForSpectrumChartDataSource(chartLayout.ChartDataSource as MeasurementParametersChartDataSource, chartLayout);
                charts.Add(chartData);
            }

            int maxRowCount = charts.Max(x => (x.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock).DataRows.Count);
            ExcelData sampleChart = charts.First(x => (x.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock).DataRows.Count == maxRowCount);
            // The base is removed, so only the other charts feed the image and column merges.
            charts.Remove(sampleChart);

            sampleChart.ExcelSheets[0].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[0].SheetName;
            ExcelDataSheet imageSheet = sampleChart.ExcelSheets[0];
            foreach (ExcelData chart in charts)
            {
                // Only the first image block of each other chart is moved, without its time
                // caption.
                IExcelDataBlock image = chart.ExcelSheets[0].ExcelBlocks.First(x => x.GetType() == typeof(ExcelImageBlock));
                imageSheet.ExcelBlocks.Add(image);
            }

            sampleChart.ExcelSheets[1].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[1].SheetName;
            ExcelDataBlock resultDataBlock = sampleChart.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock;

            int paramsIndex = 0;
            foreach (ExcelData ch in charts)
            {
                ExcelDataBlock dataBlock = (ch.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock);
                // If the base holds any header this chart lacks, the chart's harmonic-number
                // column is also copied under an indexed name, so its values stay readable against
                // their own harmonic numbers.
                if (resultDataBlock.ColumnsHeaders.Except(dataBlock.ColumnsHeaders).Count() > 0)
                {
                    // Example: the base headers are {Harmonic, V1} and the chart's are {Harmonic,
                    // V2}. Except yields {V1}, so "Harmonic1" is added. After that the base holds
                    // "Harmonic1", which no chart has, so each later chart also gets its own
                    // harmonic column, named "Harmonic2", "Harmonic3" and so on.
                    resultDataBlock.ColumnsHeaders.Add(dataBlock.ColumnsHeaders[0] + ++paramsIndex);
                    resultDataBlock.ColumnsCellValues.Add(dataBlock.ColumnsCellValues[0]);

                    int i = 0;
                    for (; i < dataBlock.DataRows.Count; i++)
                    {
                        resultDataBlock.DataRows[i].Add(dataBlock.DataRows[i][0]);
                    }

                    // Let's add some empty cells.
                    for (; i < resultDataBlock.DataRows.Count; i++)
                    {
                        resultDataBlock.DataRows[i].Add("");
                    }
                }

                for (int j = 1; j < dataBlock.ColumnsHeaders.Count; j++)
                {
                    // A value column is skipped when its header is already in the base, so the
                    // same parameter on two spectra appears once, with the base chart's values.
                    if (!resultDataBlock.ColumnsHeaders.Contains(dataBlock.ColumnsHeaders[j]))
                    {
                        resultDataBlock.ColumnsHeaders.Add(dataBlock.ColumnsHeaders[j]);
                        resultDataBlock.ColumnsCellValues.Add(dataBlock.ColumnsCellValues[j]);

                        int i = 0;
                        for (; i < dataBlock.DataRows.Count; i++)
                        {
                            resultDataBlock.DataRows[i].Add(dataBlock.DataRows[i][j]);
                        }

                        // Let's add some empty cells.
                        for (; i < resultDataBlock.DataRows.Count; i++)
                        {
                            resultDataBlock.DataRows[i].Add("");
                        }
                    }
                }
            }

            return sampleChart;
        }

        /// <summary>
        /// Create one sheets, first is chart view, second is table view.
        /// </summary>
        /// <param name="chartLayoutGroup"></param>
        /// <returns></returns>
        private ExcelData CreateExportDataForScatterParameterCharts(IGrouping<ChartDisplayType, IChartLayoutProvider> chartLayoutGroup, bool scaleUnits)
        {
            if (chartLayoutGroup.Count() == 0)
            {
                return null;
            }

            List<ExcelData> charts = new List<ExcelData>();
            foreach (IChartLayoutProvider chartLayout in chartLayoutGroup)
            {
                // Each scatter chart yields an image sheet at index 0 and a data sheet at index 1
                // made of X and Y column pairs.
                ExcelData chartData = CreateChartExportDataForScatterParametersChartDataSource(chartLayout.ChartDataSource as ScatterParametersChartDataSource, chartLayout, scaleUnits);
                charts.Add(chartData);
            }

            int maxRowCount = charts.Max(x => (x.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock).DataRows.Count);
            ExcelData sampleChart = charts.First(x => (x.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock).DataRows.Count == maxRowCount);
            // The chart with the most rows is the base, so the by-index cell copy below finds a
            // base row for every row of the other charts.
            charts.Remove(sampleChart);

            sampleChart.ExcelSheets[0].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[0].SheetName;
            ExcelDataSheet imageSheet = sampleChart.ExcelSheets[0];
            foreach (ExcelData chart in charts)
            {
                IExcelDataBlock image = chart.ExcelSheets[0].ExcelBlocks.First(x => x.GetType() == typeof(ExcelImageBlock));
                imageSheet.ExcelBlocks.Add(image);
            }

            sampleChart.ExcelSheets[1].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[1].SheetName;
            ExcelDataBlock resultDataBlock = sampleChart.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock;

            int paramsIndex = 0;
            foreach (ExcelData ch in charts)
            {
                ExcelDataBlock dataBlock = (ch.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock);
                // Scatter charts have no shared axis column, so every column is copied, including
                // column 0. A header that already exists gets a running suffix instead of being
                // skipped, because X and Y pairs from different charts are not row-aligned.
                for (int j = 0; j < dataBlock.ColumnsHeaders.Count; j++)
                {
                    // Column 0 takes part here, unlike in the time-based merges.
                    bool isHeaderExist = resultDataBlock.ColumnsHeaders.Contains(dataBlock.ColumnsHeaders[j]);
                    string headerName = dataBlock.ColumnsHeaders[j];
                    if (isHeaderExist)
                    {
                        // paramsIndex grows once for each repeated header, not once per chart.
                        // Example: if the first merged chart repeats "X" and "Y", they become "X1"
                        // and "Y2", and a repeated "X" from the next chart becomes "X3".
                        headerName = headerName + ++paramsIndex;
                    }

                    resultDataBlock.ColumnsHeaders.Add(headerName);
                    resultDataBlock.ColumnsCellValues.Add(dataBlock.ColumnsCellValues[j]);

                    int i = 0;
                    for (; i < dataBlock.DataRows.Count; i++)
                    {
                        resultDataBlock.DataRows[i].Add(dataBlock.DataRows[i][j]);
                    }

                    // Let's add some empty cells.
                    for (; i < resultDataBlock.DataRows.Count; i++)
                    {
                        resultDataBlock.DataRows[i].Add("");
                    }
                }
            }

            return sampleChart;
        }

        private ExcelData CreateExportDataForCyclicHistogramCharts(IGrouping<ChartDisplayType, IChartLayoutProvider> chartLayoutGroup)
        {
            if (chartLayoutGroup.Count() == 0)
            {
                return null;
            }

            List<ExcelData> charts = new List<ExcelData>();
            foreach (IChartLayoutProvider chartLayout in chartLayoutGroup)
            {
                // Each cyclic histogram yields an image sheet at index 0 and a data sheet at index
                // 1 with HARMONIC_MAX_NUMBER rows.
                ExcelData chartData = CreateChartExportDataForCiclicHistogramChartDataSource(chartLayout.ChartDataSource as MeasurementParametersChartDataSource, chartLayout);
                charts.Add(chartData);
            }

            // The first cyclic histogram is the base, because every chart of this kind has exactly
            // HARMONIC_MAX_NUMBER rows.
            ExcelData sampleChart = charts.First();
            charts.Remove(sampleChart);

            sampleChart.ExcelSheets[0].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[0].SheetName;
            ExcelDataSheet imageSheet = sampleChart.ExcelSheets[0];
            foreach (ExcelData chart in charts)
            {
                IExcelDataBlock image = chart.ExcelSheets[0].ExcelBlocks.First(x => x.GetType() == typeof(ExcelImageBlock));
                imageSheet.ExcelBlocks.Add(image);
            }

            sampleChart.ExcelSheets[1].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[1].SheetName;
            ExcelDataBlock resultDataBlock = sampleChart.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock;
            // Cyclic histograms are merged vertically. Each other chart's rows are stacked below
            // the base under the base's headers, so its header row does not appear.
            foreach (ExcelData ch in charts)
            {
                ExcelDataBlock dataBlock = (ch.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock);
                //add extra spacing row after each group of params
                List<string> extraRow = new List<string>();
                for (int i = 0; i < HARMONIC_MAX_NUMBER; i++)
                {
                    extraRow.Add(string.Empty);
                }
                // The spacer row has HARMONIC_MAX_NUMBER empty cells. That is one fewer than the
                // range column plus sample columns of a full data row.
                resultDataBlock.DataRows.Add(extraRow);
                foreach (List<string> row in dataBlock.DataRows)
                {
                    // Each row is copied, so the base does not share list instances with the
                    // merged chart.
                    List<string> newRow = new List<string>(row);
                    resultDataBlock.DataRows.Add(newRow);
                }
            }
            return sampleChart;
        }

        private ExcelData CreateExportDataForStatisticsCharts(IGrouping<ChartDisplayType, IChartLayoutProvider> chartLayoutGroup)
        {
            if (chartLayoutGroup.Count() == 0)
            {
                return null;
            }

            List<ExcelData> charts = new List<ExcelData>();
            foreach (IChartLayoutProvider chartLayout in chartLayoutGroup)
            {
                // Each statistics chart yields a statistics image sheet at index 0, which includes
                // the summary grid block, and a data sheet at index 1.
                ExcelData chartData = CreateChartExportDataForStatisticsChartDataSource(chartLayout.ChartDataSource as StatisticsChartDataSource, chartLayout);
                charts.Add(chartData);
            }

            // Statistics charts merge in two places. The summary grid at block index 3 of the
            // image sheet (spacing, time, spacing, grid) gets every chart's rows. The data sheet
            // gets new columns side by side.
            int maxRowCount = charts.Max(x => (x.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock).DataRows.Count);
            ExcelData sampleChart = charts.First(x => (x.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock).DataRows.Count == maxRowCount);
            charts.Remove(sampleChart);
            
            sampleChart.ExcelSheets[0].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[0].SheetName;
            // Index 3 depends on the block order built in InsertStatisticsImageSheet. Changing
            // that order breaks this merge.
            ExcelDataBlock gridBlock = sampleChart.ExcelSheets[0].ExcelBlocks[3] as ExcelDataBlock;
            ExcelDataSheet imageSheet = sampleChart.ExcelSheets[0];
            foreach (ExcelData chart in charts)
            {
                // Every summary row of the other charts is appended to the base grid, including
                // rows for parameters the base already shows.
                foreach (List<string> row in (chart.ExcelSheets[0].ExcelBlocks[3] as ExcelDataBlock).DataRows)
                {
                    List<string> newRow = new List<string>(row);
                    gridBlock.DataRows.Add(newRow);
                }
                // The image block is found by type, so the grid and caption blocks of the other
                // chart are not picked up.
                IExcelDataBlock image = chart.ExcelSheets[0].ExcelBlocks.First(x => x.GetType() == typeof(ExcelImageBlock));
                imageSheet.ExcelBlocks.Add(image);
            }

            sampleChart.ExcelSheets[1].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[1].SheetName;
            ExcelDataBlock resultDataBlock = sampleChart.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock;

            foreach (ExcelData ch in charts)
            {
                ExcelDataBlock dataBlock = (ch.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock);
                // All statistics columns, including column 0, take part, because there is no
                // shared time column. Headers are built from component and parameter, so the same
                // parameter on two charts merges into one column.
                for (int j = 0; j < dataBlock.ColumnsHeaders.Count; j++)
                {
                    // Statistics headers are built per parameter with component and units. A
                    // parameter shown on two charts therefore produces the same four headers, and
                    // only the base's columns are kept.
                    if (!resultDataBlock.ColumnsHeaders.Contains(dataBlock.ColumnsHeaders[j]))
                    {
                        resultDataBlock.ColumnsHeaders.Add(dataBlock.ColumnsHeaders[j]);
                        resultDataBlock.ColumnsCellValues.Add(dataBlock.ColumnsCellValues[j]);

                        int i = 0;
                        for (; i < dataBlock.DataRows.Count; i++)
                        {
                            resultDataBlock.DataRows[i].Add(dataBlock.DataRows[i][j]);
                        }

                        // Let's add some empty cells.
                        for (; i < resultDataBlock.DataRows.Count; i++)
                        {
                            resultDataBlock.DataRows[i].Add("");
                        }
                    }
                }
            }
            
            return sampleChart;
        }

        /// <summary>
        /// Create one sheets, first is chart view, second is table view.
        /// </summary>
        /// <param name="chartLayoutGroup"></param>
        /// <returns></returns>
        private ExcelData CreateExportDataForEnergyCharts(IGrouping<ChartDisplayType, IChartLayoutProvider> chartLayoutGroup, bool scaleUnits)
        {
            if (chartLayoutGroup.Count() == 0)
            {
                return null;
            }

            List<ExcelData> charts = new List<ExcelData>();
            foreach (IChartLayoutProvider chartLayout in chartLayoutGroup)
            {
                // Energy charts in a view use the trend data builder. The Energy kind gets an
                // image sheet there, so the data sheet is at index 1.
                ExcelData chartData = CreateChartExportDataForParametersChartDataSource(chartLayout.ChartDataSource as MeasurementParametersChartDataSource, chartLayout, scaleUnits);
                charts.Add(chartData);
            }

            int maxRowCount = charts.Max(x => (x.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock).DataRows.Count);
            ExcelData sampleChart = charts.First(x => (x.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock).DataRows.Count == maxRowCount);
            // The base is the chart with the most data rows, which the by-index cell copy below
            // depends on.
            charts.Remove(sampleChart);

            sampleChart.ExcelSheets[0].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[0].SheetName;
            ExcelDataSheet imageSheet = sampleChart.ExcelSheets[0];
            foreach (ExcelData chart in charts)
            {
                // Only the first image block is moved, without the other chart's time caption.
                IExcelDataBlock image = chart.ExcelSheets[0].ExcelBlocks.First(x => x.GetType() == typeof(ExcelImageBlock));
                imageSheet.ExcelBlocks.Add(image);
            }

            sampleChart.ExcelSheets[1].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[1].SheetName;
            ExcelDataBlock resultDataBlock = sampleChart.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock;

            int paramsIndex = 0;
            foreach (ExcelData ch in charts)
            {
                ExcelDataBlock dataBlock = (ch.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock);
                // Energy charts follow the spectrum rule. If the column sets differ, the chart's
                // first column is added under an indexed name before its new value columns.
                if (resultDataBlock.ColumnsHeaders.Except(dataBlock.ColumnsHeaders).Count() > 0)
                {
                    resultDataBlock.ColumnsHeaders.Add(dataBlock.ColumnsHeaders[0] + ++paramsIndex);
                    resultDataBlock.ColumnsCellValues.Add(dataBlock.ColumnsCellValues[0]);

                    int i = 0;
                    for (; i < dataBlock.DataRows.Count; i++)
                    {
                        resultDataBlock.DataRows[i].Add(dataBlock.DataRows[i][0]);
                    }

                    // Let's add some empty cells.
                    for (; i < resultDataBlock.DataRows.Count; i++)
                    {
                        resultDataBlock.DataRows[i].Add("");
                    }
                }

                for (int j = 1; j < dataBlock.ColumnsHeaders.Count; j++)
                {
                    // A value column whose header already exists in the base is skipped, so only
                    // the base chart's data for it is exported.
                    if (!resultDataBlock.ColumnsHeaders.Contains(dataBlock.ColumnsHeaders[j]))
                    {
                        resultDataBlock.ColumnsHeaders.Add(dataBlock.ColumnsHeaders[j]);
                        resultDataBlock.ColumnsCellValues.Add(dataBlock.ColumnsCellValues[j]);

                        int i = 0;
                        for (; i < dataBlock.DataRows.Count; i++)
                        {
                            resultDataBlock.DataRows[i].Add(dataBlock.DataRows[i][j]);
                        }

                        // Let's add some empty cells.
                        for (; i < resultDataBlock.DataRows.Count; i++)
                        {
                            resultDataBlock.DataRows[i].Add("");
                        }
                    }
                }
            }

            return sampleChart;
        }

        /// <summary>
        /// Create one sheets, first is chart view, second is table view.
        /// </summary>
        /// <param name="chartLayoutGroup"></param>
        /// <returns></returns>
        private ExcelData CreateExportDataForTrendCharts(IGrouping<ChartDisplayType, IChartLayoutProvider> chartLayoutGroup, IEnumerable<MeasurementParametersChartDataSource> trendsCharts, bool scaleUnits)
        {
            if (chartLayoutGroup.Count() == 0)
            {
                return null;
            }

            List<ExcelData> charts = new List<ExcelData>();
            // The override list is used only when it lines up one-to-one with the layout group.
            // Otherwise each layout's own data source is exported.
            if (trendsCharts == null || trendsCharts.Count() == 0 || chartLayoutGroup.Count() != trendsCharts.Count())
            {
                foreach (IChartLayoutProvider chartLayout in chartLayoutGroup)
                {
                    ExcelData chartData = CreateChartExportDataForParametersChartDataSource(chartLayout.ChartDataSource as MeasurementParametersChartDataSource, chartLayout, scaleUnits);
                    charts.Add(chartData);
                }
            }
            else
            {
                // To avoid scew time vector while splitting export into two rounds, this mechanism will compute both 
                // trend and compare trend charts first and block changing time step until finish exporting.
                //  First time vector will have the shortest step between both.
                MeasurementParametersChartDataSource chartDataSource = trendsCharts.First();
                // Throws if the first chart has no parameters, because First() is used.
                double step1 = chartDataSource.GetAllParameterSeriesDataSourceList().First().Parameter.SyncInterval.TimeIntervalInSec;
                // The view's original sync object is held here and put back after the loop. During
                // the loop the view carries a clone whose Step is the first parameter's sync
                // interval.
                TimeSyncObject tempBaseCharteebSyncObject = chartDataSource.ParentViewDataSource.TimeSyncObj;
                TimeSyncObject newTimeSyncObject = (TimeSyncObject)tempBaseCharteebSyncObject.Clone();
                // Example: a first parameter with a 600 s sync interval sets Step to 600 s, so
                // every chart built in the loop sees the same 600 s step.
                newTimeSyncObject.Step = PQZTimeSpan.FromSeconds(step1);
                // Only the first override chart's ParentViewDataSource is changed. The other
                // override charts share that step only if they point to the same view data source.
                chartDataSource.ParentViewDataSource.TimeSyncObj = newTimeSyncObject;

                int i = 0;
                foreach (IChartLayoutProvider chartLayout in chartLayoutGroup)
                {
                    // Charts are paired with layouts by position. This relies on trendsCharts
                    // being in the same order as the layout group.
                    ExcelData chartData = CreateChartExportDataForParametersChartDataSource(trendsCharts.ElementAt(i++), chartLayout, scaleUnits);
                    charts.Add(chartData);
                }
                // The original sync object is restored once every chart in the group has been
                // built.
                chartDataSource.ParentViewDataSource.TimeSyncObj = tempBaseCharteebSyncObject;
            }
            
            int maxRowCount = 0;
            maxRowCount = charts.Max(x => (x.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock).DataRows.Count);
            
            // When several charts tie on row count, First picks the earliest, which is the first
            // in layout order.
            ExcelData sampleChart = charts.First(x => (x.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock).DataRows.Count == maxRowCount);
            charts.Remove(sampleChart);

            sampleChart.ExcelSheets[0].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[0].SheetName;
            ExcelDataSheet imageSheet = sampleChart.ExcelSheets[0];
            foreach (ExcelData chart in charts)
            {
                // Only the first image block of each other chart is moved, so the other chart's
                // start and end caption is not carried over.
                IExcelDataBlock image = chart.ExcelSheets[0].ExcelBlocks.First(x => x.GetType() == typeof(ExcelImageBlock));
                imageSheet.ExcelBlocks.Add(image);
            }

            sampleChart.ExcelSheets[1].SheetName = EnumHelper.Description(chartLayoutGroup.Key) + " " + sampleChart.ExcelSheets[1].SheetName;
            ExcelDataBlock resultDataBlock = sampleChart.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock;

            foreach (ExcelData ch in charts)
            {
                ExcelDataBlock dataBlock = (ch.ExcelSheets[1].ExcelBlocks[0] as ExcelDataBlock);
                // Trend merging skips column 0, because all trend data blocks are aligned on the
                // base chart's time column. This works best when the shared step has made their
                // time vectors equal.
                for (int j = 1; j < dataBlock.ColumnsHeaders.Count; j++)
                {
                    if (!resultDataBlock.ColumnsHeaders.Contains(dataBlock.ColumnsHeaders[j]))
                    {
                        resultDataBlock.ColumnsHeaders.Add(dataBlock.ColumnsHeaders[j]);
                        resultDataBlock.ColumnsCellValues.Add(dataBlock.ColumnsCellValues[j]);

                        int i = 0;
                        for (; i < dataBlock.DataRows.Count; i++)
                        {
                            resultDataBlock.DataRows[i].Add(dataBlock.DataRows[i][j]);
                        }

                        // Let's add some empty cells.
                        for (; i < resultDataBlock.DataRows.Count; i++)
                        {
                            resultDataBlock.DataRows[i].Add("");
                        }
                    }
                }
            }

            return sampleChart;
        }
        #endregion

        /// <summary>
        /// Export FENROBEX Chart as in MS Excel format.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="chartLayoutProvider"></param>
        /// <param name="templatePath">Path to template, can be null</param>
        /// <returns></returns>
        public PQZStatus ExportFromChart(Stream stream, IChartLayoutProvider chartLayoutProvider, bool scaleUnits, string templatePath = null)
        {
            // Billing widgets write their own stream through ExportData. A billing widget without
            // that delegate returns BusinessLogicError and writes nothing.
            if (chartLayoutProvider.ChartDataSource.ChartType == ChartDisplayType.EnergyBilling)
            {
                // The energy data source is reached with an as-cast, and its ExportData delegate
                // decides the whole output for billing widgets.
                CustomWidgetChartDataSourceBase energyDS = chartLayoutProvider.ChartDataSource as CustomWidgetChartDataSourceBase;
                if (energyDS.ExportData == null)
                    return PQZStatus.BusinessLogicError;
                // The delegate's status is returned as it is, and ExcelEngine is not used for this
                // kind.
                return energyDS.ExportData(stream, ExportDataType.Excel);
            }
            else
            {
                // A kind that CreateChartExportData does not list gives a null model, which is
                // then passed to ExcelEngine as it is.
                ExcelData excelData = CreateChartExportData(chartLayoutProvider, scaleUnits);
                return ExcelEngine.ExportToExcel(stream, excelData);
            }
        }

        #region Chart ExcelData methods
        /// <summary>
        /// Single-chart export does no merging. Returns null for ChartDisplayType.None and for
        /// kinds not listed here.
        /// </summary>
        private static ExcelData CreateChartExportData(IChartLayoutProvider chartLayoutProvider, bool scaleUnits)
        {
            // excelData stays null unless one of the cases below assigns it.
            ExcelData excelData = null;
            ChartDataSourceBase chartDataSource = chartLayoutProvider.ChartDataSource;

            switch (chartDataSource.ChartType)
            {
                case ChartDisplayType.EnergyTrend:
                case ChartDisplayType.EnergyPie:
                case ChartDisplayType.EnergyBars:
                // Energy trend, pie and bar widgets get an image sheet. The energy table is
                // exported without one.
                excelData = CreateEnergyChartExportDataForParametersChartDataSource(chartDataSource, chartLayoutProvider, true);
                break;
                case ChartDisplayType.EnergyTable:
                excelData = CreateEnergyChartExportDataForParametersChartDataSource(chartDataSource, chartLayoutProvider, false);
                break;
                case ChartDisplayType.EnergyBilling:
                // The billing case builds a single data sheet from the widget's
                // BillingExcelHeaders and BillingExcelData.
                excelData = CreateEnergyGridExportDataForBillingGridDataSource(chartDataSource, chartLayoutProvider);
                break;
                case ChartDisplayType.Trend:
                case ChartDisplayType.Energy:
                case ChartDisplayType.RealTimeTrend:
                case ChartDisplayType.RealTimeWaveform:
                // The Energy kind shares the trend builder here. It receives an image sheet there,
                // because Energy is in that builder's image switch.
                excelData = CreateChartExportDataForParametersChartDataSource(chartDataSource as MeasurementParametersChartDataSource, chartLayoutProvider, scaleUnits);
                break;
                case ChartDisplayType.Grid:
                excelData = CreateChartExportDataForGridChartDataSource(chartDataSource as GridChartDataSource, chartLayoutProvider, scaleUnits);
                break;
                case ChartDisplayType.Phasor:
                case ChartDisplayType.RealTimePhasor:
                excelData = CreateChartExportDataForPhasorChartDataSource(chartDataSource as MeasurementParametersChartDataSource, chartLayoutProvider, scaleUnits);
                break;
                case ChartDisplayType.Spectrum:
                case ChartDisplayType.RealTimeSpectrum:
                excelData = CreateChartExportDataForSpectrumChartDataSource(chartDataSource as MeasurementParametersChartDataSource, chartLayoutProvider);
                break;
                case ChartDisplayType.ScatterParameter:
                excelData = CreateChartExportDataForScatterParametersChartDataSource(chartDataSource as ScatterParametersChartDataSource, chartLayoutProvider, scaleUnits);
                break;
                case ChartDisplayType.ScatterEvent:
                // ScatterEvent and Unipede both go to the scatter-events builder. Only the cast
                // used to fetch the events list differs.
                excelData = CreateChartExportDataForScatterEventsChartDataSource(chartDataSource, (chartDataSource as ScatterEventsChartDataSource).GetAllEventsDataSourceList(), chartLayoutProvider);
                break;
                case ChartDisplayType.Unipede:
                excelData = CreateChartExportDataForScatterEventsChartDataSource(chartDataSource, (chartDataSource as EventsChartDataSource).GetAllEventsDataSourceList(), chartLayoutProvider);
                break;
                case ChartDisplayType.Event:
                // A single Event chart gets only a data sheet, built from the layout's column
                // list.
                excelData = CreateChartExportDataForEventsChartDataSource(chartDataSource as EventsChartDataSource, chartLayoutProvider);
                break;
                case ChartDisplayType.Statistics:
                excelData = CreateChartExportDataForStatisticsChartDataSource(chartDataSource as StatisticsChartDataSource, chartLayoutProvider);
                break;
                case ChartDisplayType.CyclicHistogram:
                excelData = CreateChartExportDataForCiclicHistogramChartDataSource(chartDataSource as MeasurementParametersChartDataSource, chartLayoutProvider);
                break;
                case ChartDisplayType.Summary:
                excelData = CreateChartDataForSummaryChart(chartDataSource as MeasurementParametersChartDataSource, chartLayoutProvider);
                break;
                case ChartDisplayType.None:
                break;
            }

            return excelData;
        }

        /// <summary>
        /// Energy widgets export Series to the Data sheet and, when present, CompareSeries to a
        /// separate CompareData sheet. Both blocks use the same row count, taken from the whole
        /// widget.
        /// </summary>
        private static ExcelData CreateEnergyChartExportDataForParametersChartDataSource(ChartDataSourceBase chartDataSource, IChartLayoutProvider chartLayoutProvider, bool createImage)
        {
            // The sheet order is image (if createImage), then Data, then CompareData (if there is
            // a compare series).
            ExcelData excelData = new ExcelData();
            CustomWidgetChartDataSourceBase energyDS = chartDataSource as CustomWidgetChartDataSourceBase;

            // Now calculate the number of rows of the table
            int numberOfRows = ExportDataUtils.CalculateNumberOfRows(energyDS);

            // The time-stamp format comes from the localization settings and is used for the first
            // column of both blocks.
            string timeFormt = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.TimeStamp, true);
            var localStartTime = energyDS.GetLocalStartTime(energyDS.Series);
            var localEndTime = energyDS.GetLocalEndTime(energyDS.Series);

            // The daylight-saving flags are taken from the main series' range and are reused for
            // the compare block.
            bool isDayLightSavingChanged = DateTimeUtils.IsDayLightSavingPeriodChanged(localStartTime, localEndTime);
            bool isTimeArrowRed;
            bool isStartWithInDLS = DateTimeUtils.IsDateTimeWithinDLS(localStartTime, out isTimeArrowRed);
            if (createImage)
            {
                // The image sheet is inserted before any data sheet, so for trend, pie and bar
                // widgets the Data sheet ends up at index 1, and for the table widget at index 0.
                InsertImageSheet(energyDS, chartLayoutProvider, excelData);
            }
            ExcelDataBlock dataBlock = new ExcelDataBlock();
            // The compare block is always created but is filled and added only when CompareSeries
            // has items.
            ExcelDataBlock compareDataBlock = new ExcelDataBlock();
            // Create the excel data block based on the chart resolution
            CreateExcelDataBlock(energyDS, numberOfRows, timeFormt, localStartTime, localEndTime, isDayLightSavingChanged, isStartWithInDLS, dataBlock, energyDS.Series);
            if (energyDS.CompareSeries != null && energyDS.CompareSeries.Count() > 0)
            {
                // The local start and end are replaced by the compare series' own range before the
                // compare block is built. Only these two values change for the compare block.
                localStartTime = energyDS.GetLocalStartTime(energyDS.CompareSeries);
                localEndTime = energyDS.GetLocalEndTime(energyDS.CompareSeries);
                // Create the excel data block based on the chart resolution
                CreateExcelDataBlock(energyDS, numberOfRows, timeFormt, localStartTime, localEndTime, isDayLightSavingChanged, isStartWithInDLS, compareDataBlock, energyDS.CompareSeries);
            }
            ExcelDataSheet sheet = new ExcelDataSheet();
            sheet.SheetName = DATA_CAPTION;
            sheet.ExcelBlocks.Add(dataBlock);
            excelData.ExcelSheets.Add(sheet);
            // This tests the same condition as the filling step above, so an empty compare block
            // is not exported.
            if (energyDS.CompareSeries != null && energyDS.CompareSeries.Count() > 0)
            {
                ExcelDataSheet compare_sheet = new ExcelDataSheet();
                compare_sheet.SheetName = COMPARE_DATA_CAPTION;
                compare_sheet.ExcelBlocks.Add(compareDataBlock);
                excelData.ExcelSheets.Add(compare_sheet);
            }
            return excelData;
        }

        private static ExcelData CreateEnergyGridExportDataForBillingGridDataSource(ChartDataSourceBase chartDataSource, IChartLayoutProvider chartLayoutProvider)
        {
            ExcelData excelData = new ExcelData();
            CustomWidgetChartDataSourceBase energyDS = chartDataSource as CustomWidgetChartDataSourceBase;

            // Now calculate the number of rows of the table
            int numberOfRows = ExportDataUtils.CalculateGridBillingNumberOfRows(energyDS);
            ExcelDataBlock dataBlock = new ExcelDataBlock();

            // Create the excel data block based on the chart resolution
            CreateExcelBillingGridDataBlock(energyDS, numberOfRows, dataBlock, energyDS.BillingExcelHeaders, energyDS.BillingExcelData);

            ExcelDataSheet sheet = new ExcelDataSheet();
            sheet.SheetName = DATA_CAPTION;
            sheet.ExcelBlocks.Add(dataBlock);
            excelData.ExcelSheets.Add(sheet);
            return excelData;
        }

        /// <summary>
        /// Each billing column is typed as text, whatever the values look like.
        /// </summary>
        private static void CreateExcelBillingGridDataBlock(CustomWidgetChartDataSourceBase energyDS, int numberOfRows, ExcelDataBlock excelDataBlock, List<string> excelHeaders, List<List<string>> billlingGridData)
        {
            excelDataBlock.IsDisplayAsTable = true;
            // Both lists are cleared so the headers and types start empty and stay the same length
            // as they are added.
            excelDataBlock.ColumnsHeaders.Clear();
            excelDataBlock.ColumnsCellValues.Clear();
            foreach (var header in excelHeaders)
            {
                excelDataBlock.ColumnsHeaders.Add(header);
                excelDataBlock.ColumnsCellValues.Add(CellValues.String);
            }
            // Rows are taken from the billing data by position. numberOfRows must not exceed its
            // count, or ElementAt throws. The row lists are shared, not copied.
            for (int i = 0; i < numberOfRows; i++)
            {
                excelDataBlock.DataRows.Add(billlingGridData.ElementAt(i));
            }
        }

        /// <summary>
        /// The time column comes from the first series' points, so each series must have at least
        /// numberOfRows points in row order. Shorter other series leave "" cells.
        /// </summary>
        private static void CreateExcelDataBlock(CustomWidgetChartDataSourceBase energyDS, int numberOfRows, string timeFormat, PQZDateTime localStartTime, PQZDateTime localEndTime, bool isDayLightSavingChanged, bool isStartWithInDLS,
            ExcelDataBlock excelDataBlock, List<SeriesData> seriesDataBase)
        {
            excelDataBlock.IsDisplayAsTable = true;
            // The time header is translated with a default text, like the other headers in this
            // file.
            string dateTimeLocalhHeaderKey = TranslationManager.Instance.TranslateOrSetDefault("Common_Export_DateAndTime", "Date and Time");
            excelDataBlock.ColumnsHeaders.Add(dateTimeLocalhHeaderKey);
            // The time column is text, because it holds formatted time stamps rather than
            // spreadsheet dates.
            excelDataBlock.ColumnsCellValues.Add(CellValues.String);

            foreach (var series in seriesDataBase)
            {
                // Only the units and series name reach the header. The max value passed in does
                // not change it.
                CreateHeaderForEnergySeries(series.SeriesName, series.GetMinMaxOfPointsValues().Item2, excelDataBlock, series.Units);
            }

            uint numberOfDecimalDigits = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            var cultureInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();

            for (int i = 0; i < numberOfRows; i++)
            {
                List<string> dataRow = new List<string>();

                // The UTC offset is read again on each row, from the localization settings.
                var utcOffset = LocalizationSettings.Instance.UtcOffset;
                // The row's time is the UtcTimeStamp of point i of the first series, converted to
                // local time. That point must exist and carry a time stamp, because .Value is
                // read.
                PQZDateTime dateTimeLocalValue = utcOffset.ConvertFromUTC(seriesDataBase.First().Points[i].UtcTimeStamp.Value);
                dataRow.Add(dateTimeLocalValue.ToString(timeFormat));

                // Series are walked in the same order as the header loop, so the value cells line
                // up with the series headers.
                for(int axisIndex = 0; axisIndex < seriesDataBase.Count; axisIndex++)
                {
                    var series = seriesDataBase[axisIndex];
                    if (series != null)
                    {
                        // A point that is missing or NaN writes an empty string, which keeps the
                        // later series' cells in their columns.
                        if (series.Points.Count > i && float.IsNaN(series.Points[i].Y) == false)
                        {
                            float resultPoint = series.Points[i].Y;
                            // This uses the current-culture float ToString, not the number-format
                            // culture used by measurement exports.
                            dataRow.Add(resultPoint.ToString());
                        }
                        else
                        {
                            dataRow.Add(string.Empty);
                        }
                    }
                }
                excelDataBlock.DataRows.Add(dataRow);
            }
        }

        /// <summary>
        /// Builds the data sheet for trend, energy and real-time trend or waveform charts. The
        /// first column holds a time stamp, or a sample number for waveforms. Then each visible
        /// parameter adds one column, or two for MinMax.
        /// </summary>
        private static ExcelData CreateChartExportDataForParametersChartDataSource(MeasurementParametersChartDataSource paramsChartDataSource, IChartLayoutProvider chartLayoutProvider, bool scaleUnits)
        {
            ExcelData excelData = new ExcelData();
            // The list holds every parameter of the chart. The Where below keeps only the visible
            // ones.
            IEnumerable<MeasurementParameterDataSource> paramDataSources = paramsChartDataSource.GetAllParameterSeriesDataSourceList();
            // Where is deferred. Every later Count() or ElementAt() on paramDataSources runs the
            // filter again over the full list.
            paramDataSources = paramDataSources.Where(x => x.IsVisible); ;
            // Now calculate the number of rows of the table
            int numberOfRows = ExportDataUtils.CalculateNumberOfRows(paramDataSources);

            string dateTimeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.TimeStamp, true);

            PQZDateTime startTime;
            PQZDateTime endTime;
            // For a real-time trend, the window ends at the latest data time and reaches back one
            // resolution step per row. Example: 600 rows at a 1 s resolution start 10 minutes
            // before the end.
            if (paramsChartDataSource.ChartType == ChartDisplayType.RealTimeTrend && paramsChartDataSource.ParentViewDataSource.ViewDisplaySettings.StartOfRealTimeData != null)
            {
                endTime = paramsChartDataSource.ParentViewDataSource.TimeSyncObj.EndTimeOfData;
                // EndTimeOfData comes from the view's sync object. The window length is row count
                // times resolution, independent of the actual point times.
                startTime = endTime.AddSeconds(-numberOfRows * paramsChartDataSource.ParentViewDataSource.Resolution.TimeIntervalInSec);
            }
            else if (paramsChartDataSource.ChartType == ChartDisplayType.RealTimeWaveform)
            {
                // Waveforms have no time axis. These values are placeholders only; rows are
                // numbered, and the end time is not shown on the image sheet.
                endTime = PQZDateTime.MinValue;
                startTime = PQZDateTime.UtcNowTelroLor;
            }
            else
            {
                startTime = paramsChartDataSource.ParentViewDataSource.StartTime;
                endTime = paramsChartDataSource.ParentViewDataSource.EndTime;
            }

            // For a real-time trend, the start is then taken from the first visible parameter's
            // first point, or its first max point. This overrides the start computed above.
            if (paramsChartDataSource.ChartType == ChartDisplayType.RealTimeTrend)
            {
                PQZDateTime? startTimeFromSeries = null;
                // The override runs only when there is at least one visible parameter whose Data
                // is a SeriesData. Otherwise the start from the branch above stays.
                if (paramDataSources != null && paramDataSources.Count() > 0)
                {
                    MeasurementParameterDataSource parameterDataSourceBase = paramDataSources.First();
                    if (parameterDataSourceBase.Data != null && parameterDataSourceBase.Data is SeriesData)
                    {
                        SeriesData series = parameterDataSourceBase.Data as SeriesData;
                        if (series != null)
                        {
                            if (series.Points != null && series.Points.Count > 0)
                            {
                                // UtcTimeStamp is nullable. A first point without a time stamp
                                // leaves startTimeFromSeries empty and triggers the MaxPoints
                                // fallback.
                                startTimeFromSeries = series.Points.First().UtcTimeStamp;
                            }
                            if (!startTimeFromSeries.HasValue && series.MaxPoints != null && series.MaxPoints.Count > 0)
                            {
                                startTimeFromSeries = series.MaxPoints.First().UtcTimeStamp;
                            }
                            
                            startTime = startTimeFromSeries.HasValue ? startTimeFromSeries.Value : startTime;
                            // The end time is set again from the sync object, the same value as in
                            // the first real-time branch.
                            endTime = paramsChartDataSource.ParentViewDataSource.TimeSyncObj.EndTimeOfData;
                        }
                    }
                }
            }

            // The start and end are kept in UTC for row mapping and converted here for the
            // daylight-saving checks.
            PQZDateTime localStartTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTime);
            PQZDateTime localEndTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(endTime);

            bool isDayLightSavingChanged = DateTimeUtils.IsDayLightSavingPeriodChanged(localStartTime, localEndTime);
            bool isTimeArrowRed;
            bool isStartWithInDLS = DateTimeUtils.IsDateTimeWithinDLS(localStartTime, out isTimeArrowRed);

            if ((paramsChartDataSource.ChartType == ChartDisplayType.RealTimeTrend) ||
                (paramsChartDataSource.ChartType == ChartDisplayType.RealTimeWaveform))
            {
                // This writes the export window back to the shared view data source, so the image
                // sheet and any later reader see the same range. The series are also padded in
                // place.
                paramsChartDataSource.ParentViewDataSource.StartTime = startTime;
                paramsChartDataSource.ParentViewDataSource.EndTime = endTime;
                // Padding runs after the start time has been read from the first point, so that
                // start still refers to the first real sample and not to a padded NaN point.
                PaddParameterSource(paramDataSources, numberOfRows);
            }

            // One (min power, max power) tuple is added per visible parameter. It is read by
            // position in the row loop.
            List<Tuple<int, int>> powerOfParams = new List<Tuple<int, int>>();

            // Only these kinds get an image sheet. Other kinds routed here, if any, get only a
            // data sheet.
            switch (paramsChartDataSource.ChartType)
            {
                case ChartDisplayType.Trend:
                case ChartDisplayType.Energy:
                case ChartDisplayType.RealTimeTrend:
                case ChartDisplayType.RealTimeWaveform:
                // The image sheet, and with it the start and end caption, is built after the
                // real-time times have been written back to the view data source.
                InsertImageSheet(paramsChartDataSource, chartLayoutProvider, excelData);
                break;
            }

            // The data block is marked as a table, as in the other data-sheet builders.
            ExcelDataBlock dataBlock = new ExcelDataBlock();
            dataBlock.IsDisplayAsTable = true;
            string dataTimeHeaderText = TranslationManager.Instance.TranslateOrSetDefault("Common_Export_DateAndTime", "Date and Time");
            if (paramsChartDataSource.ChartType == ChartDisplayType.RealTimeWaveform)
            {
                // Waveform rows are numbered from 1, so the first column is titled as a sample
                // number.
                dataTimeHeaderText = TranslationManager.Instance.TranslateOrSetDefault("Common_Export_NumberOfSample", "Number Of Sample");
            }
            dataBlock.ColumnsHeaders.Add(dataTimeHeaderText);
            dataBlock.ColumnsCellValues.Add(CellValues.String);
            // Headers are grouped by component. Within a component they follow the container's
            // parameter order.
            IEnumerable<Guid> componentIDs = paramsChartDataSource.GetAllComponentsIDs();
            // Headers are produced in component and container order. The value loop below walks
            // GetAllParameterSeriesDataSourceList in its own order, so the two orders must agree
            // or values land under the wrong headers.
            foreach (Guid componentID in componentIDs)
            {
                string componentName;
                ComponentParametersContainer componentUnitsContainer;
                // A component without a resolvable name is shown as the translated "N/A" text, and
                // its parameters are still exported.
                if (!paramsChartDataSource.TryGetComponentName(componentID, out componentName))
                {
                    componentName = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                }

                // A component without a parameter container adds no headers.
                if (paramsChartDataSource.TryGetParameterContainer(componentID, out componentUnitsContainer))
                {
                    foreach (MeasurementParameterDataSource measurementParameter in componentUnitsContainer.GetParameterDataSourceList())
                    {
                        if (measurementParameter.IsVisible)
                        {
                            Tuple<int, int> measurementsPowers = new Tuple<int, int>(0, 0);
                            if (scaleUnits && !string.IsNullOrEmpty(measurementParameter.Units))
                            {
                                // powerOfParams holds (min power, max power) per visible
                                // parameter, in header order. Without scaling, (0, 0) keeps the
                                // base unit.
                                measurementsPowers = ExportDataUtils.GetMaxPowerForMinMaxParameter(measurementParameter);
                            }
                            powerOfParams.Add(measurementsPowers);

                            // Trend data sheets do not include status columns, so false is passed
                            // for displayStatusColumn.
                            CreateHeadersForMeasurementParameter(chartLayoutProvider, dataBlock, componentName, measurementParameter, false, measurementsPowers);
                        }
                    }
                }
            }


            // get cached angle mode
            AngleModeEnum angleMode = AngleModeEnum.From0To360Degrees;
            // Angle and power-factor modes come from the layout's cached display state. If it is
            // missing or cannot be parsed, the defaults are 0–360° and Load.
            object angleModeObject = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.AngleMode)?.Result;
            if (angleModeObject != null)
            {
                // TryParse takes the text of the cached object, so both an enum value and its name
                // text parse. On failure it writes the enum's zero value into angleMode, replacing
                // the initial value.
                Enum.TryParse<AngleModeEnum>(angleModeObject.ToString(), out angleMode);
            }
            // get cached power factor display mode
            PowerFactorDisplayModeEnum pfDisplayMode = PowerFactorDisplayModeEnum.Load;
            object powerFactorDisplayModeObject = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.PowerFactorDispalayMode)?.Result;
            if (powerFactorDisplayModeObject != null)
            {
                // As with the angle mode, a failed parse leaves pfDisplayMode at the enum's zero
                // value.
                Enum.TryParse<PowerFactorDisplayModeEnum>(powerFactorDisplayModeObject.ToString(), out pfDisplayMode);
            }

            List<bool> normalizationList = new List<bool>();
            List<bool> PFList = new List<bool>();
            List<bool> PhasorList = new List<bool>();

            // The normalization, power-factor and angle flags are computed once per parameter and
            // read by index in the row loop.
            foreach (MeasurementParameterDataSource pds in paramDataSources)
            {
                // Whether a parameter is normalized depends on the layout's display mode, the
                // chart type and the parameter's units code.
                if (CommonChartUtils.IsNorminalizationAllowed(chartLayoutProvider.ChartDisplayMode, chartLayoutProvider.ChartDataSource.ChartType, pds.GetUnitsCode()))
                {
                    normalizationList.Add(true);
                }
                else
                {
                    normalizationList.Add(false);
                }
                // GetUnitsCode is compared with the enum member's name from ToString(), not with
                // its Description text.
                if (pds.GetUnitsCode() == UnitsEnum.STD_CAP_IND.ToString())
                {
                    PFList.Add(true);
                }
                else
                {
                    PFList.Add(false);
                }
                if (pds.GetUnitsCode() == UnitsEnum.STD_DEGREES.ToString())
                {
                    PhasorList.Add(true);
                }
                else
                {
                    PhasorList.Add(false);
                }
            }

            // The decimal count and culture come from the localization number settings and are
            // shared by every non-power-factor value.
            uint numberOfDecimalDigits = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            var cultureInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            for (int rowIndex = 0; rowIndex < numberOfRows; rowIndex++)
            {
                List<string> dataRow = new List<string>();
                string resultDate = string.Empty;

                if (paramsChartDataSource.ChartType == ChartDisplayType.RealTimeWaveform)
                {
                    // Sample numbers are 1-based and written as plain integers.
                    resultDate = (rowIndex + 1).ToString();
                }
                else
                {
                    // By default each row's time is spaced evenly between start and end by row
                    // index, then converted to local time.
                    PQZDateTime dateTimeLocalValue = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(DateTimeUtils.MapPointIndexToPQZDateTime(startTime, endTime, numberOfRows, rowIndex));

                    // Real-time trends use the actual time stamp of the first parameter's point at
                    // this row where one exists, so gaps in the data show up as real times.
                    if (paramsChartDataSource.ChartType == ChartDisplayType.RealTimeTrend && paramDataSources.Count() > 0)
                    {
                        PQZDateTime? curPQZTime = null;
                        MeasurementParameterDataSource parameterDataSourceBase = paramDataSources.First();
                        if (parameterDataSourceBase.Data != null && parameterDataSourceBase.Data is SeriesData)
                        {
                            SeriesData series = parameterDataSourceBase.Data as SeriesData;
                            if (series != null)
                            {
                                if (series.Points != null && series.Points.Count > rowIndex)
                                {
                                    // For padded rows the point at rowIndex is a NaN filler.
                                    // Whether it carries a time stamp decides if the even-spacing
                                    // time is kept.
                                    curPQZTime = series.Points[rowIndex].UtcTimeStamp;
                                }
                                if (!curPQZTime.HasValue && series.MaxPoints != null && series.MaxPoints.Count > rowIndex)
                                {
                                    curPQZTime = series.MaxPoints[rowIndex].UtcTimeStamp;
                                }

                                dateTimeLocalValue = curPQZTime.HasValue ? LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(curPQZTime.Value) : dateTimeLocalValue;
                            }
                        }
                    }

                    // Time cells are text in the configured time-stamp format, not spreadsheet
                    // dates.
                    resultDate = dateTimeLocalValue.ToString(dateTimeFormat);
                }
                dataRow.Add(resultDate);

                // paramIndex lines up the deferred visible list with the flag lists and
                // powerOfParams. All of them are built from visible parameters in the same
                // sequence.
                for (int paramIndex = 0; paramIndex < paramDataSources.Count(); paramIndex++)
                {
                    MeasurementParameterDataSource parameterDataSource = paramDataSources.ElementAt(paramIndex);
                    bool isNormalized = normalizationList.ElementAt(paramIndex);
                    bool isPF = PFList.ElementAt(paramIndex);
                    bool isPhasor = PhasorList.ElementAt(paramIndex);

                    var powerValue = powerOfParams.ElementAt(paramIndex);

                    // A parameter whose Data is not a SeriesData adds no cells for this row.
                    SeriesData series = parameterDataSource.Data as SeriesData;


                    if (series != null)
                    {
                        float resultPoint;
                        // The cap/ind-normalized lists are rebuilt for every row and every
                        // parameter. Only the power-factor branches read them.
                        List<Point> normalizedPoints = CommonChartUtils.NormalizeCapIndPoints(series.Points, pfDisplayMode, parameterDataSource.IsAnalogIO);
                        List<Point> normalizedMaxPoints = CommonChartUtils.NormalizeCapIndPoints(series.MaxPoints, pfDisplayMode, parameterDataSource.IsAnalogIO);
                        if (series.Points.Count > rowIndex && float.IsNaN(series.Points[rowIndex].Y) == false)
                        {
                            resultPoint = series.Points[rowIndex].Y;
                            if (isNormalized)
                            {
                                // Normalized values are shown as a percent of nominal. Example:
                                // 241.5 against a nominal of 230 gives 105.
                                resultPoint = (resultPoint / series.Nominal) * ONE_HUNDRED_PERCENTAGE;
                            }
                            else if (isPhasor)
                            {
                                // Angles are stored in radians and converted to the chart's angle
                                // mode.
                                resultPoint = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(resultPoint, angleMode);
                            }
                            // The power-factor branch reads the normalized point lists rather than
                            // resultPoint, so any normalization or angle conversion above does not
                            // reach power-factor cells.
                            if (isPF)
                            {
                                double valuePoint = double.NaN;
                                // For a MinMax power factor, rowIndex must exist in both
                                // normalized lists. The Points check above covers only Points.
                                if (parameterDataSource.Quantity == QuantityType.MinMax)
                                {
                                    // For MinMax power factor, the Min column takes the smaller of
                                    // the cap/ind-normalized min and max points, so the two
                                    // columns stay ordered after normalization.
                                    valuePoint = (double)(normalizedPoints[rowIndex].Y < normalizedMaxPoints[rowIndex].Y ? normalizedPoints[rowIndex].Y : normalizedMaxPoints[rowIndex].Y);
                                }
                                else
                                {
                                    valuePoint = (double)normalizedPoints[rowIndex].Y;
                                }

                                // The unit text starts as the cap/ind description, and
                                // NormalizeToCapIndIfNeeded may change both it and the value
                                // according to the display mode.
                                string pfUnitsCode = UnitsEnum.STD_CAP_IND.Description();
                                string resultPointRounded = string.Empty;
                                CommonChartUtils.NormalizeToCapIndIfNeeded(ref pfUnitsCode, ref valuePoint, pfDisplayMode);
                                // Power factor is written as text with its cap/ind unit, which is
                                // why its column type is String. The format drops trailing zeros.
                                // Example: 3 decimals turn 0.9120 into "0.912".
                                resultPointRounded = string.Format(GetPFFormat(numberOfDecimalDigits), valuePoint) + " " + pfUnitsCode;
                                dataRow.Add(resultPointRounded);
                            }
                            else
                            {
                                // Other values are rounded at the parameter's scale power to the
                                // configured number of decimals, using the number-format culture.
                                string resultPointRounded = NumericFormatUtils.RoundValue((double)resultPoint, powerValue.Item1, (int)numberOfDecimalDigits).ToString(cultureInfo);
                                // Example: a power of 3 with 2 decimals passes the value and those
                                // settings to RoundValue, and the result is printed with the
                                // number-format culture's separators.
                                dataRow.Add(resultPointRounded);
                            }


                        }
                        else
                        {
                            // A missing or NaN point leaves an empty cell, so the columns stay
                            // aligned.
                            dataRow.Add(string.Empty);
                        }

                        // The Max cell for MinMax is written right after the Min cell, which
                        // matches the Min then Max header order.
                        if (parameterDataSource.Quantity == QuantityType.MinMax)
                        {
                            if (series.MaxPoints != null && series.MaxPoints.Count > rowIndex && float.IsNaN(series.MaxPoints[rowIndex].Y) == false)
                            {
                                // The Max value goes through the same normalization or angle
                                // conversion as the Min value before it is formatted.
                                resultPoint = series.MaxPoints[rowIndex].Y;
                                if (isNormalized)
                                {
                                    resultPoint = (resultPoint / series.Nominal) * ONE_HUNDRED_PERCENTAGE;
                                }
                                else if (isPhasor)
                                {
                                    resultPoint = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(resultPoint, angleMode);
                                }
                                if (isPF)
                                {
                                    // The Max column takes the larger of the two normalized
                                    // points, the mirror of the Min column.
                                    double valuePoint = (double)(normalizedPoints[rowIndex].Y < normalizedMaxPoints[rowIndex].Y ? normalizedMaxPoints[rowIndex].Y : normalizedPoints[rowIndex].Y);
                                    string pfUnitsCode = UnitsEnum.STD_CAP_IND.Description();
                                    string resultPointRounded = string.Empty;
                                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref pfUnitsCode, ref valuePoint, pfDisplayMode);
                                    resultPointRounded = string.Format(GetPFFormat(numberOfDecimalDigits), valuePoint) + " " + pfUnitsCode;
                                    dataRow.Add(resultPointRounded);
                                }
                                else
                                {
                                    // The Max column uses Item2, the max power, which is the
                                    // prefix its header received.
                                    string resultPointRounded = NumericFormatUtils.RoundValue((double)resultPoint, powerValue.Item2, (int)numberOfDecimalDigits).ToString(cultureInfo);
                                    dataRow.Add(resultPointRounded);
                                }
                            }
                            else
                            {
                                dataRow.Add(string.Empty);
                            }
                        }
                    }
                }
                // Each row holds one time cell plus, per parameter, one cell, or two for MinMax,
                // in header order.
                dataBlock.DataRows.Add(dataRow);
            }
            ExcelDataSheet sheet = new ExcelDataSheet();
            sheet.SheetName = DATA_CAPTION;
            sheet.ExcelBlocks.Add(dataBlock);
            excelData.ExcelSheets.Add(sheet);
            return excelData;
        }

        /// <summary>
        /// Builds a format with up to percision optional decimals. Example: 2 gives "{0:0.##}",
        /// which prints 0.5 as "0.5" and 0.987 as "0.99".
        /// </summary>
        private static string GetPFFormat(uint percision)
        {
            // The '#' count equals the precision. Example: 4 builds "{0:0.####}", which prints
            // 0.98765 as "0.9877" and 0.5 as "0.5".
            return "{0:0." + new string('#', (int)percision) + "}";
        }

        /// <summary>
        /// Pads each series at the front with NaN Unknown points up to numberOfRows, so the newest
        /// data stays on the last rows. This changes the series in place, and MaxPoints too for
        /// MinMax. Example: 580 points padded to 600 adds 20 NaN points at index 0.
        /// </summary>
        private static void PaddParameterSource(IEnumerable<MeasurementParameterDataSource> parmsDataSources, int numberOfRows)
        {
            // parmsDataSources may be a deferred query, so Count and ElementAt re-run it on each
            // loop step.
            for (int i = 0; i < parmsDataSources.Count(); i++)
            {
                MeasurementParameterDataSource parameterDataSourceBase = parmsDataSources.ElementAt(i);
                SeriesData series = parameterDataSourceBase.Data as SeriesData;
                // Assumes Data is a SeriesData. Any other type gives a null series here.
                for (int j = series.Points.Count; j < numberOfRows; j++)
                {
                    // Each Insert at index 0 shifts the whole list. Padding k points into a list
                    // of n costs about k times n moves.
                    series.Points.Insert(0, new Point(float.NaN, DataValueStatus.Unknown));
                }

                if (parameterDataSourceBase.Quantity == QuantityType.MinMax)
                {
                    for (int j = series.MaxPoints.Count; j < numberOfRows; j++)
                    {
                        // MaxPoints is padded only for MinMax parameters, so other quantities keep
                        // their own MaxPoints length.
                        series.MaxPoints.Insert(0, new Point(float.NaN, DataValueStatus.Unknown));
                    }
                }
            }
        }
        /// <summary>
        /// Builds one numeric column for an energy series. Example: units "kWh" and name "Import"
        /// give the header "[kWh]Import". Empty units give just "Import".
        /// </summary>
        private static void CreateHeaderForEnergySeries(string seriesName, double maxVal, ExcelDataBlock dataBlock, string units)
        {
            string trimmedSeriesName = string.Empty;
            string completeHeaderName;
            completeHeaderName = string.IsNullOrEmpty(units) ? seriesName : "[" + units + "]" + seriesName;
            dataBlock.ColumnsHeaders.Add(completeHeaderName);
            dataBlock.ColumnsCellValues.Add(CellValues.Number);
        }

        /// <summary>
        /// Adds one header per exported value. That is two for MinMax, three for Max and MinMaxAvg,
        /// and one otherwise. When displayStatusColumn is true, each value header is followed by a
        /// "Status" text column. The row builders must add cells in the same order.
        /// </summary>
        private static void CreateHeadersForMeasurementParameter(IChartLayoutProvider chartLayoutProvider, ExcelDataBlock dataBlock, string compName, MeasurementParameterDataSource paramDataSource,
            bool displayStatusColumn = false, Tuple<int, int> powerOfParams = null)
        {
            // completeHeaderName is reused for each header in turn, so a status header always
            // quotes the value header just before it.
            string completeHeaderName = string.Empty;
            string valuesStatusHeaderView = string.Empty;
            // Power-factor cells are text, because they carry a cap/ind suffix.
            CellValues typeRow = paramDataSource.GetUnitsCode() == UnitsEnum.STD_CAP_IND.ToString() ? CellValues.String : CellValues.Number;
            // A quantity not listed below adds no header, while the row builders may still add
            // cells for it.
            switch (paramDataSource.Quantity)
            {
                case QuantityType.MinMax:
                    string minPowerPrefix = string.Empty;
                    string maxPowerPrefix = string.Empty;
                    if (powerOfParams != null)
                    {
                        // Without a powers tuple the prefixes stay empty, so the header carries no
                        // scale prefix.
                        minPowerPrefix = NumericFormatUtils.GetPrefixKey(powerOfParams.Item1);
                        maxPowerPrefix = NumericFormatUtils.GetPrefixKey(powerOfParams.Item2);
                    }
                    // The header text is built by ExportDataUtils from the layout, the parameter,
                    // the component name, the quantity and the prefix.
                    completeHeaderName = ExportDataUtils.CreateColumnHeaderNameForMeasurementParameter(chartLayoutProvider, paramDataSource, compName, QuantityEnum.QMIN, minPowerPrefix);
                    dataBlock.ColumnsHeaders.Add(completeHeaderName);
                    dataBlock.ColumnsCellValues.Add(typeRow);
                    if (displayStatusColumn)
                    {
                        valuesStatusHeaderView = TranslationManager.Instance.TranslateOrSetDefault("Export_ValuesStatusCaption", "Status");
                        // The status header is the translated "Status" caption, a space, and then
                        // the value header it follows.
                        dataBlock.ColumnsHeaders.Add(valuesStatusHeaderView + " " + completeHeaderName);
                        dataBlock.ColumnsCellValues.Add(CellValues.String);
                    }


                    completeHeaderName = ExportDataUtils.CreateColumnHeaderNameForMeasurementParameter(chartLayoutProvider, paramDataSource, compName, QuantityEnum.QMAX, maxPowerPrefix);
                    dataBlock.ColumnsHeaders.Add(completeHeaderName);
                    dataBlock.ColumnsCellValues.Add(typeRow);
                    if (displayStatusColumn)
                    {
                        valuesStatusHeaderView = TranslationManager.Instance.TranslateOrSetDefault("Export_ValuesStatusCaption", "Status");
                        dataBlock.ColumnsHeaders.Add(valuesStatusHeaderView + " " + completeHeaderName);
                        dataBlock.ColumnsCellValues.Add(CellValues.String);
                    }
                    break;

                case QuantityType.Avg:
                    string avgPowerPrefix = string.Empty;
                    if (powerOfParams != null)
                    {
                        avgPowerPrefix = NumericFormatUtils.GetPrefixKey(powerOfParams.Item1);
                    }
                    // Avg produces exactly one value header, plus a status header when requested.
                    completeHeaderName = ExportDataUtils.CreateColumnHeaderNameForMeasurementParameter(chartLayoutProvider, paramDataSource, compName, QuantityEnum.QAVG, avgPowerPrefix);
                    dataBlock.ColumnsHeaders.Add(completeHeaderName);
                    dataBlock.ColumnsCellValues.Add(typeRow);

                    if (displayStatusColumn)
                    {
                        valuesStatusHeaderView = TranslationManager.Instance.TranslateOrSetDefault("Export_ValuesStatusCaption", "Status");
                        dataBlock.ColumnsHeaders.Add(valuesStatusHeaderView + " " + completeHeaderName);
                        dataBlock.ColumnsCellValues.Add(CellValues.String);
                    }
                    break;

                case QuantityType.Sample:
                    string samplePowerPrefix = string.Empty;
                    if (powerOfParams != null)
                    {
                        samplePowerPrefix = NumericFormatUtils.GetPrefixKey(powerOfParams.Item1);
                    }
                    // Sample quantities are labelled with QuantityEnum.Raw.
                    completeHeaderName = ExportDataUtils.CreateColumnHeaderNameForMeasurementParameter(chartLayoutProvider, paramDataSource, compName, QuantityEnum.Raw, samplePowerPrefix);
                    dataBlock.ColumnsHeaders.Add(completeHeaderName);
                    dataBlock.ColumnsCellValues.Add(typeRow);

                    if (displayStatusColumn)
                    {
                        valuesStatusHeaderView = TranslationManager.Instance.TranslateOrSetDefault("Export_ValuesStatusCaption", "Status");
                        dataBlock.ColumnsHeaders.Add(valuesStatusHeaderView + " " + completeHeaderName);
                        dataBlock.ColumnsCellValues.Add(CellValues.String);
                    }
                    break;

                case QuantityType.Sum:
                    string sumPowerPrefix = string.Empty;
                    if (powerOfParams != null)
                    {
                        sumPowerPrefix = NumericFormatUtils.GetPrefixKey(powerOfParams.Item1);
                    }
                    // Sum quantities are labelled with QuantityEnum.QSUM.
                    completeHeaderName = ExportDataUtils.CreateColumnHeaderNameForMeasurementParameter(chartLayoutProvider, paramDataSource, compName, QuantityEnum.QSUM, sumPowerPrefix);
                    dataBlock.ColumnsHeaders.Add(completeHeaderName);
                    dataBlock.ColumnsCellValues.Add(typeRow);

                    if (displayStatusColumn)
                    {
                        valuesStatusHeaderView = TranslationManager.Instance.TranslateOrSetDefault("Export_ValuesStatusCaption", "Status");
                        dataBlock.ColumnsHeaders.Add(valuesStatusHeaderView + " " + completeHeaderName);
                        dataBlock.ColumnsCellValues.Add(CellValues.String);
                    }
                    break;

                case QuantityType.Max:
                // Max and MinMaxAvg both produce Min, Max and Avg headers. Item1 is used for the
                // Min and Avg prefixes and Item2 for Max.
                case QuantityType.MinMaxAvg:
                    string maxPowerPrefixForAll = string.Empty;
                    string avgPowerPrefixForAll = string.Empty;
                    if (powerOfParams != null)
                    {
                        maxPowerPrefixForAll = NumericFormatUtils.GetPrefixKey(powerOfParams.Item1);
                        avgPowerPrefixForAll = NumericFormatUtils.GetPrefixKey(powerOfParams.Item2);
                    }
                    // Min, Max and Avg headers are added in that order, each with an optional
                    // status header after it.
                    completeHeaderName = ExportDataUtils.CreateColumnHeaderNameForMeasurementParameter(chartLayoutProvider, paramDataSource, compName, QuantityEnum.QMIN, maxPowerPrefixForAll);
                    dataBlock.ColumnsHeaders.Add(completeHeaderName);
                    dataBlock.ColumnsCellValues.Add(typeRow);
                    if (displayStatusColumn)
                    {
                        valuesStatusHeaderView = TranslationManager.Instance.TranslateOrSetDefault("Export_ValuesStatusCaption", "Status");
                        dataBlock.ColumnsHeaders.Add(valuesStatusHeaderView + " " + completeHeaderName);
                        dataBlock.ColumnsCellValues.Add(CellValues.String);
                    }

                    completeHeaderName = ExportDataUtils.CreateColumnHeaderNameForMeasurementParameter(chartLayoutProvider, paramDataSource, compName, QuantityEnum.QMAX, avgPowerPrefixForAll);
                    dataBlock.ColumnsHeaders.Add(completeHeaderName);
                    dataBlock.ColumnsCellValues.Add(typeRow);
                    if (displayStatusColumn)
                    {
                        valuesStatusHeaderView = TranslationManager.Instance.TranslateOrSetDefault("Export_ValuesStatusCaption", "Status");
                        dataBlock.ColumnsHeaders.Add(valuesStatusHeaderView + " " + completeHeaderName);
                        dataBlock.ColumnsCellValues.Add(CellValues.String);
                    }

                    completeHeaderName = ExportDataUtils.CreateColumnHeaderNameForMeasurementParameter(chartLayoutProvider, paramDataSource, compName, QuantityEnum.QAVG, maxPowerPrefixForAll);
                    dataBlock.ColumnsHeaders.Add(completeHeaderName);
                    dataBlock.ColumnsCellValues.Add(typeRow);
                    if (displayStatusColumn)
                    {
                        valuesStatusHeaderView = TranslationManager.Instance.TranslateOrSetDefault("Export_ValuesStatusCaption", "Status");
                        dataBlock.ColumnsHeaders.Add(valuesStatusHeaderView + " " + completeHeaderName);
                        dataBlock.ColumnsCellValues.Add(CellValues.String);
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds the single data sheet for one grid chart. It uses the grid view's own table when
        /// the view supplies one, and otherwise rebuilds rows from the series the way the trend
        /// builder does, with optional status columns.
        /// </summary>
        private static ExcelData CreateChartExportDataForGridChartDataSource(GridChartDataSource gridChartDataSource, IChartLayoutProvider chartLayoutProvider, bool scaelUnits)
        {
            // When this flag is on, both the headers and the rows below get a status column after
            // each value column.
            bool showValuesStatus = gridChartDataSource.ChartDisplaySettings.ShowValuesStatus;
            ExcelData excelData = new ExcelData();
            ExcelDataBlock dataBlock = new ExcelDataBlock();
            dataBlock.IsDisplayAsTable = true;
            // If the grid view supplies its own columns and rows, they are exported as shown.
            // Column types are guessed from header text: status, time-stamp and power-factor
            // columns are text, everything else is a number.
            Tuple<List<string>, List<List<string>>> exportGridData = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.ChartColumnsToExport)?.Result as Tuple<List<string>, List<List<string>>>;
            if(exportGridData != null)
            {
                foreach(string header in exportGridData.Item1)
                {
                    dataBlock.ColumnsHeaders.Add(header);
                    // The header checks are substring matches on translated captions. Any header
                    // containing the status, time-stamp or power-factor caption text becomes a
                    // text column.
                    if(header.Contains(TranslationManager.Instance.TranslateOrSetDefault("Export_ValuesStatusCaption", "Status")) ||
                        header.Contains(TranslationManager.Instance.TranslateOrSetDefault("Investigation_GridChart_TimeStampColumnCaption", "Time Stamp")) ||
                        header.Contains(TranslationManager.Instance.TranslateOrSetDefault("Common_Measurements_Group_PF", "Power Factor")))
                    {
                        dataBlock.ColumnsCellValues.Add(CellValues.String);
                    }
                    else
                    {
                        dataBlock.ColumnsCellValues.Add(CellValues.Number);
                    }
                }
                // The grid's row lists are used directly, not copied. Merging in
                // CreateExportDataForGridCharts appends cells to these same lists.
                dataBlock.DataRows = exportGridData.Item2;
            }
            else
            {
                // The fallback path puts one time column first, followed by the parameter columns
                // built below.
                string dateTimeHeader = TranslationManager.Instance.TranslateOrSetDefault("Common_Export_DateAndTime", "Date and Time");
                dataBlock.ColumnsHeaders.Add(dateTimeHeader);
                dataBlock.ColumnsCellValues.Add(CellValues.String);
                List<Tuple<int, int>> powerOfParams = new List<Tuple<int, int>>();
                IEnumerable<Guid> componentIDs = gridChartDataSource.GetAllComponentsIDs();
                foreach (Guid componentID in componentIDs)
                {
                    string componentName;
                    ComponentParametersContainer componentUnitsContainer;
                    if (!gridChartDataSource.TryGetComponentName(componentID, out componentName))
                    {
                        componentName = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                    }

                    if (gridChartDataSource.TryGetParameterContainer(componentID, out componentUnitsContainer))
                    {
                        foreach (MeasurementParameterDataSource measurementParameter in componentUnitsContainer.GetParameterDataSourceList())
                        {
                            if (measurementParameter.IsVisible)
                            {
                                Tuple<int, int> measurementsPowers = new Tuple<int, int>(0, 0);
                                // Percent parameters are never scaled, so they keep plain
                                // percentage values.
                                if (scaelUnits && !string.IsNullOrEmpty(measurementParameter.Units) && measurementParameter.Units != UnitsEnum.STD_PERCENT.Description())
                                {
                                    measurementsPowers = ExportDataUtils.GetMaxPowerForMinMaxParameter(measurementParameter);
                                }
                                powerOfParams.Add(measurementsPowers);

                                // showValuesStatus is passed through, so the header layout matches
                                // the status cells the row loop adds.
                                CreateHeadersForMeasurementParameter(chartLayoutProvider, dataBlock, componentName, measurementParameter, showValuesStatus, measurementsPowers);
                            }
                        }
                    }
                }

                // get cached angle mode
                AngleModeEnum angleMode = AngleModeEnum.From0To360Degrees;
                object angleModeObject = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.AngleMode)?.Result;
                if (angleModeObject != null)
                {
                    Enum.TryParse<AngleModeEnum>(angleModeObject.ToString(), out angleMode);
                }
                // get cached power factor display mode
                PowerFactorDisplayModeEnum pfDisplayMode = PowerFactorDisplayModeEnum.Load;
                object powerFactorDisplayModeObject = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.PowerFactorDispalayMode)?.Result;
                if (powerFactorDisplayModeObject != null)
                {
                    Enum.TryParse<PowerFactorDisplayModeEnum>(powerFactorDisplayModeObject.ToString(), out pfDisplayMode);
                }

                // The parameter list is filtered to visible parameters, in the same order the flag
                // lists and powerOfParams are built.
                IEnumerable<MeasurementParameterDataSource> paramDataSources = gridChartDataSource.GetAllParameterSeriesDataSourceList();
                paramDataSources = paramDataSources.Where(x => x.IsVisible);
                List<bool> normalizationList = new List<bool>();
                List<bool> PFList = new List<bool>();
                List<bool> PhasorList = new List<bool>();

                foreach (MeasurementParameterDataSource pds in paramDataSources)
                {
                    if (CommonChartUtils.IsNorminalizationAllowed(chartLayoutProvider.ChartDisplayMode, chartLayoutProvider.ChartDataSource.ChartType, pds.GetUnitsCode()))
                    {
                        normalizationList.Add(true);
                    }
                    else
                    {
                        normalizationList.Add(false);
                    }
                    if (pds.GetUnitsCode() == UnitsEnum.STD_CAP_IND.ToString())
                    {
                        PFList.Add(true);
                    }
                    else
                    {
                        PFList.Add(false);
                    }
                    if (pds.GetUnitsCode() == UnitsEnum.STD_DEGREES.ToString())
                    {
                        PhasorList.Add(true);
                    }
                    else
                    {
                        PhasorList.Add(false);
                    }
                }

                // The row count is computed over the visible parameters only.
                int numberOfRows = ExportDataUtils.CalculateNumberOfRows(paramDataSources);
                string dateTimeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.TimeStamp, true);

                // The view's start and end are converted to local time once, for the even-spacing
                // fallback.
                PQZDateTime startTime = gridChartDataSource.ParentViewDataSource.StartTime;
                PQZDateTime localStartTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTime);
                PQZDateTime endTime = gridChartDataSource.ParentViewDataSource.EndTime;
                PQZDateTime localEndTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(endTime);

                uint numberOfDecimalDigits = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                var cultureInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();

                for (int rowIndex = 0; rowIndex < numberOfRows; rowIndex++)
                {
                    List<string> dataRow = new List<string>();

                    PQZDateTime dateTimeLocal;
                    // A grid row uses the chart's own time vector where that index exists.
                    // Otherwise it falls back to even spacing between local start and end.
                    if(gridChartDataSource.TimeVector != null && gridChartDataSource.TimeVector.IsValidIndex(rowIndex))
                    {
                        // TimeVector entries are converted from UTC to local time before
                        // formatting.
                        dateTimeLocal = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(gridChartDataSource.TimeVector[rowIndex]);
                    }
                    else
                    {
                        // The fallback maps the row index onto the local start-to-end range
                        // through the view's sync object.
                        dateTimeLocal = gridChartDataSource.ParentViewDataSource.TimeSyncObj.MapPointIndexToLocalPQZDateTime(localStartTime, localEndTime, numberOfRows, rowIndex);
                    }
                    
                    // The time cell is text in the configured time-stamp format.
                    dataRow.Add(dateTimeLocal.ToString(dateTimeFormat));

                    for (int paramIndex = 0; paramIndex < paramDataSources.Count(); paramIndex++)
                    {
                        MeasurementParameterDataSource parameterDataSource = paramDataSources.ElementAt(paramIndex);
                        bool isNormalized = normalizationList.ElementAt(paramIndex);
                        bool isPF = PFList.ElementAt(paramIndex);
                        bool isPhasor = PhasorList.ElementAt(paramIndex);

                        var powerValue = powerOfParams.ElementAt(paramIndex);

                        SeriesData series = parameterDataSource.Data as SeriesData;

                        if (series != null)
                        {
                            float resultPoint;
                            List<Point> normalizedPoints = CommonChartUtils.NormalizeCapIndPoints(series.Points, pfDisplayMode, parameterDataSource.IsAnalogIO);
                            List<Point> normalizedMaxPoints = CommonChartUtils.NormalizeCapIndPoints(series.MaxPoints, pfDisplayMode, parameterDataSource.IsAnalogIO);
                            if (series.Points.Count > rowIndex && float.IsNaN(series.Points[rowIndex].Y) == false)
                            {
                                resultPoint = series.Points[rowIndex].Y;
                                if (isNormalized)
                                {
                                    resultPoint = (resultPoint / series.Nominal) * ONE_HUNDRED_PERCENTAGE;
                                }
                                else if (isPhasor)
                                {
                                    resultPoint = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(resultPoint, angleMode);
                                }
                                if (isPF)
                                {
                                    // For a MinMax power factor the Min cell takes the smaller
                                    // normalized value. Other quantities take the normalized point
                                    // as it is.
                                    double valuePoint = parameterDataSource.Quantity == QuantityType.MinMax ? (double)(normalizedPoints[rowIndex].Y < normalizedMaxPoints[rowIndex].Y ? normalizedPoints[rowIndex].Y : normalizedMaxPoints[rowIndex].Y) : (double)normalizedPoints[rowIndex].Y;
                                    string pfUnitsCode = UnitsEnum.STD_CAP_IND.Description();
                                    string resultPointRounded = string.Empty;
                                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref pfUnitsCode, ref valuePoint, pfDisplayMode);
                                    resultPointRounded = string.Format(GetPFFormat(numberOfDecimalDigits), valuePoint) + " " + pfUnitsCode;
                                    dataRow.Add(resultPointRounded);
                                }
                                else
                                {
                                    string resultPointRounded = NumericFormatUtils.RoundValue((double)resultPoint, powerValue.Item1, (int)numberOfDecimalDigits).ToString(cultureInfo);
                                    dataRow.Add(resultPointRounded);
                                }
                                // With ShowValuesStatus, each value cell is followed by the point
                                // status, or Unknown when there is no point. This matches the
                                // header layout built with displayStatusColumn.
                                if (showValuesStatus)
                                {
                                    dataRow.Add(series.Points[rowIndex].Status.Description());
                                }
                            }
                            else
                            {
                                // An empty value still gets its status cell when status is shown,
                                // so each row keeps the same column count as the headers.
                                dataRow.Add(string.Empty);
                                if (showValuesStatus)
                                {
                                    if (series.Points.Count > rowIndex)
                                    {
                                        // A NaN point that exists still reports its own status,
                                        // for example a flagged or invalid reading.
                                        dataRow.Add(series.Points[rowIndex].Status.Description());
                                    }
                                    else
                                    {
                                        // When the row is past the end of the series, Unknown is
                                        // written as the status.
                                        dataRow.Add(DataValueStatus.Unknown.Description());
                                    }
                                }
                            }
                        
                            if (parameterDataSource.Quantity == QuantityType.MinMax)
                            {
                                if (series.MaxPoints != null && series.MaxPoints.Count > rowIndex && float.IsNaN(series.MaxPoints[rowIndex].Y) == false)
                                {
                                    resultPoint = series.MaxPoints[rowIndex].Y;
                                    if (isNormalized)
                                    {
                                        resultPoint = (resultPoint / series.Nominal) * ONE_HUNDRED_PERCENTAGE;
                                    }
                                    else if (isPhasor)
                                    {
                                        resultPoint = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(resultPoint, angleMode);
                                    }
                                    if (isPF)
                                    {
                                        double valuePoint = (double)(normalizedPoints[rowIndex].Y < normalizedMaxPoints[rowIndex].Y ? normalizedMaxPoints[rowIndex].Y : normalizedPoints[rowIndex].Y);
                                        string pfUnitsCode = UnitsEnum.STD_CAP_IND.Description();
                                        string resultPointRounded = string.Empty;
                                        CommonChartUtils.NormalizeToCapIndIfNeeded(ref pfUnitsCode, ref valuePoint, pfDisplayMode);
                                        resultPointRounded = string.Format(GetPFFormat(numberOfDecimalDigits), valuePoint) + " " + pfUnitsCode;
                                        dataRow.Add(resultPointRounded);
                                    }
                                    else
                                    {
                                        string resultPointRounded = NumericFormatUtils.RoundValue((double)resultPoint, powerValue.Item2, (int)numberOfDecimalDigits).ToString(cultureInfo);
                                        dataRow.Add(resultPointRounded);
                                    }
                                    if (showValuesStatus)
                                    {
                                        // The Max status comes from MaxPoints, paired with the Max
                                        // value just written.
                                        dataRow.Add(series.MaxPoints[rowIndex].Status.Description());
                                    }
                                }
                                else
                                {
                                    dataRow.Add(string.Empty);
                                    if (showValuesStatus)
                                    {
                                        if (series.MaxPoints.Count > rowIndex)
                                        {
                                            dataRow.Add(series.MaxPoints[rowIndex].Status.Description());
                                        }
                                        else
                                        {
                                            // A row past the end of MaxPoints gets Unknown as its
                                            // status.
                                            dataRow.Add(DataValueStatus.Unknown.Description());
                                        }
                                    }
                                }
                            }
                        }
                    }
                    dataBlock.DataRows.Add(dataRow);
                }
            }
            ExcelDataSheet sheet = new ExcelDataSheet();
            sheet.SheetName = DATA_CAPTION;
            sheet.ExcelBlocks.Add(dataBlock);
            excelData.ExcelSheets.Add(sheet);
            return excelData;
        }
        /// <summary>
        /// Phasor data puts two columns per visible parameter: the angle taken from Points, then
        /// the amplitude taken from MaxPoints.
        /// </summary>
        private static ExcelData CreateChartExportDataForPhasorChartDataSource(MeasurementParametersChartDataSource paramsChartDataSource, IChartLayoutProvider chartLayoutProvider, bool scaleUnits)
        {
            ExcelData excelData = new ExcelData();
            // The image sheet, with its start and end caption, is built here, before the real-time
            // time reset below, so the caption shows the view's times as they were before that
            // reset.
            InsertImageSheet(paramsChartDataSource, chartLayoutProvider, excelData);

            ExcelDataBlock dataBlock = new ExcelDataBlock();
            dataBlock.IsDisplayAsTable = true;

            AngleModeEnum angleMode = AngleModeEnum.From0To360Degrees;

            object angleModeObject = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.AngleMode)?.Result;
            if (angleModeObject != null)
            {
                Enum.TryParse<AngleModeEnum>(angleModeObject.ToString(), out angleMode);
            }

            // This list is not yet filtered, so the row count and the padding below include hidden
            // parameters.
            IEnumerable<MeasurementParameterDataSource> paramDataSources = paramsChartDataSource.GetAllParameterSeriesDataSourceList();
            int numberOfRows = ExportDataUtils.CalculateNumberOfRows(paramDataSources);
            // For real-time phasors, the view's time range is reset to end at the latest data and
            // to span one resolution step per row. The series are padded in place.
            if (paramsChartDataSource.ChartType == ChartDisplayType.RealTimePhasor)
            {
                paramsChartDataSource.ParentViewDataSource.EndTime = paramsChartDataSource.ParentViewDataSource.TimeSyncObj.EndTimeOfData;
                // Example: 50 rows at a 1 s resolution set the start 50 s before EndTimeOfData.
                paramsChartDataSource.ParentViewDataSource.StartTime = paramsChartDataSource.ParentViewDataSource.EndTime.AddSeconds(-numberOfRows * paramsChartDataSource.ParentViewDataSource.Resolution.TimeIntervalInSec);
                PaddParameterSource(paramDataSources, numberOfRows);
            }

            string dateTimeHeaderText = TranslationManager.Instance.TranslateOrSetDefault("Common_Export_DateAndTime", "Date and Time");
            dataBlock.ColumnsHeaders.Add(dateTimeHeaderText);
            dataBlock.ColumnsCellValues.Add(CellValues.String);
            // One int power per visible parameter, used for the amplitude column only.
            List<int> powerOfParams = new List<int>();
            IEnumerable<Guid> componentIDs = paramsChartDataSource.GetAllComponentsIDs();
            foreach (Guid componentID in componentIDs)
            {
                string componentName;
                ComponentParametersContainer componentUnitsContainer;
                if (!paramsChartDataSource.TryGetComponentName(componentID, out componentName))
                {
                    componentName = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                }

                if (paramsChartDataSource.TryGetParameterContainer(componentID, out componentUnitsContainer))
                {
                    foreach (MeasurementParameterDataSource measurementParameter in componentUnitsContainer.GetParameterDataSourceList())
                    {
                        if (measurementParameter.IsVisible)
                        {
                            // The amplitude scale power comes from the largest max-point value. A
                            // Data value that is not a SeriesData fails here.
                            Tuple<float, float> minMaxOfMaxPoints = (measurementParameter.Data as SeriesData).GetMinMaxOfMaxPointsValues();
                            int measurementsPowers = 0;
                            if (scaleUnits && !string.IsNullOrEmpty(measurementParameter.Units))
                            {
                                // Example: a largest max-point value of 12,500 is passed to
                                // GetValuePower, and its result picks both the header prefix and
                                // the rounding power for this amplitude column.
                                measurementsPowers = NumericFormatUtils.GetValuePower(minMaxOfMaxPoints.Item2);
                            }
                            powerOfParams.Add(measurementsPowers);

                            // Two headers are added per parameter, angle and then amplitude,
                            // matching the two cells per parameter in the row loop.
                            CreateHeadersForParameterWithAmplitudeAndAngleGroup(chartLayoutProvider, dataBlock, componentName, measurementParameter, angleMode, measurementsPowers);
                        }
                    }
                }
            }

            // From here on only visible parameters are walked, in the same order as the header
            // loop's visible parameters.
            paramDataSources = paramDataSources.Where(x => x.IsVisible);
            List<bool> normalizationList = new List<bool>();
            foreach (MeasurementParameterDataSource pds in paramDataSources)
            {
                if (CommonChartUtils.IsNorminalizationAllowed(chartLayoutProvider.ChartDisplayMode, chartLayoutProvider.ChartDataSource.ChartType, pds.GetUnitsCode()))
                {
                    normalizationList.Add(true);
                }
                else
                {
                    normalizationList.Add(false);
                }
            }

            // The time-stamp format is read once for the whole table.
            var timeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.TimeStamp, true);

            for (int rowIndex = 0; rowIndex < numberOfRows; rowIndex++)
            {
                List<string> dataRow = new List<string>();

                // The time range is read inside the loop, but it does not change between rows.
                PQZDateTime startTime = paramsChartDataSource.ParentViewDataSource.StartTime;
                PQZDateTime localStartTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startTime);
                PQZDateTime endTime = paramsChartDataSource.ParentViewDataSource.EndTime;
                PQZDateTime localEndTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(endTime);

                // Here the local start and end are mapped directly, while the trend builder maps
                // in UTC and converts afterwards.
                PQZDateTime dateTimeLocalValue = DateTimeUtils.MapPointIndexToPQZDateTime(localStartTime, localEndTime, numberOfRows, rowIndex);

                dataRow.Add(dateTimeLocalValue.ToString(timeFormat));

                uint numberOfDecimalDigits = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                // The decimal count and culture are re-read for each row from the localization
                // settings.
                var cultureInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
                for (int paramIndex = 0; paramIndex < paramDataSources.Count(); paramIndex++)
                {
                    MeasurementParameterDataSource parameterDataSource = paramDataSources.ElementAt(paramIndex);
                    bool isNormalized = normalizationList.ElementAt(paramIndex);

                    SeriesData series = parameterDataSource.Data as SeriesData;

                    // resultPointRounded is reset per parameter and reused for the angle and
                    // amplitude cells.
                    string resultPointRounded = string.Empty;
                    int powerValue = powerOfParams.ElementAt(paramIndex);

                    if (series != null)
                    {
                        if (series.Points.Count > rowIndex && float.IsNaN(series.Points[rowIndex].Y) == false)
                        {
                            // Angles are written with up to six decimals in the chart's angle
                            // mode.
                            resultPointRounded = CommonChartUtils.ConvertAngleInRadiansToStringAccordingAngeMode(series.Points[rowIndex].Y, angleMode, DEFAULT_PHASOR_ANGLE_PRECISION_FORMAT);
                            dataRow.Add(resultPointRounded);
                        }
                        else
                        {
                            dataRow.Add(string.Empty);
                        }

                        // The amplitude comes from MaxPoints, and a missing or NaN point writes an
                        // empty cell.
                        if (series.MaxPoints != null && series.MaxPoints.Count > rowIndex && float.IsNaN(series.MaxPoints[rowIndex].Y) == false)
                        {
                            if (isNormalized)
                            {
                                // This uses current-culture float text, unlike the rounded branch,
                                // which uses the number-format culture.
                                resultPointRounded = ((series.MaxPoints[rowIndex].Y / series.Nominal) * ONE_HUNDRED_PERCENTAGE).ToString();
                            }
                            else
                            {
                                // Non-normalized amplitudes are rounded at this parameter's power
                                // with the configured decimals and formatted in the number-format
                                // culture.
                                resultPointRounded = NumericFormatUtils.RoundValue((double)series.MaxPoints[rowIndex].Y, powerValue, (int)numberOfDecimalDigits).ToString(cultureInfo);
                            }
                            dataRow.Add(resultPointRounded);
                        }
                        else
                        {
                            dataRow.Add(string.Empty);
                        }

                    }
                }
                dataBlock.DataRows.Add(dataRow);
            }

            ExcelDataSheet sheet = new ExcelDataSheet();
            sheet.SheetName = DATA_CAPTION;
            sheet.ExcelBlocks.Add(dataBlock);
            excelData.ExcelSheets.Add(sheet);
            return excelData;
        }


        /// <summary>
        /// Headers for one phasor. The angle column is labelled in degrees for both degree modes
        /// and in radians otherwise. The amplitude column is labelled with the scale prefix plus
        /// units, or with percent when normalized.
        /// </summary>
        private static void CreateHeadersForParameterWithAmplitudeAndAngleGroup(IChartLayoutProvider chartLayoutProvider, ExcelDataBlock dataBlock
            , string compName, MeasurementParameterDataSource paramDataSource, AngleModeEnum angleMode, int powerOfParam)
        {
            // Both degree modes label the angle in degrees. Any other mode is labelled in radians.
            string unitsCode = string.Empty;
            if (angleMode == AngleModeEnum.From0To360Degrees || angleMode == AngleModeEnum.FromMinus180ToPlus180Degrees)
            {
                unitsCode = UnitsEnum.STD_DEGREES.Description();
            }
            else
            {
                unitsCode = UnitsEnum.STD_RADIANS.Description();
            }
            string completeHeaderName;
            // The angle header uses the description of the PHASORANG group as its name part.
            completeHeaderName = ExportDataUtils.CreateColumnHeaderForPhasorParameter(paramDataSource, compName, FENROBEX.Data.Measurements.Enums.Group.PHASORANG.Description(), unitsCode);
            dataBlock.ColumnsHeaders.Add(completeHeaderName);
            dataBlock.ColumnsCellValues.Add(CellValues.Number);

            string units = paramDataSource.Units;
            // Example: a prefix key for the power followed by "V". When normalization applies, the
            // whole string is replaced by the percent unit, so the prefix is dropped.
            units = NumericFormatUtils.GetPrefixKey(powerOfParam) + units;
            if (CommonChartUtils.IsNorminalizationAllowed(chartLayoutProvider.ChartDisplayMode, chartLayoutProvider.ChartDataSource.ChartType, paramDataSource.GetUnitsCode()))
            {
                units = UnitsEnum.STD_PERCENT.Description();
            }

            // The amplitude header uses the translated "Phasor Amplitude" caption as its name
            // part.
            string phasorName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_PhasorAmplitude_Caption", "Phasor Amplitude");
            completeHeaderName = ExportDataUtils.CreateColumnHeaderForPhasorParameter(paramDataSource, compName, phasorName, units);
            dataBlock.ColumnsHeaders.Add(completeHeaderName);
            dataBlock.ColumnsCellValues.Add(CellValues.Number);
        }

        #endregion
        #region Summary Chart ExcelData methods
        /// <summary>
        /// One row per visible parameter, with component, parameter, min, max and average. All
        /// values are text, because power factor adds a unit suffix and normalized names add the
        /// nominal.
        /// </summary>
        private static ExcelData CreateChartDataForSummaryChart(MeasurementParametersChartDataSource paramsChartDataSource, IChartLayoutProvider chartLayoutProvider)
        {
            ExcelData excelData = new ExcelData();
            ExcelDataBlock dataBlock = new ExcelDataBlock();
            dataBlock.IsDisplayAsTable = true;
            // The decimal count applies only to the power-factor values. The other summary values
            // use the default float ToString.
            uint numberOfDecimalDigits = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            AngleModeEnum angleMode = AngleModeEnum.From0To360Degrees;

            object angleModeObject = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.AngleMode)?.Result;
            if (angleModeObject != null)
            {
                Enum.TryParse<AngleModeEnum>(angleModeObject.ToString(), out angleMode);
            }

            // The five columns use the descriptions of SummaryChartColumnType as headers, in the
            // order component, parameter, min, max, average.
            dataBlock.ColumnsHeaders.Add(SummaryChartColumnType.Component.Description());
            dataBlock.ColumnsCellValues.Add(CellValues.String);

            dataBlock.ColumnsHeaders.Add(SummaryChartColumnType.Parameter.Description());
            dataBlock.ColumnsCellValues.Add(CellValues.String);

            dataBlock.ColumnsHeaders.Add(SummaryChartColumnType.Min.Description());
            dataBlock.ColumnsCellValues.Add(CellValues.String);

            dataBlock.ColumnsHeaders.Add(SummaryChartColumnType.Max.Description());
            dataBlock.ColumnsCellValues.Add(CellValues.String);

            dataBlock.ColumnsHeaders.Add(SummaryChartColumnType.Average.Description());
            dataBlock.ColumnsCellValues.Add(CellValues.String);

            IEnumerable<Guid> componentIDs = paramsChartDataSource.GetAllComponentsIDs();
            foreach (Guid componentID in componentIDs)
            {
                ComponentParametersContainer componentParameters;
                // A component without a parameter container adds no rows.
                if (paramsChartDataSource.TryGetParameterContainer(componentID, out componentParameters))
                {
                    string componentName;
                    if (!paramsChartDataSource.TryGetComponentName(componentID, out componentName))
                    {
                        componentName = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                    }

                    foreach (MeasurementParameterDataSource measurementParameter in componentParameters.GetParameterDataSourceList())
                    {
                        if (measurementParameter.IsVisible)
                        {
                            List<string> dataRow = new List<string>();
                            dataRow.Add(componentName);
                            string units = measurementParameter.Units;

                            bool isNormalized = CommonChartUtils.IsNorminalizationAllowed(chartLayoutProvider.ChartDisplayMode, chartLayoutProvider.ChartDataSource.ChartType, measurementParameter.GetUnitsCode());

                            // The parameter text is the chart's legend name, built by
                            // CommonChartUtils, and unit or nominal suffixes are added to it
                            // below.
                            string parameterName = CommonChartUtils.CreateParameterLegendName(paramsChartDataSource, measurementParameter, false, true, true, false);

                            string valueMinRounded = string.Empty;
                            string valueMaxRounded = string.Empty;
                            string valueAvgRounded = string.Empty;

                            // When Data is not a SummaryData, the row still gets the parameter
                            // name, with empty min, max and average cells.
                            SummaryData summaryData = measurementParameter.Data as SummaryData;
                            if (summaryData != null)
                            {
                                // The power-factor test compares Units with the Description text,
                                // unlike the data builders, which compare GetUnitsCode with the
                                // enum name.
                                if (units == UnitsEnum.STD_CAP_IND.Description())
                                {
                                    PowerFactorDisplayModeEnum pfDisplayMode = PowerFactorDisplayModeEnum.Load;
                                    object powerFactorDisplayModeObject = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.PowerFactorDispalayMode)?.Result;
                                    if (powerFactorDisplayModeObject != null)
                                    {
                                        Enum.TryParse<PowerFactorDisplayModeEnum>(powerFactorDisplayModeObject.ToString(), out pfDisplayMode);
                                    }

                                    // The parameter name gets the power-factor display mode
                                    // description in parentheses.
                                    parameterName = parameterName + " (" + pfDisplayMode.Description() + ")";
                                    double min = summaryData.Min;
                                    double max = summaryData.Max;
                                    double avg = summaryData.Avg;

                                    if (pfDisplayMode == PowerFactorDisplayModeEnum.Load)
                                    {
                                        // In Load mode, min and max are swapped when they arrive
                                        // reversed, so Min is never above Max.
                                        if (min > max)
                                        {
                                            double temp = min;
                                            min = max;
                                            max = temp;
                                        }
                                    }
                                    else if (pfDisplayMode == PowerFactorDisplayModeEnum.Source)
                                    {
                                        // In Source mode all three values are converted by
                                        // ConvertPFValue. No reordering is done in that mode.
                                        min = CommonChartUtils.ConvertPFValue((float)min);
                                        max = CommonChartUtils.ConvertPFValue((float)max);
                                        avg = CommonChartUtils.ConvertPFValue((float)avg);
                                    }
                                    string minUnits = units;
                                    string maxUnits = units;
                                    string avgUnits = units;
                                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref minUnits, ref min, pfDisplayMode);
                                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref maxUnits, ref max, pfDisplayMode);
                                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref avgUnits, ref avg, pfDisplayMode);
                                    // Example: 2 decimals and min 0.9 give "0.9" followed by a
                                    // space and the unit text that NormalizeToCapIndIfNeeded
                                    // returned.
                                    valueMinRounded = string.Format(GetPFFormat(numberOfDecimalDigits), min) + " " + minUnits;
                                    valueMaxRounded = string.Format(GetPFFormat(numberOfDecimalDigits), max) + " " + maxUnits;
                                    valueAvgRounded = string.Format(GetPFFormat(numberOfDecimalDigits), avg) + " " + avgUnits;
                                }
                                else
                                {
                                    float min = summaryData.Min;
                                    float max = summaryData.Max;
                                    float avg = summaryData.Avg;

                                    if (isNormalized)
                                    {
                                        units = UnitsEnum.STD_PERCENT.Description();
                                        // The nominal is written with the default float ToString
                                        // inside the parameter name.
                                        parameterName = parameterName + " (" + NOMINAL_CAPTION + ": " + summaryData.Nominal.ToString() + ")";
                                        // Normalized values are a percent of nominal. Example: min
                                        // 220, nominal 230 gives about 95.65.
                                        min = (summaryData.Min / summaryData.Nominal) * 100f;
                                        max = (summaryData.Max / summaryData.Nominal) * 100f;
                                        avg = (summaryData.Avg / summaryData.Nominal) * 100f;
                                    }
                                    else if (units == UnitsEnum.STD_DEGREES.Description().ToString())
                                    {
                                        units = CommonChartUtils.GetAngleDescription(angleMode);
                                        min = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(min, angleMode);
                                        max = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(max, angleMode);
                                        avg = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(avg, angleMode);
                                    }

                                    // Example: normalized voltage gets " [" + percent unit + "]"
                                    // added. Non-angle, non-normalized parameters keep their own
                                    // units.
                                    parameterName = parameterName + " [" + units + "]";
                                    // These use the current culture's float formatting, with no
                                    // rounding to the configured decimals.
                                    valueMinRounded = min.ToString();
                                    valueMaxRounded = max.ToString();
                                    valueAvgRounded = avg.ToString();
                                }

                            }
                            dataRow.Add(parameterName);
                            dataRow.Add(valueMinRounded);
                            dataRow.Add(valueMaxRounded);
                            dataRow.Add(valueAvgRounded);
                            dataBlock.DataRows.Add(dataRow);
                        }
                    }
                }
            }
            ExcelDataSheet sheet = new ExcelDataSheet();
            sheet.SheetName = DATA_CAPTION;
            sheet.ExcelBlocks.Add(dataBlock);
            excelData.ExcelSheets.Add(sheet);
            return excelData;
        }
        #endregion
        #region Scatter Parameters ExcelData methods
        /// <summary>
        /// A scatter export has one X column and one Y column per XY pair, with no time column.
        /// Each pair adds two entries to paramDataSources and powerOfParams, in header order.
        /// </summary>
        private static ExcelData CreateChartExportDataForScatterParametersChartDataSource(ScatterParametersChartDataSource scatterParamsChartDataSource, IChartLayoutProvider chartLayoutProvider, bool scaleUnits)
        {
            ExcelData excelData = new ExcelData();
            // The image sheet comes first, so the data sheet built here is at index 1.
            InsertImageSheet(scatterParamsChartDataSource, chartLayoutProvider, excelData);

            ExcelDataBlock dataBlock = new ExcelDataBlock();
            dataBlock.IsDisplayAsTable = true;
            // Both lists grow in X, Y order per pair, so index 2k is pair k's X and 2k+1 its Y.
            List<MeasurementParameterDataSource> paramDataSources = new List<MeasurementParameterDataSource>();
            List<int> powerOfParams = new List<int>();
            foreach (MeasurementParametersXYDataSource measurementParametersXYDataSource in scatterParamsChartDataSource.XYDataSourceList)
            {
                MeasurementParameterDataSource xDataSource = measurementParametersXYDataSource.XDataSource;
                string componentName;
                if (!scatterParamsChartDataSource.TryGetComponentName(xDataSource.ComponentID, out componentName))
                {
                    componentName = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                }
                // Only Item1, the min power, is kept for value scaling. It is applied only when
                // scaleUnits is true and the parameter has units.
                Tuple<int, int> measurementsPowers = ExportDataUtils.GetMaxPowerForMinMaxParameter(xDataSource);
                // Headers get the scale prefixes from the powers tuple even when scaleUnits is
                // false, while values are scaled only when scaleUnits is true.
                CreateHeadersForMeasurementParameter(chartLayoutProvider, dataBlock, componentName, xDataSource, false, measurementsPowers);

                MeasurementParameterDataSource yDataSource = measurementParametersXYDataSource.YDataSource;
                if (!scatterParamsChartDataSource.TryGetComponentName(yDataSource.ComponentID, out componentName))
                {
                    componentName = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                }
                Tuple<int, int> measurementsPowersYAxis = ExportDataUtils.GetMaxPowerForMinMaxParameter(yDataSource);
                CreateHeadersForMeasurementParameter(chartLayoutProvider, dataBlock, componentName, yDataSource, false, measurementsPowersYAxis);

                paramDataSources.Add(xDataSource);
                paramDataSources.Add(yDataSource);
                // Only the min power of each axis is stored, so a MinMax axis's Max column is not
                // scaled separately.
                powerOfParams.Add(measurementsPowers.Item1);
                powerOfParams.Add(measurementsPowersYAxis.Item1);
            }

            AngleModeEnum angleMode = AngleModeEnum.From0To360Degrees;

            object angleModeObject = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.AngleMode)?.Result;
            if (angleModeObject != null)
            {
                Enum.TryParse<AngleModeEnum>(angleModeObject.ToString(), out angleMode);
            }
            List<bool> normalizationList = new List<bool>();
            List<bool> phasorList = new List<bool>();
            
            // The flags are built in the same X, Y order as paramDataSources.
            foreach (MeasurementParameterDataSource pds in paramDataSources)
            {
                if (CommonChartUtils.IsNorminalizationAllowed(chartLayoutProvider.ChartDisplayMode, chartLayoutProvider.ChartDataSource.ChartType, pds.GetUnitsCode()))
                {
                    normalizationList.Add(true);
                }
                else
                {
                    normalizationList.Add(false);
                }
                if (pds.GetUnitsCode() == UnitsEnum.STD_DEGREES.ToString())
                {
                    phasorList.Add(true);
                }
                else
                {
                    phasorList.Add(false);
                }
            }
            // Now calculate the number of rows of the table
            int numberOfRows = ExportDataUtils.CalculateNumberOfRows(paramDataSources);

            // lastDataRow holds the most recent kept row, for the consecutive-duplicate check.
            List<string> lastDataRow = null;

            uint numberOfDecimalDigits = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            var cultureInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
            for (int rowIndex = 0; rowIndex < numberOfRows; rowIndex++)
            {
                List<string> dataRow = new List<string>();

                for (int paramIndex = 0; paramIndex < paramDataSources.Count(); paramIndex++)
                {
                    MeasurementParameterDataSource parameterDataSource = paramDataSources.ElementAt(paramIndex);
                    bool isNormalized = normalizationList.ElementAt(paramIndex);
                    bool isPhasor = phasorList.ElementAt(paramIndex);
                    int powerValue = 0;
                    if (scaleUnits && !string.IsNullOrEmpty(parameterDataSource.Units))
                    {
                        // Without scaling, or for a parameter with no units, the power stays 0.
                        powerValue = powerOfParams.ElementAt(paramIndex);
                    }
                    SeriesData series = parameterDataSource.Data as SeriesData;
                    string resultPointRounded = string.Empty;

                    // A parameter whose Data is not a SeriesData adds no cell for that row.
                    if (series != null)
                    {
                        if (series.Points.Count > rowIndex && float.IsNaN(series.Points[rowIndex].Y) == false)
                        {
                            if (isNormalized)
                            {
                                // Normalized values use the default float ToString, with no
                                // rounding to the configured decimals.
                                resultPointRounded = ((series.Points[rowIndex].Y / series.Nominal) * ONE_HUNDRED_PERCENTAGE).ToString();
                            }
                            else if (isPhasor)
                            {
                                resultPointRounded = ((float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(series.Points[rowIndex].Y, angleMode)).ToString();
                            }
                            else
                            {
                                // Rounded values use the number-format culture's separators.
                                resultPointRounded = NumericFormatUtils.RoundValue((double)series.Points[rowIndex].Y, powerValue, (int)numberOfDecimalDigits).ToString(cultureInfo);
                            }
                            dataRow.Add(resultPointRounded);
                        }
                        else
                        {
                            dataRow.Add(string.Empty);
                        }
                    }
                }
                // A row equal to the last kept row is dropped, so only consecutive duplicates are
                // removed. Repeats that are separated by other rows stay.
                if (dataRow.Count != 0 && !IsRowValuesAlredyExist(dataRow, lastDataRow))
                {
                    // Only kept rows update lastDataRow, so a dropped duplicate does not become
                    // the comparison target.
                    dataBlock.DataRows.Add(dataRow);
                    lastDataRow = dataRow;
                }
            }

            // Keeps at most SCATTER_CHART_EXPORT_MAX_ROWS rows after deduplication. Extra rows are
            // dropped from the end.
            if(dataBlock.DataRows.Count > SCATTER_CHART_EXPORT_MAX_ROWS)
            {
                // Example: 70,005 kept rows remove 5 rows starting at index 70,000, leaving
                // exactly SCATTER_CHART_EXPORT_MAX_ROWS.
                dataBlock.DataRows.RemoveRange(SCATTER_CHART_EXPORT_MAX_ROWS, dataBlock.DataRows.Count - SCATTER_CHART_EXPORT_MAX_ROWS);
            }

            ExcelDataSheet sheet = new ExcelDataSheet();
            sheet.SheetName = DATA_CAPTION;
            sheet.ExcelBlocks.Add(dataBlock);
            excelData.ExcelSheets.Add(sheet);
            return excelData;
        }

        /// <summary>
        /// Compares over rowData's length. Both rows come from the same loop, so they have equal
        /// length.
        /// </summary>
        private static bool IsRowValuesAlredyExist(List<string> rowData, List<string> prevRowData)
        {
            // With no earlier row, the first row of a table is always kept.
            if(prevRowData == null)
            {
                return false;
            }
            for(int i = 0; i< rowData.Count; ++i)
            {
                // Strings are compared by value, so two rows with the same cell texts count as a
                // repeat.
                if(rowData[i] != prevRowData[i])
                {
                    return false;
                }
            }
            return true;
        }

		
		/// <summary>
		/// Builds the image sheet and a harmonic table for one spectrum chart. The first column
		/// holds the harmonic number, and each visible parameter adds its value columns from the
		/// point lists at that index.
		/// </summary>
		private static ExcelData CreateChartExportDataForSpectrumChartDataSource(MeasurementParametersChartDataSource paramsChartDataSource, IChartLayoutProvider chartLayoutProvider)
		{
			ExcelData excelData = new ExcelData();
			IEnumerable<MeasurementParameterDataSource> paramDataSources = paramsChartDataSource.GetAllParameterSeriesDataSourceList();
			// Only visible parameters are walked, and the filter is deferred, so it is re-run on
			// each enumeration.
			paramDataSources = paramDataSources.Where(x => x.IsVisible);
			// Now calculate the number of rows of the table
			int numberOfRows = ExportDataUtils.CalculateNumberOfRows(paramDataSources);
			// Real-time spectra take their time range from the sync object's data bounds. This is
			// written to the view data source before the image sheet reads it.
			if (paramsChartDataSource.ChartType == ChartDisplayType.RealTimeSpectrum)
			{
				paramsChartDataSource.ParentViewDataSource.EndTime = paramsChartDataSource.ParentViewDataSource.TimeSyncObj.EndTimeOfData;
				paramsChartDataSource.ParentViewDataSource.StartTime = paramsChartDataSource.ParentViewDataSource.TimeSyncObj.StartTimeOfData;
			}
			// The image sheet is built after the real-time range has been set, so its start and
			// end caption shows the data bounds.
			InsertImageSheet(paramsChartDataSource, chartLayoutProvider, excelData);
			ExcelDataBlock harmonicDataBlock = new ExcelDataBlock();
			harmonicDataBlock.IsDisplayAsTable = true;
			// The harmonic column is numeric, because it holds plain integers.
			string harmonicHeaderName = TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption", "Harmonic");
			harmonicDataBlock.ColumnsHeaders.Add(harmonicHeaderName);
			harmonicDataBlock.ColumnsCellValues.Add(CellValues.Number);
			IEnumerable<Guid> componentIDs = paramsChartDataSource.GetAllComponentsIDs();
			foreach (Guid componentID in componentIDs)
			{
				string componentName;
				ComponentParametersContainer componentUnitsContainer;
				if (!paramsChartDataSource.TryGetComponentName(componentID, out componentName))
				{
					componentName = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
				}

				if (paramsChartDataSource.TryGetParameterContainer(componentID, out componentUnitsContainer))
				{
					foreach (MeasurementParameterDataSource measurementParameter in componentUnitsContainer.GetParameterDataSourceList())
					{
						if (measurementParameter.IsVisible)
						{
							// No powers tuple is passed, so these headers carry no scale prefix
							// and the values below are written unscaled.
							CreateHeadersForMeasurementParameter(chartLayoutProvider, harmonicDataBlock, componentName, measurementParameter);
						}
					}
				}
			}

			// Only Item1 is used. It sets the first exported harmonic.
			Tuple<int, int> minMaxOrder = GetHarmonicMinMax(paramDataSources);

			var dataRow = new List<string>();

			// Rows start at the lowest minimum harmonic among the parameters and run up to
			// numberOfRows. Each row's first cell is that harmonic number, which also serves as
			// the point index.
			for (int rowIndex = minMaxOrder.Item1; rowIndex <numberOfRows; rowIndex++)
			{
				// A fresh list is made for each row, so rows added to the block do not share
				// cells.
				dataRow = new List<string>();
				// The harmonic number is the row index itself, so it is used both as the first
				// cell and as the point index.
				dataRow.Add(rowIndex.ToString());
				foreach (MeasurementParameterDataSource parameterDataSource in paramDataSources)
				{
					SeriesData series = parameterDataSource.Data as SeriesData;
					string resultValue = string.Empty;
					if (series != null)
					{
						Point resultPoint;

						if (series.Points.Count > rowIndex && float.IsNaN(series.Points[rowIndex].Y) == false)
						{
							resultPoint = series.Points[rowIndex];
							// Values are written with the default float ToString, with no rounding
							// and no number-format culture.
							resultValue = resultPoint.Y.ToString();
							dataRow.Add(resultValue);
						}
						else
						{
							dataRow.Add(string.Empty);
						}

						// MinMax adds a Max cell after the Min cell, taken from MaxPoints at the
						// same harmonic.
						if (parameterDataSource.Quantity == QuantityType.MinMax)
						{
							if (series.MaxPoints != null && series.MaxPoints.Count > rowIndex && float.IsNaN(series.MaxPoints[rowIndex].Y) == false)
							{
								resultPoint = series.MaxPoints[rowIndex];
								resultValue = resultPoint.Y.ToString();
								dataRow.Add(resultValue);
							}
							else
							{
								dataRow.Add(string.Empty);
							}
						}

						// MinMaxAvg has no Max header in this block, because no scale tuple is
						// passed, yet it still gets a max cell and an average cell from
						// RealTimeSpectrumAVG. Min is written from Points above.
						if (parameterDataSource.Quantity == QuantityType.MinMaxAvg)
						{
							if (series.MaxPoints != null && series.MaxPoints.Count > rowIndex && float.IsNaN(series.MaxPoints[rowIndex].Y) == false)
							{
								resultPoint = series.MaxPoints[rowIndex];
								resultValue = resultPoint.Y.ToString();
								dataRow.Add(resultValue);
							}
							else
							{
								dataRow.Add(string.Empty);
							}

							if (series.RealTimeSpectrumAVG != null && series.RealTimeSpectrumAVG.Count > rowIndex && float.IsNaN(series.RealTimeSpectrumAVG[rowIndex].Y) == false)
							{
								resultPoint = series.RealTimeSpectrumAVG[rowIndex];
								resultValue = resultPoint.Y.ToString();
								dataRow.Add(resultValue);
							}
							else
							{
								dataRow.Add(string.Empty);
							}
						}
					}
				}
				harmonicDataBlock.DataRows.Add(dataRow);
			}
			ExcelDataSheet sheet = new ExcelDataSheet();
			sheet.SheetName = DATA_CAPTION;
			sheet.ExcelBlocks.Add(harmonicDataBlock);
			
			excelData.ExcelSheets.Add(sheet);
			return excelData;
		}

        /// <summary>
        /// A one-cell caption block with an empty header and no column type.
        /// </summary>
        private static ExcelDataBlock CreateCaption(string caption)
        {
            // Builds a one-cell block with an empty header. No column type is added, so
            // ColumnsCellValues stays empty.
            ExcelDataBlock excelDataBlock = new ExcelDataBlock();
            var dataRow = new List<string>();
            dataRow.Add(caption);
            excelDataBlock.DataRows.Add(dataRow);
            excelDataBlock.ColumnsHeaders.Add("");
            return excelDataBlock;
        }

        /// <summary>
        /// A two-column block with start and end time. Real-time kinds use "Data start/end time"
        /// labels. For waveforms the end cell is left empty.
        /// </summary>
        private static ExcelDataBlock CreateChartStartTimeEndTimeBlock(ChartDataSourceBase chartDataSourceBase)
        {
            // The block has two text columns and one row.
            ExcelDataBlock returnVal = new ExcelDataBlock();
            string startTimeHeaderName = TranslationManager.Instance.TranslateOrSetDefault("Common_Export_StartTime", "Start time");
            string endTimeHeaderName = TranslationManager.Instance.TranslateOrSetDefault("Common_Export_EndTime", "End time");
            // RealTimeWaveform is not in this list, so waveforms keep the plain "Start time" and
            // "End time" labels.
            if (chartDataSourceBase.ChartType == ChartDisplayType.RealTimePhasor
                || chartDataSourceBase.ChartType == ChartDisplayType.RealTimeSpectrum
                || chartDataSourceBase.ChartType == ChartDisplayType.RealTimeTrend)
            {
                startTimeHeaderName = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_DataStartTime", "Data start time");
                endTimeHeaderName = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_DataEndTime", "Data end time");
            }
            returnVal.ColumnsHeaders.Add(startTimeHeaderName);
            returnVal.ColumnsCellValues.Add(CellValues.String);
            returnVal.ColumnsHeaders.Add(endTimeHeaderName);
            returnVal.ColumnsCellValues.Add(CellValues.String);
            List<string> dataRow = new List<string>();
            PQZDateTime startTime;
            PQZDateTime endTime;
            // Energy widgets read their range from their own series rather than from the view data
            // source.
            if(chartDataSourceBase is CustomWidgetChartDataSourceBase)
            {
                CustomWidgetChartDataSourceBase energyDS = chartDataSourceBase as CustomWidgetChartDataSourceBase;
                // Energy widgets take the range from the first and last point of their first
                // series. This throws if that series has no points.
                var localStartTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(energyDS.Series.First().Points.First().UtcTimeStamp.Value);
                var localEndTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(energyDS.Series.First().Points.Last().UtcTimeStamp.Value);
                startTime = localStartTime;
                endTime = localEndTime;

            }
            else
            {
                // The view's start and end are stored in UTC and converted to local time for
                // display.
                startTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(chartDataSourceBase.ParentViewDataSource.StartTime);
                endTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(chartDataSourceBase.ParentViewDataSource.EndTime);
            }

            var timeFormatter = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.TimeStamp, true);
            dataRow.Add(startTime.ToString(timeFormatter));
            // Only waveforms leave the end cell empty. Every other kind writes both times.
            if (chartDataSourceBase.ChartType != ChartDisplayType.RealTimeWaveform)
            {
                dataRow.Add(endTime.ToString(timeFormatter));
            }
            else
            {
                dataRow.Add("");
            }
            returnVal.DataRows.Add(dataRow);
            return returnVal;
        }

        private static ExcelDataBlock CreateCaptionBlock(string caption)
        {
            // Unlike CreateCaption, this block declares a text column type for its single column.
            ExcelDataBlock block = new ExcelDataBlock { ColumnsHeaders = { "" }, ColumnsCellValues = { CellValues.String } };
            var dataRow = new List<string>();
            dataRow.Add(caption);
            block.DataRows.Add(dataRow);
            return block;
        }

        /// <summary>
        /// Returns (minimum harmonic, maximum harmonic). Missing values fall back to 0 and
        /// HARMONIC_MAX_NUMBER. Only Item1 is read by the spectrum export.
        /// </summary>
        private static Tuple<int,int> GetHarmonicMinMax(IEnumerable<MeasurementParameterDataSource> parmsDataSources)
        {
            // These start values are sentinels that the checks after the loop use to detect
            // whether any parameter supplied a value.
            int min = int.MaxValue;
            int max = int.MinValue;
            foreach (MeasurementParameterDataSource parameterDataSourceBase in parmsDataSources)
            {
                // Only parameters whose MinimumHarmonicNum has a value take part. Example:
                // parameters with minimum harmonics 2 and 1 give a minimum of 1.
                if(parameterDataSourceBase.Parameter.MinimumHarmonicNum != null)
                {
                    if(parameterDataSourceBase.Parameter.MinimumHarmonicNum.Value < min)
                    {
                        min = parameterDataSourceBase.Parameter.MinimumHarmonicNum.Value;
                    }
                }
                if (parameterDataSourceBase.Parameter.MaximumHarmonicNum != null)
                {
                    if (parameterDataSourceBase.Parameter.MaximumHarmonicNum.Value < max)
                    {
                        max = parameterDataSourceBase.Parameter.MaximumHarmonicNum.Value;
                    }
                }
            }
            // With no parameters, or none carrying a minimum harmonic, the minimum becomes
            // HARMONIC_MIN_NUMBER, so the spectrum rows start at harmonic 0.
            if(min == int.MaxValue)
            {
                min = HARMONIC_MIN_NUMBER;
            }
            if (max == int.MinValue)
            {
                max = HARMONIC_MAX_NUMBER;
            }
            return new Tuple<int, int>(min, max);
        }

        #endregion

        #region Statistics Chart ExcelData methods
        /// <summary>
        /// A statistics data sheet has one row per range, NumOfRanges in total. Each visible
        /// parameter adds four columns: relative range, relative percent, cumulative upper bound
        /// and cumulative percent.
        /// </summary>
        private static ExcelData CreateChartExportDataForStatisticsChartDataSource(StatisticsChartDataSource statisticsChartDataSource, IChartLayoutProvider chartLayoutProvider)
        {
            ExcelData excelData = new ExcelData();
            // The statistics image sheet, holding the time caption, the summary grid and the
            // image, is added first, so the data sheet built here sits at index 1.
            InsertStatisticsImageSheet(statisticsChartDataSource, chartLayoutProvider, excelData);
            ExcelDataBlock dataBlock = new ExcelDataBlock();
            dataBlock.IsDisplayAsTable = true;
            // The power-factor mode is read once for all power-factor range cells.
            PowerFactorDisplayModeEnum pfDisplayMode = PowerFactorDisplayModeEnum.Load;
            object powerFactorDisplayModeObject = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.PowerFactorDispalayMode)?.Result;
            if (powerFactorDisplayModeObject != null)
            {
                Enum.TryParse<PowerFactorDisplayModeEnum>(powerFactorDisplayModeObject.ToString(), out pfDisplayMode);
            }
            AngleModeEnum angleMode = AngleModeEnum.From0To360Degrees;

            object angleModeObject = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.AngleMode)?.Result;
            if (angleModeObject != null)
            {
                Enum.TryParse<AngleModeEnum>(angleModeObject.ToString(), out angleMode);
            }
            List<Tuple<int, int>> powerOfParams = new List<Tuple<int, int>>();
            IEnumerable<Guid> componentIDs = statisticsChartDataSource.GetAllComponentsIDs();
            foreach (Guid componentID in componentIDs)
            {
                string componentName;
                ComponentParametersContainer componentUnitsContainer;
                if (!statisticsChartDataSource.TryGetComponentName(componentID, out componentName))
                {
                    componentName = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                }

                if (statisticsChartDataSource.TryGetParameterContainer(componentID, out componentUnitsContainer))
                {
                    foreach (MeasurementParameterDataSource measurementParameter in componentUnitsContainer.GetParameterDataSourceList())
                    {
                        if (measurementParameter.IsVisible)
                        {

                            // The units for the argument columns are the percent unit when
                            // normalized, the angle description for angles, and otherwise the
                            // parameter's own units.
                            string units = string.Empty;
                            if (CommonChartUtils.IsNorminalizationAllowed(chartLayoutProvider.ChartDisplayMode, chartLayoutProvider.ChartDataSource.ChartType, measurementParameter.GetUnitsCode()))
                            {
                                units = UnitsEnum.STD_PERCENT.Description();
                            }
                            else if (measurementParameter.GetUnitsCode() == UnitsEnum.STD_DEGREES.ToString())
                            {
                                units = CommonChartUtils.GetAngleDescription(angleMode);
                            }
                            else
                            {
                                units = measurementParameter.Units;
                            }

                            string relative = TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_RelativeCaption", "Relative");
                            string cumulative = TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_CumulativeCaption", "Cumulative");
                            string headerNamePart = relative + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_ArgumentCaption", "Argument");
                            // Each visible parameter adds four headers, in the order relative
                            // argument, relative value, cumulative argument, cumulative value. The
                            // row loop writes its four cells in that order.
                            string completeHeaderName = ExportDataUtils.CreateColumnHeaderNameForStatisticsParameter(measurementParameter, componentName, headerNamePart, units);
                            dataBlock.ColumnsHeaders.Add(completeHeaderName);
                            // The relative argument column is text, because its cells hold "low -
                            // high" ranges.
                            dataBlock.ColumnsCellValues.Add(CellValues.String);
                            headerNamePart = relative + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_ValueCaption", "Value");
                            completeHeaderName = ExportDataUtils.CreateColumnHeaderNameForStatisticsParameter(measurementParameter, componentName, headerNamePart, UnitsEnum.STD_PERCENT.Description());
                            dataBlock.ColumnsHeaders.Add(completeHeaderName);
                            dataBlock.ColumnsCellValues.Add(CellValues.Number);
                            
                            headerNamePart = cumulative + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_ArgumentCaption", "Argument");
                            completeHeaderName = ExportDataUtils.CreateColumnHeaderNameForStatisticsParameter(measurementParameter, componentName, headerNamePart, units);
                            dataBlock.ColumnsHeaders.Add(completeHeaderName);
                            // A power-factor cumulative argument is text, because a unit suffix is
                            // appended to it.
                            if (measurementParameter.GetUnitsCode() == UnitsEnum.STD_CAP_IND.ToString())
                            {
                                dataBlock.ColumnsCellValues.Add(CellValues.String);
                            }
                            else
                            {
                                dataBlock.ColumnsCellValues.Add(CellValues.Number);
                            }
                            headerNamePart = cumulative + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_ValueCaption", "Value");
                            completeHeaderName = ExportDataUtils.CreateColumnHeaderNameForStatisticsParameter(measurementParameter, componentName, headerNamePart, UnitsEnum.STD_PERCENT.Description());
                            dataBlock.ColumnsHeaders.Add(completeHeaderName);
                            dataBlock.ColumnsCellValues.Add(CellValues.Number);
                            
                        }
                    }
                }
            }

            IEnumerable<MeasurementParameterDataSource> paramDataSources = statisticsChartDataSource.GetAllParameterSeriesDataSourceList();
            // Only visible parameters are walked, in the same order used for the headers.
            paramDataSources = paramDataSources.Where(x => x.IsVisible);
            List<bool> normalizationList = new List<bool>();
            // relativePowerList holds the angle flags. The row loop reads it into isAngle.
            List<bool> relativePowerList = new List<bool>();
            List<bool> PFList = new List<bool>();

            foreach (MeasurementParameterDataSource pds in paramDataSources)
            {
                if (CommonChartUtils.IsNorminalizationAllowed(chartLayoutProvider.ChartDisplayMode, chartLayoutProvider.ChartDataSource.ChartType, pds.GetUnitsCode()))
                {
                    normalizationList.Add(true);
                }
                else
                {
                    normalizationList.Add(false);
                }
                if (pds.GetUnitsCode() == UnitsEnum.STD_CAP_IND.ToString())
                {
                    PFList.Add(true);
                }
                else
                {
                    PFList.Add(false);
                }
                if (pds.GetUnitsCode() == UnitsEnum.STD_DEGREES.ToString())
                {
                    relativePowerList.Add(true);
                }
                else
                {
                    relativePowerList.Add(false);
                }
            }

            uint numberOfDecimalDigits = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            // Now calculate the number of rows of the table
            int numberOfRows = (int)statisticsChartDataSource.NumOfRanges;
            for (int rowIndex = 0; rowIndex < numberOfRows; rowIndex++)
            {
                List<string> dataRow = new List<string>();
                for (int paramIndex = 0; paramIndex < paramDataSources.Count(); paramIndex++)
                {
                    MeasurementParameterDataSource parameterDataSource = paramDataSources.ElementAt(paramIndex);
                    bool isNormalized = normalizationList.ElementAt(paramIndex);
                    bool isAngle = relativePowerList.ElementAt(paramIndex);
                    bool isPF = PFList.ElementAt(paramIndex);
                    StatisticsData statsData = parameterDataSource.Data as StatisticsData;
                    string resultPointRounded = string.Empty;
                    // A parameter whose Data is not a StatisticsData adds no cells, so later
                    // parameters' cells move left for that row.
                    if (statsData != null)
                    {
                        // The bucket bounds for this row. See MapPointIndexToRange for a worked
                        // example.
                        Tuple<float, float> valueRange = MapPointIndexToRange(statsData.LowRange, statsData.HighRange, (float)statisticsChartDataSource.NumOfRanges, rowIndex);
                        double minValue = valueRange.Item1;
                        // Both unit strings start as the cap/ind description. They are only used,
                        // and possibly changed, in the power-factor branches.
                        string minValueUnitsStr = UnitsEnum.STD_CAP_IND.Description();
                        double maxValue = valueRange.Item2;
                        string maxValueUnitsStr = UnitsEnum.STD_CAP_IND.Description();
                        if (isNormalized)
                        {
                            minValue = (minValue / statsData.Nominal) * 100f;
                            maxValue = (maxValue / statsData.Nominal) * 100f;
                        }
                        else if (isAngle)
                        {
                            minValue = CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(minValue, angleMode);
                            maxValue = CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(maxValue, angleMode);
                        }
                        if (isPF)
                        {
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref minValueUnitsStr, ref minValue, pfDisplayMode);
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref maxValueUnitsStr, ref maxValue, pfDisplayMode);
                            // Example: with 2 decimals, a range from 0.9 to 0.95 is written as
                            // "0.9", the unit, " - ", "0.95", the unit, with no space before each
                            // unit.
                            resultPointRounded = string.Format(GetPFFormat(numberOfDecimalDigits), minValue) + minValueUnitsStr + " - "
                                + string.Format(GetPFFormat(numberOfDecimalDigits), maxValue) + maxValueUnitsStr;
                        }
                        else
                        {
                            // Example: a bucket from 4 to 6 with 2 decimals is written as "4 - 6".
                            resultPointRounded = string.Format(GetPFFormat(numberOfDecimalDigits), minValue) + " - "
                                + string.Format(GetPFFormat(numberOfDecimalDigits), maxValue);
                        }
                        dataRow.Add(resultPointRounded);

                        float relResult = float.MinValue;
                        // The denominator depends on the chart state. Global divides by the global
                        // count, and any other state by the range count.
                        if (statisticsChartDataSource.StatisticsChartState == StatisticsChartStateEnum.Global)
                        {
                            // The relative share is the bucket count over the total count in the
                            // active statistics set. Example: 30 of 600 gives 5.
                            relResult = (float)statsData.Values[rowIndex] / (float)statsData.GlobalStatistics.Count * ONE_HUNDRED_PERCENTAGE;
                        }
                        else
                        {
                            relResult = (float)statsData.Values[rowIndex] / (float)statsData.RangeStatistics.Count * ONE_HUNDRED_PERCENTAGE;
                        }
                        // The share is formatted with optional decimals. Example: 5.0 prints as
                        // "5".
                        resultPointRounded = string.Format(GetPFFormat(numberOfDecimalDigits), relResult);
                        dataRow.Add(resultPointRounded);

                        // The cumulative column shows the bucket's upper bound. Normalized and
                        // angle values use that already converted bound as it is.
                        resultPointRounded = string.Format(GetPFFormat(numberOfDecimalDigits), maxValue);
                        if (isNormalized)
                        {
                            // Normalized upper bounds are written with the default double
                            // ToString, without the optional-decimals format.
                            resultPointRounded = maxValue.ToString();
                        }
                        else if (isAngle)
                        {
                            resultPointRounded = ((float)maxValue).ToString();
                        }
                        else if (isPF)
                        {
                            // The unit is appended directly after the formatted value, with no
                            // space.
                            resultPointRounded += maxValueUnitsStr;
                        }
                        dataRow.Add(resultPointRounded);

                        // The cumulative share sums buckets 0 to rowIndex. Example: counts 10, 20,
                        // 30 out of 600 give 1.67 at row 1 and 10 at row 2.
                        uint sum = 0;
                        // The sum is rebuilt from bucket 0 on every row, so reading the same
                        // Values array gives a running total.
                        for (int i = 0; i <= rowIndex; i++)
                        {
                            sum += statsData.Values[i];
                        }
                        if (statisticsChartDataSource.StatisticsChartState == StatisticsChartStateEnum.Global)
                        {
                            relResult = (float)sum / (float)statsData.GlobalStatistics.Count * ONE_HUNDRED_PERCENTAGE;
                        }
                        else
                        {
                            relResult = (float)sum / (float)statsData.RangeStatistics.Count * ONE_HUNDRED_PERCENTAGE;
                        }
                        resultPointRounded = string.Format(GetPFFormat(numberOfDecimalDigits), relResult);
                        dataRow.Add(resultPointRounded);
                    }
                }
                dataBlock.DataRows.Add(dataRow);
            }
            ExcelDataSheet sheet = new ExcelDataSheet();
            sheet.SheetName = DATA_CAPTION;
            sheet.ExcelBlocks.Add(dataBlock);
            excelData.ExcelSheets.Add(sheet);
            return excelData;
        }
        /// <summary>
        /// Block order is spacing, time, spacing, grid, spacing, image. The statistics merge reads
        /// the grid at index 3.
        /// </summary>
        private static void InsertStatisticsImageSheet(ChartDataSourceBase chartDataSource, IChartLayoutProvider chartLayoutProvider, ExcelData exportData)
        {
            // The image sheet is given IMAGE_CAPTION as its name and is added before any data
            // sheet.
            ExcelDataSheet imageSheet = new ExcelDataSheet();
            imageSheet.ExcelBlocks.Add(new ExcelSpacingBlock(DEFAULT_SPACING));
            ExcelDataBlock captionDataBlock = CreateChartStartTimeEndTimeBlock(chartDataSource);
            imageSheet.ExcelBlocks.Add(captionDataBlock);
            imageSheet.ExcelBlocks.Add(new ExcelSpacingBlock(DEFAULT_SPACING));
            ExcelDataBlock statisticsChartGridDataBlock = CreateStatisticsChartGridDataBlock(chartDataSource, chartLayoutProvider);
            imageSheet.ExcelBlocks.Add(statisticsChartGridDataBlock);
            imageSheet.ExcelBlocks.Add(new ExcelSpacingBlock(DEFAULT_SPACING));
            // The image block comes last, after the grid, so the grid stays at block index 3 for
            // the merge code.
            imageSheet.ExcelBlocks.Add(new ExcelImageBlock(chartLayoutProvider));
            imageSheet.SheetName = IMAGE_CAPTION;
            exportData.ExcelSheets.Add(imageSheet);
        }
        /// <summary>
        /// One summary row per visible parameter with statistics data. It shows the Range set when
        /// the chart is in Range state and the Global set otherwise. The percentage-column headers
        /// embed the chart's low and high percentages.
        /// </summary>
        private static ExcelDataBlock CreateStatisticsChartGridDataBlock(ChartDataSourceBase chartDataSourceBase, IChartLayoutProvider chartLayoutProvider)
        {
            // The caller passes a statistics data source. The as-cast relies on that, because its
            // properties are read below.
            StatisticsChartDataSource statisticsChartDataSource = chartDataSourceBase as StatisticsChartDataSource;
            ExcelDataBlock gridBlock = new ExcelDataBlock();
            string headerName = StatisticsDataGridColumnType.StatisticType.Description();
            gridBlock.ColumnsHeaders.Add(headerName);
            gridBlock.ColumnsCellValues.Add(CellValues.String);
            headerName = StatisticsDataGridColumnType.Count.Description();
            gridBlock.ColumnsHeaders.Add(headerName);
            gridBlock.ColumnsCellValues.Add(CellValues.Number);
            headerName = StatisticsDataGridColumnType.CountFlagged.Description();
            gridBlock.ColumnsHeaders.Add(headerName);
            gridBlock.ColumnsCellValues.Add(CellValues.Number);
            headerName = StatisticsDataGridColumnType.AvgValue.Description();
            gridBlock.ColumnsHeaders.Add(headerName);
            gridBlock.ColumnsCellValues.Add(CellValues.String);
            headerName = StatisticsDataGridColumnType.MinValue.Description();
            gridBlock.ColumnsHeaders.Add(headerName);
            gridBlock.ColumnsCellValues.Add(CellValues.String);
            headerName = StatisticsDataGridColumnType.MaxValue.Description();
            gridBlock.ColumnsHeaders.Add(headerName);
            gridBlock.ColumnsCellValues.Add(CellValues.String);
            headerName = StatisticsDataGridColumnType.StdDeviation.Description();
            gridBlock.ColumnsHeaders.Add(headerName);
            gridBlock.ColumnsCellValues.Add(CellValues.String);
            // Low percentage colmun and high percentage.
            headerName = statisticsChartDataSource.PercentageLow.ToString() + "% " + StatisticsDataGridColumnType.PercentageLowValue.Description();
            gridBlock.ColumnsHeaders.Add(headerName);
            gridBlock.ColumnsCellValues.Add(CellValues.String);
            headerName = statisticsChartDataSource.PercentageHigh.ToString() + "% " + StatisticsDataGridColumnType.PercentageHighValue.Description();
            gridBlock.ColumnsHeaders.Add(headerName);
            gridBlock.ColumnsCellValues.Add(CellValues.String);

            IEnumerable<MeasurementParameterDataSource> paramDataSources = statisticsChartDataSource.GetAllParameterSeriesDataSourceList();

            foreach (MeasurementParameterDataSource paramDS in paramDataSources)
            {
                if (paramDS.IsVisible)
                {
                    StatisticsData statsData = paramDS.Data as StatisticsData;
                    if (statsData != null)
                    {
                        List<string> dataRow = new List<string>();
                        // The first cell shows the chart state's description, which tells whether
                        // the row's figures are global or range figures.
                        dataRow.Add(statisticsChartDataSource.StatisticsChartState.Description());
                        // Get Stats
                        StatisticsMeasurementInfo globalStat = statsData.GlobalStatistics;
                        if (statisticsChartDataSource.StatisticsChartState == StatisticsChartStateEnum.Range)
                        {
                            // In Range state all values below come from the range statistics
                            // instead of the global ones.
                            globalStat = statsData.RangeStatistics;
                        }
                        float avgValueRounded = globalStat.AvgValue;
                        float minValueRounded = globalStat.MinValue;
                        float maxValueRounded = globalStat.MaxValue;
                        float percentageLowValueRounded = globalStat.PercentageLowValue;
                        float percentageHighValueRounded = globalStat.PercentageHighValue;
                        float stdDeviationRounded = globalStat.StdDeviation;
                        if (CommonChartUtils.IsNorminalizationAllowed(chartLayoutProvider.ChartDisplayMode, chartLayoutProvider.ChartDataSource.ChartType, paramDS.GetUnitsCode()))
                        {
                            avgValueRounded = (globalStat.AvgValue / statsData.Nominal) * ONE_HUNDRED_PERCENTAGE;
                            minValueRounded = (globalStat.MinValue / statsData.Nominal) * ONE_HUNDRED_PERCENTAGE;
                            maxValueRounded = (globalStat.MaxValue / statsData.Nominal) * ONE_HUNDRED_PERCENTAGE;
                            // The percentage-low and percentage-high values are normalized too,
                            // while the standard deviation is not converted in this branch.
                            percentageLowValueRounded = (globalStat.PercentageLowValue / statsData.Nominal) * ONE_HUNDRED_PERCENTAGE;
                            percentageHighValueRounded = (globalStat.PercentageHighValue / statsData.Nominal) * ONE_HUNDRED_PERCENTAGE;
                        }
                        else if (paramDS.GetUnitsCode() == UnitsEnum.STD_DEGREES.ToString())
                        {
                            AngleModeEnum angleMode = AngleModeEnum.From0To360Degrees;

                            object angleModeObject = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.AngleMode)?.Result;
                            if (angleModeObject != null)
                            {
                                Enum.TryParse<AngleModeEnum>(angleModeObject.ToString(), out angleMode);
                            }

                            avgValueRounded = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(globalStat.AvgValue, angleMode);
                            minValueRounded = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(globalStat.MinValue, angleMode);
                            maxValueRounded = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(globalStat.MaxValue, angleMode);
                            // In the angle branch the standard deviation goes through the same
                            // radian-to-mode conversion as the other values.
                            stdDeviationRounded = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(globalStat.StdDeviation, angleMode);
                            percentageLowValueRounded = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(globalStat.PercentageLowValue, angleMode);
                            percentageHighValueRounded = (float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(globalStat.PercentageHighValue, angleMode);
                        }
                        // Power-factor values are formatted with the cap/ind unit through
                        // NumericFormatUtils. The angle or normalized conversions above do not
                        // apply to them.
                        if (paramDS.GetUnitsCode() == UnitsEnum.STD_CAP_IND.ToString())
                        {
                            CultureInfo cultureInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();
                            // The precision is read straight from the number settings for
                            // NumericFormatUtils.Format.
                            ushort percision = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                            PowerFactorDisplayModeEnum pfDisplayMode = PowerFactorDisplayModeEnum.Load;

                            object powerFactorDisplayModeObject = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.PowerFactorDispalayMode)?.Result;
                            if (powerFactorDisplayModeObject != null)
                            {
                                Enum.TryParse<PowerFactorDisplayModeEnum>(powerFactorDisplayModeObject.ToString(), out pfDisplayMode);
                            }

                            double avgValue = globalStat.AvgValue;
                            string avgValueUnits = paramDS.Units;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref avgValueUnits, ref avgValue, pfDisplayMode);
                            // Each power-factor value is normalized to cap/ind for the chosen mode
                            // and then formatted with its own unit text in the number-format
                            // culture.
                            var avgValueFormatted = NumericFormatUtils.Format(avgValue, avgValueUnits, cultureInfo, percision, null, false);
                            double minValue = globalStat.MinValue;
                            string minValueUnits = paramDS.Units;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref minValueUnits, ref minValue, pfDisplayMode);
                            var minValueFormatted = NumericFormatUtils.Format(minValue, minValueUnits, cultureInfo, percision, null, false);
                            double maxValue = globalStat.MaxValue;
                            string maxValueUnits = paramDS.Units;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref maxValueUnits, ref maxValue, pfDisplayMode);
                            var maxValueFormatted = NumericFormatUtils.Format(maxValue, maxValueUnits, cultureInfo, percision, null, false);
                            double percLowValue = globalStat.PercentageLowValue;
                            string percLowValueUnits = paramDS.Units;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref percLowValueUnits, ref percLowValue, pfDisplayMode);
                            var percLowValueFormatted = NumericFormatUtils.Format(percLowValue, percLowValueUnits, cultureInfo, percision, null, false);
                            double percHighValue = globalStat.PercentageHighValue;
                            string percHighValueUnits = paramDS.Units;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref percHighValueUnits, ref percHighValue, pfDisplayMode);
                            var percHighValueFormatted = NumericFormatUtils.Format(percHighValue, percHighValueUnits, cultureInfo, percision, null, true);
                            double stdDeviationValue = globalStat.StdDeviation;
                            string stdDeviationValueUnits = paramDS.Units;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref stdDeviationValueUnits, ref stdDeviationValue, pfDisplayMode);
                            var stdDeviationValueFormatted = NumericFormatUtils.Format(stdDeviationValue, stdDeviationValueUnits, cultureInfo, percision, null, true);


                            // The cells follow the header order: count, flagged count, average,
                            // minimum, maximum, standard deviation, percentage low, percentage
                            // high.
                            dataRow.Add(globalStat.Count.ToString());
                            dataRow.Add(globalStat.CountFlagged.ToString());
                            dataRow.Add(avgValueFormatted);
                            dataRow.Add(minValueFormatted);
                            dataRow.Add(maxValueFormatted);
                            dataRow.Add(stdDeviationValueFormatted);
                            dataRow.Add(percLowValueFormatted);
                            dataRow.Add(percHighValueFormatted);
                        }
                        else
                        {
                            // Non-power-factor values use the default float ToString, with no
                            // rounding to the configured decimals.
                            dataRow.Add(globalStat.Count.ToString());
                            dataRow.Add(globalStat.CountFlagged.ToString());
                            dataRow.Add(avgValueRounded.ToString());
                            dataRow.Add(minValueRounded.ToString());
                            dataRow.Add(maxValueRounded.ToString());
                            dataRow.Add(stdDeviationRounded.ToString());
                            dataRow.Add(percentageLowValueRounded.ToString());
                            dataRow.Add(percentageHighValueRounded.ToString());
                        }
                        gridBlock.DataRows.Add(dataRow);
                    }
                }
            }
            return gridBlock;
        }

        /// <summary>
        /// Splits min to max into equal buckets and returns (start, end) of bucket index. Example:
        /// 0 to 10 in 5 ranges, index 2, gives (4, 6).
        /// </summary>
        private static Tuple<float, float> MapPointIndexToRange(float minValue, float maxValue, float numberOfRanges, float index)
        {
            // Float division never throws. A numberOfRanges of 0 gives an infinite or NaN interval
            // rather than an exception.
            float intervalSize = (maxValue - minValue) / numberOfRanges;
            float toValue = (minValue + (intervalSize * index));
            // toValue is the lower bound and fromValue the upper bound, one interval above it.
            float fromValue = toValue + intervalSize;
            return new Tuple<float, float>(toValue, fromValue);
        }
        #endregion

        #region Events Chart ExcelData methods
        /// <summary>
        /// Events are exported in the columns the layout chose. The layout's sorted list is used if
        /// it supplies one, and masked events are skipped when the layout says so.
        /// </summary>
        private static ExcelData CreateChartExportDataForEventsChartDataSource(EventsChartDataSource eventsChartDataSource, IChartLayoutProvider chartLayoutProvider)
        {
            // The sheet order is image (for ScatterEvent only), then Data.
            ExcelData excelData = new ExcelData();

            // An image sheet is added only for ScatterEvent, which is why the merge code looks for
            // data at index 1 only for that kind.
            if (eventsChartDataSource.ChartType == ChartDisplayType.ScatterEvent)
            {
                InsertImageSheet(eventsChartDataSource, chartLayoutProvider, excelData);
            }

            // The cached column list decides both the headers and the cell order of every row.
            List<EventColumnType> columnsToExport = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.ChartColumnsToExport)?.Result as List<EventColumnType>;
            ExcelDataBlock dataBlock = new ExcelDataBlock();
            dataBlock.IsDisplayAsTable = true;
            // columnsToExport must be supplied by the layout. The loop dereferences it without a
            // null check.
            foreach (EventColumnType clm in columnsToExport)
            {
                // The ID, severity, value and deviation columns are numeric, start and end times
                // are dates, and all others are text.
                switch (clm)
                {
                    case EventColumnType.ID:
                    case EventColumnType.Severity:
                    case EventColumnType.Value:
                    case EventColumnType.Deviation:
                        dataBlock.ColumnsHeaders.Add(clm.Description());
                        dataBlock.ColumnsCellValues.Add(CellValues.Number);
                        break;
                    case EventColumnType.Type:
                        dataBlock.ColumnsHeaders.Add(clm.Description());
                        dataBlock.ColumnsCellValues.Add(CellValues.String);
                        break;
                    case EventColumnType.StartTime:
                    case EventColumnType.EndTime:
                        dataBlock.ColumnsHeaders.Add(clm.Description());
                        // Here start and end times are typed as dates, while the scatter-events
                        // builder types the same columns as text.
                        dataBlock.ColumnsCellValues.Add(CellValues.Date);
                        break;
                    default:
                        dataBlock.ColumnsHeaders.Add(clm.Description());
                        dataBlock.ColumnsCellValues.Add(CellValues.String);
                        break;
                }
            }

            bool hideMaskedEvents = false;
            object hideMaskedEventsObject;
            // Unlike the other lookups, .Result is read without ?. here, so the layout must return
            // an object for this request.
            hideMaskedEventsObject = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.EventChartHideMaskedEvent).Result;
            // Only a boxed bool is accepted. Any other value leaves masked events shown.
            if (hideMaskedEventsObject != null && hideMaskedEventsObject is bool)
            {
                hideMaskedEvents = (bool)hideMaskedEventsObject;
            }
            object sortedEventsObject = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.EventChartSortedEvents).Result;
            IEnumerable<EventDataSource> eventsIterator = null;
            // Only an actual List<EventDataSource> is used as the sorted order. Anything else
            // falls back to the data source's own list.
            if (sortedEventsObject != null && sortedEventsObject is List<EventDataSource>)
            {
                eventsIterator = (List<EventDataSource>)sortedEventsObject;
            }
            else
            {
                eventsIterator = eventsChartDataSource.GetAllEventsDataSourceList();
            }

            List<EventItem> eventItems = new List<EventItem>();

            foreach (EventDataSource eventDS in eventsIterator)
            {
                if (eventDS.IsVisible)
                {
                    // Masked events are skipped only when the layout asks for it. Hidden events
                    // are skipped in every case.
                    if (hideMaskedEvents && eventDS.Event.IsMask)
                    {
                        continue;
                    }
                    string componentName;
                    if (!eventsChartDataSource.TryGetComponentName(eventDS.ComponentID, out componentName))
                    {
                        componentName = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                    }
                    // ExportDataUtils turns each event into display strings for Excel, and all row
                    // cells are taken from it.
                    EventItem eventItem = ExportDataUtils.GetEventData(eventDS, componentName, ExportDataType.Excel);
                    eventItems.Add(eventItem);
                }
            }

            // With no events, one row of empty cells, one per column, is written so the table
            // still has a body.
            if (eventItems.Count == 0)
            {
                List<string> emptyRow = new List<string>();
                // One empty string is added per declared column type, which is one per header.
                foreach (CellValues type in dataBlock.ColumnsCellValues)
                {
                    emptyRow.Add("");
                }
                dataBlock.DataRows.Add(emptyRow);
            }
            else
            {
                foreach (EventItem eventItem in eventItems)
                {
                    List<string> dataRow = new List<string>();
                    foreach (EventColumnType clm in columnsToExport)
                    {
                        // Cells follow the same column list as the headers, so each row has one
                        // cell per exported column.
                        switch (clm)
                        {
                            case EventColumnType.ID:
                                dataRow.Add(eventItem.ID);
                                break;
                            case EventColumnType.Name:
                                dataRow.Add(eventItem.Name);
                                break;
                            case EventColumnType.Type:
                                dataRow.Add(eventItem.Type);
                                break;
                            case EventColumnType.Phase:
                                dataRow.Add(eventItem.Phase);
                                break;
                            case EventColumnType.Severity:
                                dataRow.Add(eventItem.Severity);
                                break;
                            case EventColumnType.StartTime:
                                dataRow.Add(eventItem.StartTime);
                                break;
                            case EventColumnType.EndTime:
                                dataRow.Add(eventItem.EndTime);
                                break;
                            case EventColumnType.Duration:
                                dataRow.Add(eventItem.Duration);
                                break;
                            case EventColumnType.Value:
                                dataRow.Add(eventItem.Value);
                                break;
                            case EventColumnType.Deviation:
                                dataRow.Add(eventItem.Deviation);
                                break;
                            case EventColumnType.EventSource:
                                dataRow.Add(eventItem.EventSource);
                                break;
                            case EventColumnType.ComponentName:
                                dataRow.Add(eventItem.ComponentName);
                                break;
                            case EventColumnType.Message:
                                dataRow.Add(eventItem.Message);
                                break;
                        }
                    }
                    dataBlock.DataRows.Add(dataRow);
                }
            }

            ExcelDataSheet sheet = new ExcelDataSheet();
            sheet.SheetName = DATA_CAPTION;
            sheet.ExcelBlocks.Add(dataBlock);
            excelData.ExcelSheets.Add(sheet);
            return excelData;
        }
        #endregion

        #region Scatter Events ExcelData methods
        /// <summary>
        /// Fixed layout of 12 columns. The merge code relies on ID being column 0 and EndTime
        /// column 5.
        /// </summary>
        private static ExcelData CreateChartExportDataForScatterEventsChartDataSource(ChartDataSourceBase chartDataSource, IEnumerable<EventDataSource> events, IChartLayoutProvider chartLayoutProvider)
        {
            ExcelData excelData = new ExcelData();
            // The image sheet is built first, so the data sheet built here sits at index 1.
            InsertImageSheet(chartDataSource, chartLayoutProvider, excelData);
            ExcelDataBlock dataBlock = new ExcelDataBlock();
            dataBlock.IsDisplayAsTable = true;
            dataBlock.ColumnsHeaders.Add(EventColumnType.ID.Description());
            dataBlock.ColumnsCellValues.Add(CellValues.Number);
            dataBlock.ColumnsHeaders.Add(EventColumnType.Name.Description());
            dataBlock.ColumnsCellValues.Add(CellValues.String);
            dataBlock.ColumnsHeaders.Add(EventColumnType.Phase.Description());
            dataBlock.ColumnsCellValues.Add(CellValues.String);
            dataBlock.ColumnsHeaders.Add(EventColumnType.Severity.Description());
            dataBlock.ColumnsCellValues.Add(CellValues.Number);
            dataBlock.ColumnsHeaders.Add(EventColumnType.StartTime.Description());
            // Start and end times are text in this layout, as produced by
            // ExportDataUtils.GetEventData.
            dataBlock.ColumnsCellValues.Add(CellValues.String);
            dataBlock.ColumnsHeaders.Add(EventColumnType.EndTime.Description());
            dataBlock.ColumnsCellValues.Add(CellValues.String);
            dataBlock.ColumnsHeaders.Add(EventColumnType.Duration.Description());
            dataBlock.ColumnsCellValues.Add(CellValues.String);
            dataBlock.ColumnsHeaders.Add(EventColumnType.Value.Description());
            dataBlock.ColumnsCellValues.Add(CellValues.Number);
            dataBlock.ColumnsHeaders.Add(EventColumnType.Deviation.Description());
            dataBlock.ColumnsCellValues.Add(CellValues.String);
            dataBlock.ColumnsHeaders.Add(EventColumnType.EventSource.Description());
            dataBlock.ColumnsCellValues.Add(CellValues.String);
            dataBlock.ColumnsHeaders.Add(EventColumnType.ComponentName.Description());
            dataBlock.ColumnsCellValues.Add(CellValues.String);
            dataBlock.ColumnsHeaders.Add(EventColumnType.Message.Description());
            dataBlock.ColumnsCellValues.Add(CellValues.String);
            // Only visible events are exported. Masked events are not filtered here.
            foreach (EventDataSource eventDS in events)
            {
                if (eventDS.IsVisible)
                {
                    string componentName;
                    if (!chartDataSource.TryGetComponentName(eventDS.ComponentID, out componentName))
                    {
                        componentName = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                    }
                    List<string> dataRow = new List<string>();
                    // Cells are added in the same fixed order as the 12 headers above.
                    EventItem eventItem = ExportDataUtils.GetEventData(eventDS, componentName, ExportDataType.Excel);
                    dataRow.Add(eventItem.ID);
                    dataRow.Add(eventItem.Name);
                    dataRow.Add(eventItem.Phase);
                    dataRow.Add(eventItem.Severity);
                    dataRow.Add(eventItem.StartTime);
                    dataRow.Add(eventItem.EndTime);
                    dataRow.Add(eventItem.Duration);
                    dataRow.Add(eventItem.Value);
                    dataRow.Add(eventItem.Deviation);
                    dataRow.Add(eventItem.EventSource);
                    dataRow.Add(eventItem.ComponentName);
                    dataRow.Add(eventItem.Message);
                    dataBlock.DataRows.Add(dataRow);
                }
            }
            // With no visible events, one row of 12 empty cells matches the 12 headers.
            if (dataBlock.DataRows.Count == 0)
            {
                List<string> dataRow = new List<string>();
                dataRow.Add("");
                dataRow.Add("");
                dataRow.Add("");
                dataRow.Add("");
                dataRow.Add("");
                dataRow.Add("");
                dataRow.Add("");
                dataRow.Add("");
                dataRow.Add("");
                dataRow.Add("");
                dataRow.Add("");
                dataRow.Add("");
                dataBlock.DataRows.Add(dataRow);
            }
            ExcelDataSheet sheet = new ExcelDataSheet();
            sheet.SheetName = DATA_CAPTION;
            sheet.ExcelBlocks.Add(dataBlock);
            excelData.ExcelSheets.Add(sheet);
            return excelData;
        }
        #endregion

        #region Cyclic Histograms ExcelData methods

        /// <summary>
        /// Only the first parameter's cyclic data is exported. The sheet has HARMONIC_MAX_NUMBER
        /// range rows and up to HARMONIC_MAX_NUMBER sample columns, one per entry in Data.
        /// </summary>
        private static ExcelData CreateChartExportDataForCiclicHistogramChartDataSource(MeasurementParametersChartDataSource paramsChartDataSource, IChartLayoutProvider chartLayoutProvider)
        {
            ExcelData excelData = new ExcelData();
            // The image sheet comes first, so the data sheet is at index 1, where the merge code
            // looks for it.
            InsertImageSheet(paramsChartDataSource, chartLayoutProvider, excelData);
            ExcelDataBlock dataBlock = new ExcelDataBlock();
            string samplesHeaderName = TranslationManager.Instance.TranslateOrSetDefault("Common_Range_Caption", "Range");
            dataBlock.ColumnsHeaders.Add(samplesHeaderName);
            dataBlock.ColumnsCellValues.Add(CellValues.Number);
            string sampleHeaderName = TranslationManager.Instance.TranslateOrSetDefault("Common_Sample_Caption", "Sample");
            // The sample headers run from "Sample 1" to "Sample 1024", whatever number of samples
            // Data actually holds.
            for (int i = 0; i < HARMONIC_MAX_NUMBER; i++)
            {
                dataBlock.ColumnsHeaders.Add(sampleHeaderName + " " + (i + 1).ToString());
                dataBlock.ColumnsCellValues.Add(CellValues.Number);
            }

            // First() throws when the chart has no parameters, and the as-cast gives null when the
            // first parameter's Data is not a CyclicHistogramData.
            CyclicHistogramData cyclicData = paramsChartDataSource.GetAllParameterSeriesDataSourceList().First().Data as CyclicHistogramData;
            // In Normalized display mode, data is normalized against the clear-sine vector, so the
            // export matches the chart.
            if (chartLayoutProvider.ChartDisplayMode == ChartDisplayMode.Normalized)
            {
                double[] clearSineVector = CommonChartUtils.CalculateClearSineVector(cyclicData);
                cyclicData = CommonChartUtils.NormalizeData(clearSineVector, cyclicData);
            }
            // Range labels are 1-based while dictionary keys are 0-based. Example: rangeIndex 0 is
            // written as "1" and looked up with key 0.
            for (uint rangeIndex = 0; rangeIndex < HARMONIC_MAX_NUMBER; rangeIndex++)
            {
                var dataRow = new List<string>();
                dataRow.Add((rangeIndex + 1).ToString());
                // One cell is added per entry in Data, so rows have 1 + Data.Count() cells.
                for (int j = 0; j < cyclicData.Data.Count(); j++)
                {
                    uint value;
                    // A range missing from a sample's dictionary is written as 0.
                    if (!cyclicData.Data[j].SampleData.TryGetValue(rangeIndex, out value))
                    {
                        value = 0;
                    }
                    // Counts are written as unsigned integers in their plain text form.
                    dataRow.Add(value.ToString());
                }
                dataBlock.DataRows.Add(dataRow);
            }
            ExcelDataSheet sheet = new ExcelDataSheet();
            sheet.SheetName = DATA_CAPTION;
            sheet.ExcelBlocks.Add(dataBlock);
            excelData.ExcelSheets.Add(sheet);
            return excelData;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Unipede charts get two captioned images on one sheet (dips/interruptions, then swells),
        /// with one row less of spacing before each. Other charts get one image.
        /// </summary>
        private static void InsertImageSheet(ChartDataSourceBase chartDataSource, IChartLayoutProvider chartLayoutProvider, ExcelData exportData)
        {
            // The Unipede layout is spacing(2), time caption, spacing(1), caption, image 0,
            // spacing(1), caption, image 1.
            if (chartDataSource.ChartType == ChartDisplayType.Unipede)
            {
                ExcelDataSheet imageSheet = new ExcelDataSheet();
                imageSheet.ExcelBlocks.Add(new ExcelSpacingBlock(DEFAULT_SPACING));

                ExcelDataBlock captionDataBlock = CreateChartStartTimeEndTimeBlock(chartDataSource);
                imageSheet.ExcelBlocks.Add(captionDataBlock);

                imageSheet.ExcelBlocks.Add(new ExcelSpacingBlock(DEFAULT_SPACING - 1));
                ExcelDataBlock caption = CreateCaptionBlock(TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_DipAndInterruptionsTitle", "Dip and interruptions"));
                imageSheet.ExcelBlocks.Add(caption);
                // The second argument selects which of the layout's images the block renders: 0
                // for dips and interruptions, 1 for swells.
                imageSheet.ExcelBlocks.Add(new ExcelImageBlock(chartLayoutProvider, 0));

                imageSheet.ExcelBlocks.Add(new ExcelSpacingBlock(DEFAULT_SPACING - 1));
                caption = CreateCaptionBlock(TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_SwellsTitle", "Swell"));
                imageSheet.ExcelBlocks.Add(caption);
                imageSheet.ExcelBlocks.Add(new ExcelImageBlock(chartLayoutProvider, 1));

                imageSheet.SheetName = IMAGE_CAPTION;
                exportData.ExcelSheets.Add(imageSheet);
            }
            else
            {
                // The standard layout is spacing, time caption, spacing, image. The merge code
                // moves only the image block when it combines charts.
                ExcelDataSheet imageSheet = new ExcelDataSheet();
                imageSheet.ExcelBlocks.Add(new ExcelSpacingBlock(DEFAULT_SPACING));
                ExcelDataBlock captionDataBlock = CreateChartStartTimeEndTimeBlock(chartDataSource);
                imageSheet.ExcelBlocks.Add(captionDataBlock);
                imageSheet.ExcelBlocks.Add(new ExcelSpacingBlock(DEFAULT_SPACING));
                imageSheet.ExcelBlocks.Add(new ExcelImageBlock(chartLayoutProvider));
                imageSheet.SheetName = IMAGE_CAPTION;
                exportData.ExcelSheets.Add(imageSheet);
            }
        }

        #endregion

        #region IExportData Member

        /// <summary>
        /// These IExportData members do nothing here and report success without writing to the
        /// stream.
        /// </summary>
        public PQZStatus ExportFromInvestigation(Stream stream, IInvestigationLayoutProvider investigationLayoutProvider, bool scaleeUnits, string templatePath = null)
        {
            return PQZStatus.OK;
        }

        public PQZStatus ExportFromInvestigation(Stream stream, IInvestigationLayoutProvider investigationLayoutProvider, object wordTemplate)
        {
            return PQZStatus.OK;
        }

        public PQZStatus ExportFromWidgets(Stream stream, bool scaleUnits, List<IChartLayoutProvider> widgetsLayoutProvider
            ,List<IWidgetBillingLayoutProvider> tableWidgetsLayoutProvider
            , List<IWidgetTableLayoutProvider> tableLayout, List<IWidgetCommonLayoutProvider> commonLayoutProviderList
            , List<int> numOfWidgetsOnPage, string templatePath = null)
        {
            return PQZStatus.OK;
        }

        #endregion
    }
}
