/*
 * Builds a printable one-end fault location report from a FaultDataContainer on top of the
 * designed XtraReport layout. The constructor first lays out the controls. When more than one
 * fault was detected, it keeps only those with a positive distance. It then fills the header, the
 * voltage and current waveform charts, the distance chart and the fault resistance chart, in that
 * order. Every step reads the same container, and the narrowed DetectedFaults list is shared by
 * the header's multi-fault subreport and by the resistance table, whose Value_i columns are
 * indexed by fault position. Exceptions are swallowed at several levels, so a failing step leaves
 * the sections after it unfilled instead of aborting report creation.
 */
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting.Drawing;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using FENROBEX.Tasks.ExportFaultLocationCommon.Utils;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;

namespace FENROBEX.Tasks.FaultLocationTasks.Output
{
    public partial class FaultLocationOneEnd : DevExpress.XtraReports.UI.XtraReport
    {
        /// <summary>
        /// Subfolder next to the assembly that holds the logo image; GetImagesFilePath appends it
        /// to the assembly directory.
        /// </summary>
        protected const string IMAGES_FOLDER_NAME = "Images";

        public FaultLocationOneEnd(FaultDataContainer datacontainer, FaultEvent fe)
        {
            // Must run before any Create* call, because those methods write to the controls
            // created here; otherwise they would hit null fields and the outer catch would
            // silently leave the report empty.
            this.InitializeComponent();
            try
            {
                // The inner try isolates the narrowing step: if GetDistance throws for any fault,
                // the list is left as it was and the report is still built.
                try
                {
                    List<FaultEvent> list = datacontainer.DetectedFaults;
                    // A single detected fault is never filtered out, even when its distance is
                    // zero or negative.
                    if (list != null && list.Count > 1)
                    {
                        // Example: distances 0.3, 0 and -1 keep only the first fault. If no fault
                        // has a positive distance, the original list is kept, so the list is never
                        // emptied here.
                        List<FaultEvent> estimatedFaults = list.Where<FaultEvent>((FaultEvent x) => x.GetDistance() > 0).ToList<FaultEvent>();
                        if (estimatedFaults.Count > 0)
                        {
                            datacontainer.DetectedFaults = estimatedFaults;
                        }
                    }
                }
                catch
                {
                }
                // Each call runs inside the outer try, so an exception in one step skips all the
                // steps after it; the header comes first so its text fields are filled even if a
                // chart step fails.
                CreateReportHeader(datacontainer);
                CreateWaveformVoltageChart(datacontainer);
                CreateWaveformCurrentChart(datacontainer);
                CreateDistanceChart(datacontainer);
                CreateAdditionalData(datacontainer);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Adds one line series per detected fault to the resistance chart, all bound to one
        /// DataTable. It then styles the legend and derives the time axis scale from the table's
        /// first and last rows.
        /// </summary>
        private void CreateAdditionalData(FaultDataContainer datacontainer)
        {
            // Turns on the page break that starts the resistance section on a new page.
            xrAdditionalPageBreak.Visible = true;

            DataTable data = CreateDatasourceForAdditionalChartSeries(datacontainer);

            for (int i = 0; i < datacontainer.DetectedFaults.Count; i++)
            {
                // The legend text comes only from the fault type, so two faults of the same type
                // get identical legend entries.
                string legendName = "Fault resistance " + datacontainer.DetectedFaults[i].FaultType.Description();

                // Must match the column name created in CreateDatasourceForAdditionalChartSeries,
                // e.g. "Value_1" for the second fault; a mismatch leaves the series without
                // values.
                string valueKey = "Value" + "_" + i;

                Series series = new Series(legendName, DevExpress.XtraCharts.ViewType.Line);

                // Every series shares the same table, so all lines share one time argument column
                // and differ only in their value column.
                series.DataSource = data;
                xrResistanceChart.Series.Add(series);

                series.LabelsVisibility = DefaultBoolean.True;
                series.ArgumentScaleType = DevExpress.XtraCharts.ScaleType.DateTime;
                // Column 0 is always "TimeStamp", so each point's argument is the client-local
                // sample time.
                series.ArgumentDataMember = data.Columns[0].ColumnName;
                series.ValueDataMembers.AddRange(new string[] { valueKey });
                (series.View as LineSeriesView).MarkerVisibility = DefaultBoolean.True;
            }

            xrResistanceChart.Legend.AlignmentHorizontal = LegendAlignmentHorizontal.Center;
            xrResistanceChart.Legend.AlignmentVertical = LegendAlignmentVertical.BottomOutside;
            xrResistanceChart.Legend.Margins.All = 8;
            xrResistanceChart.Legend.Direction = LegendDirection.LeftToRight;
            xrResistanceChart.Legend.EquallySpacedItems = true;
            xrResistanceChart.Legend.HorizontalIndent = 8;
            xrResistanceChart.Legend.VerticalIndent = 8;
            xrResistanceChart.Legend.TextVisible = true;
            xrResistanceChart.Legend.TextOffset = 8;
            xrResistanceChart.Legend.Padding.All = 4;
            xrResistanceChart.Legend.BackColor = Color.Beige;
            xrResistanceChart.Legend.FillStyle.FillMode = FillMode.Gradient;

            // The chart holds line series, so its diagram is an XYDiagram. The Y axis labels get
            // an ohm sign appended to each value.
            XYDiagram diagram = xrResistanceChart.Diagram as XYDiagram;
            diagram.AxisY.Label.TextPattern = "{V}Ω";
            // Reads the span from the table's first and last rows. With no rows, Rows[0] throws
            // and the catch falls back to the container's fault window, so the axis still gets a
            // usable scale.
            try
            {
                DateTime startTime = (DateTime)data.Rows[0]["TimeStamp"];
                DateTime endTime = (DateTime)data.Rows[data.Rows.Count - 1]["TimeStamp"];

                // The four ChartUtils helpers derive the unit, grid alignment, grid spacing and
                // label format from the same start/end pair, so a short span gets finer ticks than
                // a long one.
                diagram.AxisX.DateTimeScaleOptions.MeasureUnit = ChartUtils.SetMeasurmentUnits(startTime, endTime);
                diagram.AxisX.DateTimeScaleOptions.GridAlignment = ChartUtils.SetAlinghment(startTime, endTime);
                diagram.AxisX.DateTimeScaleOptions.GridSpacing = ChartUtils.SetInterval(startTime, endTime);
                diagram.AxisX.Label.TextPattern = ChartUtils.SetDateTimeFormat(startTime, endTime);
            }
            catch
            {
                // Fallback span runs from the fault start, including its margins, to the fault
                // end, as stored in the container.
                diagram.AxisX.DateTimeScaleOptions.MeasureUnit = ChartUtils.SetMeasurmentUnits(datacontainer.FaultStartTimeWithMargins.DateTime, datacontainer.FaultEndTime.DateTime);
                diagram.AxisX.DateTimeScaleOptions.GridAlignment = ChartUtils.SetAlinghment(datacontainer.FaultStartTimeWithMargins.DateTime, datacontainer.FaultEndTime.DateTime);
                diagram.AxisX.DateTimeScaleOptions.GridSpacing = ChartUtils.SetInterval(datacontainer.FaultStartTimeWithMargins.DateTime, datacontainer.FaultEndTime.DateTime);
                diagram.AxisX.Label.TextPattern = ChartUtils.SetDateTimeFormat(datacontainer.FaultStartTimeWithMargins.DateTime, datacontainer.FaultEndTime.DateTime);
            }
        }

        /// <summary>
        /// Builds the resistance table: a TimeStamp column plus one double column per fault. Row
        /// times come from the first fault's resistance vector, and each fault's value is read at
        /// the same index, so every ResistanceVector must be at least as long as the first. A
        /// shorter one throws, is logged, and the table is returned only partly filled.
        /// </summary>
        private DataTable CreateDatasourceForAdditionalChartSeries(FaultDataContainer datacontainer)
        {
            DataTable data = new DataTable();
            try
            {
                data.Columns.Add("TimeStamp", typeof(DateTime));

                for (int i = 0; i < datacontainer.DetectedFaults.Count; i++)
                {
                    data.Columns.Add("Value" + "_" + i, typeof(double));
                }
                // The plot ceiling is ten times the largest resistance limit. Example: limits 5
                // and 20 give an upper border of 200, so 250 and -1 both become NaN and show as
                // gaps in the line. The start value 0 means negative limits never lower the
                // ceiling.
                double maxResistanceAmongAllCalcStep = 0;
                foreach (FaultEvent calcStep in datacontainer.DetectedFaults)
                {
                    maxResistanceAmongAllCalcStep = Math.Max(calcStep.GetResistanceLimit(), maxResistanceAmongAllCalcStep);
                }
                double lowBorder = 0;
                double upperBorder = maxResistanceAmongAllCalcStep * 10;

                // With no detected faults, the table keeps only the TimeStamp column and has no
                // rows, which sends CreateAdditionalData to its fallback axis range.
                if (datacontainer.DetectedFaults.Count > 0)
                {
                    FaultEvent calcStep = datacontainer.DetectedFaults.First();
                    for (int i = 0; i < calcStep.ResistanceVector.Count; i++)
                    {
                        var resistanceMeasure = calcStep.ResistanceVector[i];

                        // Keeps only samples strictly inside the window from 40 ms before the
                        // first fault's start to 40 ms after its end; samples exactly on either
                        // edge are dropped.
                        if (new PQZDateTime(resistanceMeasure.Item2.DateTime) >
                            new PQZDateTime(calcStep.StartTime.TicksTelroLor - PQZTimeSpan.FromMilliseconds(40).TicksTelroLor))
                        {
                            if (new PQZDateTime(resistanceMeasure.Item2.DateTime) <
                            new PQZDateTime(calcStep.EndTime.TicksTelroLor + PQZTimeSpan.FromMilliseconds(40).TicksTelroLor))
                            {
                                DataRow row = data.NewRow();
                                // Shifts the time by the client offset so the chart axis shows the
                                // same local time as the GMT field in the header.
                                row["TimeStamp"] = resistanceMeasure.Item2.DateTime.Add(datacontainer.ClientOffset.TimeSpanDateTimeFormat);

                                for (int j = 0; j < datacontainer.DetectedFaults.Count; j++)
                                {
                                    double resistance = datacontainer.DetectedFaults[j].ResistanceVector[i].Item1;
                                    if (resistance < lowBorder || resistance > upperBorder)
                                    {
                                        resistance = double.NaN;
                                    }

                                    row["Value" + "_" + j] = resistance;
                                }
                                data.Rows.Add(row);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the exception without rethrowing, so the chart is built from whatever rows
                // were added before the failure.
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex, false);
            }

            return data;
        }

        /// <summary>
        /// Collects the phase current waveforms within the fault window and hands them, with a
        /// matching time vector, to ChartUtils.CreateChart with unit "A". A phase is charted only
        /// when its waveform exists and has samples, so the chart may hold zero to three lines.
        /// </summary>
        private void CreateWaveformCurrentChart(FaultDataContainer datacontainer)
        {
            xrCurrentWaveformCaption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Charts_CurrentWaveformTitle", "Waveform current");

            List<MeasurementParameterAndValues> list = new List<MeasurementParameterAndValues>();

            // GetStartIndex and GetEndIndex index CommonTimeVector, and their samples give the
            // window edges.
            PQZDateTime sourceStart = datacontainer.SourceData.CommonTimeVector[datacontainer.GetStartIndex()];
            PQZDateTime sourceEnd = datacontainer.SourceData.CommonTimeVector[datacontainer.GetEndIndex()];

            // Example: if START_FAULT_MARGIN_MS were 100, the window would open 100 ms before the
            // start sample.
            PQZDateTime start = sourceStart.AddMilliseconds(-1 * FaultCalcUtils.START_FAULT_MARGIN_MS);
            // If the margin reaches back before FaultStartTime, the window opens at the first
            // common sample instead.
            if (start < datacontainer.FaultStartTime)
            {
                start = datacontainer.SourceData.CommonTimeVector[0];
            }

            // The time vector and each waveform are filtered with the same strict bounds against
            // FullTimeVector, so their counts line up as long as every waveform is indexed like
            // FullTimeVector.
            var time = GetVectorTimeVector(datacontainer.SourceData.FullTimeVector, start, sourceEnd);

            if (datacontainer.SourceData.FullWaveformIA != null && datacontainer.SourceData.FullWaveformIA.MeasurementValues.Count > 0)
            {
                MeasurementParameterAndValues ch1 = GetWaveformInSelectedTimeRang(datacontainer, datacontainer.SourceData.FullWaveformIA, start, sourceEnd);
                list.Add(ch1);
            }

            if (datacontainer.SourceData.FullWaveformIB != null && datacontainer.SourceData.FullWaveformIB.MeasurementValues.Count > 0)
            {
                MeasurementParameterAndValues ch2 = GetWaveformInSelectedTimeRang(datacontainer, datacontainer.SourceData.FullWaveformIB, start, sourceEnd);
                list.Add(ch2);
            }

            if (datacontainer.SourceData.FullWaveformIC != null && datacontainer.SourceData.FullWaveformIC.MeasurementValues.Count > 0)
            {
                MeasurementParameterAndValues ch3 = GetWaveformInSelectedTimeRang(datacontainer, datacontainer.SourceData.FullWaveformIC, start, sourceEnd);
                list.Add(ch3);
            }
            ChartUtils.CreateChart(datacontainer, time, list, xrWaveformCurrent, "A");
        }

        /// <summary>
        /// Sets the translated title; ChartUtils.CreateDistanceChart builds all series and axes of
        /// the distance chart from the container.
        /// </summary>
        private void CreateDistanceChart(FaultDataContainer datacontainer)
        {
            xrDistanceChartTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_DistanceChartTitle", "Distance chart");
            DevExpress.XtraReports.UI.XRChart chart = xrDistanceChart;
            ChartUtils.CreateDistanceChart(datacontainer, chart);
        }

        /// <summary>
        /// Same windowing as CreateWaveformCurrentChart, applied to the phase voltages and charted
        /// with unit "V"; a change to the window logic belongs in both methods.
        /// </summary>
        private void CreateWaveformVoltageChart(FaultDataContainer datacontainer)
        {
            xrVoltageWaveformCaption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Charts_VoltageWaveformTitle", "Waveform voltage");

            List<MeasurementParameterAndValues> list = new List<MeasurementParameterAndValues>();

            PQZDateTime sourceStart = datacontainer.SourceData.CommonTimeVector[datacontainer.GetStartIndex()];
            PQZDateTime sourceEnd = datacontainer.SourceData.CommonTimeVector[datacontainer.GetEndIndex()];

            PQZDateTime start = sourceStart.AddMilliseconds(-1 * FaultCalcUtils.START_FAULT_MARGIN_MS);
            if (start < datacontainer.FaultStartTime)
            {
                start = datacontainer.SourceData.CommonTimeVector[0];
            }

            var time = GetVectorTimeVector(datacontainer.SourceData.FullTimeVector, start, sourceEnd);

            if (datacontainer.SourceData.FullWaveformVA != null && datacontainer.SourceData.FullWaveformVA.MeasurementValues.Count > 0)
            {
                MeasurementParameterAndValues ch1 = GetWaveformInSelectedTimeRang(datacontainer, datacontainer.SourceData.FullWaveformVA, start, sourceEnd);
                list.Add(ch1);
            }

            if (datacontainer.SourceData.FullWaveformVB != null && datacontainer.SourceData.FullWaveformVB.MeasurementValues.Count > 0)
            {
                MeasurementParameterAndValues ch2 = GetWaveformInSelectedTimeRang(datacontainer, datacontainer.SourceData.FullWaveformVB, start, sourceEnd);
                list.Add(ch2);
            }

            if (datacontainer.SourceData.FullWaveformVC != null && datacontainer.SourceData.FullWaveformVC.MeasurementValues.Count > 0)
            {
                MeasurementParameterAndValues ch3 = GetWaveformInSelectedTimeRang(datacontainer, datacontainer.SourceData.FullWaveformVC, start, sourceEnd);
                list.Add(ch3);
            }

            ChartUtils.CreateChart(datacontainer, time, list, xrChartVoltage, "V");
        }

        /// <summary>
        /// Returns the timestamps strictly between start and end. Example: times 0, 1, 2, 3 with
        /// start 0 and end 3 give 1 and 2. The order of the input is kept.
        /// </summary>
        private List<PQZDateTime> GetVectorTimeVector(List<PQZDateTime> fullTimeVector, PQZDateTime start, PQZDateTime end)
        {
            List<PQZDateTime> selectedTimeRange = new List<PQZDateTime>();

            for (int i = 0; i < fullTimeVector.Count; i++)
            {
                if (fullTimeVector[i] > start && fullTimeVector[i] < end)
                {
                    selectedTimeRange.Add(fullTimeVector[i]);
                }
            }

            return selectedTimeRange;
        }

        /// <summary>
        /// Copies the samples whose FullTimeVector time at the same index lies strictly between
        /// start and end. The result is a new object with the source's parameter and NotSet status.
        /// Reading FullTimeVector[i] requires it to have at least as many entries as the waveform.
        /// </summary>
        private static MeasurementParameterAndValues GetWaveformInSelectedTimeRang(FaultDataContainer datacontainer, MeasurementParameterAndValues source, PQZDateTime start, PQZDateTime end)
        {
            MeasurementParameterAndValues peak = new MeasurementParameterAndValues(source.MeasurementParameter, PQZStatus.NotSet);

            List<BaseValue> waveform = new List<BaseValue>();
            for (int i = 0; i < source.MeasurementValues.Count; i++)
            {
                if (datacontainer.SourceData.FullTimeVector[i] > start && datacontainer.SourceData.FullTimeVector[i] < end)
                {
                    waveform.Add(source.MeasurementValues[i]);
                }
            }

            peak.MeasurementValues = waveform;
            return peak;
        }

        private string GetImagesFilePath()
        {
            // Takes the directory of the assembly's CodeBase URI, turns it into a local path, and
            // appends the Images folder, so the logo is looked up next to the deployed assembly.
            return Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(FaultLocationOneEnd)).CodeBase).LocalPath), IMAGES_FOLDER_NAME);
        }

        /// <summary>
        /// Fills the header: translated titles, configuration and time values, the line-impedance
        /// subreport, the proportional fault-distance bar and, for several faults, the fault list
        /// subreport. Everything runs in one try, so an exception leaves the fields after it at
        /// their designer defaults.
        /// </summary>
        private void CreateReportHeader(FaultDataContainer datacontainer)
        {
            try
            {
                // A missing or unreadable logo path is ignored, so the header continues without
                // the image.
                try
                {
                    string path = Path.Combine(this.GetImagesFilePath(), "FaultLocationLogo.png");
                    this.xrLogPictureBox.ImageUrl = path;
                }
                catch (Exception)
                {

                }

                // Each title is looked up by its translation key, and the given English text is
                // used when no translation exists.
                xrConfigurationSectionComponentNameTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_VirtualNameTitle", "Component Virtual Name:");
                xrConfigurationNetworkTopologyTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_TopologyTitle", "Network Topology:");
                xrConfigurationNetworkNominalTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_NetworkNominalTitle", "Network Nominal:");
                xrConfigurationDeviceTypeTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_DeviceTypeTitle", "Device Type:");


                xrReportStartTimeTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_StartTimeTitle", "Start time:");
                xrReportEndTimeTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_EndTimeTitle", "End time:");
                xrLGMTTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_GMT", "GMT:");

                xrAlgorithmCaption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_Method", "Method:");
                xrFaultTypeLabel.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_FaultType", "Fault type:");

                xrReportVersionLAbleTittle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_ReportVersion", "Report Version:");

                this.xrLengthTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_LineLength", "Line Length:");

                // Shows the container's overall fault type; it is hidden further down when more
                // than one fault is listed.
                xrFaultTypeValue.Text = EnumHelper.Description(datacontainer.GetFaultType());
                // Fixed text written into every report rather than taken from the assembly.
                xrReportVersionValue.Text = "1.0.0.21";
                this.xrLineImpedanceCaption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_LineImpedanceCaption", "Line impedances:");

                xrConfigurationVirtualNameValue.Text = datacontainer.OneEndVirtualName;

                xrConfigurationNetworkTopologyValue.Text = datacontainer.SourceMeasurementPoint.Topology.Description();

                xrConfigurationDeviceTypeValue.Text = datacontainer.DeviceType;

                // One decimal-place setting from localization is shared by the nominal voltage and
                // the line length.
                ushort decimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

                // The nominal voltage is written only when it has a value greater than zero;
                // otherwise the label stays blank.
                if (datacontainer.VoltageNominal.HasValue
                    && datacontainer.VoltageNominal > 0
                    && datacontainer.VoltageNominal.HasValue)
                {
                    this.xrConfigurationNetworkNominalValue.Text = NumericFormatUtils.Format((double)datacontainer.VoltageNominal,
                       UnitsEnum.V.Description(), LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
                }

                // The line name label is written only for a non-empty name.
                if (!string.IsNullOrEmpty(datacontainer.LineName))
                {
                    xrLineNameValue.Text = datacontainer.LineName;
                    xrLineNameValue.Visible = true;
                }

                // Trigger source fields appear only for event-triggered tasks; for any other
                // trigger type both labels are hidden.
                if (datacontainer.TriggerType == TaskTriggerType.Event)
                {
                    this.xrTriggerSourceTitle.Visible = true;
                    this.xrTriggerSourceValue.Visible = true;
                    this.xrTriggerSourceValue.Value = datacontainer.TriggeredEventName;
                }
                else
                {
                    this.xrTriggerSourceTitle.Visible = false;
                    this.xrTriggerSourceValue.Visible = false;
                }

                // The report times are converted from UTC with the localization offset and printed
                // in the short-date, long-time format obtained once for both fields.
                PQZDateTime localDateTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(datacontainer.ReportStartTime);
                string format = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.ShortDateLongTime, true);
                xrReportStartTimeValue.Text = localDateTime.ToString(format, 0);

                this.xrLenghtValue.Text = NumericFormatUtils.Format((double)datacontainer.Line_Length, UnitsEnum.STD_KILOMETER.Description(), LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);

                localDateTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(datacontainer.ReportEndTime);
                xrReportEndTimeValue.Text = localDateTime.ToString(format, 0);
                // Hours are unpadded and minutes are always two digits, so an offset of 5 h 30 min
                // prints "5:30" and 2 h prints "2:00".
                xrGMTValue.Text = string.Format("{0}:{1}", datacontainer.ClientOffset.TimeSpanDateTimeFormat.Hours, datacontainer.ClientOffset.TimeSpanDateTimeFormat.Minutes.ToString("D2"));

                xrAlgorithmValue.Text = EnumHelper.Description(datacontainer.AlgorithType);

                // CreateInput picks the impedance layout that matches the input mode of the first
                // line impedance entry.
                xrLineInformationSubreport.ReportSource = CreateInput(datacontainer);

                double lineLength = datacontainer.GetLineLength();

                xrDistance.Text = string.Format("- {0} kM -", lineLength);

                double distance = datacontainer.GetDistance();

                double dist = datacontainer.GetFaultLength();

                // The bar is the two designed lines side by side, about 1016 units wide in total.
                // The fault part gets the share dist / lineLength. Example: 25 km on a 100 km line
                // gives 254 for the fault part and 762 for the rest.
                float fullWidth = xrLineFaultDistance.WidthF + xrLineValidDistance.WidthF;

                float faultWidth = fullWidth * (float)(dist / lineLength);

                float validWidth = fullWidth - faultWidth;

                // Widths change only when the distance is shorter than the line; otherwise the
                // designed halves stay as they are.
                if (dist < lineLength)
                {
                    xrLineFaultDistance.WidthF = faultWidth;
                }
                // The remaining part always starts where the fault part ends, so the two segments
                // stay adjacent.
                xrLineValidDistance.LeftF = xrLineFaultDistance.LeftF + faultWidth;
                if (dist < lineLength)
                {
                    xrLineValidDistance.WidthF = validWidth;
                }
                // A distance beyond the line length or below zero hides both bar segments and
                // shows the translated error text instead.
                if (dist > lineLength || dist < 0)
                {
                    xrFaultDistanceMessage.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_EstimatedDistanceError", "Could not estimate the fault location");
                    xrLineValidDistance.Visible = false;
                    xrLineFaultDistance.Visible = false;
                }
                else
                {
                    // The distance is rounded to two decimals, e.g. 12.3456 prints as "Estimated
                    // distance 12.35 kM".
                    xrFaultDistanceMessage.Text = string.Format("{1} {0} kM", Math.Round(dist, 2), TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_EstimatedDistance", "Estimated distance"));
                }

                var multipleFaults = datacontainer.DetectedFaults;

                // Applies the same positive-distance filter as the constructor and keeps the full
                // list when no fault qualifies.
                List<FaultEvent> estimatedFaults = multipleFaults.Where<FaultEvent>((FaultEvent x) => x.GetDistance() > 0).ToList<FaultEvent>();
                if (estimatedFaults.Count > 0)
                {
                    multipleFaults = estimatedFaults;
                }

                // With more than one remaining fault, the single fault type fields are hidden and
                // the MultipleFaults subreport lists each fault instead.
                if (multipleFaults != null && multipleFaults.Count > 1)
                {
                    this.xrFaultTypeLabel.Visible = false;
                    this.xrFaultTypeValue.Visible = false;

                    FaultsList faults = CreateFaultList(multipleFaults, datacontainer.Line_Length);
                    MultipleFaults resistance = new MultipleFaults(faults);

                    xrMultipleFaultsSubreport.Visible = true;
                    xrMultipleFaultsSubreport.ReportSource = resistance;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Turns each fault into a display row: type description, GetDistance scaled by the line
        /// length and rounded to two decimals, and local start time. Example: 0.25 on an 80 km line
        /// gives 20.
        /// </summary>
        private FaultsList CreateFaultList(List<FaultEvent> detectedEvents, double length)
        {
            FaultsList list = new FaultsList();

            string format = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.ShortDateLongTime, true);

            foreach (FaultEvent calcStep in detectedEvents)
            {
                FaultDataObject displayObject = new FaultDataObject(calcStep.FaultType.Description(), Math.Round(calcStep.GetDistance() * length, 2), LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(calcStep.StartTime).ToString(format, 0));
                list.Add(displayObject);
            }

            return list;
        }

        /// <summary>
        /// Chooses the impedance subreport from the first LineImpedances entry only. Any input mode
        /// other than the three handled returns null, so the subreport shows nothing. An empty
        /// LineImpedances list makes First throw, and that exception ends the header step in
        /// CreateReportHeader.
        /// </summary>
        private DevExpress.XtraReports.UI.XtraReport CreateInput(FaultDataContainer datacontainer)
        {
            DevExpress.XtraReports.UI.XtraReport tmp = null;
            switch (datacontainer.LineImpedances.First().InputMethod)
            {
                case FaultLocationInputMode.K_Z_Mode:
                    tmp = new InputLayout.K_ZInput(datacontainer.LineImpedances.First().Z1_Amplitude,
                                             datacontainer.LineImpedances.First().Z1_Angle,
                                             datacontainer.LineImpedances.First().K_Amplitude,
                                             datacontainer.LineImpedances.First().K_Angle);
                    break;
                case FaultLocationInputMode.Z1_Z0:
                    tmp = new InputLayout.Z1_Z0_InputSubreport(datacontainer.LineImpedances.First().Z1_Amplitude,
                                                  datacontainer.LineImpedances.First().Z1_Angle,
                                                  datacontainer.LineImpedances.First().Z0_Amplitude,
                                                  datacontainer.LineImpedances.First().Z0_Angle);
                    break;
                case FaultLocationInputMode.R1_X1_R0_X0:
                    tmp = new InputLayout.Standard_input(datacontainer.LineImpedances.First().R1, datacontainer.LineImpedances.First().X1, datacontainer.LineImpedances.First().R0, datacontainer.LineImpedances.First().X0);
                    break;
            }
            return tmp;
        }
    }
}
