/*
 * Builds a printable DevExpress report for a two-ended fault location result from one
 * FaultDataContainer, with one side called the source (S) end and the other the R end. The
 * constructor creates the designer controls first. It then narrows the detected fault list when
 * there are several faults, and fills the report in order: header, source and R voltage charts,
 * source and R current charts, distance chart and fault resistance chart. The header step fills
 * captions, per-end device data, localized times, impedance subreports, a proportional fault
 * distance bar and, when there are several faults, a fault table. All values come from the
 * container passed to the constructor, and the only state kept is in the report's own controls.
 * Exceptions are caught so a report object is still returned, holding whatever was filled before
 * the failure.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Printing;
using System.Linq;
using System.IO;
using System.Reflection;
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Drawing;
using DevExpress.XtraReports.UI;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using FENROBEX.Tasks.FaultLocationTasks.Output.InputLayout;
using FENROBEX.Translator;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using TelroLor;



namespace FENROBEX.Tasks.FaultLocationTasks.Output
{
    /// <summary>
    /// A class that represents a report for exporting two sided (one end) fault locations results.
    /// </summary>
    public class FaultLocationTwoOneEnd : XtraReport
    {
        #region constants
        /// <summary>
        /// The name of the images folder.
        /// </summary>
        protected const string IMAGES_FOLDER_NAME = "Images";

        #endregion
        #region controls
        /// <summary>
        /// Container released by Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraReports.UI.DetailBand Detail;
        private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
        private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
        /// <summary>
        /// Logo picture and the only control in the page header band, so DevExpress prints it at
        /// the top of each page. CreateReportHeader points its ImageUrl at a file in the images
        /// folder.
        /// </summary>
        private DevExpress.XtraReports.UI.XRPictureBox xrLogPictureBox;
        private DevExpress.XtraReports.UI.XRLabel xrLabel10;
        private DevExpress.XtraReports.UI.XRLabel xrReportStartTimeTitle;
        private DevExpress.XtraReports.UI.XRLabel xrReportEndTimeTitle;
        private DevExpress.XtraReports.UI.XRLabel xrLGMTTitle;
        private DevExpress.XtraReports.UI.XRLabel xrReportVersionLAbleTittle;
        private DevExpress.XtraReports.UI.XRLabel xrReportVersionValue;
        private DevExpress.XtraReports.UI.XRLabel xrGMTValue;
        private DevExpress.XtraReports.UI.XRLabel xrReportEndTimeValue;
        private DevExpress.XtraReports.UI.XRLabel xrReportStartTimeValue;
        /// <summary>
        /// Shows the full virtual name of the source (S) measurement point, set in
        /// CreateReportHeader.
        /// </summary>
        private DevExpress.XtraReports.UI.XRLabel SVirtualNameValue;
        private DevExpress.XtraReports.UI.XRLabel xrConfigurationNetworkTopologyValue;
        private DevExpress.XtraReports.UI.XRLabel xrSourceConfigurationDeviceTypeValue;
        private DevExpress.XtraReports.UI.XRLabel xrLabel1;
        private DevExpress.XtraReports.UI.XRLabel xrConfigurationDeviceTypeTitle;
        private DevExpress.XtraReports.UI.XRLabel xrConfigurationNetworkTopologyTitle;
        private DevExpress.XtraReports.UI.XRLabel SVirtualNameTitle;
        private DevExpress.XtraReports.UI.XRLabel xrConfigurationSectionTitle;
        /// <summary>
        /// Line impedance subreport. CreateReportHeader first gives it the input for the first
        /// impedance, then replaces it with a numbered table of all line sections.
        /// </summary>
        private DevExpress.XtraReports.UI.XRSubreport xrLineInformationSubreport;
        private DevExpress.XtraReports.UI.XRPageBreak xrPageBreak1;
        private DevExpress.XtraReports.UI.XRLabel xrErrorMessage;
        private DevExpress.XtraReports.UI.PageHeaderBand PageHeader;
        /// <summary>
        /// Distance chart. ChartUtils.CreateDistanceChart builds its series and axes, and only its
        /// title is set in this class.
        /// </summary>
        private DevExpress.XtraReports.UI.XRChart xrDistanceChart;
        private DevExpress.XtraReports.UI.XRLabel xrDistanceChartTitle;
        /// <summary>
        /// Source-end current chart, filled by ChartUtils.CreateChart with the source phases that
        /// are present.
        /// </summary>
        private DevExpress.XtraReports.UI.XRChart xrSWaveformCurrent;
        /// <summary>
        /// Source-end voltage chart, filled by ChartUtils.CreateChart with the source phases that
        /// are present.
        /// </summary>
        private DevExpress.XtraReports.UI.XRChart xrSChartVoltage;
        private DevExpress.XtraReports.UI.XRLabel xrCurrentWaveformSourceCaption;
        private DevExpress.XtraReports.UI.XRLabel xrVoltageWaveformSourceCaption;
        private DevExpress.XtraReports.UI.XRLabel xrAlgorithmValue;
        private DevExpress.XtraReports.UI.XRLabel xrAlgorithmCaption;
        private DevExpress.XtraReports.UI.XRLabel xrFaultTypeLabel;
        private DevExpress.XtraReports.UI.XRLabel xrFaultTypeValue;
        /// <summary>
        /// Total line length, formatted in kilometres with the localized number of decimal places.
        /// </summary>
        private DevExpress.XtraReports.UI.XRLabel xrLenghtValue;
        private DevExpress.XtraReports.UI.XRLabel xrLengthTitle;
        private DevExpress.XtraReports.UI.XRLabel xrLineImpedanceCaption;
        private DevExpress.XtraReports.UI.XRPictureBox xrPictureBox1;
        /// <summary>
        /// Label above the distance bar that prints the total line length between dashes, for
        /// example "- 80 kM -".
        /// </summary>
        private DevExpress.XtraReports.UI.XRLabel xrDistance;
        /// <summary>
        /// Green bar for the part of the line beyond the fault. Its left edge and width are
        /// recomputed from the fault bar, so the designer values are only a starting layout.
        /// </summary>
        private DevExpress.XtraReports.UI.XRLine xrLineValidDistance;
        /// <summary>
        /// Orange-red bar for the part of the line up to the fault. Its width is scaled by fault
        /// length over line length, and its left edge stays where the designer put it.
        /// </summary>
        private DevExpress.XtraReports.UI.XRLine xrLineFaultDistance;
        /// <summary>
        /// Prints either the estimated distance in kilometres or a could-not-estimate message, and
        /// stays empty when the distance is NaN.
        /// </summary>
        private DevExpress.XtraReports.UI.XRLabel xrFaultDistanceMessage;
        /// <summary>
        /// Page break placed just before the stable fault resistance title and chart.
        /// </summary>
        private DevExpress.XtraReports.UI.XRPageBreak xrAdditionalPageBreak;
        private DevExpress.XtraReports.UI.XRLabel xrLabel2;
        /// <summary>
        /// Resistance chart, which gets one black line series and a fixed Y range in
        /// CreateAdditionalData.
        /// </summary>
        private DevExpress.XtraReports.UI.XRChart xrResistanceChart;
        private DevExpress.XtraReports.UI.XRLabel RVirtualNameTitle;
        private DevExpress.XtraReports.UI.XRLabel RVirtualName;
        /// <summary>
        /// Subreport for the S end source impedances. It gets a source only with the Takagi method
        /// and is hidden with the Unified method.
        /// </summary>
        private DevExpress.XtraReports.UI.XRSubreport SImpedance;
        private DevExpress.XtraReports.UI.XRLabel txtSourceImpedancesTitle;
        private DevExpress.XtraReports.UI.XRPictureBox xrPictureBox2;
        private DevExpress.XtraReports.UI.XRLabel xrCurrentWaveformRCaption;
        private DevExpress.XtraReports.UI.XRPageBreak xrPageBreak3;
        private DevExpress.XtraReports.UI.XRChart xrRChartVoltage;
        private DevExpress.XtraReports.UI.XRLabel xrVoltageWaveformRCaption;
        private DevExpress.XtraReports.UI.XRPageBreak xrPageBreak2;
        private DevExpress.XtraReports.UI.XRChart xrRChartCurrent;
        /// <summary>
        /// Subreport for the R end source impedances, handled the same way as the S end subreport.
        /// </summary>
        private DevExpress.XtraReports.UI.XRSubreport RImpedance;
        private DevExpress.XtraReports.UI.XRLabel RImpedanceTitle;
        private DevExpress.XtraReports.UI.XRLabel xrLabel4;
        private DevExpress.XtraReports.UI.XRLabel xrRDeviceTypeLabel;
        private DevExpress.XtraReports.UI.XRLabel xrRDeviceType;
        private DevExpress.XtraReports.UI.XRLabel xrRTopology;
        private DevExpress.XtraReports.UI.XRLabel xrLabel3;
        private DevExpress.XtraReports.UI.XRLabel xrTriggerSourceTitle;
        /// <summary>
        /// Holds the triggering event name. It is visible only when the task trigger type is Event.
        /// </summary>
        private DevExpress.XtraReports.UI.XRLabel xrTriggerSourceValue;
        /// <summary>
        /// Line name value. It keeps its empty designer text when LineName is null or empty.
        /// </summary>
        private DevExpress.XtraReports.UI.XRLabel xrLineNameValue;
        private DevExpress.XtraReports.UI.XRLabel xrLineNameTitle;
        /// <summary>
        /// Fault table subreport. It gets a source and is made visible only when more than one
        /// fault was detected.
        /// </summary>
        private DevExpress.XtraReports.UI.XRSubreport xrMultipleFaultsSubreport;
        #endregion
        #region private methods 



        /// <summary>
        /// Creates the report additional data.
        /// </summary>
        /// <param name="datacontainer">The datacontainer.</param>
        private void CreateAdditionalData(FaultDataContainer datacontainer)
        {
            // This page break is shown only when the resistance section is built, so that section
            // starts on its own page.
            xrAdditionalPageBreak.Visible = true;
            // The legend text carries the fault type description, so the single series identifies
            // which fault it belongs to.
            var series = new Series("Fault resistance " + datacontainer.FaultType.Description(),ViewType.Line);
            // Point labels are turned off, so only the line itself is drawn.
            series.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
            // The series reads a DataTable with TimeStamp and Value columns, and the data member
            // names set below must match those column names.
            series.DataSource = this.CreateDatasourceForAdditionalChartSeries(datacontainer);
            // A DateTime argument scale matches the TimeStamp column type, so the X axis is laid
            // out in time rather than in categories.
            series.ArgumentScaleType = ScaleType.DateTime;
            series.ArgumentDataMember = "TimeStamp";
            series.ValueScaleType = ScaleType.Numerical;
            series.ValueDataMembers.AddRange(new string[] { "Value" });
            xrResistanceChart.Series.Add(series);
            
            // The cast holds because the series was created with ViewType.Line.
            var seriesView = series.View as LineSeriesView;
            // Markers are hidden so individual samples are not drawn as points along the line.
            seriesView.MarkerVisibility = DevExpress.Utils.DefaultBoolean.False;
            seriesView.Color = Color.Black;


            // The legend is centred below the plot and laid out left to right. It shows only the
            // series text, with no marker, on a beige gradient fill.
            xrResistanceChart.Legend.AlignmentHorizontal = LegendAlignmentHorizontal.Center;
            xrResistanceChart.Legend.AlignmentVertical = LegendAlignmentVertical.BottomOutside;
            xrResistanceChart.Legend.Margins.All = 8;
            xrResistanceChart.Legend.Direction = LegendDirection.LeftToRight;
            xrResistanceChart.Legend.EquallySpacedItems = true;
            xrResistanceChart.Legend.HorizontalIndent = 8;
            xrResistanceChart.Legend.VerticalIndent = 8;
            xrResistanceChart.Legend.TextVisible = true;
            xrResistanceChart.Legend.TextOffset = 8;
            xrResistanceChart.Legend.MarkerVisible = false;
            xrResistanceChart.Legend.Padding.All = 4;
            xrResistanceChart.Legend.BackColor = Color.Beige;
            xrResistanceChart.Legend.FillStyle.FillMode = FillMode.Gradient; 

            // The XY diagram gives access to both axes. The Y labels get an ohm suffix, so a value
            // of 9.5 is labelled 9.5Ω.
            var diag = xrResistanceChart.Diagram as XYDiagram;
            diag.AxisY.Label.TextPattern = "{V}Ω";


            // The resistance limit is used only to centre the Y axis, and the plotted values do
            // not depend on it.
            double expectedmean = datacontainer.GetResistanceLimit();
            
            // SetMinMaxValues needs the lower bound first. For a positive limit 0.8x is smaller,
            // so a limit of 10 Ω gives an axis of 8..12. For a negative limit the factors swap, so
            // -10 gives -12..-8.
            if (expectedmean > 0)
            {
                // WholeRange and VisualRange get the same bounds, so the chart opens showing the
                // whole ±20% band around the limit.
                diag.AxisY.WholeRange.SetMinMaxValues(expectedmean * 0.8, expectedmean * 1.2);
                diag.AxisY.VisualRange.SetMinMaxValues(expectedmean * 0.8, expectedmean * 1.2);
            }
            else
            {
                // A limit of exactly 0 also takes this branch, which gives both bounds as 0.
                diag.AxisY.WholeRange.SetMinMaxValues(expectedmean * 1.2, expectedmean * 0.8);
                diag.AxisY.VisualRange.SetMinMaxValues(expectedmean * 1.2, expectedmean * 0.8);
            }




            // An empty table makes Rows[0] throw. That happens when ResistanceVector is null. The
            // catch then scales the time axis from the fault window with margins instead of from
            // the data.
            try
            {
                // DataSource holds the table built by CreateDatasourceForAdditionalChartSeries, so
                // this cast gives back that table.
                var datatable = series.DataSource as DataTable;
                if (datatable != null)
                {
                    // Rows are taken in the order ResistanceVector yields them, so the first and
                    // last rows are the time bounds only if that vector is in time order.
                    var minDate = (DateTime)datatable.Rows[0]["TimeStamp"];
                    var maxDate = (DateTime)datatable.Rows[datatable.Rows.Count - 1]["TimeStamp"];
                    // ChartUtils derives the measure unit, grid alignment, grid spacing and label
                    // pattern from the same two timestamps, which keeps the four settings
                    // consistent with each other.
                    diag.AxisX.DateTimeScaleOptions.MeasureUnit = ChartUtils.SetMeasurmentUnits(minDate, maxDate);
                    diag.AxisX.DateTimeScaleOptions.GridAlignment = ChartUtils.SetAlinghment(minDate, maxDate);
                    diag.AxisX.DateTimeScaleOptions.GridSpacing = ChartUtils.SetInterval(minDate, maxDate);
                    diag.AxisX.Label.TextPattern = ChartUtils.SetDateTimeFormat(minDate, maxDate);

                }
            }

            catch
            {

                // The fallback window runs from FaultStartTimeWithMargins to FaultEndTime. These
                // times are not shifted by ClientOffset, unlike the data rows.
                diag.AxisX.DateTimeScaleOptions.MeasureUnit = ChartUtils.SetMeasurmentUnits(datacontainer.FaultStartTimeWithMargins.DateTime, datacontainer.FaultEndTime.DateTime);
                // The same four ChartUtils calls as the data path, fed from the fault window so
                // the axis still gets a sensible time scale with no rows.
                diag.AxisX.DateTimeScaleOptions.GridAlignment = ChartUtils.SetAlinghment(datacontainer.FaultStartTimeWithMargins.DateTime, datacontainer.FaultEndTime.DateTime);
                diag.AxisX.DateTimeScaleOptions.GridSpacing = ChartUtils.SetInterval(datacontainer.FaultStartTimeWithMargins.DateTime, datacontainer.FaultEndTime.DateTime);
                diag.AxisX.Label.TextPattern = ChartUtils.SetDateTimeFormat(datacontainer.FaultStartTimeWithMargins.DateTime, datacontainer.FaultEndTime.DateTime);
            }
        
        }


        /// <summary>
        /// Creates the datasource for the fault resistance chart series.
        /// </summary>
        /// <param name="datacontainer">The datacontainer.</param>
        /// <returns></returns>
        private DataTable CreateDatasourceForAdditionalChartSeries(FaultDataContainer datacontainer)
        {
            // The two-column schema is created before the null check, so even the empty result has
            // the columns the series binds to.
            var data = new DataTable();
            data.Columns.Add("TimeStamp", typeof(DateTime));
            data.Columns.Add("Value", typeof(double));
            var expectedmean = datacontainer.GetResistanceLimit();
            // A null vector gives a table with columns and no rows. CreateAdditionalData relies on
            // this to reach its fallback axis scaling.
            if (datacontainer.ResistanceVector == null)
            {
                return data;
            }
            // Each item pairs a resistance value (Item1) with its timestamp (Item2).
            foreach (Tuple<double, PQZDateTime> item in datacontainer.ResistanceVector)
            {
                var row = data.NewRow();
                
                row["Value"] =  item.Item1;
                // Each timestamp is shifted by the client offset, so the chart shows client-side
                // time rather than the stored time.
                row["TimeStamp"] = item.Item2.DateTime.Add(datacontainer.ClientOffset.TimeSpanDateTimeFormat);

                
                // Rows are appended in vector order and are never sorted here.
                data.Rows.Add(row);
            }
            // The table goes directly into the series DataSource in CreateAdditionalData.
            return data;
        }


        /// <summary>
        /// Creates the waveform and series for the current chart from several samples of the results.
        /// </summary>
        /// <param name="datacontainer">The datacontainer.</param>
        private void CreateWaveformCurrentChart(FaultDataContainer datacontainer)
        {


        

            //source
            xrCurrentWaveformSourceCaption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_WaveformCurrent_Source", "Waveform current  (Source)");
            

            // Only phases present on the source end are plotted. Null phases are left out, so the
            // chart may have fewer than three series.
            var measurementsList = new List<MeasurementParameterAndValues>();
            // Each phase (IA, IB, IC) is checked on its own, so a missing phase drops only that
            // series and not the whole chart.
            if (datacontainer.SourceData.FullWaveformIA !=null)
            {
                measurementsList.Add(datacontainer.SourceData.FullWaveformIA);
            }
            if (datacontainer.SourceData.FullWaveformIB != null)
            {
                measurementsList.Add(datacontainer.SourceData.FullWaveformIB);
            }
            if (datacontainer.SourceData.FullWaveformIC != null)
            {
                measurementsList.Add(datacontainer.SourceData.FullWaveformIC);
            }


            // The current charts for both ends pass "A" to ChartUtils.CreateChart, and the voltage
            // charts pass "V". The same value is reused for the source end and the R end.
            var side = "A"; 

            // The source chart is plotted against the source end's own FullTimeVector.
            ChartUtils.CreateChart(datacontainer, datacontainer.SourceData.FullTimeVector, measurementsList, xrSWaveformCurrent, side);


            //R
            xrCurrentWaveformRCaption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_WaveformCurrent_R", "Waveform current  (R)");
            // The list is rebuilt for the R end so source phases are not plotted again on the R
            // chart.
            measurementsList = new List<MeasurementParameterAndValues>();
            if (datacontainer.RData.FullWaveformIA != null)
            {
                measurementsList.Add(datacontainer.RData.FullWaveformIA);
            }
            if (datacontainer.RData.FullWaveformIB != null)
            {
                measurementsList.Add(datacontainer.RData.FullWaveformIB);
            }
            if (datacontainer.RData.FullWaveformIC != null)
            {
                measurementsList.Add(datacontainer.RData.FullWaveformIC);
            }
                      

            // The R chart uses the R end's FullTimeVector, so each end keeps its own time base.
            ChartUtils.CreateChart(datacontainer, datacontainer.RData.FullTimeVector, measurementsList, xrRChartCurrent, side);

        }

        /// <summary>
        /// Creates the distance chart.
        /// </summary>
        /// <param name="datacontainer">The datacontainer.</param>
        private void CreateDistanceChart(FaultDataContainer datacontainer)
        {
            //Distance Chart
            xrDistanceChartTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_DistanceChartTitle", "Distance chart");

            // Only the title is set here, and ChartUtils fills the chart control in place.
            XRChart chart = this.xrDistanceChart;
            ChartUtils.CreateDistanceChart(datacontainer, chart);
        }

        /// <summary>
        /// Creates the datasource for distance chart series.
        /// </summary>
        /// <param name="datacontainer">The datacontainer.</param>
        /// <returns></returns>
        private DataTable CreateDatasourceForDistanceChartSeries(FaultDataContainer datacontainer)
        {
            var data = new DataTable();
            data.Columns.Add("TimeStamp", typeof(DateTime));
            // Same TimeStamp and Value layout as the resistance table.
            data.Columns.Add("Value", typeof(double));

            // First() throws when DistanceVectors is empty. Only the first vector is charted and
            // any others are ignored.
            var firstDistanceVector = datacontainer.DistanceVectors.First();
            // Rows follow the order of the first distance vector.
            foreach (var item in firstDistanceVector)
            {
                var row = data.NewRow();
                // Distance values are fractions of the line and are scaled to percent here. For
                // example, 0.37 is stored as 37.
                row["Value"] = item.Item1*100;
                // Timestamps are shifted by the client offset, the same as the resistance rows.
                row["TimeStamp"] = item.Item2.DateTime.Add(datacontainer.ClientOffset.TimeSpanDateTimeFormat);
                data.Rows.Add(row);
            }
            return data;
        }

        /// <summary>
        /// Creates the waveform and series for the chart from several samples of the results.
        /// </summary>
        /// <param name="datacontainer">The datacontainer.</param>
        private void CreateWaveformVoltageChart(FaultDataContainer datacontainer)
        {
            //S
            xrVoltageWaveformSourceCaption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_WaveformVoltage_Source", "Waveform voltage  (Source)");
            // Follows the same pattern as the current chart: the source VA, VB and VC waveforms,
            // with null phases skipped.
            var measurementsList = new List<MeasurementParameterAndValues>();
            if (datacontainer.SourceData.FullWaveformVA != null)
            {
                measurementsList.Add(datacontainer.SourceData.FullWaveformVA);
            }
            if (datacontainer.SourceData.FullWaveformVB != null)
            {
                measurementsList.Add(datacontainer.SourceData.FullWaveformVB);
            }
            if (datacontainer.SourceData.FullWaveformVC != null)
            {
                measurementsList.Add(datacontainer.SourceData.FullWaveformVC);
            }

            XRChart chart = this.xrSChartVoltage;

            // "V" is passed for both the source and R voltage charts.
            var side = "V"; 
            ChartUtils.CreateChart(datacontainer, datacontainer.SourceData.FullTimeVector, measurementsList, chart,side);



            //R
            xrVoltageWaveformRCaption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_WaveformVoltage_R", "Waveform voltage  (R)");
            // A fresh list keeps the source phases off the R voltage chart.
            measurementsList = new List<MeasurementParameterAndValues>();
            if (datacontainer.RData.FullWaveformVA != null)
            {
                measurementsList.Add(datacontainer.RData.FullWaveformVA);
            }
            if (datacontainer.RData.FullWaveformVB != null)
            {
                measurementsList.Add(datacontainer.RData.FullWaveformVB);
            }
            if (datacontainer.RData.FullWaveformVC != null)
            {
                measurementsList.Add(datacontainer.RData.FullWaveformVC);
            }
            chart = this.xrRChartVoltage;

            // The R voltage chart is plotted against the R end's own FullTimeVector.
            ChartUtils.CreateChart(datacontainer, datacontainer.RData.FullTimeVector, measurementsList, chart, side);
        }

        /// <summary>
        /// Gets the images file path.
        /// </summary>
        /// <returns>the path</returns>
        private string GetImagesFilePath()
        {
            // The images folder is resolved next to the assembly holding FaultLocationOneEnd.
            // CodeBase is a URI, so LocalPath turns it into a file system path before the
            // directory is taken.
            var fileName = Assembly.GetAssembly(typeof(FaultLocationOneEnd)).CodeBase;
            // The CodeBase URI is turned into a local file path so that Path.GetDirectoryName can
            // work on it.
            var p = new Uri(fileName).LocalPath;
            var d = Path.GetDirectoryName(p);
            var action = Path.Combine(d, IMAGES_FOLDER_NAME);
            // Returns only the folder path. Whether any file exists inside it is not checked here.
            return action;
        }

        /// <summary>
        /// Creates the header of the report.
        /// </summary>
        /// <param name="datacontainer">The datacontainer.</param>
        private void CreateReportHeader(FaultDataContainer datacontainer)
        {
            // Any exception in the header stops the remaining header fields at that point, and the
            // report continues with whatever was already set. The steps are ordered so that texts
            // and values come before the subreports and the distance bar.
            try
            {
                string filePath;
                // A failure while locating the logo is swallowed. The report is still built, just
                // without the header image.
                try
                {
                    // The logo is referenced by path through ImageUrl and is not loaded here. Any
                    // exception in these three lines only skips the logo.
                    var directoryPath = this.GetImagesFilePath();
                    filePath = Path.Combine(directoryPath, "FaultLocationLogo.png");
                    xrLogPictureBox.ImageUrl = filePath;
                }
                catch (Exception)
                {

                }



                //one End
                SVirtualNameTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_VirtualNameTitle", "Component Virtual Name:");
                xrConfigurationNetworkTopologyTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_TopologyTitle", "Network Topology:");
                xrConfigurationDeviceTypeTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_DeviceTypeTitle", "Device Type:");

                //second end
                xrRDeviceTypeLabel.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_DeviceTypeTitle", "Device Type:");


                //this one is common
                xrReportStartTimeTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_StartTimeTitle", "Start time:");
                xrReportEndTimeTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_EndTimeTitle", "End time:");
                // The GMT caption pairs with xrGMTValue, which is filled from the client offset
                // further down.
                xrLGMTTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_GMT", "GMT:");

                xrAlgorithmCaption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_Method", "Method:");
                xrFaultTypeLabel.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_FaultType", "Fault type:");
                xrReportVersionLAbleTittle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_ReportVersion", "Report Version:");
                xrLengthTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_TotalLineLength", "Total Line Length:");



                // The R end device type is read directly from the R measurement point.
                xrRDeviceType.Text = datacontainer.RMeasurementPoint.DeviceType;
                xrFaultTypeValue.Text = datacontainer.FaultType.Description();
                // The report version is printed as a fixed string and is not read from the
                // assembly.
                xrReportVersionValue.Text = "1.0.0.21";

                xrLineImpedanceCaption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_LineImpedanceCaption", "Line impedances:");

                //Source side
                SVirtualNameValue.Text = datacontainer.SourceMeasurementPoint.GetFullVirtualName();
                //R side
                RVirtualName.Text = datacontainer.RMeasurementPoint.GetFullVirtualName();
           
                // A null or empty LineName skips the assignment, so the value label keeps its
                // empty designer text.
                if (!string.IsNullOrEmpty(datacontainer.LineName))

                {
                    xrLineNameValue.Text = datacontainer.LineName;
                }

                // Trigger source is shown only for event-triggered tasks, and then it shows the
                // triggering event's name.
                if (datacontainer.TriggerType ==TaskTriggerType.Event)
                {
                    // Title and value are toggled together, so the trigger row is shown or hidden
                    // as a pair.
                    xrTriggerSourceTitle.Visible = true;
                    xrTriggerSourceValue.Visible = true;
                    // The event name is assigned through Value, not Text.
                    xrTriggerSourceValue.Value = datacontainer.TriggeredEventName;
                }
                else
                {
                    xrTriggerSourceTitle.Visible = false;
                    xrTriggerSourceValue.Visible = false;
                }


                // Topology is shown for each end: the S end in the first configuration block and
                // the R end in the second.
                xrConfigurationNetworkTopologyValue.Text = datacontainer.SourceMeasurementPoint.Topology.Description();
                xrRTopology.Text = datacontainer.RMeasurementPoint.Topology.Description();
                xrSourceConfigurationDeviceTypeValue.Text = datacontainer.SourceMeasurementPoint.DeviceType;

                // The localized decimal places are used only for the line length value.
                ushort decimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;


                var timeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat( DateTimeFormatOptionEnum.ItaylianDateTime, true);


                // ReportStartTime is converted from UTC with the localized offset before it is
                // formatted.
                var startLocalTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(datacontainer.ReportStartTime); 

                var strTimeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat( DateTimeFormatOptionEnum.ItaylianDateTime, true);  

                // Start and end times are formatted with the same strTimeFormat, so both print the
                // same way.
                xrReportStartTimeValue.Text = startLocalTime.ToString(strTimeFormat);


                // The line length is formatted with the kilometre unit description and the
                // localized culture.
                xrLenghtValue.Text = NumericFormatUtils.Format(datacontainer.GetLineLength(),EnumHelper.Description(UnitsEnum.STD_KILOMETER), LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces, null, false);


                // The end time goes through the same UTC conversion as the start time.
                var endLocalTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(datacontainer.ReportEndTime);

                xrReportEndTimeValue.Text = endLocalTime.ToString(strTimeFormat);
                // The offset is printed as hours and two-digit minutes. For example, 2 h 0 min is
                // printed as "2:00".
                xrGMTValue.Text = string.Format("{0}:{1}", datacontainer.ClientOffset.TimeSpanDateTimeFormat.Hours, datacontainer.ClientOffset.TimeSpanDateTimeFormat.Minutes.ToString("D2"));
                // The algorithm description printed here is the same AlgorithType that chooses the
                // impedance branch below.
                xrAlgorithmValue.Text = datacontainer.AlgorithType.Description();

                // This overwrites the title set earlier for SVirtualNameTitle. The later,
                // two-ended wording is the one that is printed.
                SVirtualNameTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_MainComponentVirtualName", "Main Component (S) Virtual Name:");
                RVirtualNameTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_SecondComponentVirtualName", "Second Component (R) Virtual Name:");
                txtSourceImpedancesTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_S_SourceImpedances","Main component source impedances (S):");
                RImpedanceTitle.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_R_SourceImpedances","Second component source impedances (R):");

                // These chart captions use the same keys and defaults that the chart methods set
                // again later, so the final text is the same.
                xrVoltageWaveformSourceCaption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_WaveformVoltage_Source", "Waveform voltage  (Source)");
                xrVoltageWaveformRCaption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_WaveformVoltage_R", "Waveform voltage  (R)");


                xrCurrentWaveformSourceCaption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_WaveformCurrent_Source", "Waveform current  (Source)");
                xrCurrentWaveformRCaption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_WaveformCurrent_R", "Waveform current  (R)");



                // First() throws on an empty LineImpedances list, which ends the header through
                // the outer catch. This source is replaced further down by the multi-section
                // subreport.
                xrLineInformationSubreport.ReportSource = CreateInput(datacontainer.LineImpedances.First());

               //Common for unified impedance
               switch (datacontainer.AlgorithType)
                {
                    // The unified method does not print per-end source impedances, so both
                    // subreports and their titles are hidden.
                    case AlgorithmType.Unified:
                        SImpedance.Visible = false;
                        RImpedance.Visible = false;
                        RImpedanceTitle.Visible = false;
                        txtSourceImpedancesTitle.Visible = false;
                        break;
                    case AlgorithmType.Takagi:
                        // With Takagi, each end gets its own impedance subreport built by
                        // CreateInput. Any other algorithm value leaves both subreports visible
                        // with no source.
                        SImpedance.ReportSource = CreateInput(datacontainer.SImpedance);
                        RImpedance.ReportSource = CreateInput(datacontainer.RImpedance);
                        break;
                 }

                
                // The line length is used in the distance label and as the divisor for the bar
                // split.
                double lineLength = datacontainer.GetLineLength(); 

                
                //calculate fault distance sections
                
                xrDistance.Text = string.Format("- {0} kM -", lineLength);


                // GetDistance gives a fraction of the line. Its NaN check decides whether the bars
                // and message below are updated.
                double distance = datacontainer.GetDistance();

                // A NaN distance leaves the bars at their designer widths and the message label
                // empty.
                if (!double.IsNaN(distance))

                {

                    // Distance is a fraction of the line length, so it is capped at 1, meaning the
                    // far end.
                    if (distance > 1)
                    {
                        distance = 1;
                    }


                    // The bar split and the message use GetFaultLength, which is in kilometres,
                    // compared against the line length.
                    double faultLength = datacontainer.GetFaultLength(); 
                    // The fault bar and the valid bar share their combined designer width in
                    // proportion to fault length over line length. For example, with 200 + 200 =
                    // 400 on a 100 km line and a fault at 25 km, the fault bar is 100 wide and the
                    // valid bar is 300.
                    float widthTotal = xrLineFaultDistance.WidthF + xrLineValidDistance.WidthF;
                    float faultLineWidth = widthTotal * (float)(faultLength / lineLength);
                    // The valid bar takes the remainder, so the two widths always add up to the
                    // designer total.
                    float valideLineWidth = widthTotal - faultLineWidth; 
                   

                    // The fault bar keeps its designer left edge, and only its width changes.
                    xrLineFaultDistance.WidthF = faultLineWidth;
                    // The valid bar is moved to start where the fault bar ends, so the two bars
                    // stay end to end.
                    xrLineValidDistance.LeftF = xrLineFaultDistance.LeftF + faultLineWidth;
                    xrLineValidDistance.WidthF = valideLineWidth;

                    // A fault length outside 0..line length is reported as not estimated instead
                    // of being printed.
                    if (faultLength > lineLength || faultLength<0)
                    {
                        // A fault length outside the line range prints this message in place of a
                        // distance.
                        xrFaultDistanceMessage.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_EstimatedDistanceError", "Could not estimate the fault location");
                    }
                    else
                    {
                        // The caption comes first and the distance follows, rounded to two
                        // decimals. For example, 12.3456 is printed as "Estimated distance 12.35
                        // kM".
                        xrFaultDistanceMessage.Text = string.Format("{1} {0} kM" , Math.Round(faultLength,2), TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_EstimatedDistance", "Estimated distance"));
                    }
                }

              

                // If the constructor filtered DetectedFaults, this reads the filtered list.
                var detectedEvents = datacontainer.DetectedFaults;

                // With more than one detected fault, the single fault type is hidden and a table
                // of all faults is shown instead.
                if (detectedEvents != null && detectedEvents.Count > 1)
                {

                    // The fault type caption and value are hidden together, because the fault
                    // table lists a type for each fault.
                    xrFaultTypeLabel.Visible = false;
                    xrFaultTypeValue.Visible = false;
                    // Each fault's fractional distance is turned into kilometres with Line_Length
                    // inside CreateFaultList.
                    var ms = new MultipleFaults(CreateFaultList(detectedEvents, datacontainer.Line_Length));
                    xrMultipleFaultsSubreport.Visible = true;
                    xrMultipleFaultsSubreport.ReportSource = ms;
                }

                // Sections are numbered by their position in LineImpedances, so the list order
                // sets the printed section numbers.
                var list = this.CreateSectionsInputList(datacontainer.LineImpedances);
                // MultiSectionInput wraps the numbered sections and replaces the first-impedance
                // source set earlier on the same subreport.
                var multipleInput = new MultiSectionInput(list);
                xrLineInformationSubreport.Visible = true;
                xrLineInformationSubreport.ReportSource = multipleInput;

            }
            catch (Exception)
            {

                // Returning from the catch ends only the header. The constructor still goes on to
                // the chart steps.
                return;
            }
        }

        /// <summary>
        /// Creates the fault list.
        /// </summary>
        /// <param name="detectedEvents">The detected events.</param>
        /// <param name="length">The length.</param>
        /// <returns></returns>
        private FaultsList CreateFaultList(List<FaultEvent> detectedEvents, double length )
        {
            // Builds one row for each detected fault, holding its type, its distance in kilometres
            // and its localized start time.
            var items = new FaultsList();

            // All start times use the ItaylianDateTime format, the same format as the header
            // times.
            var timeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat( DateTimeFormatOptionEnum.ItaylianDateTime, true);
            foreach (var item in detectedEvents)
            {
                // Each fault distance is a fraction of the line, multiplied by the line length to
                // give kilometres. For example, 0.25 × 80 gives 20.
                var faultDataObject = new FaultDataObject(item.FaultType.Description(), Math.Round(item.GetDistance() * length, 2), LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(item.StartTime).ToString(timeFormat));
                // Faults are listed in the order of detectedEvents.
                items.Add(faultDataObject);
            }
            // The list feeds the MultipleFaults subreport in CreateReportHeader.
            return items;
        }

        /// <summary>
        /// Creates the sections input list.
        /// </summary>
        /// <param name="lineImpedances">The line impedances.</param>
        /// <returns></returns>
        private SectionsInputList CreateSectionsInputList(List<Impedance> lineImpedances)
        {
            // Turns each line impedance into a numbered section row for MultiSectionInput.
            var items = new SectionsInputList();

            // Section numbering starts at 1, not 0.
            var counter = 1;
            foreach (var item in lineImpedances)
            {
                // Each row carries the running number plus X0, R0, X1, R1 and the section length
                // of one impedance. For example, three impedances become sections 1, 2 and 3.
                var data = new SectionInputDataObject(counter, item.X0, item.R0, item.X1, item.R1, item.SectionLength);
                items.Add(data);
                counter++;
            }


            // An empty impedance list gives an empty section list.
            return items;
        }

        /// <summary>
        /// Creates the input subreport for the specified fault location impedance.
        /// </summary>
        /// <param name="impedance">The fault location impedance.</param>
        /// <returns></returns>
        private XtraReport CreateInput(Impedance impedance)
        {
            // Starts as null and is returned unchanged when no case matches.
            XtraReport info = null;
            // Input modes other than the three listed return null, which leaves the subreport
            // without a source.
            switch (impedance.InputMethod)
            {
                // K_Z mode passes the Z1 amplitude and angle followed by the K amplitude and
                // angle.
                case FaultLocationInputMode.K_Z_Mode:
                    info = new K_ZInput(impedance.Z1_Amplitude, impedance.Z1_Angle, impedance.K_Amplitude, impedance.K_Angle);
                    break;
                // Z1_Z0 mode passes an amplitude and an angle for each of Z1 and Z0.
                case FaultLocationInputMode.Z1_Z0:
                    info = new Z1_Z0_InputSubreport(impedance.Z1_Amplitude, impedance.Z1_Angle, impedance.Z0_Amplitude, impedance.Z0_Angle);
                    break;
                // R1_X1_R0_X0 mode passes the real components in the order R1, X1, R0, X0.
                case FaultLocationInputMode.R1_X1_R0_X0:
                    info = new Standard_input(impedance.R1, impedance.X1, impedance.R0, impedance.X0);
                    break;
            }
            // The result becomes a subreport's ReportSource directly, so a null result leaves that
            // subreport empty.
            return info;
        }
        #endregion

        /// <summary>
        /// Builds the whole report from one container. The container's DetectedFaults may be
        /// replaced by a filtered list along the way.
        /// </summary>
        public FaultLocationTwoOneEnd(FaultDataContainer datacontainer )
        {
            // Every fill step writes into designer controls, so they must exist before any of
            // those steps run.
            this.InitializeComponent();
            try
            {

                //filter detected fault if multiple
                try
                {
                    // Filtering applies only when there are several faults. Faults whose distance
                    // is not above zero are dropped, but the original list is kept if that would
                    // leave none.
                    var list = datacontainer.DetectedFaults;
                    // Worked case: faults at distances 0, 0.3 and 0.6 become the last two. If all
                    // three were at 0, the original three are kept.
                    if (list != null && list.Count > 1)
                    {


                        //filter not estimated faults
                        var estimatedFaults = list.Where(x => x.GetDistance() > 0).ToList();
                        if (estimatedFaults.Count > 0)
                        {
                            // The filtered list is written back to the container passed in, so the
                            // caller also sees the change.
                            datacontainer.DetectedFaults = estimatedFaults;
                        }

                    }
                }
                catch
                {
                    //suppress
                }

                // The header runs first because it sets captions and subreports that the chart
                // steps do not depend on. An exception in any step skips the later steps, but the
                // report object is still created.
                this.CreateReportHeader(datacontainer);
                // Voltage charts are built before current charts, and neither depends on the
                // other's output.
                this.CreateWaveformVoltageChart(datacontainer);
                this.CreateWaveformCurrentChart(datacontainer);
                // The distance chart is filled by ChartUtils after its title is set.
                this.CreateDistanceChart(datacontainer);
                // The resistance section is built last and always. With no resistance data it
                // still shows its page break, title and an empty chart.
                this.CreateAdditionalData(datacontainer);
                
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components may be null when the designer created no container, so it is disposed
            // only if present.
            if (disposing && (components != null))
            {
                // Releases the designer component container.
                components.Dispose();
            }
            // The base report disposes its own bands and controls.
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Creates, sizes and positions every control. The Detail band is 3153.375 units tall and
        /// holds everything except the logo, which sits in the page header. BeginInit and EndInit
        /// bracket the six charts and the report itself, so their settings are applied together.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FaultLocationTwoOneEnd));
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.xrTriggerSourceTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.xrTriggerSourceValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLineNameValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLineNameTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLabel4 = new DevExpress.XtraReports.UI.XRLabel();
            this.xrRDeviceTypeLabel = new DevExpress.XtraReports.UI.XRLabel();
            this.xrRDeviceType = new DevExpress.XtraReports.UI.XRLabel();
            this.xrRTopology = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLabel3 = new DevExpress.XtraReports.UI.XRLabel();
            this.RImpedanceTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.RImpedance = new DevExpress.XtraReports.UI.XRSubreport();
            this.xrRChartCurrent = new DevExpress.XtraReports.UI.XRChart();
            this.xrCurrentWaveformRCaption = new DevExpress.XtraReports.UI.XRLabel();
            this.xrPageBreak3 = new DevExpress.XtraReports.UI.XRPageBreak();
            this.xrRChartVoltage = new DevExpress.XtraReports.UI.XRChart();
            this.xrVoltageWaveformRCaption = new DevExpress.XtraReports.UI.XRLabel();
            this.xrPageBreak2 = new DevExpress.XtraReports.UI.XRPageBreak();
            this.xrPictureBox2 = new DevExpress.XtraReports.UI.XRPictureBox();
            this.SImpedance = new DevExpress.XtraReports.UI.XRSubreport();
            this.txtSourceImpedancesTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.RVirtualNameTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.RVirtualName = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLabel2 = new DevExpress.XtraReports.UI.XRLabel();
            this.xrResistanceChart = new DevExpress.XtraReports.UI.XRChart();
            this.xrAdditionalPageBreak = new DevExpress.XtraReports.UI.XRPageBreak();
            this.xrFaultDistanceMessage = new DevExpress.XtraReports.UI.XRLabel();
            this.xrDistance = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLineValidDistance = new DevExpress.XtraReports.UI.XRLine();
            this.xrLineFaultDistance = new DevExpress.XtraReports.UI.XRLine();
            this.xrPictureBox1 = new DevExpress.XtraReports.UI.XRPictureBox();
            this.xrLineImpedanceCaption = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLenghtValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLengthTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.xrFaultTypeLabel = new DevExpress.XtraReports.UI.XRLabel();
            this.xrFaultTypeValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrAlgorithmValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrAlgorithmCaption = new DevExpress.XtraReports.UI.XRLabel();
            this.xrDistanceChart = new DevExpress.XtraReports.UI.XRChart();
            this.xrDistanceChartTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.xrSWaveformCurrent = new DevExpress.XtraReports.UI.XRChart();
            this.xrSChartVoltage = new DevExpress.XtraReports.UI.XRChart();
            this.xrCurrentWaveformSourceCaption = new DevExpress.XtraReports.UI.XRLabel();
            this.xrVoltageWaveformSourceCaption = new DevExpress.XtraReports.UI.XRLabel();
            this.xrPageBreak1 = new DevExpress.XtraReports.UI.XRPageBreak();
            this.xrErrorMessage = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLineInformationSubreport = new DevExpress.XtraReports.UI.XRSubreport();
            this.xrLabel10 = new DevExpress.XtraReports.UI.XRLabel();
            this.xrReportStartTimeTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.xrReportEndTimeTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLGMTTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.xrReportVersionLAbleTittle = new DevExpress.XtraReports.UI.XRLabel();
            this.xrReportVersionValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrGMTValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrReportEndTimeValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrReportStartTimeValue = new DevExpress.XtraReports.UI.XRLabel();
            this.SVirtualNameValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrConfigurationNetworkTopologyValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrSourceConfigurationDeviceTypeValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLabel1 = new DevExpress.XtraReports.UI.XRLabel();
            this.xrConfigurationDeviceTypeTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.xrConfigurationNetworkTopologyTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.SVirtualNameTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.xrConfigurationSectionTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            this.xrLogPictureBox = new DevExpress.XtraReports.UI.XRPictureBox();
            this.PageHeader = new DevExpress.XtraReports.UI.PageHeaderBand();
            this.xrMultipleFaultsSubreport = new DevExpress.XtraReports.UI.XRSubreport();
            ((System.ComponentModel.ISupportInitialize)(this.xrRChartCurrent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xrRChartVoltage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xrResistanceChart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xrDistanceChart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xrSWaveformCurrent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xrSChartVoltage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // Detail
            // 
            this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.xrMultipleFaultsSubreport,
            this.xrTriggerSourceTitle,
            this.xrTriggerSourceValue,
            this.xrLineNameValue,
            this.xrLineNameTitle,
            this.xrLabel4,
            this.xrRDeviceTypeLabel,
            this.xrRDeviceType,
            this.xrRTopology,
            this.xrLabel3,
            this.RImpedanceTitle,
            this.RImpedance,
            this.xrRChartCurrent,
            this.xrCurrentWaveformRCaption,
            this.xrPageBreak3,
            this.xrRChartVoltage,
            this.xrVoltageWaveformRCaption,
            this.xrPageBreak2,
            this.xrPictureBox2,
            this.SImpedance,
            this.txtSourceImpedancesTitle,
            this.RVirtualNameTitle,
            this.RVirtualName,
            this.xrLabel2,
            this.xrResistanceChart,
            this.xrAdditionalPageBreak,
            this.xrFaultDistanceMessage,
            this.xrDistance,
            this.xrLineValidDistance,
            this.xrLineFaultDistance,
            this.xrPictureBox1,
            this.xrLineImpedanceCaption,
            this.xrLenghtValue,
            this.xrLengthTitle,
            this.xrFaultTypeLabel,
            this.xrFaultTypeValue,
            this.xrAlgorithmValue,
            this.xrAlgorithmCaption,
            this.xrDistanceChart,
            this.xrDistanceChartTitle,
            this.xrSWaveformCurrent,
            this.xrSChartVoltage,
            this.xrCurrentWaveformSourceCaption,
            this.xrVoltageWaveformSourceCaption,
            this.xrPageBreak1,
            this.xrErrorMessage,
            this.xrLineInformationSubreport,
            this.xrLabel10,
            this.xrReportStartTimeTitle,
            this.xrReportEndTimeTitle,
            this.xrLGMTTitle,
            this.xrReportVersionLAbleTittle,
            this.xrReportVersionValue,
            this.xrGMTValue,
            this.xrReportEndTimeValue,
            this.xrReportStartTimeValue,
            this.SVirtualNameValue,
            this.xrConfigurationNetworkTopologyValue,
            this.xrSourceConfigurationDeviceTypeValue,
            this.xrLabel1,
            this.xrConfigurationDeviceTypeTitle,
            this.xrConfigurationNetworkTopologyTitle,
            this.SVirtualNameTitle,
            this.xrConfigurationSectionTitle});
            this.Detail.HeightF = 3153.375F;
            this.Detail.Name = "Detail";
            this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.Detail.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // xrTriggerSourceTitle
            // 
            this.xrTriggerSourceTitle.BorderColor = System.Drawing.Color.Transparent;
            this.xrTriggerSourceTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrTriggerSourceTitle.LocationFloat = new DevExpress.Utils.PointFloat(1F, 280F);
            this.xrTriggerSourceTitle.Name = "xrTriggerSourceTitle";
            this.xrTriggerSourceTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrTriggerSourceTitle.SizeF = new System.Drawing.SizeF(151.0417F, 23F);
            this.xrTriggerSourceTitle.StylePriority.UseBorderColor = false;
            this.xrTriggerSourceTitle.StylePriority.UseFont = false;
            this.xrTriggerSourceTitle.StylePriority.UseTextAlignment = false;
            this.xrTriggerSourceTitle.Text = "Trigger Source:";
            this.xrTriggerSourceTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrTriggerSourceValue
            // 
            this.xrTriggerSourceValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrTriggerSourceValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrTriggerSourceValue.LocationFloat = new DevExpress.Utils.PointFloat(152.0417F, 280F);
            this.xrTriggerSourceValue.Name = "xrTriggerSourceValue";
            this.xrTriggerSourceValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrTriggerSourceValue.SizeF = new System.Drawing.SizeF(198.9583F, 23F);
            this.xrTriggerSourceValue.StylePriority.UseBorderColor = false;
            this.xrTriggerSourceValue.StylePriority.UseFont = false;
            this.xrTriggerSourceValue.StylePriority.UseTextAlignment = false;
            this.xrTriggerSourceValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrLineNameValue
            // 
            this.xrLineNameValue.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrLineNameValue.LocationFloat = new DevExpress.Utils.PointFloat(549.5833F, 328.625F);
            this.xrLineNameValue.Name = "xrLineNameValue";
            this.xrLineNameValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrLineNameValue.SizeF = new System.Drawing.SizeF(148.9583F, 23F);
            this.xrLineNameValue.StylePriority.UseFont = false;
            // 
            // xrLineNameTitle
            // 
            this.xrLineNameTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrLineNameTitle.LocationFloat = new DevExpress.Utils.PointFloat(395.6251F, 328.625F);
            this.xrLineNameTitle.Name = "xrLineNameTitle";
            this.xrLineNameTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrLineNameTitle.SizeF = new System.Drawing.SizeF(151.0417F, 23F);
            this.xrLineNameTitle.StylePriority.UseFont = false;
            this.xrLineNameTitle.Text = "Line Name:";
            // 
            // xrLabel4
            // 
            this.xrLabel4.BorderColor = System.Drawing.Color.Transparent;
            this.xrLabel4.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrLabel4.LocationFloat = new DevExpress.Utils.PointFloat(0F, 139.9999F);
            this.xrLabel4.Name = "xrLabel4";
            this.xrLabel4.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrLabel4.SizeF = new System.Drawing.SizeF(298.9583F, 23F);
            this.xrLabel4.StylePriority.UseBorderColor = false;
            this.xrLabel4.StylePriority.UseFont = false;
            this.xrLabel4.StylePriority.UseTextAlignment = false;
            this.xrLabel4.Text = "Network Topology:";
            this.xrLabel4.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrRDeviceTypeLabel
            // 
            this.xrRDeviceTypeLabel.BorderColor = System.Drawing.Color.Transparent;
            this.xrRDeviceTypeLabel.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrRDeviceTypeLabel.LocationFloat = new DevExpress.Utils.PointFloat(1F, 163.9999F);
            this.xrRDeviceTypeLabel.Name = "xrRDeviceTypeLabel";
            this.xrRDeviceTypeLabel.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrRDeviceTypeLabel.SizeF = new System.Drawing.SizeF(298.9583F, 23F);
            this.xrRDeviceTypeLabel.StylePriority.UseBorderColor = false;
            this.xrRDeviceTypeLabel.StylePriority.UseFont = false;
            this.xrRDeviceTypeLabel.StylePriority.UseTextAlignment = false;
            this.xrRDeviceTypeLabel.Text = "Device Type:";
            this.xrRDeviceTypeLabel.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrRDeviceType
            // 
            this.xrRDeviceType.BorderColor = System.Drawing.Color.Transparent;
            this.xrRDeviceType.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrRDeviceType.LocationFloat = new DevExpress.Utils.PointFloat(299.9583F, 163.9999F);
            this.xrRDeviceType.Name = "xrRDeviceType";
            this.xrRDeviceType.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrRDeviceType.SizeF = new System.Drawing.SizeF(298.9583F, 23F);
            this.xrRDeviceType.StylePriority.UseBorderColor = false;
            this.xrRDeviceType.StylePriority.UseFont = false;
            this.xrRDeviceType.StylePriority.UseTextAlignment = false;
            this.xrRDeviceType.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrRTopology
            // 
            this.xrRTopology.BorderColor = System.Drawing.Color.Transparent;
            this.xrRTopology.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrRTopology.LocationFloat = new DevExpress.Utils.PointFloat(299.3332F, 139.9999F);
            this.xrRTopology.Name = "xrRTopology";
            this.xrRTopology.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrRTopology.SizeF = new System.Drawing.SizeF(298.9583F, 23F);
            this.xrRTopology.StylePriority.UseBorderColor = false;
            this.xrRTopology.StylePriority.UseFont = false;
            this.xrRTopology.StylePriority.UseTextAlignment = false;
            this.xrRTopology.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrLabel3
            // 
            this.xrLabel3.BackColor = System.Drawing.Color.LightGray;
            this.xrLabel3.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrLabel3.ForeColor = System.Drawing.Color.Blue;
            this.xrLabel3.LocationFloat = new DevExpress.Utils.PointFloat(0F, 93.99992F);
            this.xrLabel3.Name = "xrLabel3";
            this.xrLabel3.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrLabel3.SizeF = new System.Drawing.SizeF(748F, 23F);
            this.xrLabel3.StylePriority.UseBackColor = false;
            this.xrLabel3.StylePriority.UseFont = false;
            this.xrLabel3.StylePriority.UseForeColor = false;
            this.xrLabel3.StylePriority.UseTextAlignment = false;
            this.xrLabel3.Text = "Configuration:";
            this.xrLabel3.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // RImpedanceTitle
            // 
            this.RImpedanceTitle.BackColor = System.Drawing.Color.LightGray;
            this.RImpedanceTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RImpedanceTitle.ForeColor = System.Drawing.Color.Blue;
            this.RImpedanceTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 434.4168F);
            this.RImpedanceTitle.Name = "RImpedanceTitle";
            this.RImpedanceTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.RImpedanceTitle.SizeF = new System.Drawing.SizeF(746.0835F, 22.99997F);
            this.RImpedanceTitle.StylePriority.UseBackColor = false;
            this.RImpedanceTitle.StylePriority.UseFont = false;
            this.RImpedanceTitle.StylePriority.UseForeColor = false;
            this.RImpedanceTitle.StylePriority.UseTextAlignment = false;
            this.RImpedanceTitle.Text = "Source Impedance:";
            this.RImpedanceTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // RImpedance
            // 
            this.RImpedance.LocationFloat = new DevExpress.Utils.PointFloat(0F, 457.4168F);
            this.RImpedance.Name = "RImpedance";
            this.RImpedance.SizeF = new System.Drawing.SizeF(746.5417F, 15.70839F);
            // 
            // xrRChartCurrent
            // 
            this.xrRChartCurrent.BorderColor = System.Drawing.Color.Black;
            this.xrRChartCurrent.Borders = DevExpress.XtraPrinting.BorderSide.None;
            this.xrRChartCurrent.Legend.Name = "Default Legend";
            this.xrRChartCurrent.LocationFloat = new DevExpress.Utils.PointFloat(0F, 1854.583F);
            this.xrRChartCurrent.Name = "xrRChartCurrent";
            this.xrRChartCurrent.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            this.xrRChartCurrent.SeriesTemplate.SeriesColorizer = null;
            this.xrRChartCurrent.SizeF = new System.Drawing.SizeF(745.0835F, 316.6666F);
            // 
            // xrCurrentWaveformRCaption
            // 
            this.xrCurrentWaveformRCaption.BackColor = System.Drawing.Color.LightGray;
            this.xrCurrentWaveformRCaption.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrCurrentWaveformRCaption.ForeColor = System.Drawing.Color.Blue;
            this.xrCurrentWaveformRCaption.LocationFloat = new DevExpress.Utils.PointFloat(0.0005086263F, 1831.583F);
            this.xrCurrentWaveformRCaption.Name = "xrCurrentWaveformRCaption";
            this.xrCurrentWaveformRCaption.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrCurrentWaveformRCaption.SizeF = new System.Drawing.SizeF(746.5417F, 23F);
            this.xrCurrentWaveformRCaption.StylePriority.UseBackColor = false;
            this.xrCurrentWaveformRCaption.StylePriority.UseFont = false;
            this.xrCurrentWaveformRCaption.StylePriority.UseForeColor = false;
            this.xrCurrentWaveformRCaption.StylePriority.UseTextAlignment = false;
            this.xrCurrentWaveformRCaption.Text = "Waveform current (R)";
            this.xrCurrentWaveformRCaption.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // 
            // xrPageBreak3
            // 
            this.xrPageBreak3.LocationFloat = new DevExpress.Utils.PointFloat(0F, 2042.708F);
            this.xrPageBreak3.Name = "xrPageBreak3";
            // 
            // xrRChartVoltage
            // 
            this.xrRChartVoltage.BorderColor = System.Drawing.Color.Black;
            this.xrRChartVoltage.Borders = DevExpress.XtraPrinting.BorderSide.None;
            this.xrRChartVoltage.Legend.Name = "Default Legend";
            this.xrRChartVoltage.LocationFloat = new DevExpress.Utils.PointFloat(1.458104F, 1167.417F);
            this.xrRChartVoltage.Name = "xrRChartVoltage";
            this.xrRChartVoltage.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            this.xrRChartVoltage.SeriesTemplate.SeriesColorizer = null;
            this.xrRChartVoltage.SizeF = new System.Drawing.SizeF(745.0835F, 322.9166F);
            // 
            // xrVoltageWaveformRCaption
            // 
            this.xrVoltageWaveformRCaption.BackColor = System.Drawing.Color.LightGray;
            this.xrVoltageWaveformRCaption.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrVoltageWaveformRCaption.ForeColor = System.Drawing.Color.Blue;
            this.xrVoltageWaveformRCaption.LocationFloat = new DevExpress.Utils.PointFloat(1.45874F, 1142.417F);
            this.xrVoltageWaveformRCaption.Name = "xrVoltageWaveformRCaption";
            this.xrVoltageWaveformRCaption.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrVoltageWaveformRCaption.SizeF = new System.Drawing.SizeF(745.0832F, 23F);
            this.xrVoltageWaveformRCaption.StylePriority.UseBackColor = false;
            this.xrVoltageWaveformRCaption.StylePriority.UseFont = false;
            this.xrVoltageWaveformRCaption.StylePriority.UseForeColor = false;
            this.xrVoltageWaveformRCaption.StylePriority.UseTextAlignment = false;
            this.xrVoltageWaveformRCaption.Text = "Waveform voltage  (R)";
            this.xrVoltageWaveformRCaption.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // 
            // xrPageBreak2
            // 
            this.xrPageBreak2.LocationFloat = new DevExpress.Utils.PointFloat(0F, 1346.875F);
            this.xrPageBreak2.Name = "xrPageBreak2";
            // 
            // xrPictureBox2
            // 
            this.xrPictureBox2.ImageSource = new DevExpress.XtraPrinting.Drawing.ImageSource("img", resources.GetString("xrPictureBox2.ImageSource"));
            this.xrPictureBox2.LocationFloat = new DevExpress.Utils.PointFloat(596.875F, 541.2499F);
            this.xrPictureBox2.Name = "xrPictureBox2";
            this.xrPictureBox2.SizeF = new System.Drawing.SizeF(47.9167F, 46.95834F);
            this.xrPictureBox2.Sizing = DevExpress.XtraPrinting.ImageSizeMode.StretchImage;
            // 
            // SImpedance
            // 
            this.SImpedance.LocationFloat = new DevExpress.Utils.PointFloat(0F, 417.3334F);
            this.SImpedance.Name = "SImpedance";
            this.SImpedance.SizeF = new System.Drawing.SizeF(746.5417F, 15.70839F);
            // 
            // txtSourceImpedancesTitle
            // 
            this.txtSourceImpedancesTitle.BackColor = System.Drawing.Color.LightGray;
            this.txtSourceImpedancesTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSourceImpedancesTitle.ForeColor = System.Drawing.Color.Blue;
            this.txtSourceImpedancesTitle.LocationFloat = new DevExpress.Utils.PointFloat(0.458169F, 392.3334F);
            this.txtSourceImpedancesTitle.Name = "txtSourceImpedancesTitle";
            this.txtSourceImpedancesTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.txtSourceImpedancesTitle.SizeF = new System.Drawing.SizeF(746.0835F, 22.99997F);
            this.txtSourceImpedancesTitle.StylePriority.UseBackColor = false;
            this.txtSourceImpedancesTitle.StylePriority.UseFont = false;
            this.txtSourceImpedancesTitle.StylePriority.UseForeColor = false;
            this.txtSourceImpedancesTitle.StylePriority.UseTextAlignment = false;
            this.txtSourceImpedancesTitle.Text = "Main component source impedances (S):";
            this.txtSourceImpedancesTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // RVirtualNameTitle
            // 
            this.RVirtualNameTitle.BorderColor = System.Drawing.Color.Transparent;
            this.RVirtualNameTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RVirtualNameTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 116.9999F);
            this.RVirtualNameTitle.Name = "RVirtualNameTitle";
            this.RVirtualNameTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.RVirtualNameTitle.SizeF = new System.Drawing.SizeF(298.9583F, 23F);
            this.RVirtualNameTitle.StylePriority.UseBorderColor = false;
            this.RVirtualNameTitle.StylePriority.UseFont = false;
            this.RVirtualNameTitle.StylePriority.UseTextAlignment = false;
            this.RVirtualNameTitle.Text = "Second Component (R) Virtual Name:";
            this.RVirtualNameTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // RVirtualName
            // 
            this.RVirtualName.BorderColor = System.Drawing.Color.Transparent;
            this.RVirtualName.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RVirtualName.LocationFloat = new DevExpress.Utils.PointFloat(298.9583F, 116.9999F);
            this.RVirtualName.Name = "RVirtualName";
            this.RVirtualName.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.RVirtualName.SizeF = new System.Drawing.SizeF(298.9583F, 23F);
            this.RVirtualName.StylePriority.UseBorderColor = false;
            this.RVirtualName.StylePriority.UseFont = false;
            this.RVirtualName.StylePriority.UseTextAlignment = false;
            this.RVirtualName.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrLabel2
            // 
            this.xrLabel2.BackColor = System.Drawing.Color.LightGray;
            this.xrLabel2.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrLabel2.ForeColor = System.Drawing.Color.Blue;
            this.xrLabel2.LocationFloat = new DevExpress.Utils.PointFloat(0F, 2651.542F);
            this.xrLabel2.Name = "xrLabel2";
            this.xrLabel2.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrLabel2.SizeF = new System.Drawing.SizeF(746.5417F, 29.25F);
            this.xrLabel2.StylePriority.UseBackColor = false;
            this.xrLabel2.StylePriority.UseFont = false;
            this.xrLabel2.StylePriority.UseForeColor = false;
            this.xrLabel2.StylePriority.UseTextAlignment = false;
            this.xrLabel2.Text = "Stable fault resistance";
            this.xrLabel2.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // 
            // xrResistanceChart
            // 
            this.xrResistanceChart.BorderColor = System.Drawing.Color.Black;
            this.xrResistanceChart.Borders = DevExpress.XtraPrinting.BorderSide.None;
            this.xrResistanceChart.Legend.Name = "Default Legend";
            this.xrResistanceChart.LocationFloat = new DevExpress.Utils.PointFloat(0F, 2680.792F);
            this.xrResistanceChart.Name = "xrResistanceChart";
            this.xrResistanceChart.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            this.xrResistanceChart.SeriesTemplate.SeriesColorizer = null;
            this.xrResistanceChart.SizeF = new System.Drawing.SizeF(746.5417F, 400F);
            // 
            // xrAdditionalPageBreak
            // 
            this.xrAdditionalPageBreak.LocationFloat = new DevExpress.Utils.PointFloat(0F, 2496.25F);
            this.xrAdditionalPageBreak.Name = "xrAdditionalPageBreak";
            // 
            // xrFaultDistanceMessage
            // 
            this.xrFaultDistanceMessage.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrFaultDistanceMessage.LocationFloat = new DevExpress.Utils.PointFloat(148.9583F, 619.375F);
            this.xrFaultDistanceMessage.Name = "xrFaultDistanceMessage";
            this.xrFaultDistanceMessage.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrFaultDistanceMessage.SizeF = new System.Drawing.SizeF(444.4583F, 23F);
            this.xrFaultDistanceMessage.StylePriority.UseFont = false;
            this.xrFaultDistanceMessage.StylePriority.UseTextAlignment = false;
            this.xrFaultDistanceMessage.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomCenter;
            // 
            // xrDistance
            // 
            this.xrDistance.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrDistance.LocationFloat = new DevExpress.Utils.PointFloat(247.0834F, 583.0834F);
            this.xrDistance.Name = "xrDistance";
            this.xrDistance.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrDistance.SizeF = new System.Drawing.SizeF(298.9584F, 23F);
            this.xrDistance.StylePriority.UseFont = false;
            this.xrDistance.StylePriority.UseTextAlignment = false;
            this.xrDistance.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomCenter;
            // 
            // xrLineValidDistance
            // 
            this.xrLineValidDistance.BorderColor = System.Drawing.Color.Green;
            this.xrLineValidDistance.BorderWidth = 1F;
            this.xrLineValidDistance.ForeColor = System.Drawing.Color.Green;
            this.xrLineValidDistance.LineWidth = 3F;
            this.xrLineValidDistance.LocationFloat = new DevExpress.Utils.PointFloat(396.875F, 552.7083F);
            this.xrLineValidDistance.Name = "xrLineValidDistance";
            this.xrLineValidDistance.SizeF = new System.Drawing.SizeF(200F, 23F);
            this.xrLineValidDistance.StylePriority.UseBorderColor = false;
            this.xrLineValidDistance.StylePriority.UseBorderWidth = false;
            this.xrLineValidDistance.StylePriority.UseForeColor = false;
            // 
            // xrLineFaultDistance
            // 
            this.xrLineFaultDistance.BorderColor = System.Drawing.Color.OrangeRed;
            this.xrLineFaultDistance.ForeColor = System.Drawing.Color.OrangeRed;
            this.xrLineFaultDistance.LineWidth = 3F;
            this.xrLineFaultDistance.LocationFloat = new DevExpress.Utils.PointFloat(196.875F, 552.7083F);
            this.xrLineFaultDistance.Name = "xrLineFaultDistance";
            this.xrLineFaultDistance.SizeF = new System.Drawing.SizeF(200F, 23F);
            this.xrLineFaultDistance.StylePriority.UseBorderColor = false;
            this.xrLineFaultDistance.StylePriority.UseForeColor = false;
            // 
            // xrPictureBox1
            // 
            this.xrPictureBox1.ImageSource = new DevExpress.XtraPrinting.Drawing.ImageSource("img", resources.GetString("xrPictureBox1.ImageSource"));
            this.xrPictureBox1.LocationFloat = new DevExpress.Utils.PointFloat(148.9583F, 541.2499F);
            this.xrPictureBox1.Name = "xrPictureBox1";
            this.xrPictureBox1.SizeF = new System.Drawing.SizeF(47.9167F, 46.95834F);
            this.xrPictureBox1.Sizing = DevExpress.XtraPrinting.ImageSizeMode.StretchImage;
            // 
            // xrLineImpedanceCaption
            // 
            this.xrLineImpedanceCaption.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrLineImpedanceCaption.LocationFloat = new DevExpress.Utils.PointFloat(0F, 351.625F);
            this.xrLineImpedanceCaption.Name = "xrLineImpedanceCaption";
            this.xrLineImpedanceCaption.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrLineImpedanceCaption.SizeF = new System.Drawing.SizeF(746.5417F, 23F);
            this.xrLineImpedanceCaption.StylePriority.UseFont = false;
            this.xrLineImpedanceCaption.Text = "Line impedances:";
            // 
            // xrLenghtValue
            // 
            this.xrLenghtValue.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrLenghtValue.LocationFloat = new DevExpress.Utils.PointFloat(153.9582F, 328.625F);
            this.xrLenghtValue.Name = "xrLenghtValue";
            this.xrLenghtValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrLenghtValue.SizeF = new System.Drawing.SizeF(148.9583F, 23F);
            this.xrLenghtValue.StylePriority.UseFont = false;
            // 
            // xrLengthTitle
            // 
            this.xrLengthTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrLengthTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 328.625F);
            this.xrLengthTitle.Name = "xrLengthTitle";
            this.xrLengthTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrLengthTitle.SizeF = new System.Drawing.SizeF(151.0417F, 23F);
            this.xrLengthTitle.StylePriority.UseFont = false;
            this.xrLengthTitle.Text = "Line Length :";
            // 
            // xrFaultTypeLabel
            // 
            this.xrFaultTypeLabel.BorderColor = System.Drawing.Color.Transparent;
            this.xrFaultTypeLabel.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrFaultTypeLabel.LocationFloat = new DevExpress.Utils.PointFloat(396.5417F, 257F);
            this.xrFaultTypeLabel.Name = "xrFaultTypeLabel";
            this.xrFaultTypeLabel.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrFaultTypeLabel.SizeF = new System.Drawing.SizeF(151.0417F, 23F);
            this.xrFaultTypeLabel.StylePriority.UseBorderColor = false;
            this.xrFaultTypeLabel.StylePriority.UseFont = false;
            this.xrFaultTypeLabel.StylePriority.UseTextAlignment = false;
            this.xrFaultTypeLabel.Text = "Fault type:";
            this.xrFaultTypeLabel.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrFaultTypeValue
            // 
            this.xrFaultTypeValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrFaultTypeValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrFaultTypeValue.LocationFloat = new DevExpress.Utils.PointFloat(547.5834F, 257F);
            this.xrFaultTypeValue.Name = "xrFaultTypeValue";
            this.xrFaultTypeValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrFaultTypeValue.SizeF = new System.Drawing.SizeF(198.9583F, 23F);
            this.xrFaultTypeValue.StylePriority.UseBorderColor = false;
            this.xrFaultTypeValue.StylePriority.UseFont = false;
            this.xrFaultTypeValue.StylePriority.UseTextAlignment = false;
            this.xrFaultTypeValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrAlgorithmValue
            // 
            this.xrAlgorithmValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrAlgorithmValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrAlgorithmValue.LocationFloat = new DevExpress.Utils.PointFloat(151.0417F, 257F);
            this.xrAlgorithmValue.Name = "xrAlgorithmValue";
            this.xrAlgorithmValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrAlgorithmValue.SizeF = new System.Drawing.SizeF(198.9583F, 23F);
            this.xrAlgorithmValue.StylePriority.UseBorderColor = false;
            this.xrAlgorithmValue.StylePriority.UseFont = false;
            this.xrAlgorithmValue.StylePriority.UseTextAlignment = false;
            this.xrAlgorithmValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrAlgorithmCaption
            // 
            this.xrAlgorithmCaption.BorderColor = System.Drawing.Color.Transparent;
            this.xrAlgorithmCaption.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrAlgorithmCaption.LocationFloat = new DevExpress.Utils.PointFloat(0F, 257F);
            this.xrAlgorithmCaption.Name = "xrAlgorithmCaption";
            this.xrAlgorithmCaption.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrAlgorithmCaption.SizeF = new System.Drawing.SizeF(151.0417F, 23F);
            this.xrAlgorithmCaption.StylePriority.UseBorderColor = false;
            this.xrAlgorithmCaption.StylePriority.UseFont = false;
            this.xrAlgorithmCaption.StylePriority.UseTextAlignment = false;
            this.xrAlgorithmCaption.Text = "Algorithm:";
            this.xrAlgorithmCaption.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrDistanceChart
            // 
            this.xrDistanceChart.BorderColor = System.Drawing.Color.Black;
            this.xrDistanceChart.Borders = DevExpress.XtraPrinting.BorderSide.None;
            this.xrDistanceChart.Legend.Name = "Default Legend";
            this.xrDistanceChart.LocationFloat = new DevExpress.Utils.PointFloat(0F, 2222.084F);
            this.xrDistanceChart.Name = "xrDistanceChart";
            this.xrDistanceChart.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            this.xrDistanceChart.SeriesTemplate.SeriesColorizer = null;
            this.xrDistanceChart.SizeF = new System.Drawing.SizeF(745.0835F, 417.3748F);
            // 
            // xrDistanceChartTitle
            // 
            this.xrDistanceChartTitle.BackColor = System.Drawing.Color.LightGray;
            this.xrDistanceChartTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrDistanceChartTitle.ForeColor = System.Drawing.Color.Blue;
            this.xrDistanceChartTitle.LocationFloat = new DevExpress.Utils.PointFloat(1.916631F, 2199.084F);
            this.xrDistanceChartTitle.Name = "xrDistanceChartTitle";
            this.xrDistanceChartTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrDistanceChartTitle.SizeF = new System.Drawing.SizeF(742.1668F, 23F);
            this.xrDistanceChartTitle.StylePriority.UseBackColor = false;
            this.xrDistanceChartTitle.StylePriority.UseFont = false;
            this.xrDistanceChartTitle.StylePriority.UseForeColor = false;
            this.xrDistanceChartTitle.StylePriority.UseTextAlignment = false;
            this.xrDistanceChartTitle.Text = "Distance chart";
            this.xrDistanceChartTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // 
            // xrSWaveformCurrent
            // 
            this.xrSWaveformCurrent.BorderColor = System.Drawing.Color.Black;
            this.xrSWaveformCurrent.Borders = DevExpress.XtraPrinting.BorderSide.None;
            this.xrSWaveformCurrent.Legend.Name = "Default Legend";
            this.xrSWaveformCurrent.LocationFloat = new DevExpress.Utils.PointFloat(1.45874F, 1527.792F);
            this.xrSWaveformCurrent.Name = "xrSWaveformCurrent";
            this.xrSWaveformCurrent.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            this.xrSWaveformCurrent.SeriesTemplate.SeriesColorizer = null;
            this.xrSWaveformCurrent.SizeF = new System.Drawing.SizeF(745.0835F, 295.8333F);
            // 
            // xrSChartVoltage
            // 
            this.xrSChartVoltage.BorderColor = System.Drawing.Color.Black;
            this.xrSChartVoltage.Borders = DevExpress.XtraPrinting.BorderSide.None;
            this.xrSChartVoltage.Legend.Name = "Default Legend";
            this.xrSChartVoltage.LocationFloat = new DevExpress.Utils.PointFloat(0F, 822.6667F);
            this.xrSChartVoltage.Name = "xrSChartVoltage";
            this.xrSChartVoltage.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            this.xrSChartVoltage.SeriesTemplate.SeriesColorizer = null;
            this.xrSChartVoltage.SizeF = new System.Drawing.SizeF(745.0835F, 311.4583F);
            this.xrSChartVoltage.StylePriority.UseBorderColor = false;
            // 
            // xrCurrentWaveformSourceCaption
            // 
            this.xrCurrentWaveformSourceCaption.BackColor = System.Drawing.Color.LightGray;
            this.xrCurrentWaveformSourceCaption.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrCurrentWaveformSourceCaption.ForeColor = System.Drawing.Color.Blue;
            this.xrCurrentWaveformSourceCaption.LocationFloat = new DevExpress.Utils.PointFloat(0.0005086263F, 1504.167F);
            this.xrCurrentWaveformSourceCaption.Name = "xrCurrentWaveformSourceCaption";
            this.xrCurrentWaveformSourceCaption.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrCurrentWaveformSourceCaption.SizeF = new System.Drawing.SizeF(746.5417F, 23F);
            this.xrCurrentWaveformSourceCaption.StylePriority.UseBackColor = false;
            this.xrCurrentWaveformSourceCaption.StylePriority.UseFont = false;
            this.xrCurrentWaveformSourceCaption.StylePriority.UseForeColor = false;
            this.xrCurrentWaveformSourceCaption.StylePriority.UseTextAlignment = false;
            this.xrCurrentWaveformSourceCaption.Text = "Waveform current (Source)";
            this.xrCurrentWaveformSourceCaption.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // 
            // xrVoltageWaveformSourceCaption
            // 
            this.xrVoltageWaveformSourceCaption.BackColor = System.Drawing.Color.LightGray;
            this.xrVoltageWaveformSourceCaption.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrVoltageWaveformSourceCaption.ForeColor = System.Drawing.Color.Blue;
            this.xrVoltageWaveformSourceCaption.LocationFloat = new DevExpress.Utils.PointFloat(0F, 799.6667F);
            this.xrVoltageWaveformSourceCaption.Name = "xrVoltageWaveformSourceCaption";
            this.xrVoltageWaveformSourceCaption.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrVoltageWaveformSourceCaption.SizeF = new System.Drawing.SizeF(746.5417F, 23F);
            this.xrVoltageWaveformSourceCaption.StylePriority.UseBackColor = false;
            this.xrVoltageWaveformSourceCaption.StylePriority.UseFont = false;
            this.xrVoltageWaveformSourceCaption.StylePriority.UseForeColor = false;
            this.xrVoltageWaveformSourceCaption.StylePriority.UseTextAlignment = false;
            this.xrVoltageWaveformSourceCaption.Text = "Waveform voltage  (Source)";
            this.xrVoltageWaveformSourceCaption.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // 
            // xrPageBreak1
            // 
            this.xrPageBreak1.LocationFloat = new DevExpress.Utils.PointFloat(0F, 642.375F);
            this.xrPageBreak1.Name = "xrPageBreak1";
            // 
            // xrErrorMessage
            // 
            this.xrErrorMessage.ForeColor = System.Drawing.Color.Red;
            this.xrErrorMessage.LocationFloat = new DevExpress.Utils.PointFloat(1.458661F, 474.875F);
            this.xrErrorMessage.Name = "xrErrorMessage";
            this.xrErrorMessage.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrErrorMessage.SizeF = new System.Drawing.SizeF(743.6248F, 62.58331F);
            this.xrErrorMessage.StylePriority.UseForeColor = false;
            this.xrErrorMessage.StylePriority.UseTextAlignment = false;
            this.xrErrorMessage.Text = "xrErrorMessage";
            this.xrErrorMessage.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            this.xrErrorMessage.Visible = false;
            // 
            // xrLineInformationSubreport
            // 
            this.xrLineInformationSubreport.LocationFloat = new DevExpress.Utils.PointFloat(4.768372E-05F, 374.625F);
            this.xrLineInformationSubreport.Name = "xrLineInformationSubreport";
            this.xrLineInformationSubreport.SizeF = new System.Drawing.SizeF(746.5417F, 15.70839F);
            // 
            // xrLabel10
            // 
            this.xrLabel10.BackColor = System.Drawing.Color.LightGray;
            this.xrLabel10.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrLabel10.ForeColor = System.Drawing.Color.Blue;
            this.xrLabel10.LocationFloat = new DevExpress.Utils.PointFloat(0F, 305.625F);
            this.xrLabel10.Name = "xrLabel10";
            this.xrLabel10.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrLabel10.SizeF = new System.Drawing.SizeF(747.9999F, 22.99998F);
            this.xrLabel10.StylePriority.UseBackColor = false;
            this.xrLabel10.StylePriority.UseFont = false;
            this.xrLabel10.StylePriority.UseForeColor = false;
            this.xrLabel10.StylePriority.UseTextAlignment = false;
            this.xrLabel10.Text = "Line Information:";
            this.xrLabel10.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrReportStartTimeTitle
            // 
            this.xrReportStartTimeTitle.BorderColor = System.Drawing.Color.Transparent;
            this.xrReportStartTimeTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrReportStartTimeTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 211F);
            this.xrReportStartTimeTitle.Name = "xrReportStartTimeTitle";
            this.xrReportStartTimeTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrReportStartTimeTitle.SizeF = new System.Drawing.SizeF(151.0417F, 23F);
            this.xrReportStartTimeTitle.StylePriority.UseBorderColor = false;
            this.xrReportStartTimeTitle.StylePriority.UseFont = false;
            this.xrReportStartTimeTitle.StylePriority.UseTextAlignment = false;
            this.xrReportStartTimeTitle.Text = "Start Time:";
            this.xrReportStartTimeTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrReportEndTimeTitle
            // 
            this.xrReportEndTimeTitle.BorderColor = System.Drawing.Color.Transparent;
            this.xrReportEndTimeTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrReportEndTimeTitle.LocationFloat = new DevExpress.Utils.PointFloat(395.5F, 211F);
            this.xrReportEndTimeTitle.Name = "xrReportEndTimeTitle";
            this.xrReportEndTimeTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrReportEndTimeTitle.SizeF = new System.Drawing.SizeF(152.0833F, 23F);
            this.xrReportEndTimeTitle.StylePriority.UseBorderColor = false;
            this.xrReportEndTimeTitle.StylePriority.UseFont = false;
            this.xrReportEndTimeTitle.StylePriority.UseTextAlignment = false;
            this.xrReportEndTimeTitle.Text = "End Time:";
            this.xrReportEndTimeTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrLGMTTitle
            // 
            this.xrLGMTTitle.BorderColor = System.Drawing.Color.Transparent;
            this.xrLGMTTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrLGMTTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 234F);
            this.xrLGMTTitle.Name = "xrLGMTTitle";
            this.xrLGMTTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrLGMTTitle.SizeF = new System.Drawing.SizeF(151.0417F, 23F);
            this.xrLGMTTitle.StylePriority.UseBorderColor = false;
            this.xrLGMTTitle.StylePriority.UseFont = false;
            this.xrLGMTTitle.StylePriority.UseTextAlignment = false;
            this.xrLGMTTitle.Text = "GMT:";
            this.xrLGMTTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrReportVersionLAbleTittle
            // 
            this.xrReportVersionLAbleTittle.BorderColor = System.Drawing.Color.Transparent;
            this.xrReportVersionLAbleTittle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrReportVersionLAbleTittle.LocationFloat = new DevExpress.Utils.PointFloat(395.5F, 234F);
            this.xrReportVersionLAbleTittle.Name = "xrReportVersionLAbleTittle";
            this.xrReportVersionLAbleTittle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrReportVersionLAbleTittle.SizeF = new System.Drawing.SizeF(152.0833F, 23F);
            this.xrReportVersionLAbleTittle.StylePriority.UseBorderColor = false;
            this.xrReportVersionLAbleTittle.StylePriority.UseFont = false;
            this.xrReportVersionLAbleTittle.StylePriority.UseTextAlignment = false;
            this.xrReportVersionLAbleTittle.Text = "Report Version:";
            this.xrReportVersionLAbleTittle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrReportVersionValue
            // 
            this.xrReportVersionValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrReportVersionValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrReportVersionValue.LocationFloat = new DevExpress.Utils.PointFloat(549.5833F, 233.9999F);
            this.xrReportVersionValue.Name = "xrReportVersionValue";
            this.xrReportVersionValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrReportVersionValue.SizeF = new System.Drawing.SizeF(196.9584F, 23F);
            this.xrReportVersionValue.StylePriority.UseBorderColor = false;
            this.xrReportVersionValue.StylePriority.UseFont = false;
            this.xrReportVersionValue.StylePriority.UseTextAlignment = false;
            this.xrReportVersionValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrGMTValue
            // 
            this.xrGMTValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrGMTValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrGMTValue.LocationFloat = new DevExpress.Utils.PointFloat(151.0417F, 234F);
            this.xrGMTValue.Name = "xrGMTValue";
            this.xrGMTValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrGMTValue.SizeF = new System.Drawing.SizeF(198.9583F, 23F);
            this.xrGMTValue.StylePriority.UseBorderColor = false;
            this.xrGMTValue.StylePriority.UseFont = false;
            this.xrGMTValue.StylePriority.UseTextAlignment = false;
            this.xrGMTValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrReportEndTimeValue
            // 
            this.xrReportEndTimeValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrReportEndTimeValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrReportEndTimeValue.LocationFloat = new DevExpress.Utils.PointFloat(549.5833F, 211F);
            this.xrReportEndTimeValue.Name = "xrReportEndTimeValue";
            this.xrReportEndTimeValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrReportEndTimeValue.SizeF = new System.Drawing.SizeF(196.9584F, 23F);
            this.xrReportEndTimeValue.StylePriority.UseBorderColor = false;
            this.xrReportEndTimeValue.StylePriority.UseFont = false;
            this.xrReportEndTimeValue.StylePriority.UseTextAlignment = false;
            this.xrReportEndTimeValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrReportStartTimeValue
            // 
            this.xrReportStartTimeValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrReportStartTimeValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrReportStartTimeValue.LocationFloat = new DevExpress.Utils.PointFloat(151.0417F, 211F);
            this.xrReportStartTimeValue.Name = "xrReportStartTimeValue";
            this.xrReportStartTimeValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrReportStartTimeValue.SizeF = new System.Drawing.SizeF(198.9583F, 23F);
            this.xrReportStartTimeValue.StylePriority.UseBorderColor = false;
            this.xrReportStartTimeValue.StylePriority.UseFont = false;
            this.xrReportStartTimeValue.StylePriority.UseTextAlignment = false;
            this.xrReportStartTimeValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // SVirtualNameValue
            // 
            this.SVirtualNameValue.BorderColor = System.Drawing.Color.Transparent;
            this.SVirtualNameValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SVirtualNameValue.LocationFloat = new DevExpress.Utils.PointFloat(298.9583F, 25F);
            this.SVirtualNameValue.Name = "SVirtualNameValue";
            this.SVirtualNameValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.SVirtualNameValue.SizeF = new System.Drawing.SizeF(298.9583F, 23F);
            this.SVirtualNameValue.StylePriority.UseBorderColor = false;
            this.SVirtualNameValue.StylePriority.UseFont = false;
            this.SVirtualNameValue.StylePriority.UseTextAlignment = false;
            this.SVirtualNameValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrConfigurationNetworkTopologyValue
            // 
            this.xrConfigurationNetworkTopologyValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrConfigurationNetworkTopologyValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrConfigurationNetworkTopologyValue.LocationFloat = new DevExpress.Utils.PointFloat(298.9583F, 47.99997F);
            this.xrConfigurationNetworkTopologyValue.Name = "xrConfigurationNetworkTopologyValue";
            this.xrConfigurationNetworkTopologyValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrConfigurationNetworkTopologyValue.SizeF = new System.Drawing.SizeF(298.9583F, 23F);
            this.xrConfigurationNetworkTopologyValue.StylePriority.UseBorderColor = false;
            this.xrConfigurationNetworkTopologyValue.StylePriority.UseFont = false;
            this.xrConfigurationNetworkTopologyValue.StylePriority.UseTextAlignment = false;
            this.xrConfigurationNetworkTopologyValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrSourceConfigurationDeviceTypeValue
            // 
            this.xrSourceConfigurationDeviceTypeValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrSourceConfigurationDeviceTypeValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrSourceConfigurationDeviceTypeValue.LocationFloat = new DevExpress.Utils.PointFloat(298.9583F, 70.99992F);
            this.xrSourceConfigurationDeviceTypeValue.Name = "xrSourceConfigurationDeviceTypeValue";
            this.xrSourceConfigurationDeviceTypeValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrSourceConfigurationDeviceTypeValue.SizeF = new System.Drawing.SizeF(298.9583F, 23F);
            this.xrSourceConfigurationDeviceTypeValue.StylePriority.UseBorderColor = false;
            this.xrSourceConfigurationDeviceTypeValue.StylePriority.UseFont = false;
            this.xrSourceConfigurationDeviceTypeValue.StylePriority.UseTextAlignment = false;
            this.xrSourceConfigurationDeviceTypeValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrLabel1
            // 
            this.xrLabel1.BackColor = System.Drawing.Color.LightGray;
            this.xrLabel1.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrLabel1.ForeColor = System.Drawing.Color.Blue;
            this.xrLabel1.LocationFloat = new DevExpress.Utils.PointFloat(4.768372E-05F, 188F);
            this.xrLabel1.Name = "xrLabel1";
            this.xrLabel1.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrLabel1.SizeF = new System.Drawing.SizeF(747.9999F, 22.99998F);
            this.xrLabel1.StylePriority.UseBackColor = false;
            this.xrLabel1.StylePriority.UseFont = false;
            this.xrLabel1.StylePriority.UseForeColor = false;
            this.xrLabel1.StylePriority.UseTextAlignment = false;
            this.xrLabel1.Text = "Report Information:";
            this.xrLabel1.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrConfigurationDeviceTypeTitle
            // 
            this.xrConfigurationDeviceTypeTitle.BorderColor = System.Drawing.Color.Transparent;
            this.xrConfigurationDeviceTypeTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrConfigurationDeviceTypeTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 70.99995F);
            this.xrConfigurationDeviceTypeTitle.Name = "xrConfigurationDeviceTypeTitle";
            this.xrConfigurationDeviceTypeTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrConfigurationDeviceTypeTitle.SizeF = new System.Drawing.SizeF(298.9583F, 23F);
            this.xrConfigurationDeviceTypeTitle.StylePriority.UseBorderColor = false;
            this.xrConfigurationDeviceTypeTitle.StylePriority.UseFont = false;
            this.xrConfigurationDeviceTypeTitle.StylePriority.UseTextAlignment = false;
            this.xrConfigurationDeviceTypeTitle.Text = "Device Type:";
            this.xrConfigurationDeviceTypeTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrConfigurationNetworkTopologyTitle
            // 
            this.xrConfigurationNetworkTopologyTitle.BorderColor = System.Drawing.Color.Transparent;
            this.xrConfigurationNetworkTopologyTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrConfigurationNetworkTopologyTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 48F);
            this.xrConfigurationNetworkTopologyTitle.Name = "xrConfigurationNetworkTopologyTitle";
            this.xrConfigurationNetworkTopologyTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrConfigurationNetworkTopologyTitle.SizeF = new System.Drawing.SizeF(298.9583F, 23F);
            this.xrConfigurationNetworkTopologyTitle.StylePriority.UseBorderColor = false;
            this.xrConfigurationNetworkTopologyTitle.StylePriority.UseFont = false;
            this.xrConfigurationNetworkTopologyTitle.StylePriority.UseTextAlignment = false;
            this.xrConfigurationNetworkTopologyTitle.Text = "Network Topology:";
            this.xrConfigurationNetworkTopologyTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // SVirtualNameTitle
            // 
            this.SVirtualNameTitle.BorderColor = System.Drawing.Color.Transparent;
            this.SVirtualNameTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SVirtualNameTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 25F);
            this.SVirtualNameTitle.Name = "SVirtualNameTitle";
            this.SVirtualNameTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.SVirtualNameTitle.SizeF = new System.Drawing.SizeF(298.9583F, 23F);
            this.SVirtualNameTitle.StylePriority.UseBorderColor = false;
            this.SVirtualNameTitle.StylePriority.UseFont = false;
            this.SVirtualNameTitle.StylePriority.UseTextAlignment = false;
            this.SVirtualNameTitle.Text = "Main Component (S) Virtual Name:";
            this.SVirtualNameTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrConfigurationSectionTitle
            // 
            this.xrConfigurationSectionTitle.BackColor = System.Drawing.Color.LightGray;
            this.xrConfigurationSectionTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrConfigurationSectionTitle.ForeColor = System.Drawing.Color.Blue;
            this.xrConfigurationSectionTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 0F);
            this.xrConfigurationSectionTitle.Name = "xrConfigurationSectionTitle";
            this.xrConfigurationSectionTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrConfigurationSectionTitle.SizeF = new System.Drawing.SizeF(748F, 23F);
            this.xrConfigurationSectionTitle.StylePriority.UseBackColor = false;
            this.xrConfigurationSectionTitle.StylePriority.UseFont = false;
            this.xrConfigurationSectionTitle.StylePriority.UseForeColor = false;
            this.xrConfigurationSectionTitle.StylePriority.UseTextAlignment = false;
            this.xrConfigurationSectionTitle.Text = "Configuration:";
            this.xrConfigurationSectionTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // TopMargin
            // 
            this.TopMargin.HeightF = 0F;
            this.TopMargin.Name = "TopMargin";
            this.TopMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.TopMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // BottomMargin
            // 
            this.BottomMargin.HeightF = 44.58313F;
            this.BottomMargin.Name = "BottomMargin";
            this.BottomMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.BottomMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // xrLogPictureBox
            // 
            this.xrLogPictureBox.LocationFloat = new DevExpress.Utils.PointFloat(5.10897E-05F, 0F);
            this.xrLogPictureBox.Name = "xrLogPictureBox";
            this.xrLogPictureBox.SizeF = new System.Drawing.SizeF(747.9999F, 99.99999F);
            this.xrLogPictureBox.Sizing = DevExpress.XtraPrinting.ImageSizeMode.StretchImage;
            // 
            // PageHeader
            // 
            this.PageHeader.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.xrLogPictureBox});
            this.PageHeader.Name = "PageHeader";
            // 
            // xrMultipleFaultsSubreport
            // 
            this.xrMultipleFaultsSubreport.LocationFloat = new DevExpress.Utils.PointFloat(0F, 644.375F);
            this.xrMultipleFaultsSubreport.Name = "xrMultipleFaultsSubreport";
            this.xrMultipleFaultsSubreport.SizeF = new System.Drawing.SizeF(748F, 155.2917F);
            // 
            // FaultLocationTwoOneEnd
            // 
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.Detail,
            this.TopMargin,
            this.BottomMargin,
            this.PageHeader});
            this.Margins = new System.Drawing.Printing.Margins(49, 53, 0, 45);
            this.Version = "19.1";
            ((System.ComponentModel.ISupportInitialize)(this.xrRChartCurrent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xrRChartVoltage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xrResistanceChart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xrDistanceChart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xrSWaveformCurrent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xrSChartVoltage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion
    }
}
