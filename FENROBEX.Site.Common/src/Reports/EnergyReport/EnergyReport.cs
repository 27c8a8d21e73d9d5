/*
 * Builds a DevExpress report with a cover page and, for each node, energy sections stacked as
 * subreports in the Detail band. The constructor stores the data. CreatePDFFormat or
 * CreateExcelFormat fills the cover labels, puts a page break under the cover image and walks the
 * nodes in dictionary order, using each node's CodeEnergyType.P_IN meter. The PDF path adds four
 * chart sections per node, each followed by a break. The Excel path adds total and monthly tables,
 * a break, then the daily table and a break. All placement shares the running
 * _CurrentReportPosition offset, and AddPageFooter reveals the footer, which starts hidden.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Site.EnergyCollections;
using DevExpress.XtraReports.UI;
using System.ComponentModel;
using FENROBEX.Site.Common.Report.EnergyReport;


namespace FENROBEX.Site.Common.Reports.EnergyReport
{
    /// <summary>
    /// Cover page plus, per node, total, monthly and daily energy sections. Call CreatePDFFormat or
    /// CreateExcelFormat to fill the Detail band.
    /// </summary>
    public class EnergyReport : DevExpress.XtraReports.UI.XtraReport
    {
        #region Private Constant Fields

        private const int PAGE_HEADER_MARGIN = 30;
        private const int REPORT_HEADER_HEIGHT = 520;

        #endregion Private Constant Fields

        #region Private Properties

        /// <summary>
        /// Keyed by node name, then by energy type.
        /// </summary>
        private Dictionary<string, Dictionary<CodeEnergyType, TariffEnergyMeter>> NodeTariffEnergyMeterCollection
        {
            get;
            set;
        }

        private string SiteName
        {
            get;
            set;
        }

        private DateTime StartTime
        {
            get;
            set;
        }

        /// <summary>
        /// With StartTime, this is shown on the cover and passed to each node's total section in
        /// both formats.
        /// </summary>
        private DateTime EndTime
        {
            get;
            set;
        }

        /// <summary>
        /// Only passed on and displayed. No date in this class is shifted by it.
        /// </summary>
        private TimeSpan GMT
        {
            get;
            set;
        }
        #endregion Private Properties

        #region Private Fields

        /// <summary>
        /// Running top offset in the Detail band where the next control is placed.
        /// </summary>
        private float _CurrentReportPosition;

        #endregion Private Fields
        /// <summary>
        /// Stores the arguments as given, with no checks. The dictionary is kept by reference, so
        /// entries added before a Create call are included. A null dictionary first fails in
        /// AddReportDetails, on its Count.
        /// </summary>
        public EnergyReport(string site, Dictionary<string, Dictionary<CodeEnergyType, TariffEnergyMeter>> siteTariffEnergyMeter, DateTime startTime, DateTime endTime, TimeSpan gMT)
        {
            // Must run first because it creates the bands and labels that AddReportDetails and the
            // Create methods write to.
            InitializeComponent();
            SiteName = site;
            NodeTariffEnergyMeterCollection = siteTariffEnergyMeter;
            StartTime = startTime;
            EndTime = endTime;
            GMT = gMT;
            _CurrentReportPosition = 0;
        }

        public EnergyReport(string site, Dictionary<Common.TOU_Data.Tariff, float> testSiteTariffEnergyMeter)
        {

        }

        /// <summary>
        /// Each call appends controls to Detail and removes none. Calling it twice, or after
        /// CreateExcelFormat, repeats every section after the cover.
        /// </summary>
        public void CreatePDFFormat()
        {
            // Starts from the top of the Detail band. The cover controls are already placed by the
            // designer.
            _CurrentReportPosition = 0;
            
            AddReportDetails();
            
            DevExpress.XtraReports.UI.XRPageBreak xrPageBreakCover = new DevExpress.XtraReports.UI.XRPageBreak();
            if (NodeTariffEnergyMeterCollection.Count > 0)
            {
                // The break goes right under the cover image, which ends at 773.2084 (423.1249 +
                // 350.0835) inside the 807-high Detail band. That keeps the cover on a page of its
                // own.
                xrPageBreakCover.TopF = ImagePQScada.TopF + ImagePQScada.HeightF;
                Detail.Controls.Add(xrPageBreakCover);
            }
            // The position is read from the break even when the break was not added. That case
            // only arises with no nodes, when the loop below adds nothing.
            _CurrentReportPosition = xrPageBreakCover.TopF + xrPageBreakCover.HeightF;
            foreach (KeyValuePair<string, Dictionary<CodeEnergyType, TariffEnergyMeter>> nodeTariffEnergyMeter in NodeTariffEnergyMeterCollection)
            {
                // Only the Today meter of each node is reported. The indexer throws
                // KeyNotFoundException if a node has no Today entry.
                TariffEnergyMeter tariffEnergyMeter = nodeTariffEnergyMeter.Value[CodeEnergyType.P_IN];
                // The dictionary key is the node name. The period and GMT go only to this total
                // section, while the monthly and daily sections get just their data.
                var nodeForPDFCreator = new NodeEnergySubReport(nodeTariffEnergyMeter.Key, StartTime, EndTime, GMT);

                // The subreport is built before it becomes a ReportSource, so its layout is
                // complete when the report is laid out.
                nodeForPDFCreator.BuildTotalSubReport(tariffEnergyMeter.EnergyPerTariffValues);


                var xrSubreport1 = new XRSubreport();

                
                // Subreports are stacked by hand. Each one starts where the previous control
                // ended, so this order sets the page order.
                xrSubreport1.TopF = _CurrentReportPosition;
                xrSubreport1.CanGrow = true;
                xrSubreport1.ReportSource = nodeForPDFCreator;

                Detail.Controls.Add(xrSubreport1);

                // Only the control's set height is added here. Any extra height at print time
                // comes from CanGrow, not from this running position.
                _CurrentReportPosition += xrSubreport1.HeightF;

                // A break after every section starts each one on a new page. A node's first
                // section therefore never shares a page with the previous node's last one.
                var xrPageBreak1 = new DevExpress.XtraReports.UI.XRPageBreak();
                xrPageBreak1.TopF = _CurrentReportPosition;                
                Detail.Controls.Add(xrPageBreak1);
                _CurrentReportPosition += xrPageBreak1.HeightF;
                


                                

                // Takes the monthly values of the same P_IN meter used for the total above.
                var nodeMonthlyForPDFCreator = new NodeMonthlyEnergySubReport();
                nodeMonthlyForPDFCreator.BuildMonthlySubReport(tariffEnergyMeter.MonthlyEnergyPerTariffValues);

                var xrSubreport2 = new XRSubreport();

                
                xrSubreport2.TopF = _CurrentReportPosition;
                xrSubreport2.CanGrow = true;
                xrSubreport2.ReportSource = nodeMonthlyForPDFCreator;

                Detail.Controls.Add(xrSubreport2);

                _CurrentReportPosition += xrSubreport2.HeightF;


                var xrPageBreak2 = new DevExpress.XtraReports.UI.XRPageBreak();
                xrPageBreak2.TopF = _CurrentReportPosition;                
                Detail.Controls.Add(xrPageBreak2);
                _CurrentReportPosition += xrPageBreak2.HeightF;

                                

                // The daily data is built twice, as a bubble chart here and as a bar chart below.
                // Each gets its own page.
                var nodeDailyForPDFCreatorPercentage = new NodeDailyEnergySubReport(ViewType.Bubble);
                // Built separately from the bar version below, so the same daily values go through
                // BuildDailySubReport twice per node.
                nodeDailyForPDFCreatorPercentage.BuildDailySubReport(tariffEnergyMeter.DailyEnergyPerTariffValues);


                var xrSubreport3 = new XRSubreport();
                
                xrSubreport3.TopF = _CurrentReportPosition;
                xrSubreport3.CanGrow = true;
                xrSubreport3.ReportSource = nodeDailyForPDFCreatorPercentage;

                Detail.Controls.Add(xrSubreport3);

                _CurrentReportPosition += xrSubreport3.HeightF;

                
                var xrPageBreak3 = new DevExpress.XtraReports.UI.XRPageBreak();
                xrPageBreak3.TopF = _CurrentReportPosition;                
                Detail.Controls.Add(xrPageBreak3);
                _CurrentReportPosition += xrPageBreak3.HeightF;


                

                var nodeDailyForPDFCreator = new NodeDailyEnergySubReport(ViewType.Bar);
                // Same daily values as the bubble section, drawn as bars.
                nodeDailyForPDFCreator.BuildDailySubReport(tariffEnergyMeter.DailyEnergyPerTariffValues);

                var xrSubreport4 = new XRSubreport();
                
                xrSubreport4.TopF = _CurrentReportPosition;
                xrSubreport4.CanGrow = true;
                xrSubreport4.ReportSource = nodeDailyForPDFCreator;

                Detail.Controls.Add(xrSubreport4);

                _CurrentReportPosition += xrSubreport4.HeightF;


                var xrPageBreak4 = new DevExpress.XtraReports.UI.XRPageBreak();
                xrPageBreak4.TopF = _CurrentReportPosition;             
                Detail.Controls.Add(xrPageBreak4);
                // The last node's bar chart is followed by a break too, so every node ends with
                // one.
                _CurrentReportPosition += xrPageBreak4.HeightF;

                

               

            }
        }

        /// <summary>
        /// Like CreatePDFFormat, this only appends to Detail. Running both methods on one instance
        /// puts both layouts into the same report.
        /// </summary>
        public void CreateExcelFormat()
        {
            // Same cover handling as the PDF path, but sections are tables, added through
            // AddSubReport and AddPageBreak.
            _CurrentReportPosition = 0;          
            AddReportDetails();            
            
            // Unlike the PDF path, the cover break and the new position are both set only when
            // nodes exist. With none, the position stays 0 and the loop adds nothing.
            if (NodeTariffEnergyMeterCollection.Count > 0)
            {
                var xrPageBreakCover = new DevExpress.XtraReports.UI.XRPageBreak();
                // Same position as in the PDF path, just under ImagePQScada at 423.1249 + 350.0835
                // = 773.2084.
                xrPageBreakCover.TopF = ImagePQScada.TopF + ImagePQScada.HeightF;
                Detail.Controls.Add(xrPageBreakCover);
                _CurrentReportPosition = xrPageBreakCover.TopF + xrPageBreakCover.HeightF;
            }
            foreach (KeyValuePair<string, Dictionary<CodeEnergyType, TariffEnergyMeter>> nodeTariffEnergyMeter in NodeTariffEnergyMeterCollection)
            {
                // Throws KeyNotFoundException for a node with no P_IN entry, and the sections
                // added for earlier nodes stay in Detail.
                TariffEnergyMeter tariffEnergyMeter = nodeTariffEnergyMeter.Value[CodeEnergyType.P_IN];
                // Table counterpart of NodeEnergySubReport. It receives the node name, period and
                // GMT, while the monthly and daily tables receive only values.
                var nodeTotalEnergyTable = new NodeTotalEnergyTableSubReport(nodeTariffEnergyMeter.Key, StartTime, EndTime, GMT);

                nodeTotalEnergyTable.BuildReport(tariffEnergyMeter.EnergyPerTariffValues);
                //Add to the report:

                AddSubReport(nodeTotalEnergyTable);
                
                //Add to the report:
                var nodeMonthlyEnergyTable = new NodeMonthlyEnergyTableSubReport();
                nodeMonthlyEnergyTable.BuildReport(tariffEnergyMeter.MonthlyEnergyPerTariffValues);           

                // No break sits between the total and monthly tables, so they run on together.
                AddSubReport(nodeMonthlyEnergyTable);
                // Breaks come only after the monthly and daily tables, which gives two pages per
                // node.
                AddPageBreak();
                //Add to the report:
                var nodeDailyForExcelFormat = new NodeDailyEnergyTableSubReport();
                // Only one daily table is built here, unlike the two daily charts in the PDF path.
                nodeDailyForExcelFormat.BuildReport(tariffEnergyMeter.DailyEnergyPerTariffValues);
                AddSubReport(nodeDailyForExcelFormat);
                // Trailing break, so the next node's total table starts on a fresh page.
                AddPageBreak();
            }
        }
       
        /// <summary>
        /// The footer margin with its line, label and page numbers is hidden by the designer. Call
        /// this before printing or export to show it.
        /// </summary>
        public void AddPageFooter()
        {
            // InitializeComponent sets this band to Visible = false. Nothing in this class hides
            // it again once shown.
            this.BottomMargin.Visible = true;            
        }
       
        /// <summary>
        /// Places the subreport at the running position and advances it by the control's set
        /// height.
        /// </summary>
        private void AddSubReport(DevExpress.XtraReports.UI.XtraReport report)
        {
            var xrSubreport = new XRSubreport();

            
            // Reads the shared offset, so calls must come in page order. Each call reserves space
            // only for the control's set height.
            xrSubreport.TopF = _CurrentReportPosition;
            xrSubreport.CanGrow = true;
            xrSubreport.ReportSource = report;

            Detail.Controls.Add(xrSubreport);

            _CurrentReportPosition += xrSubreport.HeightF;            
        }
        /// <summary>
        /// Marks a page break at the running position so the next section starts a new page.
        /// </summary>
        private void AddPageBreak()
        {
            // Like the subreport helper, it advances the offset by the break's own height, so a
            // later control is placed just below it.
            var xrPageBreak2 = new DevExpress.XtraReports.UI.XRPageBreak();
            xrPageBreak2.TopF = _CurrentReportPosition;
            Detail.Controls.Add(xrPageBreak2);
            _CurrentReportPosition += xrPageBreak2.HeightF;
        }
        /// <summary>
        /// Fills the cover labels that the designer placed in Detail. Both Create methods call it
        /// before any section is added, so the cover shows the node count even when there are no
        /// nodes.
        /// </summary>
        private void AddReportDetails()
        {
            this.SiteNameTextLabel.Text = SiteName;
            // Local machine time, with no GMT offset applied.
            this.CraeteTimeTextLabel.Text = DateTime.Now.ToString("MM/dd/yyyy HH:mm");
            // Counts node keys, not meters, so a node whose dictionary lacks P_IN is still counted
            // here.
            this.NumberOfNodesTextLabel.Text = NodeTariffEnergyMeterCollection.Count.ToString();
            // Start and end are shown as given, without applying GMT.
            this.PeriodTimeTextLabel.Text = StartTime.ToString("MM/dd/yyyy HH:mm") + " - " + EndTime.ToString("MM/dd/yyyy HH:mm");
            // TimeSpan text is [-]hh:mm:ss, so 2 hours shows as "02:00:00" and minus 5 hours as
            // "-05:00:00".
            this.GMTTextLabel.Text = GMT.ToString();
        }

        #region Component Designer generated code

        /// <summary>
        /// components is never assigned in this class, so the check always fails and only
        /// base.Dispose does any work.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the designer layout. The 807-high Detail band holds the title, five caption and
        /// value label rows, and the cover image. The 95-high top margin holds the logo, and the
        /// 76-high bottom margin holds the footer line, text and page info. Margins(58, 71, 95, 76)
        /// are left, right, top and bottom, and the last two match the margin band heights.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EnergyReport));
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.GMTTextLabel = new DevExpress.XtraReports.UI.XRLabel();
            this.GMTLabel = new DevExpress.XtraReports.UI.XRLabel();
            this.ImagePQScada = new DevExpress.XtraReports.UI.XRPictureBox();
            this.PeriodTimeTextLabel = new DevExpress.XtraReports.UI.XRLabel();
            this.PeriodTime = new DevExpress.XtraReports.UI.XRLabel();
            this.NumberOfNodesTextLabel = new DevExpress.XtraReports.UI.XRLabel();
            this.NumberOfNodes = new DevExpress.XtraReports.UI.XRLabel();
            this.SiteNameTextLabel = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLabel3 = new DevExpress.XtraReports.UI.XRLabel();
            this.CraeteTimeTextLabel = new DevExpress.XtraReports.UI.XRLabel();
            this.CraeteTime = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLabel1 = new DevExpress.XtraReports.UI.XRLabel();
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.xrPictureBox1 = new DevExpress.XtraReports.UI.XRPictureBox();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            this.xrLine1 = new DevExpress.XtraReports.UI.XRLine();
            this.xrLabel2 = new DevExpress.XtraReports.UI.XRLabel();
            this.PagerInfo = new DevExpress.XtraReports.UI.XRPageInfo();
            this.formattingRule1 = new DevExpress.XtraReports.UI.FormattingRule();
            this.xrControlStyle1 = new DevExpress.XtraReports.UI.XRControlStyle();
            this.xrControlStyle2 = new DevExpress.XtraReports.UI.XRControlStyle();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // Detail
            // 
            this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.GMTTextLabel,
            this.GMTLabel,
            this.ImagePQScada,
            this.PeriodTimeTextLabel,
            this.PeriodTime,
            this.NumberOfNodesTextLabel,
            this.NumberOfNodes,
            this.SiteNameTextLabel,
            this.xrLabel3,
            this.CraeteTimeTextLabel,
            this.CraeteTime,
            this.xrLabel1});
            this.Detail.HeightF = 807F;
            this.Detail.KeepTogether = true;
            this.Detail.Name = "Detail";
            this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.Detail.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // GMTTextLabel
            // 
            this.GMTTextLabel.LocationFloat = new DevExpress.Utils.PointFloat(163.5417F, 245.8333F);
            this.GMTTextLabel.Name = "GMTTextLabel";
            this.GMTTextLabel.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.GMTTextLabel.SizeF = new System.Drawing.SizeF(294.7916F, 23F);
            this.GMTTextLabel.Text = "GMTTextLabel";
            // 
            // GMTLabel
            // 
            this.GMTLabel.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold);
            this.GMTLabel.LocationFloat = new DevExpress.Utils.PointFloat(35.41667F, 245.8333F);
            this.GMTLabel.Name = "GMTLabel";
            this.GMTLabel.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.GMTLabel.SizeF = new System.Drawing.SizeF(127.0833F, 22.99998F);
            this.GMTLabel.StylePriority.UseFont = false;
            this.GMTLabel.Text = "GMT :";
            // 
            // ImagePQScada
            // 
            this.ImagePQScada.Image = ((System.Drawing.Image)(resources.GetObject("ImagePQScada.Image")));
            this.ImagePQScada.LocationFloat = new DevExpress.Utils.PointFloat(52.08333F, 423.1249F);
            this.ImagePQScada.Name = "ImagePQScada";
            this.ImagePQScada.SizeF = new System.Drawing.SizeF(596.875F, 350.0835F);
            this.ImagePQScada.Sizing = DevExpress.XtraPrinting.ImageSizeMode.StretchImage;
            // 
            // PeriodTimeTextLabel
            // 
            this.PeriodTimeTextLabel.LocationFloat = new DevExpress.Utils.PointFloat(163.5417F, 210.375F);
            this.PeriodTimeTextLabel.Name = "PeriodTimeTextLabel";
            this.PeriodTimeTextLabel.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.PeriodTimeTextLabel.SizeF = new System.Drawing.SizeF(485.4166F, 22.99998F);
            this.PeriodTimeTextLabel.Text = "PeriodTimeTextLabel";
            // 
            // PeriodTime
            // 
            this.PeriodTime.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold);
            this.PeriodTime.LocationFloat = new DevExpress.Utils.PointFloat(35.41668F, 210.375F);
            this.PeriodTime.Name = "PeriodTime";
            this.PeriodTime.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.PeriodTime.SizeF = new System.Drawing.SizeF(127.0833F, 22.99998F);
            this.PeriodTime.StylePriority.UseFont = false;
            this.PeriodTime.Text = "Period Time :";
            // 
            // NumberOfNodesTextLabel
            // 
            this.NumberOfNodesTextLabel.LocationFloat = new DevExpress.Utils.PointFloat(163.5417F, 176F);
            this.NumberOfNodesTextLabel.Name = "NumberOfNodesTextLabel";
            this.NumberOfNodesTextLabel.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.NumberOfNodesTextLabel.SizeF = new System.Drawing.SizeF(485.4166F, 22.99997F);
            this.NumberOfNodesTextLabel.Text = "NumberOfNodesTextLabel";
            // 
            // NumberOfNodes
            // 
            this.NumberOfNodes.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold);
            this.NumberOfNodes.LocationFloat = new DevExpress.Utils.PointFloat(35.41667F, 176F);
            this.NumberOfNodes.Name = "NumberOfNodes";
            this.NumberOfNodes.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.NumberOfNodes.SizeF = new System.Drawing.SizeF(127.0833F, 23F);
            this.NumberOfNodes.StylePriority.UseFont = false;
            this.NumberOfNodes.Text = "Number Of Nodes :";
            // 
            // SiteNameTextLabel
            // 
            this.SiteNameTextLabel.LocationFloat = new DevExpress.Utils.PointFloat(163.5417F, 105.8333F);
            this.SiteNameTextLabel.Name = "SiteNameTextLabel";
            this.SiteNameTextLabel.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.SiteNameTextLabel.SizeF = new System.Drawing.SizeF(294.7916F, 22.99999F);
            this.SiteNameTextLabel.Text = "SiteNameTextLabel";
            // 
            // xrLabel3
            // 
            this.xrLabel3.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold);
            this.xrLabel3.LocationFloat = new DevExpress.Utils.PointFloat(35.41667F, 105.8333F);
            this.xrLabel3.Name = "xrLabel3";
            this.xrLabel3.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrLabel3.SizeF = new System.Drawing.SizeF(127.0833F, 23F);
            this.xrLabel3.StylePriority.UseFont = false;
            this.xrLabel3.Text = "Site Name :";
            // 
            // CraeteTimeTextLabel
            // 
            this.CraeteTimeTextLabel.LocationFloat = new DevExpress.Utils.PointFloat(163.5417F, 140.2917F);
            this.CraeteTimeTextLabel.Name = "CraeteTimeTextLabel";
            this.CraeteTimeTextLabel.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.CraeteTimeTextLabel.SizeF = new System.Drawing.SizeF(485.4166F, 23F);
            this.CraeteTimeTextLabel.Text = "CraeteTimeTextLabel";
            // 
            // CraeteTime
            // 
            this.CraeteTime.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold);
            this.CraeteTime.LocationFloat = new DevExpress.Utils.PointFloat(35.41667F, 140.2917F);
            this.CraeteTime.Name = "CraeteTime";
            this.CraeteTime.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.CraeteTime.SizeF = new System.Drawing.SizeF(127.0833F, 23F);
            this.CraeteTime.StylePriority.UseFont = false;
            this.CraeteTime.Text = "Create :";
            // 
            // xrLabel1
            // 
            this.xrLabel1.Font = new System.Drawing.Font("Times New Roman", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrLabel1.LocationFloat = new DevExpress.Utils.PointFloat(34.375F, 10.00001F);
            this.xrLabel1.Name = "xrLabel1";
            this.xrLabel1.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrLabel1.SizeF = new System.Drawing.SizeF(581.25F, 32.375F);
            this.xrLabel1.StylePriority.UseFont = false;
            this.xrLabel1.StylePriority.UseTextAlignment = false;
            this.xrLabel1.Text = "Energy Meter Report";
            this.xrLabel1.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // 
            // TopMargin
            // 
            this.TopMargin.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.xrPictureBox1});
            this.TopMargin.HeightF = 95F;
            this.TopMargin.Name = "TopMargin";
            this.TopMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.TopMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // xrPictureBox1
            // 
            this.xrPictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("xrPictureBox1.Image")));
            this.xrPictureBox1.LocationFloat = new DevExpress.Utils.PointFloat(598.0867F, 25.99999F);
            this.xrPictureBox1.Name = "xrPictureBox1";
            this.xrPictureBox1.SizeF = new System.Drawing.SizeF(122.9133F, 59F);
            this.xrPictureBox1.Sizing = DevExpress.XtraPrinting.ImageSizeMode.StretchImage;
            // 
            // BottomMargin
            // 
            this.BottomMargin.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.xrLine1,
            this.xrLabel2,
            this.PagerInfo});
            this.BottomMargin.HeightF = 76F;
            this.BottomMargin.Name = "BottomMargin";
            this.BottomMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.BottomMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            this.BottomMargin.Visible = false;
            // 
            // xrLine1
            // 
            this.xrLine1.BorderColor = System.Drawing.Color.Gray;
            this.xrLine1.ForeColor = System.Drawing.Color.Gray;
            this.xrLine1.LocationFloat = new DevExpress.Utils.PointFloat(0F, 9.999974F);
            this.xrLine1.Name = "xrLine1";
            this.xrLine1.SizeF = new System.Drawing.SizeF(705F, 23F);
            this.xrLine1.StylePriority.UseBorderColor = false;
            this.xrLine1.StylePriority.UseForeColor = false;
            // 
            // xrLabel2
            // 
            this.xrLabel2.LocationFloat = new DevExpress.Utils.PointFloat(0F, 32.99997F);
            this.xrLabel2.Name = "xrLabel2";
            this.xrLabel2.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrLabel2.SizeF = new System.Drawing.SizeF(156.25F, 23F);
            this.xrLabel2.Text = "Contoso Systems 2010";
            // 
            // PagerInfo
            // 
            this.PagerInfo.Format = "Page {0} of {1}";
            this.PagerInfo.LocationFloat = new DevExpress.Utils.PointFloat(625.0417F, 32.99999F);
            this.PagerInfo.LockedInUserDesigner = true;
            this.PagerInfo.Name = "PagerInfo";
            this.PagerInfo.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.PagerInfo.SizeF = new System.Drawing.SizeF(79.95825F, 23F);
            // 
            // formattingRule1
            // 
            this.formattingRule1.Name = "formattingRule1";
            // 
            // xrControlStyle1
            // 
            this.xrControlStyle1.Name = "xrControlStyle1";
            this.xrControlStyle1.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            // 
            // xrControlStyle2
            // 
            this.xrControlStyle2.Name = "xrControlStyle2";
            this.xrControlStyle2.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            // 
            // EnergyReport
            // 
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.Detail,
            this.TopMargin,
            this.BottomMargin});
            this.FormattingRuleSheet.AddRange(new DevExpress.XtraReports.UI.FormattingRule[] {
            this.formattingRule1});
            this.Margins = new System.Drawing.Printing.Margins(58, 71, 95, 76);
            this.StyleSheet.AddRange(new DevExpress.XtraReports.UI.XRControlStyle[] {
            this.xrControlStyle1,
            this.xrControlStyle2});
            this.Version = "10.1";
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion


        #region Component Designer generated code

        /// <summary>
        /// Stays null, since nothing in this class assigns it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds the designer's cover controls plus every page break and subreport that the Create
        /// methods add at run time.
        /// </summary>
        private DevExpress.XtraReports.UI.DetailBand Detail;
        private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
        /// <summary>
        /// Starts with Visible = false, so the line, text and page numbers print only after
        /// AddPageFooter.
        /// </summary>
        private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
        private DevExpress.XtraReports.UI.XRLabel xrLabel1;
        /// <summary>
        /// Gets the creation time from AddReportDetails, and its caption label CraeteTime sits
        /// beside it at the same height.
        /// </summary>
        private DevExpress.XtraReports.UI.XRLabel CraeteTimeTextLabel;
        private DevExpress.XtraReports.UI.XRLabel CraeteTime;
        private DevExpress.XtraReports.UI.XRLabel SiteNameTextLabel;
        private DevExpress.XtraReports.UI.XRLabel xrLabel3;
        private DevExpress.XtraReports.UI.XRPageInfo PagerInfo;
        private DevExpress.XtraReports.UI.XRLabel xrLabel2;
        private DevExpress.XtraReports.UI.FormattingRule formattingRule1;
        private DevExpress.XtraReports.UI.XRPictureBox xrPictureBox1;
        private DevExpress.XtraReports.UI.XRLabel NumberOfNodesTextLabel;
        private DevExpress.XtraReports.UI.XRLabel NumberOfNodes;
        private DevExpress.XtraReports.UI.XRLabel PeriodTimeTextLabel;
        private DevExpress.XtraReports.UI.XRLabel PeriodTime;
        private DevExpress.XtraReports.UI.XRControlStyle xrControlStyle1;
        private DevExpress.XtraReports.UI.XRControlStyle xrControlStyle2;
        private DevExpress.XtraReports.UI.XRLine xrLine1;
        /// <summary>
        /// Its top plus its height gives where the cover page break is placed in both formats, so
        /// moving or resizing it moves where the first node starts.
        /// </summary>
        private DevExpress.XtraReports.UI.XRPictureBox ImagePQScada;
        /// <summary>
        /// Shows the GMT offset in TimeSpan text form.
        /// </summary>
        private DevExpress.XtraReports.UI.XRLabel GMTTextLabel;
        private DevExpress.XtraReports.UI.XRLabel GMTLabel;

        #endregion
    }
}
