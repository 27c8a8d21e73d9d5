/*
 * Turns chart data into the tables (a list of column headers plus rows of strings) that the Word
 * export writes, for three kinds of chart: time-series parameter charts, statistics charts and
 * summary charts. Each builder reads number and time settings from the LocalizationSettings
 * singleton and may read extra display data from the layout provider: the power-factor display
 * mode and the angle mode. It then formats each value in one of two ways. If CommonChartUtils
 * allows normalization for the unit, the value is shown as a percentage of the nominal. Otherwise
 * it stays in its own unit, with angle conversion or cap/ind handling. For parameter charts,
 * CreateHeadersForMeasurementParameter builds the headers for each parameter, and the row builder
 * has to add cells in that same order. Each method is static and builds its own new WordTableData.
 */
#region Using Directives

using FENROBEX.CommonTask;
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Statistics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.LocalizationSettings;
using TelroLor;
using FENROBEX.Translator;
#endregion // Using Directives

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// A class that represents the option of save chart/grid in word file.
    /// </summary>
    public partial class ExportToWord : IExportData
    {
        /// <summary>
        /// Function to create export data structure for parameters chart.
        /// </summary>
        /// <param name="chartLayoutProvider">chart layout provider.</param>
        /// <param name="componentsNames">components names list.</param>
        /// <param name="parmsDataSources">parameters data sources list.</param>
        private static WordTableData CreateChartExportDataForParametersChartDataSource(IChartLayoutProvider chartLayoutProvider, List<string> componentsNames, List<MeasurementParameterDataSource> parmsDataSources)
        {
            // Table under construction; its header list and its row list get filled in order, and
            // the finished table is returned.
            WordTableData dataBlock = new WordTableData();

            // The export culture is used for every number written through ToString(culture) below,
            // so decimal separators follow the user's number settings rather than the thread
            // culture.
            CultureInfo culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();


            // These three lists are parallel to parmsDataSources: position i in each holds the
            // normalization flag, the min/max power and the unit prefixes for parameter i. They
            // are later read by index inside the row loop.
            List<bool> normalizeEnableList = new List<bool>();
            List<Tuple<int, int>> powerMinMaxList = new List<Tuple<int, int>>();
            List<Tuple<string, string>> unitsPrefixesList = new List<Tuple<string, string>>();

            foreach (MeasurementParameterDataSource pDataSrc in parmsDataSources)
            {
                // Whether a parameter is shown as a percentage of nominal depends on the chart
                // display mode, the chart type and the parameter's units code. The decision is
                // made once per parameter here rather than once per row.
                if (CommonChartUtils.IsNorminalizationAllowed(chartLayoutProvider.ChartDisplayMode, chartLayoutProvider.ChartDataSource.ChartType, pDataSrc.GetUnitsCode()))
                {
                    normalizeEnableList.Add(true);
                }
                else
                {
                    normalizeEnableList.Add(false);
                }
               

                // Item1 is the power used for min (or single) values and Item2 the power used for
                // max values. Item1 feeds both the header prefix and the rounding of the first
                // value cell, and Item2 does the same for the max cell.
                Tuple<int, int> minMaxRes = ExportDataUtils.GetMaxPowerForMinMaxParameter(pDataSrc);

                powerMinMaxList.Add(minMaxRes);
                // Turns each power into a unit-prefix key, so the column headers and the rounded
                // values below share the same scale.
                unitsPrefixesList.Add(new Tuple<string, string>(FENROBEX.Data.Common.NumericFormatUtils.GetPrefixKey(minMaxRes.Item1), FENROBEX.Data.Common.NumericFormatUtils.GetPrefixKey(minMaxRes.Item2)));
            }

            //create header - DateTime column
            string columnName = TranslationManager.Instance.TranslateOrSetDefault("Common_Export_DateAndTime", "Date and Time");
            // The first column of every row is the timestamp, so this header must come before any
            // parameter headers.
            dataBlock.ColumnsHeaders.Add(columnName);

            //create main header columns
            for (int ixParm = 0; ixParm < parmsDataSources.Count; ixParm++)
            {
                // componentsNames is read at the same index as parmsDataSources, so it needs at
                // least as many entries. A MinMax parameter adds two headers and the other known
                // quantities add one each.
                CreateHeadersForMeasurementParameter(chartLayoutProvider, dataBlock, componentsNames.ElementAt(ixParm), parmsDataSources.ElementAt(ixParm), unitsPrefixesList.ElementAt(ixParm));
            }

            #region Extra Display Data
            // Load is the starting value for when the provider returns no power-factor mode. Note
            // that if the returned text fails to parse, Enum.TryParse sets the out value to the
            // enum's zero value rather than keeping Load.
            PowerFactorDisplayModeEnum powerFactorDisplayMode = PowerFactorDisplayModeEnum.Load;

            // GetAdditionalData may return null; the null-conditional access turns that into a
            // null object, so parsing is skipped.
            object pwf = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.PowerFactorDispalayMode)?.Result;

            if (pwf != null)
                Enum.TryParse(pwf.ToString(), out powerFactorDisplayMode);

            // The angle mode follows the same pattern: it defaults to 0–360 degrees and is
            // overwritten from the provider's additional data when it is present.
            AngleModeEnum angleMode = AngleModeEnum.From0To360Degrees;

            object angleModeObj = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.AngleMode)?.Result;

            if (angleModeObj != null)
                Enum.TryParse(angleModeObj.ToString(), out angleMode);
            #endregion // Extra Display Data

            // The number of rows comes from ExportDataUtils based on all the parameters. A
            // parameter whose series is shorter than this gets empty cells for the rows it does
            // not have.
            int maxRowsNumber = ExportDataUtils.CalculateNumberOfRows(parmsDataSources);


            // The long-date format (the true argument is passed through to the time format
            // provider) is used for the timestamp column, and the numeric settings below are read
            // once for the whole table.
            string dateTimeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.LongDate, true);
            ushort numbersDecimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            string precision = LocalizationSettings.Instance.NumberFormatSettings.NumbersPercisionFormat;
            ushort percentageDecimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces;

            //fill rows
            for (int ixRow = 0; ixRow < maxRowsNumber; ixRow++)
            {
                List<string> rowValues = new List<string>();
                // The view's UTC start and end are converted to local time, and the row index is
                // then mapped into that span. For example, with 100 rows, row 0 maps near the
                // start, row 99 near the end, and the rows in between are spread by the
                // TimeSyncObj mapping.
                PQZDateTime startUtc = chartLayoutProvider.ChartDataSource.ParentViewDataSource.StartTime;
                PQZDateTime startLocalTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(startUtc);
                PQZDateTime endUtc = chartLayoutProvider.ChartDataSource.ParentViewDataSource.EndTime;
                PQZDateTime endLocalTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(endUtc);
                PQZDateTime currentTimeValue = chartLayoutProvider.ChartDataSource.ParentViewDataSource.TimeSyncObj.MapPointIndexToLocalPQZDateTime(startLocalTime, endLocalTime, maxRowsNumber, ixRow);
                //datetime value
                rowValues.Add(currentTimeValue.ToString(dateTimeFormat));

                //values (and max values)
                for (int ixParm = 0; ixParm < parmsDataSources.Count(); ixParm++)
                {
                    // Per-parameter settings are read back at the same index they were stored at
                    // in the first loop.
                    MeasurementParameterDataSource pDataSrc = parmsDataSources.ElementAt(ixParm);
                    bool normalizeEnable = normalizeEnableList.ElementAt(ixParm);

                    Tuple<int, int> powerMinMaxItem = powerMinMaxList.ElementAt(ixParm);

                    // Cells are produced only when the parameter's data is SeriesData; the casts
                    // below rely on that check.
                    SeriesData srsData = pDataSrc.Data as SeriesData;
                    string val = string.Empty;

                    // temp1 and temp2 are cap/ind-normalized copies of the value and max series.
                    // They are used only in the watts branches, where min and max are picked from
                    // them rather than from the raw points.
                    List<Point> temp1 = srsData != null ? CommonChartUtils.NormalizeCapIndPoints(srsData.Points, powerFactorDisplayMode, pDataSrc.IsAnalogIO) : null;
                    List<Point> temp2 = srsData != null ? CommonChartUtils.NormalizeCapIndPoints(srsData.MaxPoints, powerFactorDisplayMode, pDataSrc.IsAnalogIO) : null;

                    // Cells are added for this parameter only when its data is SeriesData.
                    if (srsData != null)
                    {
                        //if there is corresponding value index 
                        if (srsData.Points.Count > ixRow && !float.IsNaN(srsData.Points[ixRow].Y))
                        {
                            //need to normalize or round?
                            if (normalizeEnable)
                            {
                                // Percentage mode: the value is divided by the nominal and scaled
                                // by ONE_HUNDRED_PERCENTAGE, then rounded to the percentage
                                // decimal places. For example, Y equal to 115 with a nominal of
                                // 230 gives half of ONE_HUNDRED_PERCENTAGE.
                                val = (Math.Round(srsData.Points[ixRow].Y / srsData.Nominal * ONE_HUNDRED_PERCENTAGE, (int)percentageDecimalPlaces)).ToString(culture);
                            }
                            else
                            {
                                // For radian units, the value is converted by the angle mode (for
                                // example to 0–360 degrees) before rounding to the number decimal
                                // places.
                                if (pDataSrc.GetUnitsCode() == UnitsEnum.STD_RADIANS.ToString())
                                {
                                    val = Math.Round((float)CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(srsData.Points[ixRow].Y, angleMode), (int)numbersDecimalPlaces).ToString(culture);
                                }
                                else if (pDataSrc.GetUnitsCode() == UnitsEnum.STD_WATTS.ToString())
                                {
                                    // For watts, the lower of the two normalized points is written
                                    // in the value column when the quantity is MinMax, and the max
                                    // branch later writes the higher one. For example, with
                                    // normalized points of -5 and 3, this column shows -5 and the
                                    // max column shows 3.
                                    double min = double.NaN;
                                    if (pDataSrc.Quantity == FENROBEX.CommonUI.Enums.QuantityType.MinMax)
                                        min = (temp1[ixRow].Y < temp2[ixRow].Y) ? temp1[ixRow].Y : temp2[ixRow].Y;
                                    else
                                        min = temp1[ixRow].Y;

                                    // The unit text starts as the watts description and is passed
                                    // by ref, so NormalizeToCapIndIfNeeded can change both the
                                    // text and the value according to the power-factor mode.
                                    string prefix = EnumHelper.Description(UnitsEnum.STD_WATTS);
                                    string format = string.Empty;
                                    CommonChartUtils.NormalizeToCapIndIfNeeded(ref prefix, ref min, powerFactorDisplayMode);
                                    // precision is a composite format string applied to the value,
                                    // and the possibly rewritten unit is appended after a space.
                                    // This cell is added here directly, which is why the add below
                                    // skips watts.
                                    format = string.Format(precision, min) + " " + prefix;
                                    rowValues.Add(format);
                                }
                                else
                                {
                                    // Other units are rounded with the min/value power from the
                                    // first loop, so the number matches the unit prefix shown in
                                    // this column's header.
                                    val = FENROBEX.Data.Common.NumericFormatUtils.RoundValue(srsData.Points[ixRow].Y, powerMinMaxItem.Item1, numbersDecimalPlaces).ToString(culture);
                                }
                            }

                            // Watts cells have already been added inside their own branch, so this
                            // add covers every other unit and keeps exactly one cell per value
                            // column.
                            if (pDataSrc.GetUnitsCode() != UnitsEnum.STD_WATTS.ToString())
                                rowValues.Add(val);
                        }
                        else
                        {
                            // A missing or NaN point still produces an empty cell, so later
                            // columns stay lined up with their headers.
                            rowValues.Add(string.Empty);
                        }

                        // MinMax parameters own a second column, the max column, which is filled
                        // from MaxPoints.
                        if (pDataSrc.Quantity == FENROBEX.CommonUI.Enums.QuantityType.MinMax)
                        {
                            if (srsData.MaxPoints != null && srsData.MaxPoints.Count > ixRow && !float.IsNaN(srsData.Points[ixRow].Y))
                            {
                                if (normalizeEnable)
                                {
                                    // The max value is normalized the same way as the value cell,
                                    // against the same nominal and with the same percentage
                                    // rounding.
                                    val = (Math.Round(srsData.MaxPoints[ixRow].Y / srsData.Nominal * ONE_HUNDRED_PERCENTAGE, (int)percentageDecimalPlaces)).ToString(culture);
                                }
                                else
                                {
                                    if (pDataSrc.GetUnitsCode() == UnitsEnum.STD_WATTS.ToString())
                                    {
                                        // For watts, the higher of the two normalized points goes
                                        // into the max column, matching the lower one chosen for
                                        // the value column.
                                        double temp = temp1[ixRow].Y < temp2[ixRow].Y ? temp2[ixRow].Y : temp1[ixRow].Y;
                                        string prefix = EnumHelper.Description(UnitsEnum.STD_WATTS);
                                        string format = string.Empty;
                                        CommonChartUtils.NormalizeToCapIndIfNeeded(ref prefix, ref temp, powerFactorDisplayMode);
                                        format = string.Format(precision, temp) + " " + prefix;
                                        rowValues.Add(format);
                                    }
                                    else
                                    {
                                        // The max value is rounded with Item2, the power computed
                                        // for the max series, matching the prefix in the max
                                        // header.
                                        val = FENROBEX.Data.Common.NumericFormatUtils.RoundValue(srsData.MaxPoints[ixRow].Y, powerMinMaxItem.Item2, numbersDecimalPlaces).ToString(culture);
                                    }
                                }

                                if (pDataSrc.GetUnitsCode() != UnitsEnum.STD_WATTS.ToString())
                                    rowValues.Add(val);
                            }
                            else
                            {
                                // An empty max cell keeps the row as wide as the header list.
                                rowValues.Add(string.Empty);
                            }
                        }
                    }
                }

                // Each row holds the timestamp followed by the cells for every parameter, in the
                // order of parmsDataSources.
                dataBlock.DataRows.Add(rowValues);
            }

            return dataBlock;
        }

        /// <summary>
        /// Adds the column headers for one parameter according to its quantity. MinMax adds a min
        /// header with the first prefix and a max header with the second; Avg, Sample and Sum each
        /// add one header with the first prefix; any other quantity adds none.
        /// </summary>
        private static void CreateHeadersForMeasurementParameter(IChartLayoutProvider chartLayoutProvider, WordTableData dataBlock, string compName, MeasurementParameterDataSource paramDataSource, Tuple<string, string> minMaxUnitsPrefix)
        {
            string coulmnName = string.Empty;

            // The number of headers added here must match the number of cells the row loop writes
            // for the same quantity, which is two for MinMax and one otherwise.
            switch (paramDataSource.Quantity)
            {
                case FENROBEX.CommonUI.Enums.QuantityType.MinMax:
                    {
                        coulmnName = ExportDataUtils.CreateColumnHeaderNameForMeasurementParameter(chartLayoutProvider, paramDataSource, compName, FENROBEX.Data.Measurements.Enums.QuantityEnum.QMIN, minMaxUnitsPrefix.Item1);
                        dataBlock.ColumnsHeaders.Add(coulmnName);

                        coulmnName = ExportDataUtils.CreateColumnHeaderNameForMeasurementParameter(chartLayoutProvider, paramDataSource, compName, FENROBEX.Data.Measurements.Enums.QuantityEnum.QMAX, minMaxUnitsPrefix.Item2);
                        dataBlock.ColumnsHeaders.Add(coulmnName);

                        break;
                    }
                case FENROBEX.CommonUI.Enums.QuantityType.Avg:
                    {
                        coulmnName = ExportDataUtils.CreateColumnHeaderNameForMeasurementParameter(chartLayoutProvider, paramDataSource, compName, FENROBEX.Data.Measurements.Enums.QuantityEnum.QAVG, minMaxUnitsPrefix.Item1);
                        dataBlock.ColumnsHeaders.Add(coulmnName);

                        break;
                    }
                case FENROBEX.CommonUI.Enums.QuantityType.Sample:
                    {
                        coulmnName = ExportDataUtils.CreateColumnHeaderNameForMeasurementParameter(chartLayoutProvider, paramDataSource, compName, FENROBEX.Data.Measurements.Enums.QuantityEnum.QSAMPLE, minMaxUnitsPrefix.Item1);
                        dataBlock.ColumnsHeaders.Add(coulmnName);

                        break;
                    }
                case FENROBEX.CommonUI.Enums.QuantityType.Sum:
                    {
                        coulmnName = ExportDataUtils.CreateColumnHeaderNameForMeasurementParameter(chartLayoutProvider, paramDataSource, compName, FENROBEX.Data.Measurements.Enums.QuantityEnum.QSUM, minMaxUnitsPrefix.Item1);
                        dataBlock.ColumnsHeaders.Add(coulmnName);

                        break;
                    }
                // Quantities not listed get no column.
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Will create export data structure for statistics chart.
        /// </summary>
        /// <param name="chartLayoutProvider">chart layout provider.</param>
        private static WordTableData CreateStatisticsChartGridData(IChartLayoutProvider chartLayoutProvider)
        {
            // The culture is used here only for the percentile numbers in the headers; the counts
            // below use plain ToString().
            CultureInfo culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();

            // The chart data source is assumed to be a StatisticsChartDataSource; the code goes on
            // to use its members directly.
            StatisticsChartDataSource dataSource = chartLayoutProvider.ChartDataSource as StatisticsChartDataSource;

            WordTableData dataBlock = new WordTableData();

            // Header order: type, count, flagged count, average, min, max, standard deviation, low
            // percentile, high percentile. The row built below adds its cells in exactly this
            // order.
            string columnName = EnumHelper.Description(StatisticsDataGridColumnType.StatisticType);
            dataBlock.ColumnsHeaders.Add(columnName);

            columnName = EnumHelper.Description(StatisticsDataGridColumnType.Count);
            dataBlock.ColumnsHeaders.Add(columnName);

            columnName = EnumHelper.Description(StatisticsDataGridColumnType.CountFlagged);
            dataBlock.ColumnsHeaders.Add(columnName);

            columnName = EnumHelper.Description(StatisticsDataGridColumnType.AvgValue);
            dataBlock.ColumnsHeaders.Add(columnName);

            columnName = EnumHelper.Description(StatisticsDataGridColumnType.MinValue);
            dataBlock.ColumnsHeaders.Add(columnName);

            columnName = EnumHelper.Description(StatisticsDataGridColumnType.MaxValue);
            dataBlock.ColumnsHeaders.Add(columnName);

            columnName = EnumHelper.Description(StatisticsDataGridColumnType.StdDeviation);
            dataBlock.ColumnsHeaders.Add(columnName);

            // The percentile headers begin with the configured percentage. For example, a
            // PercentageLow of 5 gives "5% " followed by the low-percentile description.
            columnName = dataSource.PercentageLow.ToString(culture) + "% " + EnumHelper.Description(StatisticsDataGridColumnType.PercentageLowValue);
            dataBlock.ColumnsHeaders.Add(columnName);

            columnName = dataSource.PercentageHigh.ToString(culture) + "% " + EnumHelper.Description(StatisticsDataGridColumnType.PercentageHighValue);
            dataBlock.ColumnsHeaders.Add(columnName);




            // One row is written for each parameter series whose data is StatisticsData; any other
            // data type is skipped and adds no row.
            List<MeasurementParameterDataSource> parmSrc = dataSource.GetAllParameterSeriesDataSourceList().ToList();

            foreach (MeasurementParameterDataSource item in parmSrc)
            {
                StatisticsData sData = item.Data as StatisticsData;

                if (sData != null)
                {
                    // The first cell is the statistics state description, the same for every row.
                    List<string> statisticRow = new List<string>();

                    //write statistics type
                    statisticRow.Add(EnumHelper.Description(dataSource.StatisticsChartState));


                    // Global statistics are used by default; in Range state the range statistics
                    // are used instead.
                    StatisticsMeasurementInfo statisticInfo = sData.GlobalStatistics;

                    if (dataSource.StatisticsChartState == StatisticsChartStateEnum.Range)
                        statisticInfo = sData.RangeStatistics;

                    // Every cell starts empty, so a row with no statistics info still has the full
                    // number of cells.
                    string avgStr = string.Empty;
                    string minStr = string.Empty;
                    string maxStr = string.Empty;
                    string percentageLoStr = string.Empty;
                    string percentageHiStr = string.Empty;
                    string stdStr = string.Empty;
                    string countStr = string.Empty;
                    string countFlgStr = string.Empty;

                    if (statisticInfo != null)
                    {
                        countStr = statisticInfo.Count.ToString();
                        countFlgStr = statisticInfo.CountFlagged.ToString();

                        // In percentage mode, each statistic is divided by the nominal and scaled
                        // to a percentage, then formatted with the percentage format and a percent
                        // sign.
                        if (CommonChartUtils.IsNorminalizationAllowed(chartLayoutProvider.ChartDisplayMode, chartLayoutProvider.ChartDataSource.ChartType, item.GetUnitsCode()))
                        {
                            // PercentagePercigionFormat is a composite format string applied to
                            // each float through string.Format.
                            string fs = LocalizationSettings.Instance.NumberFormatSettings.PercentagePercigionFormat;

                            //if the calculation if for normalization - no conversion needed by the caps mode. just divide by the nominal
                            float average = statisticInfo.AvgValue / sData.Nominal * ONE_HUNDRED_PERCENTAGE;

                            float minimum = statisticInfo.MinValue / sData.Nominal * ONE_HUNDRED_PERCENTAGE;

                            float maximum = statisticInfo.MaxValue / sData.Nominal * ONE_HUNDRED_PERCENTAGE;

                            float percentLo = statisticInfo.PercentageLowValue / sData.Nominal * ONE_HUNDRED_PERCENTAGE;

                            float percentHi = statisticInfo.PercentageHighValue / sData.Nominal * ONE_HUNDRED_PERCENTAGE;

                            avgStr = string.Format(fs, average) + EnumHelper.Description(UnitsEnum.STD_PERCENT);

                            minStr = string.Format(fs, minimum) + EnumHelper.Description(UnitsEnum.STD_PERCENT);

                            maxStr = string.Format(fs, maximum) + EnumHelper.Description(UnitsEnum.STD_PERCENT);

                            percentageLoStr = string.Format(fs, percentLo) + EnumHelper.Description(UnitsEnum.STD_PERCENT);

                            percentageHiStr = string.Format(fs, percentHi) + EnumHelper.Description(UnitsEnum.STD_PERCENT);

                            // The standard deviation is left blank in percentage mode.
                            stdStr = string.Empty;
                        }
                        else // apply minmax on original unit
                        {
                            // In unit mode each value is formatted with its own units, the export
                            // culture and the number decimal places.
                            ushort NumericDecimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

                            #region Extra Display Data
                            // The power-factor mode is read again for each row here, with the same
                            // default and parsing as in the parameters chart.
                            PowerFactorDisplayModeEnum powerFactorDisplayMode = PowerFactorDisplayModeEnum.Load;

                            object pwf = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.PowerFactorDispalayMode)?.Result;

                            if (pwf != null)
                                Enum.TryParse(pwf.ToString(), out powerFactorDisplayMode);
                            #endregion // Extra Display Data

                            // Before each value, units is reset to the parameter's own units,
                            // because NormalizeToCapIndIfNeeded may rewrite it by ref for the
                            // previous value.
                            double avg = statisticInfo.AvgValue;
                            string units = item.Units;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref avg, powerFactorDisplayMode);
                            avgStr = FENROBEX.Data.Common.NumericFormatUtils.Format(avg, units, culture, NumericDecimalPlaces);
                            
                            double min = statisticInfo.MinValue;
                            units = item.Units;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref min, powerFactorDisplayMode);
                            minStr = FENROBEX.Data.Common.NumericFormatUtils.Format(min, units, culture, NumericDecimalPlaces);

                            double max = statisticInfo.MaxValue;
                            units = item.Units;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref max, powerFactorDisplayMode);
                            maxStr = FENROBEX.Data.Common.NumericFormatUtils.Format(max, units, culture, NumericDecimalPlaces);

                            double perlo = statisticInfo.PercentageLowValue;
                            units = item.Units;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref perlo, powerFactorDisplayMode);
                            percentageLoStr = FENROBEX.Data.Common.NumericFormatUtils.Format(perlo, units, culture, NumericDecimalPlaces);

                            double perhi = statisticInfo.PercentageHighValue;
                            units = item.Units;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref perhi, powerFactorDisplayMode);
                            percentageHiStr = FENROBEX.Data.Common.NumericFormatUtils.Format(perhi, units, culture, NumericDecimalPlaces);

                            // The standard deviation goes through the same cap/ind step and
                            // formatting as the other statistics.
                            double std = statisticInfo.StdDeviation;
                            units = item.Units;
                            CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref std, powerFactorDisplayMode);
                            stdStr = FENROBEX.Data.Common.NumericFormatUtils.Format(std, units, culture, NumericDecimalPlaces);
                        }
                    }

                    // Cells are added in header order: counts, average, min, max, standard
                    // deviation, then the two percentiles.
                    statisticRow.Add(countStr);
                    statisticRow.Add(countFlgStr);
                    statisticRow.Add(avgStr);
                    statisticRow.Add(minStr);
                    statisticRow.Add(maxStr);
                    statisticRow.Add(stdStr);
                    statisticRow.Add(percentageLoStr);
                    statisticRow.Add(percentageHiStr);
                    dataBlock.DataRows.Add(statisticRow);
                }

            }

            return dataBlock;
        }

        /// <summary>
        /// Function to create chart export data for chart data source.
        /// </summary>
        /// <param name="chartLayoutProvider">chart layout provider.</param>
        private static WordTableData CreateChartDataForSummaryChart(IChartLayoutProvider chartLayoutProvider)
        {
            // The chart data source is assumed to be a MeasurementParametersChartDataSource; the
            // code goes on to use its members directly.
            MeasurementParametersChartDataSource dataSource = chartLayoutProvider.ChartDataSource as MeasurementParametersChartDataSource;

            CultureInfo culture = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();

            int numericDecimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

            WordTableData dataBlock = new WordTableData();

            // There are five columns: component, parameter legend, min, max and average. Each row
            // below adds exactly five cells.
            dataBlock.ColumnsHeaders.Add(EnumHelper.Description(SummaryChartColumnType.Component));
            dataBlock.ColumnsHeaders.Add(EnumHelper.Description(SummaryChartColumnType.Parameter));
            dataBlock.ColumnsHeaders.Add(EnumHelper.Description(SummaryChartColumnType.Min));
            dataBlock.ColumnsHeaders.Add(EnumHelper.Description(SummaryChartColumnType.Max));
            dataBlock.ColumnsHeaders.Add(EnumHelper.Description(SummaryChartColumnType.Average));


            // There is one row for each parameter of each component, in component order.
            List<Guid> compIds = dataSource.GetAllComponentsIDs().ToList();

            foreach (Guid compId in compIds)
            {
                // A component with no parameter container is skipped completely and adds no rows.
                ComponentParametersContainer compParamsContainer;

                //if can't see parameters container for component - continue to next in loop
                if (!dataSource.TryGetParameterContainer(compId, out compParamsContainer))
                    continue;

                string compName;

                // If the component name can't be found, the translated "N/A" text is used so the
                // row can still be written.
                if (!dataSource.TryGetComponentName(compId, out compName))
                {
                    compName = (string)TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                }

                foreach (MeasurementParameterDataSource paramDataSrc in compParamsContainer.GetParameterDataSourceList())
                {
                    // The normalization decision is made per parameter, using the same rule as the
                    // other two tables.
                    bool normalizeEnable = CommonChartUtils.IsNorminalizationAllowed(chartLayoutProvider.ChartDisplayMode, chartLayoutProvider.ChartDataSource.ChartType, paramDataSrc.GetUnitsCode());

                    List<string> rowData = new List<string>();

                    //component name
                    rowData.Add(compName);

                    //legend name
                    string legendName = CommonChartUtils.CreateParameterLegendName(dataSource, paramDataSrc, false, true);

                    //values
                    string minString = string.Empty;
                    string maxString = string.Empty;
                    string avgString = string.Empty;

                    // The unit symbol and decimal places start from the normalization flag:
                    // percentage places for the percent symbol, number places otherwise. The
                    // normalized branch sets them again to the same values.
                    string unitSymbol = normalizeEnable ? EnumHelper.Description(UnitsEnum.STD_PERCENT) : paramDataSrc.Units;

                    ushort decimalPlaces = (unitSymbol == EnumHelper.Description(UnitsEnum.STD_PERCENT)) ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces
                                                                                                         : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

                    // Only SummaryData fills the three value cells; for any other data type the
                    // row keeps its name cells and three empty value cells.
                    SummaryData sData = paramDataSrc.Data as SummaryData;

                    if (sData != null)
                    {
                        if (normalizeEnable)
                        {
                           

                            // In percentage mode, the legend gets the nominal in its original
                            // units with number decimal places, for example "(" + NOMINAL_CAPTION
                            // + ": 230 V)", so the percentages can be read against it.
                            string units = paramDataSrc.Units;
                            ushort minMaxDecimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
                            string nominalString = FENROBEX.Data.Common.NumericFormatUtils.Format(sData.Nominal, units, culture, minMaxDecimalPlaces);
                            legendName += " (" + NOMINAL_CAPTION + ": " + nominalString + ")";

                            unitSymbol = EnumHelper.Description(UnitsEnum.STD_PERCENT);
                            decimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces;

                            //if the calculation if for normalization - no conversion needed by the caps mode. just divide by the nominal
                            float min = sData.Min / sData.Nominal * ONE_HUNDRED_PERCENTAGE;
                            // The min, max and average are each divided by the nominal and scaled,
                            // then formatted with the percent symbol and percentage decimal
                            // places.
                            float max = sData.Max / sData.Nominal * ONE_HUNDRED_PERCENTAGE;
                            float avg = sData.Avg / sData.Nominal * ONE_HUNDRED_PERCENTAGE;

                            minString = FENROBEX.Data.Common.NumericFormatUtils.Format(min, unitSymbol, culture, decimalPlaces);
                            maxString = FENROBEX.Data.Common.NumericFormatUtils.Format(max, unitSymbol, culture, decimalPlaces);
                            avgString = FENROBEX.Data.Common.NumericFormatUtils.Format(avg, unitSymbol, culture, decimalPlaces);
                        }
                        else
                        {
                            //angles units
                            if (unitSymbol == EnumHelper.Description(UnitsEnum.STD_RADIANS).ToString())
                            {
                                #region Extra Display Data
                                // For radian units, the angle mode is read from the provider with
                                // a 0–360 degree default. The unit symbol is replaced by the angle
                                // mode's description, and each value is converted and rounded to
                                // the number decimal places.
                                AngleModeEnum angleMode = AngleModeEnum.From0To360Degrees;
                                object angleModeObj = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.AngleMode)?.Result;

                                if (angleModeObj != null)
                                    Enum.TryParse(angleModeObj.ToString(), out angleMode);
                                #endregion // Extra Display Data

                                unitSymbol = CommonChartUtils.GetAngleDescription(angleMode);
                                minString = Math.Round(CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(sData.Min, angleMode), numericDecimalPlaces).ToString(culture) + unitSymbol;

                                maxString = Math.Round(CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(sData.Max, angleMode), numericDecimalPlaces).ToString(culture) + unitSymbol;

                                avgString = Math.Round(CommonChartUtils.ConvertAngleInRadiansToValueAccordingAngeMode(sData.Avg, angleMode), numericDecimalPlaces).ToString(culture) + unitSymbol;
                            }
                            else // apply minmax on original unit
                            {
                                // For all other units, the power-factor mode decides how min, max
                                // and average are prepared before the cap/ind step.
                                PowerFactorDisplayModeEnum powerFactorDisplayMode = PowerFactorDisplayModeEnum.Load;

                                object pwf = chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.PowerFactorDispalayMode)?.Result;

                                if (pwf != null)
                                    Enum.TryParse(pwf.ToString(), out powerFactorDisplayMode);

                                //fix  #53109 let to cap/ind
                                double min = sData.Min;
                                double max = sData.Max;
                                double avg = sData.Avg;

                                // must in Cap-Ind format， switch case 
                                if (powerFactorDisplayMode == PowerFactorDisplayModeEnum.Load)
                                {
                                    // In Load mode, min and max are swapped when they arrive
                                    // reversed. For example, min 5 and max 3 become min 3 and max
                                    // 5.
                                    if (min > max)
                                    {
                                        var t = min;
                                        min = max;
                                        max = t;
                                    }
                                }
                                else if (powerFactorDisplayMode == PowerFactorDisplayModeEnum.Source)
                                {
                                    // In Source mode, each value is converted with ConvertPFValue
                                    // and no swap is done.
                                    min = CommonChartUtils.ConvertPFValue((float)min);
                                    max = CommonChartUtils.ConvertPFValue((float)max);
                                    avg = CommonChartUtils.ConvertPFValue((float)avg);
                                }


                                // units is reset before each value because
                                // NormalizeToCapIndIfNeeded may rewrite it by ref. Each value is
                                // then formatted with the decimal places chosen for this row.
                                string units = unitSymbol;
                                CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref min , powerFactorDisplayMode);
                                minString = FENROBEX.Data.Common.NumericFormatUtils.Format(min, units, culture, decimalPlaces);


                                units = unitSymbol;
                                CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref max, powerFactorDisplayMode);
                                maxString = FENROBEX.Data.Common.NumericFormatUtils.Format(max, units, culture, decimalPlaces);

                                units = unitSymbol;
                                CommonChartUtils.NormalizeToCapIndIfNeeded(ref units, ref avg, powerFactorDisplayMode);
                                avgString = FENROBEX.Data.Common.NumericFormatUtils.Format(avg, units, culture, decimalPlaces);
                            }
                        }
                    }

                    // The legend name, with the nominal added in percentage mode, goes in the
                    // parameter column, followed by the min, max and average cells.
                    rowData.Add(legendName);
                    rowData.Add(minString);
                    rowData.Add(maxString);
                    rowData.Add(avgString);

                    dataBlock.DataRows.Add(rowData);
                }
            }

            return dataBlock;
        }
    }
}
