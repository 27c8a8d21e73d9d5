/*
 * Builds a printable report: a cover page filled in at run time, then one block per voltage event
 * with a heading label and three chart subreports. Controls are added to the single Detail band at
 * absolute vertical offsets taken from a shared running position, which each helper reads and then
 * advances by the height of what it added. CreateReport must run before
 * CreatePCCVoltageEventsPresentation, because it resets the position and moves it below the cover
 * image.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using FENROBEX.Site.Common.CommonObjects;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;


namespace FENROBEX.Site.Common.Report.PriredorReport
{
    
   
    public class DemoPriredorReport : XtraReport
    {
    #region Private_Members
        /// <summary>
        /// Site name shown on the cover page; set once by the constructor.
        /// </summary>
        private string _SiteName { get; set; }
        /// <summary>
        /// Running vertical offset in the Detail band where the next control goes. Each add places
        /// a control at this value and then adds the control's design height to it.
        /// </summary>
        private float _CurrentReportPosition;
        /// <summary>
        /// Reused by CreateReport and AddNewChartToReport; only the most recent break is held here,
        /// and earlier breaks stay in Detail.Controls.
        /// </summary>
        private XRPageBreak PBreak;
        /// <summary>
        /// Chart being filled by AddNewChartToReport and AddSeriesToCurrentChart; replaced for each
        /// chart.
        /// </summary>
        private DemoRMSChart _CurrentChart;
    #endregion
    #region Designer_Members
        private IContainer components;
        private DetailBand Detail;
        private TopMarginBand TopMargin;
        private BottomMarginBand BottomMargin;
        private XRPictureBox xrPictureBox1;
        private XRPictureBox ImagePQScada;
        private XRPageInfo PagerInfo;
        private XRLine xrLine1;
        private XRLabel xrLabel2;
        private XRLabel CraeteTime;
        private XRLabel CraeteTimeTextLabel;
        private XRLabel SiteNameTextLabel;
        private XRLabel xrLabel1;
        private XRLabel xrLabel3;
    #endregion
    #region Ctor

        public DemoPriredorReport(string SiteName)
        {
            InitializeComponent();
            _SiteName = SiteName;
            _CurrentReportPosition = 0;

            // PDF export is compressed, keeps images at the highest JPEG quality, and carries
            // fixed metadata.
            ExportOptions.Pdf.Compressed = true;
            ExportOptions.Pdf.ImageQuality = PdfJpegImageQuality.Highest;

            ExportOptions.Pdf.DocumentOptions.Application = "FENROBEX";
            ExportOptions.Pdf.DocumentOptions.Author = "Report Generator";
            ExportOptions.Pdf.DocumentOptions.Keywords = "FENROBEX,Report";
        }
    #endregion
    #region Public_Methods

        public void CreateReport()
        {
            // The position is reset, so the layout starts over from the top of the band on each
            // call.
            _CurrentReportPosition = 0;
          
            AddReportDetails();

            PBreak = new XRPageBreak();
            // The image ends at 174.0832 + 350.0835 = 524.1667, so the break sits directly under
            // it and event content starts on the next page.
            PBreak.TopF = ImagePQScada.TopF + ImagePQScada.HeightF;
            Detail.Controls.Add(PBreak);
            _CurrentReportPosition = PBreak.TopF + PBreak.HeightF;

        }
        public void CreatePCCVoltageEventsPresentation(Dictionary<int, Dictionary<PriredorChartType, List<Graph>>> PCCVoltOutLimitDataCollection, double TopLimitValue, double ButtomLimitValue)
        {
            XRLabel PCCWarningLimitHeader = new XRLabel();
            PCCWarningLimitHeader.WidthF = 400F;
            PCCWarningLimitHeader.Text = "PCC voltage outside warning limits";
            PCCWarningLimitHeader.TopF = _CurrentReportPosition;
            _CurrentReportPosition += PCCWarningLimitHeader.HeightF;
            Detail.Controls.Add(PCCWarningLimitHeader);

            XRLabel VoltageLimitRangeLabel = new XRLabel();
            VoltageLimitRangeLabel.WidthF = 400F;
            // N4 gives four decimals, e.g. a limit of 1.1 shows as 1.1000.
            VoltageLimitRangeLabel.Text = "Warning limits :" + TopLimitValue.ToString("N4") + " - " + ButtomLimitValue.ToString("N4");
            VoltageLimitRangeLabel.TopF = _CurrentReportPosition;
            _CurrentReportPosition += VoltageLimitRangeLabel.HeightF;
            Detail.Controls.Add(VoltageLimitRangeLabel);
            
            // Keys are read as 0..Count-1, so the dictionary must use consecutive keys from zero.
            // Each entry also needs PCC, MSC and WTG lists, or the lookups throw. An empty
            // dictionary adds only the two labels above.
            int CollectionSize = PCCVoltOutLimitDataCollection.Count;
            for (int i = 0; i < CollectionSize; i++)
            {

                List<Graph> PCCGraph = PCCVoltOutLimitDataCollection[i][PriredorChartType.PCC];
                // Event bounds are the first start tick and the last end tick of the first PCC
                // graph, so that list and both vectors must be non-empty. Default DateTime text
                // drops fractions, so milliseconds are appended separately.
                DateTime StartTime = new DateTime(PCCGraph[0].StartTimeVector[0]);
                DateTime EndTime = new DateTime(PCCGraph[0].EndTimeVector[PCCGraph[0].EndTimeVector.Count - 1]);
                XRLabel NewEventPCCGraph = new XRLabel();
                NewEventPCCGraph.WidthF = 400F;

                // Events are numbered from 1, so i = 0 is shown as "Event #1".
                NewEventPCCGraph.Text = "Event #" + (i + 1).ToString() + " : " + StartTime.ToString() + "/ ms = " +
                    StartTime.Millisecond + " - " + EndTime.ToString() +"/ ms =" + EndTime.Millisecond;
                NewEventPCCGraph.TopF = _CurrentReportPosition;
                _CurrentReportPosition += NewEventPCCGraph.HeightF;
                Detail.Controls.Add(NewEventPCCGraph);
                AddNewChartToReport("Chart from PCC TFR " + i, "X-axis time for event (start 1 sec before limit cross end 1 sec after normal range) \nY-axis Grid code requirement/guarantee for voltage", PCCGraph);


                List<Graph> MCSGraph = PCCVoltOutLimitDataCollection[i][PriredorChartType.MSC];
                AddNewChartToReport("Chart from Qcomp TFR " + i, "X-axis time for event (same as figure above) \nY-axis Vcomp, and Qcomp in pu", MCSGraph);


                List<Graph> WTGGraph = PCCVoltOutLimitDataCollection[i][PriredorChartType.WTG];
                AddNewChartToReport("Chart from WTG TFR " + i, "X-axis time for event (same as figure above)\nY-axis Vwtg, Pwtg and Qwtg in pu", WTGGraph);
            }
        }
        #endregion
        #region Privates_Methods

        private void AddNewChartToReport(string ChartName, string ChartDescription, List<Graph> Graphs)
        {
            _CurrentChart = new DemoRMSChart(ChartName, ChartDescription);
            List<string> PhaseList = new List<string>();

            // Each graph adds one area series built from its "Min" and "Max" data, plotted against
            // its start ticks converted to DateTime. The phase name is always empty.
            foreach (Graph ChartGraph in Graphs)
            {
                List<float> MinValues = ChartGraph.GetGraphData<float>("Min");
                List<float> MaxValues = ChartGraph.GetGraphData<float>("Max");        
                List<long> StartTickTimes = ChartGraph.StartTimeVector;
                List<DateTime> TimeList = new List<DateTime>(StartTickTimes.Count);
                foreach (long TickTime in StartTickTimes)
                {
                    TimeList.Add(new DateTime(TickTime));
                }
                string Phase = string.Empty;
                PhaseList.Add(Phase);
                AddSeriesToCurrentChart(TimeList, MinValues, MaxValues, Phase);
            }
            XRSubreport _CurrentChartSubReport = new XRSubreport();
            // CanGrow lets the subreport expand when rendered, but the position advances only by
            // its design height.
            _CurrentChartSubReport.TopF = _CurrentReportPosition;
            _CurrentChartSubReport.CanGrow = true;
            _CurrentChartSubReport.ReportSource = _CurrentChart;
            Detail.Controls.Add(_CurrentChartSubReport);
            _CurrentReportPosition += _CurrentChartSubReport.HeightF;

            // The break after every chart puts each chart on its own page.
            PBreak = new XRPageBreak();
            PBreak.TopF = _CurrentReportPosition;
            Detail.Controls.Add(PBreak);
            _CurrentReportPosition += PBreak.HeightF;   
        }
        private void AddSeriesToCurrentChart(List<DateTime> TimeList, List<float> MinValues, List<float> MaxValues, string Phase)
        {
            _CurrentChart.AddAreaToChart(TimeList, MinValues, MaxValues, Phase);
        }


        /// <summary>
        /// Places any report as a subreport at the current position, following the same placement
        /// rule as the chart subreports.
        /// </summary>
        private void AddSubReport(XtraReport report)
        {
            XRSubreport _CurrentChartSubReport = new XRSubreport();
            _CurrentChartSubReport.TopF = _CurrentReportPosition;
            _CurrentChartSubReport.CanGrow = true;
            _CurrentChartSubReport.ReportSource = report;
            Detail.Controls.Add(_CurrentChartSubReport);
            _CurrentReportPosition += _CurrentChartSubReport.HeightF;
        }
        /// <summary>
        /// Adds a page break at the current position and moves the position past it.
        /// </summary>
        private void AddPageBreak()
        {
            XRPageBreak PageBreak = new XRPageBreak();
            PageBreak.TopF = _CurrentReportPosition;
            Detail.Controls.Add(PageBreak);
            _CurrentReportPosition += PageBreak.HeightF;
        }

        private void AddReportDetails()
        {
            SiteNameTextLabel.Text = _SiteName;
            // Creation time is taken when the report is built, as local time with a 24-hour clock.
            CraeteTimeTextLabel.Text = DateTime.Now.ToString("MM/dd/yyyy HH:mm");
        }
        #endregion
        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The Detail band holds the title, the site name and time labels and the
        /// cover image. The top margin holds a picture, and the bottom margin holds a gray line, a
        /// footer label and "Page {0} of {1}" numbering.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DemoPriredorReport));
            Detail = new DetailBand();
            CraeteTime = new XRLabel();
            CraeteTimeTextLabel = new XRLabel();
            SiteNameTextLabel = new XRLabel();
            xrLabel1 = new XRLabel();
            xrLabel3 = new XRLabel();
            ImagePQScada = new XRPictureBox();
            TopMargin = new TopMarginBand();
            xrPictureBox1 = new XRPictureBox();
            BottomMargin = new BottomMarginBand();
            PagerInfo = new XRPageInfo();
            xrLine1 = new XRLine();
            xrLabel2 = new XRLabel();
            ((ISupportInitialize)this).BeginInit();

            Detail.Controls.AddRange(new XRControl[] {
                CraeteTime,
                CraeteTimeTextLabel,
                SiteNameTextLabel,
                xrLabel1,
                xrLabel3,
                ImagePQScada});
            Detail.HeightF = 787.7084F;
            Detail.Name = "Detail";
            Detail.Padding = new PaddingInfo(0, 0, 0, 0, 100F);
            Detail.TextAlignment = TextAlignment.TopLeft;

            CraeteTime.Font = new Font("Times New Roman", 9.75F, FontStyle.Bold);
            CraeteTime.LocationFloat = new PointFloat(49.99998F, 112.5833F);
            CraeteTime.Name = "CraeteTime";
            CraeteTime.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
            CraeteTime.SizeF = new SizeF(127.0833F, 23F);
            CraeteTime.StylePriority.UseFont = false;
            CraeteTime.Text = "Create :";

            CraeteTimeTextLabel.LocationFloat = new PointFloat(173.9583F, 112.5833F);
            CraeteTimeTextLabel.Name = "CraeteTimeTextLabel";
            CraeteTimeTextLabel.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
            CraeteTimeTextLabel.SizeF = new SizeF(485.4166F, 23F);
            CraeteTimeTextLabel.Text = "CraeteTimeTextLabel";

            SiteNameTextLabel.LocationFloat = new PointFloat(173.9583F, 78.125F);
            SiteNameTextLabel.Name = "SiteNameTextLabel";
            SiteNameTextLabel.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
            SiteNameTextLabel.SizeF = new SizeF(294.7916F, 22.99999F);
            SiteNameTextLabel.Text = "SiteNameTextLabel";

            xrLabel1.Font = new Font("Times New Roman", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            xrLabel1.LocationFloat = new PointFloat(49.99998F, 10.00001F);
            xrLabel1.Name = "xrLabel1";
            xrLabel1.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
            xrLabel1.SizeF = new SizeF(581.25F, 32.375F);
            xrLabel1.StylePriority.UseFont = false;
            xrLabel1.StylePriority.UseTextAlignment = false;
            xrLabel1.Text = "Priredor Report";
            xrLabel1.TextAlignment = TextAlignment.MiddleCenter;

            xrLabel3.Font = new Font("Times New Roman", 9.75F, FontStyle.Bold);
            xrLabel3.LocationFloat = new PointFloat(48.95833F, 78.125F);
            xrLabel3.Name = "xrLabel3";
            xrLabel3.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
            xrLabel3.SizeF = new SizeF(127.0833F, 23F);
            xrLabel3.StylePriority.UseFont = false;
            xrLabel3.Text = "Site Name :";

            ImagePQScada.Image = (Image)resources.GetObject("ImagePQScada.Image");
            ImagePQScada.LocationFloat = new PointFloat(48.95833F, 174.0832F);
            ImagePQScada.Name = "ImagePQScada";
            ImagePQScada.SizeF = new SizeF(596.875F, 350.0835F);
            ImagePQScada.Sizing = ImageSizeMode.StretchImage;

            TopMargin.Controls.AddRange(new XRControl[] {
                xrPictureBox1});
            TopMargin.HeightF = 76F;
            TopMargin.Name = "TopMargin";
            TopMargin.Padding = new PaddingInfo(0, 0, 0, 0, 100F);
            TopMargin.TextAlignment = TextAlignment.TopLeft;

            xrPictureBox1.Image = (Image)resources.GetObject("xrPictureBox1.Image");
            xrPictureBox1.LocationFloat = new PointFloat(587.5F, 10.00001F);
            xrPictureBox1.Name = "xrPictureBox1";
            xrPictureBox1.SizeF = new SizeF(115.5001F, 48.58333F);
            xrPictureBox1.Sizing = ImageSizeMode.StretchImage;

            BottomMargin.Controls.AddRange(new XRControl[] {
                PagerInfo,
                xrLine1,
                xrLabel2});
            BottomMargin.Name = "BottomMargin";
            BottomMargin.Padding = new PaddingInfo(0, 0, 0, 0, 100F);
            BottomMargin.TextAlignment = TextAlignment.TopLeft;

            PagerInfo.Format = "Page {0} of {1}";
            PagerInfo.LocationFloat = new PointFloat(634.0417F, 48.00002F);
            PagerInfo.LockedInUserDesigner = true;
            PagerInfo.Name = "PagerInfo";
            PagerInfo.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
            PagerInfo.SizeF = new SizeF(79.95825F, 23F);

            xrLine1.BorderColor = Color.Gray;
            xrLine1.ForeColor = Color.Gray;
            xrLine1.LocationFloat = new PointFloat(0F, 25F);
            xrLine1.Name = "xrLine1";
            xrLine1.SizeF = new SizeF(714F, 23F);
            xrLine1.StylePriority.UseBorderColor = false;
            xrLine1.StylePriority.UseForeColor = false;

            xrLabel2.LocationFloat = new PointFloat(0F, 50F);
            xrLabel2.Name = "xrLabel2";
            xrLabel2.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
            xrLabel2.SizeF = new SizeF(156.25F, 23F);
            xrLabel2.Text = "Dorrator Lab ltd. 2010";

            Bands.AddRange(new Band[] {
                Detail,
                TopMargin,
                BottomMargin});
            Margins = new Margins(75, 61, 76, 100);
            Version = "10.1";
            ((ISupportInitialize)this).EndInit();
        }
        #endregion
    }
}
