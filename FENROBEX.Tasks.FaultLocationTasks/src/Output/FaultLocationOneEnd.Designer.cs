namespace FENROBEX.Tasks.FaultLocationTasks.Output
{
    public partial class FaultLocationOneEnd
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FaultLocationOneEnd));
            DevExpress.DataAccess.ObjectBinding.ObjectConstructorInfo objectConstructorInfo1 = new DevExpress.DataAccess.ObjectBinding.ObjectConstructorInfo();
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.xrLineNameTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLineNameValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrTriggerSourceValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrTriggerSourceTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.xrMultipleFaultsSubreport = new DevExpress.XtraReports.UI.XRSubreport();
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
            this.xrWaveformCurrent = new DevExpress.XtraReports.UI.XRChart();
            this.xrChartVoltage = new DevExpress.XtraReports.UI.XRChart();
            this.xrCurrentWaveformCaption = new DevExpress.XtraReports.UI.XRLabel();
            this.xrVoltageWaveformCaption = new DevExpress.XtraReports.UI.XRLabel();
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
            this.xrConfigurationVirtualNameValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrConfigurationNetworkTopologyValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrConfigurationNetworkNominalValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrConfigurationDeviceTypeValue = new DevExpress.XtraReports.UI.XRLabel();
            this.xrLabel1 = new DevExpress.XtraReports.UI.XRLabel();
            this.xrConfigurationDeviceTypeTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.xrConfigurationNetworkNominalTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.xrConfigurationNetworkTopologyTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.xrConfigurationSectionComponentNameTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.xrConfigurationSectionTitle = new DevExpress.XtraReports.UI.XRLabel();
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            this.xrLogPictureBox = new DevExpress.XtraReports.UI.XRPictureBox();
            this.PageHeader = new DevExpress.XtraReports.UI.PageHeaderBand();
            this.objectDataSource1 = new DevExpress.DataAccess.ObjectBinding.ObjectDataSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.xrResistanceChart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xrDistanceChart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xrWaveformCurrent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xrChartVoltage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.objectDataSource1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // Detail
            // 
            this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.xrLineNameTitle,
            this.xrLineNameValue,
            this.xrTriggerSourceValue,
            this.xrTriggerSourceTitle,
            this.xrMultipleFaultsSubreport,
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
            this.xrWaveformCurrent,
            this.xrChartVoltage,
            this.xrCurrentWaveformCaption,
            this.xrVoltageWaveformCaption,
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
            this.xrConfigurationVirtualNameValue,
            this.xrConfigurationNetworkTopologyValue,
            this.xrConfigurationNetworkNominalValue,
            this.xrConfigurationDeviceTypeValue,
            this.xrLabel1,
            this.xrConfigurationDeviceTypeTitle,
            this.xrConfigurationNetworkNominalTitle,
            this.xrConfigurationNetworkTopologyTitle,
            this.xrConfigurationSectionComponentNameTitle,
            this.xrConfigurationSectionTitle});
            this.Detail.Dpi = 254F;
            this.Detail.HeightF = 5241.396F;
            this.Detail.HierarchyPrintOptions.Indent = 20F;
            this.Detail.Name = "Detail";
            this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 254F);
            this.Detail.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // xrLineNameTitle
            // 
            this.xrLineNameTitle.Dpi = 254F;
            this.xrLineNameTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrLineNameTitle.LocationFloat = new DevExpress.Utils.PointFloat(1004.888F, 650.24F);
            this.xrLineNameTitle.Name = "xrLineNameTitle";
            this.xrLineNameTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrLineNameTitle.SizeF = new System.Drawing.SizeF(383.6459F, 58.41998F);
            this.xrLineNameTitle.StylePriority.UseFont = false;
            this.xrLineNameTitle.Text = "Line Name :";
            // 
            // xrLineNameValue
            // 
            this.xrLineNameValue.Dpi = 254F;
            this.xrLineNameValue.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrLineNameValue.LocationFloat = new DevExpress.Utils.PointFloat(1395.942F, 650.24F);
            this.xrLineNameValue.Name = "xrLineNameValue";
            this.xrLineNameValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrLineNameValue.SizeF = new System.Drawing.SizeF(378.3541F, 58.41998F);
            this.xrLineNameValue.StylePriority.UseFont = false;
            // 
            // xrTriggerSourceValue
            // 
            this.xrTriggerSourceValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrTriggerSourceValue.Dpi = 254F;
            this.xrTriggerSourceValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrTriggerSourceValue.LocationFloat = new DevExpress.Utils.PointFloat(383.6461F, 533.4F);
            this.xrTriggerSourceValue.Name = "xrTriggerSourceValue";
            this.xrTriggerSourceValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrTriggerSourceValue.SizeF = new System.Drawing.SizeF(505.3541F, 58.42001F);
            this.xrTriggerSourceValue.StylePriority.UseBorderColor = false;
            this.xrTriggerSourceValue.StylePriority.UseFont = false;
            this.xrTriggerSourceValue.StylePriority.UseTextAlignment = false;
            this.xrTriggerSourceValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrTriggerSourceTitle
            // 
            this.xrTriggerSourceTitle.BorderColor = System.Drawing.Color.Transparent;
            this.xrTriggerSourceTitle.Dpi = 254F;
            this.xrTriggerSourceTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrTriggerSourceTitle.LocationFloat = new DevExpress.Utils.PointFloat(0.0001296997F, 533.4F);
            this.xrTriggerSourceTitle.Name = "xrTriggerSourceTitle";
            this.xrTriggerSourceTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrTriggerSourceTitle.SizeF = new System.Drawing.SizeF(383.6459F, 58.42001F);
            this.xrTriggerSourceTitle.StylePriority.UseBorderColor = false;
            this.xrTriggerSourceTitle.StylePriority.UseFont = false;
            this.xrTriggerSourceTitle.StylePriority.UseTextAlignment = false;
            this.xrTriggerSourceTitle.Text = "Trigger Source:";
            this.xrTriggerSourceTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrMultipleFaultsSubreport
            // 
            this.xrMultipleFaultsSubreport.Dpi = 254F;
            this.xrMultipleFaultsSubreport.LocationFloat = new DevExpress.Utils.PointFloat(0F, 1312.228F);
            this.xrMultipleFaultsSubreport.Name = "xrMultipleFaultsSubreport";
            this.xrMultipleFaultsSubreport.SizeF = new System.Drawing.SizeF(1899.92F, 394.4409F);
            // 
            // xrLabel2
            // 
            this.xrLabel2.BackColor = System.Drawing.Color.LightGray;
            this.xrLabel2.Dpi = 254F;
            this.xrLabel2.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrLabel2.ForeColor = System.Drawing.Color.Blue;
            this.xrLabel2.LocationFloat = new DevExpress.Utils.PointFloat(0F, 4126.101F);
            this.xrLabel2.Name = "xrLabel2";
            this.xrLabel2.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrLabel2.SizeF = new System.Drawing.SizeF(1896.216F, 74.29492F);
            this.xrLabel2.StylePriority.UseBackColor = false;
            this.xrLabel2.StylePriority.UseFont = false;
            this.xrLabel2.StylePriority.UseForeColor = false;
            this.xrLabel2.StylePriority.UseTextAlignment = false;
            this.xrLabel2.Text = "Stable fault resistance";
            this.xrLabel2.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            this.xrLabel2.Visible = false;
            // 
            // xrResistanceChart
            // 
            this.xrResistanceChart.BorderColor = System.Drawing.Color.Black;
            this.xrResistanceChart.Borders = DevExpress.XtraPrinting.BorderSide.None;
            this.xrResistanceChart.Dpi = 254F;
            this.xrResistanceChart.Legend.Name = "Default Legend";
            this.xrResistanceChart.LocationFloat = new DevExpress.Utils.PointFloat(0F, 4200.396F);
            this.xrResistanceChart.Name = "xrResistanceChart";
            this.xrResistanceChart.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            this.xrResistanceChart.SeriesTemplate.SeriesColorizer = null;
            this.xrResistanceChart.SizeF = new System.Drawing.SizeF(1896.216F, 1016F);
            this.xrResistanceChart.Visible = false;
            // 
            // xrAdditionalPageBreak
            // 
            this.xrAdditionalPageBreak.Dpi = 254F;
            this.xrAdditionalPageBreak.LocationFloat = new DevExpress.Utils.PointFloat(0F, 4121.021F);
            this.xrAdditionalPageBreak.Name = "xrAdditionalPageBreak";
            this.xrAdditionalPageBreak.Visible = false;
            // 
            // xrFaultDistanceMessage
            // 
            this.xrFaultDistanceMessage.Dpi = 254F;
            this.xrFaultDistanceMessage.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrFaultDistanceMessage.LocationFloat = new DevExpress.Utils.PointFloat(261.9375F, 1185.333F);
            this.xrFaultDistanceMessage.Name = "xrFaultDistanceMessage";
            this.xrFaultDistanceMessage.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrFaultDistanceMessage.SizeF = new System.Drawing.SizeF(1128.924F, 58.42004F);
            this.xrFaultDistanceMessage.StylePriority.UseFont = false;
            this.xrFaultDistanceMessage.StylePriority.UseTextAlignment = false;
            this.xrFaultDistanceMessage.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomCenter;
            // 
            // xrDistance
            // 
            this.xrDistance.Dpi = 254F;
            this.xrDistance.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrDistance.LocationFloat = new DevExpress.Utils.PointFloat(511.1753F, 1093.152F);
            this.xrDistance.Name = "xrDistance";
            this.xrDistance.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrDistance.SizeF = new System.Drawing.SizeF(759.3542F, 58.42004F);
            this.xrDistance.StylePriority.UseFont = false;
            this.xrDistance.StylePriority.UseTextAlignment = false;
            this.xrDistance.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomCenter;
            // 
            // xrLineValidDistance
            // 
            this.xrLineValidDistance.BorderColor = System.Drawing.Color.Green;
            this.xrLineValidDistance.BorderWidth = 1F;
            this.xrLineValidDistance.Dpi = 254F;
            this.xrLineValidDistance.ForeColor = System.Drawing.Color.Green;
            this.xrLineValidDistance.LineWidth = 3F;
            this.xrLineValidDistance.LocationFloat = new DevExpress.Utils.PointFloat(891.6459F, 1016F);
            this.xrLineValidDistance.Name = "xrLineValidDistance";
            this.xrLineValidDistance.SizeF = new System.Drawing.SizeF(508F, 58.42004F);
            this.xrLineValidDistance.StylePriority.UseBorderColor = false;
            this.xrLineValidDistance.StylePriority.UseBorderWidth = false;
            this.xrLineValidDistance.StylePriority.UseForeColor = false;
            // 
            // xrLineFaultDistance
            // 
            this.xrLineFaultDistance.BorderColor = System.Drawing.Color.OrangeRed;
            this.xrLineFaultDistance.Dpi = 254F;
            this.xrLineFaultDistance.ForeColor = System.Drawing.Color.OrangeRed;
            this.xrLineFaultDistance.LineWidth = 3F;
            this.xrLineFaultDistance.LocationFloat = new DevExpress.Utils.PointFloat(383.6459F, 1016F);
            this.xrLineFaultDistance.Name = "xrLineFaultDistance";
            this.xrLineFaultDistance.SizeF = new System.Drawing.SizeF(507.9999F, 58.42004F);
            this.xrLineFaultDistance.StylePriority.UseBorderColor = false;
            this.xrLineFaultDistance.StylePriority.UseForeColor = false;
            // 
            // xrPictureBox1
            // 
            this.xrPictureBox1.Dpi = 254F;
            this.xrPictureBox1.ImageSource = new DevExpress.XtraPrinting.Drawing.ImageSource("img", resources.GetString("xrPictureBox1.ImageSource"));
            this.xrPictureBox1.LocationFloat = new DevExpress.Utils.PointFloat(261.9375F, 986.8956F);
            this.xrPictureBox1.Name = "xrPictureBox1";
            this.xrPictureBox1.SizeF = new System.Drawing.SizeF(121.7084F, 119.2742F);
            this.xrPictureBox1.Sizing = DevExpress.XtraPrinting.ImageSizeMode.StretchImage;
            // 
            // xrLineImpedanceCaption
            // 
            this.xrLineImpedanceCaption.Dpi = 254F;
            this.xrLineImpedanceCaption.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrLineImpedanceCaption.LocationFloat = new DevExpress.Utils.PointFloat(0F, 708.66F);
            this.xrLineImpedanceCaption.Name = "xrLineImpedanceCaption";
            this.xrLineImpedanceCaption.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrLineImpedanceCaption.SizeF = new System.Drawing.SizeF(383.6459F, 58.41998F);
            this.xrLineImpedanceCaption.StylePriority.UseFont = false;
            this.xrLineImpedanceCaption.Text = "Line impedances:";
            // 
            // xrLenghtValue
            // 
            this.xrLenghtValue.Dpi = 254F;
            this.xrLenghtValue.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrLenghtValue.LocationFloat = new DevExpress.Utils.PointFloat(391.0538F, 650.24F);
            this.xrLenghtValue.Name = "xrLenghtValue";
            this.xrLenghtValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrLenghtValue.SizeF = new System.Drawing.SizeF(378.3541F, 58.41998F);
            this.xrLenghtValue.StylePriority.UseFont = false;
            // 
            // xrLengthTitle
            // 
            this.xrLengthTitle.Dpi = 254F;
            this.xrLengthTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrLengthTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 650.24F);
            this.xrLengthTitle.Name = "xrLengthTitle";
            this.xrLengthTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrLengthTitle.SizeF = new System.Drawing.SizeF(383.6459F, 58.41998F);
            this.xrLengthTitle.StylePriority.UseFont = false;
            this.xrLengthTitle.Text = "Line Length :";
            // 
            // xrFaultTypeLabel
            // 
            this.xrFaultTypeLabel.BorderColor = System.Drawing.Color.Transparent;
            this.xrFaultTypeLabel.Dpi = 254F;
            this.xrFaultTypeLabel.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrFaultTypeLabel.LocationFloat = new DevExpress.Utils.PointFloat(1007.216F, 474.98F);
            this.xrFaultTypeLabel.Name = "xrFaultTypeLabel";
            this.xrFaultTypeLabel.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrFaultTypeLabel.SizeF = new System.Drawing.SizeF(383.6459F, 58.42001F);
            this.xrFaultTypeLabel.StylePriority.UseBorderColor = false;
            this.xrFaultTypeLabel.StylePriority.UseFont = false;
            this.xrFaultTypeLabel.StylePriority.UseTextAlignment = false;
            this.xrFaultTypeLabel.Text = "Fault type:";
            this.xrFaultTypeLabel.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrFaultTypeValue
            // 
            this.xrFaultTypeValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrFaultTypeValue.Dpi = 254F;
            this.xrFaultTypeValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrFaultTypeValue.LocationFloat = new DevExpress.Utils.PointFloat(1390.862F, 474.98F);
            this.xrFaultTypeValue.Name = "xrFaultTypeValue";
            this.xrFaultTypeValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrFaultTypeValue.SizeF = new System.Drawing.SizeF(505.3541F, 58.42001F);
            this.xrFaultTypeValue.StylePriority.UseBorderColor = false;
            this.xrFaultTypeValue.StylePriority.UseFont = false;
            this.xrFaultTypeValue.StylePriority.UseTextAlignment = false;
            this.xrFaultTypeValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrAlgorithmValue
            // 
            this.xrAlgorithmValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrAlgorithmValue.Dpi = 254F;
            this.xrAlgorithmValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrAlgorithmValue.LocationFloat = new DevExpress.Utils.PointFloat(383.6459F, 474.98F);
            this.xrAlgorithmValue.Name = "xrAlgorithmValue";
            this.xrAlgorithmValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrAlgorithmValue.SizeF = new System.Drawing.SizeF(505.3541F, 58.42001F);
            this.xrAlgorithmValue.StylePriority.UseBorderColor = false;
            this.xrAlgorithmValue.StylePriority.UseFont = false;
            this.xrAlgorithmValue.StylePriority.UseTextAlignment = false;
            this.xrAlgorithmValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrAlgorithmCaption
            // 
            this.xrAlgorithmCaption.BorderColor = System.Drawing.Color.Transparent;
            this.xrAlgorithmCaption.Dpi = 254F;
            this.xrAlgorithmCaption.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrAlgorithmCaption.LocationFloat = new DevExpress.Utils.PointFloat(0F, 474.98F);
            this.xrAlgorithmCaption.Name = "xrAlgorithmCaption";
            this.xrAlgorithmCaption.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrAlgorithmCaption.SizeF = new System.Drawing.SizeF(383.6459F, 58.42001F);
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
            this.xrDistanceChart.Dpi = 254F;
            this.xrDistanceChart.Legend.Name = "Default Legend";
            this.xrDistanceChart.LocationFloat = new DevExpress.Utils.PointFloat(7.407917F, 3433.951F);
            this.xrDistanceChart.Name = "xrDistanceChart";
            this.xrDistanceChart.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            this.xrDistanceChart.SeriesTemplate.SeriesColorizer = null;
            this.xrDistanceChart.SizeF = new System.Drawing.SizeF(1892.512F, 687.0693F);
            // 
            // xrDistanceChartTitle
            // 
            this.xrDistanceChartTitle.BackColor = System.Drawing.Color.LightGray;
            this.xrDistanceChartTitle.Dpi = 254F;
            this.xrDistanceChartTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrDistanceChartTitle.ForeColor = System.Drawing.Color.Blue;
            this.xrDistanceChartTitle.LocationFloat = new DevExpress.Utils.PointFloat(3.704171F, 3375.531F);
            this.xrDistanceChartTitle.Name = "xrDistanceChartTitle";
            this.xrDistanceChartTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrDistanceChartTitle.SizeF = new System.Drawing.SizeF(1896.216F, 58.41992F);
            this.xrDistanceChartTitle.StylePriority.UseBackColor = false;
            this.xrDistanceChartTitle.StylePriority.UseFont = false;
            this.xrDistanceChartTitle.StylePriority.UseForeColor = false;
            this.xrDistanceChartTitle.StylePriority.UseTextAlignment = false;
            this.xrDistanceChartTitle.Text = "Distance chart";
            this.xrDistanceChartTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // 
            // xrWaveformCurrent
            // 
            this.xrWaveformCurrent.BorderColor = System.Drawing.Color.Black;
            this.xrWaveformCurrent.Borders = DevExpress.XtraPrinting.BorderSide.None;
            this.xrWaveformCurrent.Dpi = 254F;
            this.xrWaveformCurrent.Legend.Name = "Default Legend";
            this.xrWaveformCurrent.LocationFloat = new DevExpress.Utils.PointFloat(7.407917F, 2809.323F);
            this.xrWaveformCurrent.Name = "xrWaveformCurrent";
            this.xrWaveformCurrent.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            this.xrWaveformCurrent.SeriesTemplate.SeriesColorizer = null;
            this.xrWaveformCurrent.SizeF = new System.Drawing.SizeF(1892.512F, 566.2083F);
            // 
            // xrChartVoltage
            // 
            this.xrChartVoltage.BorderColor = System.Drawing.Color.Black;
            this.xrChartVoltage.Borders = DevExpress.XtraPrinting.BorderSide.None;
            this.xrChartVoltage.Dpi = 254F;
            this.xrChartVoltage.Legend.Name = "Default Legend";
            this.xrChartVoltage.LocationFloat = new DevExpress.Utils.PointFloat(7.407615F, 2123.84F);
            this.xrChartVoltage.Name = "xrChartVoltage";
            this.xrChartVoltage.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            this.xrChartVoltage.SeriesTemplate.SeriesColorizer = null;
            this.xrChartVoltage.SizeF = new System.Drawing.SizeF(1892.512F, 627.0626F);
            // 
            // xrCurrentWaveformCaption
            // 
            this.xrCurrentWaveformCaption.BackColor = System.Drawing.Color.LightGray;
            this.xrCurrentWaveformCaption.Dpi = 254F;
            this.xrCurrentWaveformCaption.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrCurrentWaveformCaption.ForeColor = System.Drawing.Color.Blue;
            this.xrCurrentWaveformCaption.LocationFloat = new DevExpress.Utils.PointFloat(3.704171F, 2750.903F);
            this.xrCurrentWaveformCaption.Name = "xrCurrentWaveformCaption";
            this.xrCurrentWaveformCaption.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrCurrentWaveformCaption.SizeF = new System.Drawing.SizeF(1896.216F, 58.42017F);
            this.xrCurrentWaveformCaption.StylePriority.UseBackColor = false;
            this.xrCurrentWaveformCaption.StylePriority.UseFont = false;
            this.xrCurrentWaveformCaption.StylePriority.UseForeColor = false;
            this.xrCurrentWaveformCaption.StylePriority.UseTextAlignment = false;
            this.xrCurrentWaveformCaption.Text = "Waveform current";
            this.xrCurrentWaveformCaption.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // 
            // xrVoltageWaveformCaption
            // 
            this.xrVoltageWaveformCaption.BackColor = System.Drawing.Color.LightGray;
            this.xrVoltageWaveformCaption.Dpi = 254F;
            this.xrVoltageWaveformCaption.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrVoltageWaveformCaption.ForeColor = System.Drawing.Color.Blue;
            this.xrVoltageWaveformCaption.LocationFloat = new DevExpress.Utils.PointFloat(3.704171F, 2065.42F);
            this.xrVoltageWaveformCaption.Name = "xrVoltageWaveformCaption";
            this.xrVoltageWaveformCaption.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrVoltageWaveformCaption.SizeF = new System.Drawing.SizeF(1896.216F, 58.41992F);
            this.xrVoltageWaveformCaption.StylePriority.UseBackColor = false;
            this.xrVoltageWaveformCaption.StylePriority.UseFont = false;
            this.xrVoltageWaveformCaption.StylePriority.UseForeColor = false;
            this.xrVoltageWaveformCaption.StylePriority.UseTextAlignment = false;
            this.xrVoltageWaveformCaption.Text = "Waveform voltage";
            this.xrVoltageWaveformCaption.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // 
            // xrPageBreak1
            // 
            this.xrPageBreak1.Dpi = 254F;
            this.xrPageBreak1.LocationFloat = new DevExpress.Utils.PointFloat(0F, 2060.34F);
            this.xrPageBreak1.Name = "xrPageBreak1";
            // 
            // xrErrorMessage
            // 
            this.xrErrorMessage.Dpi = 254F;
            this.xrErrorMessage.ForeColor = System.Drawing.Color.Red;
            this.xrErrorMessage.LocationFloat = new DevExpress.Utils.PointFloat(0.0001211166F, 841.1631F);
            this.xrErrorMessage.Name = "xrErrorMessage";
            this.xrErrorMessage.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrErrorMessage.SizeF = new System.Drawing.SizeF(1899.92F, 145.7325F);
            this.xrErrorMessage.StylePriority.UseForeColor = false;
            this.xrErrorMessage.StylePriority.UseTextAlignment = false;
            this.xrErrorMessage.Text = "xrErrorMessage";
            this.xrErrorMessage.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            this.xrErrorMessage.Visible = false;
            // 
            // xrLineInformationSubreport
            // 
            this.xrLineInformationSubreport.Dpi = 254F;
            this.xrLineInformationSubreport.LocationFloat = new DevExpress.Utils.PointFloat(0.0001211166F, 799.0416F);
            this.xrLineInformationSubreport.Name = "xrLineInformationSubreport";
            this.xrLineInformationSubreport.SizeF = new System.Drawing.SizeF(1896.216F, 39.89935F);
            // 
            // xrLabel10
            // 
            this.xrLabel10.BackColor = System.Drawing.Color.LightGray;
            this.xrLabel10.Dpi = 254F;
            this.xrLabel10.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrLabel10.ForeColor = System.Drawing.Color.Blue;
            this.xrLabel10.LocationFloat = new DevExpress.Utils.PointFloat(0F, 591.82F);
            this.xrLabel10.Name = "xrLabel10";
            this.xrLabel10.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrLabel10.SizeF = new System.Drawing.SizeF(1899.92F, 58.41998F);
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
            this.xrReportStartTimeTitle.Dpi = 254F;
            this.xrReportStartTimeTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrReportStartTimeTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 358.14F);
            this.xrReportStartTimeTitle.Name = "xrReportStartTimeTitle";
            this.xrReportStartTimeTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrReportStartTimeTitle.SizeF = new System.Drawing.SizeF(383.6459F, 58.41998F);
            this.xrReportStartTimeTitle.StylePriority.UseBorderColor = false;
            this.xrReportStartTimeTitle.StylePriority.UseFont = false;
            this.xrReportStartTimeTitle.StylePriority.UseTextAlignment = false;
            this.xrReportStartTimeTitle.Text = "Start Time:";
            this.xrReportStartTimeTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrReportEndTimeTitle
            // 
            this.xrReportEndTimeTitle.BorderColor = System.Drawing.Color.Transparent;
            this.xrReportEndTimeTitle.Dpi = 254F;
            this.xrReportEndTimeTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrReportEndTimeTitle.LocationFloat = new DevExpress.Utils.PointFloat(1004.57F, 358.14F);
            this.xrReportEndTimeTitle.Name = "xrReportEndTimeTitle";
            this.xrReportEndTimeTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrReportEndTimeTitle.SizeF = new System.Drawing.SizeF(386.2916F, 58.41998F);
            this.xrReportEndTimeTitle.StylePriority.UseBorderColor = false;
            this.xrReportEndTimeTitle.StylePriority.UseFont = false;
            this.xrReportEndTimeTitle.StylePriority.UseTextAlignment = false;
            this.xrReportEndTimeTitle.Text = "End Time:";
            this.xrReportEndTimeTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrLGMTTitle
            // 
            this.xrLGMTTitle.BorderColor = System.Drawing.Color.Transparent;
            this.xrLGMTTitle.Dpi = 254F;
            this.xrLGMTTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrLGMTTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 416.56F);
            this.xrLGMTTitle.Name = "xrLGMTTitle";
            this.xrLGMTTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrLGMTTitle.SizeF = new System.Drawing.SizeF(383.6459F, 58.42001F);
            this.xrLGMTTitle.StylePriority.UseBorderColor = false;
            this.xrLGMTTitle.StylePriority.UseFont = false;
            this.xrLGMTTitle.StylePriority.UseTextAlignment = false;
            this.xrLGMTTitle.Text = "GMT:";
            this.xrLGMTTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrReportVersionLAbleTittle
            // 
            this.xrReportVersionLAbleTittle.BorderColor = System.Drawing.Color.Transparent;
            this.xrReportVersionLAbleTittle.Dpi = 254F;
            this.xrReportVersionLAbleTittle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrReportVersionLAbleTittle.LocationFloat = new DevExpress.Utils.PointFloat(1004.57F, 416.56F);
            this.xrReportVersionLAbleTittle.Name = "xrReportVersionLAbleTittle";
            this.xrReportVersionLAbleTittle.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrReportVersionLAbleTittle.SizeF = new System.Drawing.SizeF(386.2916F, 58.42001F);
            this.xrReportVersionLAbleTittle.StylePriority.UseBorderColor = false;
            this.xrReportVersionLAbleTittle.StylePriority.UseFont = false;
            this.xrReportVersionLAbleTittle.StylePriority.UseTextAlignment = false;
            this.xrReportVersionLAbleTittle.Text = "Report Version:";
            this.xrReportVersionLAbleTittle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrReportVersionValue
            // 
            this.xrReportVersionValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrReportVersionValue.Dpi = 254F;
            this.xrReportVersionValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrReportVersionValue.LocationFloat = new DevExpress.Utils.PointFloat(1395.942F, 416.5597F);
            this.xrReportVersionValue.Name = "xrReportVersionValue";
            this.xrReportVersionValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrReportVersionValue.SizeF = new System.Drawing.SizeF(500.2744F, 58.42001F);
            this.xrReportVersionValue.StylePriority.UseBorderColor = false;
            this.xrReportVersionValue.StylePriority.UseFont = false;
            this.xrReportVersionValue.StylePriority.UseTextAlignment = false;
            this.xrReportVersionValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrGMTValue
            // 
            this.xrGMTValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrGMTValue.Dpi = 254F;
            this.xrGMTValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrGMTValue.LocationFloat = new DevExpress.Utils.PointFloat(383.6459F, 416.56F);
            this.xrGMTValue.Name = "xrGMTValue";
            this.xrGMTValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrGMTValue.SizeF = new System.Drawing.SizeF(505.3541F, 58.42001F);
            this.xrGMTValue.StylePriority.UseBorderColor = false;
            this.xrGMTValue.StylePriority.UseFont = false;
            this.xrGMTValue.StylePriority.UseTextAlignment = false;
            this.xrGMTValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrReportEndTimeValue
            // 
            this.xrReportEndTimeValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrReportEndTimeValue.Dpi = 254F;
            this.xrReportEndTimeValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrReportEndTimeValue.LocationFloat = new DevExpress.Utils.PointFloat(1395.942F, 358.14F);
            this.xrReportEndTimeValue.Name = "xrReportEndTimeValue";
            this.xrReportEndTimeValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrReportEndTimeValue.SizeF = new System.Drawing.SizeF(500.2744F, 58.41998F);
            this.xrReportEndTimeValue.StylePriority.UseBorderColor = false;
            this.xrReportEndTimeValue.StylePriority.UseFont = false;
            this.xrReportEndTimeValue.StylePriority.UseTextAlignment = false;
            this.xrReportEndTimeValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrReportStartTimeValue
            // 
            this.xrReportStartTimeValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrReportStartTimeValue.Dpi = 254F;
            this.xrReportStartTimeValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrReportStartTimeValue.LocationFloat = new DevExpress.Utils.PointFloat(383.6459F, 358.14F);
            this.xrReportStartTimeValue.Name = "xrReportStartTimeValue";
            this.xrReportStartTimeValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrReportStartTimeValue.SizeF = new System.Drawing.SizeF(505.3541F, 58.41998F);
            this.xrReportStartTimeValue.StylePriority.UseBorderColor = false;
            this.xrReportStartTimeValue.StylePriority.UseFont = false;
            this.xrReportStartTimeValue.StylePriority.UseTextAlignment = false;
            this.xrReportStartTimeValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrConfigurationVirtualNameValue
            // 
            this.xrConfigurationVirtualNameValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrConfigurationVirtualNameValue.Dpi = 254F;
            this.xrConfigurationVirtualNameValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrConfigurationVirtualNameValue.LocationFloat = new DevExpress.Utils.PointFloat(759.3541F, 63.5F);
            this.xrConfigurationVirtualNameValue.Name = "xrConfigurationVirtualNameValue";
            this.xrConfigurationVirtualNameValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrConfigurationVirtualNameValue.SizeF = new System.Drawing.SizeF(759.3541F, 58.42F);
            this.xrConfigurationVirtualNameValue.StylePriority.UseBorderColor = false;
            this.xrConfigurationVirtualNameValue.StylePriority.UseFont = false;
            this.xrConfigurationVirtualNameValue.StylePriority.UseTextAlignment = false;
            this.xrConfigurationVirtualNameValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrConfigurationNetworkTopologyValue
            // 
            this.xrConfigurationNetworkTopologyValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrConfigurationNetworkTopologyValue.Dpi = 254F;
            this.xrConfigurationNetworkTopologyValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrConfigurationNetworkTopologyValue.LocationFloat = new DevExpress.Utils.PointFloat(759.3541F, 121.9201F);
            this.xrConfigurationNetworkTopologyValue.Name = "xrConfigurationNetworkTopologyValue";
            this.xrConfigurationNetworkTopologyValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrConfigurationNetworkTopologyValue.SizeF = new System.Drawing.SizeF(759.3541F, 58.41999F);
            this.xrConfigurationNetworkTopologyValue.StylePriority.UseBorderColor = false;
            this.xrConfigurationNetworkTopologyValue.StylePriority.UseFont = false;
            this.xrConfigurationNetworkTopologyValue.StylePriority.UseTextAlignment = false;
            this.xrConfigurationNetworkTopologyValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrConfigurationNetworkNominalValue
            // 
            this.xrConfigurationNetworkNominalValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrConfigurationNetworkNominalValue.Dpi = 254F;
            this.xrConfigurationNetworkNominalValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrConfigurationNetworkNominalValue.LocationFloat = new DevExpress.Utils.PointFloat(759.3541F, 180.3399F);
            this.xrConfigurationNetworkNominalValue.Name = "xrConfigurationNetworkNominalValue";
            this.xrConfigurationNetworkNominalValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrConfigurationNetworkNominalValue.SizeF = new System.Drawing.SizeF(759.3541F, 58.42F);
            this.xrConfigurationNetworkNominalValue.StylePriority.UseBorderColor = false;
            this.xrConfigurationNetworkNominalValue.StylePriority.UseFont = false;
            this.xrConfigurationNetworkNominalValue.StylePriority.UseTextAlignment = false;
            this.xrConfigurationNetworkNominalValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrConfigurationDeviceTypeValue
            // 
            this.xrConfigurationDeviceTypeValue.BorderColor = System.Drawing.Color.Transparent;
            this.xrConfigurationDeviceTypeValue.Dpi = 254F;
            this.xrConfigurationDeviceTypeValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrConfigurationDeviceTypeValue.LocationFloat = new DevExpress.Utils.PointFloat(759.3541F, 238.7598F);
            this.xrConfigurationDeviceTypeValue.Name = "xrConfigurationDeviceTypeValue";
            this.xrConfigurationDeviceTypeValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrConfigurationDeviceTypeValue.SizeF = new System.Drawing.SizeF(759.3541F, 58.42F);
            this.xrConfigurationDeviceTypeValue.StylePriority.UseBorderColor = false;
            this.xrConfigurationDeviceTypeValue.StylePriority.UseFont = false;
            this.xrConfigurationDeviceTypeValue.StylePriority.UseTextAlignment = false;
            this.xrConfigurationDeviceTypeValue.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrLabel1
            // 
            this.xrLabel1.BackColor = System.Drawing.Color.LightGray;
            this.xrLabel1.Dpi = 254F;
            this.xrLabel1.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrLabel1.ForeColor = System.Drawing.Color.Blue;
            this.xrLabel1.LocationFloat = new DevExpress.Utils.PointFloat(0.0001211166F, 299.72F);
            this.xrLabel1.Name = "xrLabel1";
            this.xrLabel1.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrLabel1.SizeF = new System.Drawing.SizeF(1899.92F, 58.41995F);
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
            this.xrConfigurationDeviceTypeTitle.Dpi = 254F;
            this.xrConfigurationDeviceTypeTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrConfigurationDeviceTypeTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 238.7599F);
            this.xrConfigurationDeviceTypeTitle.Name = "xrConfigurationDeviceTypeTitle";
            this.xrConfigurationDeviceTypeTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrConfigurationDeviceTypeTitle.SizeF = new System.Drawing.SizeF(759.3541F, 58.42001F);
            this.xrConfigurationDeviceTypeTitle.StylePriority.UseBorderColor = false;
            this.xrConfigurationDeviceTypeTitle.StylePriority.UseFont = false;
            this.xrConfigurationDeviceTypeTitle.StylePriority.UseTextAlignment = false;
            this.xrConfigurationDeviceTypeTitle.Text = "Device Type:";
            this.xrConfigurationDeviceTypeTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrConfigurationNetworkNominalTitle
            // 
            this.xrConfigurationNetworkNominalTitle.BorderColor = System.Drawing.Color.Transparent;
            this.xrConfigurationNetworkNominalTitle.Dpi = 254F;
            this.xrConfigurationNetworkNominalTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrConfigurationNetworkNominalTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 180.3399F);
            this.xrConfigurationNetworkNominalTitle.Name = "xrConfigurationNetworkNominalTitle";
            this.xrConfigurationNetworkNominalTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrConfigurationNetworkNominalTitle.SizeF = new System.Drawing.SizeF(759.3541F, 58.42F);
            this.xrConfigurationNetworkNominalTitle.StylePriority.UseBorderColor = false;
            this.xrConfigurationNetworkNominalTitle.StylePriority.UseFont = false;
            this.xrConfigurationNetworkNominalTitle.StylePriority.UseTextAlignment = false;
            this.xrConfigurationNetworkNominalTitle.Text = "Network Nominal:";
            this.xrConfigurationNetworkNominalTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrConfigurationNetworkTopologyTitle
            // 
            this.xrConfigurationNetworkTopologyTitle.BorderColor = System.Drawing.Color.Transparent;
            this.xrConfigurationNetworkTopologyTitle.Dpi = 254F;
            this.xrConfigurationNetworkTopologyTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrConfigurationNetworkTopologyTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 121.92F);
            this.xrConfigurationNetworkTopologyTitle.Name = "xrConfigurationNetworkTopologyTitle";
            this.xrConfigurationNetworkTopologyTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrConfigurationNetworkTopologyTitle.SizeF = new System.Drawing.SizeF(759.3541F, 58.42001F);
            this.xrConfigurationNetworkTopologyTitle.StylePriority.UseBorderColor = false;
            this.xrConfigurationNetworkTopologyTitle.StylePriority.UseFont = false;
            this.xrConfigurationNetworkTopologyTitle.StylePriority.UseTextAlignment = false;
            this.xrConfigurationNetworkTopologyTitle.Text = "Network Topology:";
            this.xrConfigurationNetworkTopologyTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrConfigurationSectionComponentNameTitle
            // 
            this.xrConfigurationSectionComponentNameTitle.BorderColor = System.Drawing.Color.Transparent;
            this.xrConfigurationSectionComponentNameTitle.Dpi = 254F;
            this.xrConfigurationSectionComponentNameTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrConfigurationSectionComponentNameTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 63.5F);
            this.xrConfigurationSectionComponentNameTitle.Name = "xrConfigurationSectionComponentNameTitle";
            this.xrConfigurationSectionComponentNameTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrConfigurationSectionComponentNameTitle.SizeF = new System.Drawing.SizeF(759.3541F, 58.42F);
            this.xrConfigurationSectionComponentNameTitle.StylePriority.UseBorderColor = false;
            this.xrConfigurationSectionComponentNameTitle.StylePriority.UseFont = false;
            this.xrConfigurationSectionComponentNameTitle.StylePriority.UseTextAlignment = false;
            this.xrConfigurationSectionComponentNameTitle.Text = "Component Virtual Name:";
            this.xrConfigurationSectionComponentNameTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrConfigurationSectionTitle
            // 
            this.xrConfigurationSectionTitle.BackColor = System.Drawing.Color.LightGray;
            this.xrConfigurationSectionTitle.Dpi = 254F;
            this.xrConfigurationSectionTitle.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrConfigurationSectionTitle.ForeColor = System.Drawing.Color.Blue;
            this.xrConfigurationSectionTitle.LocationFloat = new DevExpress.Utils.PointFloat(0F, 0F);
            this.xrConfigurationSectionTitle.Name = "xrConfigurationSectionTitle";
            this.xrConfigurationSectionTitle.Padding = new DevExpress.XtraPrinting.PaddingInfo(5, 5, 0, 0, 254F);
            this.xrConfigurationSectionTitle.SizeF = new System.Drawing.SizeF(1899.92F, 58.42F);
            this.xrConfigurationSectionTitle.StylePriority.UseBackColor = false;
            this.xrConfigurationSectionTitle.StylePriority.UseFont = false;
            this.xrConfigurationSectionTitle.StylePriority.UseForeColor = false;
            this.xrConfigurationSectionTitle.StylePriority.UseTextAlignment = false;
            this.xrConfigurationSectionTitle.Text = "Configuration:";
            this.xrConfigurationSectionTitle.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // TopMargin
            // 
            this.TopMargin.Dpi = 254F;
            this.TopMargin.HeightF = 0F;
            this.TopMargin.Name = "TopMargin";
            this.TopMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 254F);
            this.TopMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // BottomMargin
            // 
            this.BottomMargin.Dpi = 254F;
            this.BottomMargin.HeightF = 254F;
            this.BottomMargin.Name = "BottomMargin";
            this.BottomMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 254F);
            this.BottomMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // xrLogPictureBox
            // 
            this.xrLogPictureBox.Dpi = 254F;
            this.xrLogPictureBox.LocationFloat = new DevExpress.Utils.PointFloat(0.0001297678F, 0F);
            this.xrLogPictureBox.Name = "xrLogPictureBox";
            this.xrLogPictureBox.SizeF = new System.Drawing.SizeF(1899.92F, 254F);
            this.xrLogPictureBox.Sizing = DevExpress.XtraPrinting.ImageSizeMode.StretchImage;
            // 
            // PageHeader
            // 
            this.PageHeader.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.xrLogPictureBox});
            this.PageHeader.Dpi = 254F;
            this.PageHeader.HeightF = 254F;
            this.PageHeader.Name = "PageHeader";
            // 
            // objectDataSource1
            // 
            this.objectDataSource1.Constructor = objectConstructorInfo1;
            this.objectDataSource1.DataSource = typeof(FaultsList);
            this.objectDataSource1.Name = "objectDataSource1";
            // 
            // FaultLocationOneEnd
            // 
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.Detail,
            this.TopMargin,
            this.BottomMargin,
            this.PageHeader});
            this.ComponentStorage.AddRange(new System.ComponentModel.IComponent[] {
            this.objectDataSource1});
            this.Dpi = 254F;
            this.Margins = new System.Drawing.Printing.Margins(124, 135, 0, 254);
            this.PageHeight = 2794;
            this.PageWidth = 2159;
            this.ReportUnit = DevExpress.XtraReports.UI.ReportUnit.TenthsOfAMillimeter;
            this.SnapGridSize = 25F;
            this.Version = "19.1";
            ((System.ComponentModel.ISupportInitialize)(this.xrResistanceChart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xrDistanceChart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xrWaveformCurrent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xrChartVoltage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.objectDataSource1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        private DevExpress.XtraReports.UI.DetailBand Detail;
        private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
        private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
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
        private DevExpress.XtraReports.UI.XRLabel xrConfigurationVirtualNameValue;
        private DevExpress.XtraReports.UI.XRLabel xrConfigurationNetworkTopologyValue;
        private DevExpress.XtraReports.UI.XRLabel xrConfigurationNetworkNominalValue;
        private DevExpress.XtraReports.UI.XRLabel xrConfigurationDeviceTypeValue;
        private DevExpress.XtraReports.UI.XRLabel xrLabel1;
        private DevExpress.XtraReports.UI.XRLabel xrConfigurationDeviceTypeTitle;
        private DevExpress.XtraReports.UI.XRLabel xrConfigurationNetworkNominalTitle;
        private DevExpress.XtraReports.UI.XRLabel xrConfigurationNetworkTopologyTitle;
        private DevExpress.XtraReports.UI.XRLabel xrConfigurationSectionComponentNameTitle;
        private DevExpress.XtraReports.UI.XRLabel xrConfigurationSectionTitle;
        private DevExpress.XtraReports.UI.XRSubreport xrLineInformationSubreport;
        private DevExpress.XtraReports.UI.XRPageBreak xrPageBreak1;
        private DevExpress.XtraReports.UI.XRLabel xrErrorMessage;
        private DevExpress.XtraReports.UI.PageHeaderBand PageHeader;
        private DevExpress.XtraReports.UI.XRChart xrDistanceChart;
        private DevExpress.XtraReports.UI.XRLabel xrDistanceChartTitle;
        private DevExpress.XtraReports.UI.XRChart xrWaveformCurrent;
        private DevExpress.XtraReports.UI.XRChart xrChartVoltage;
        private DevExpress.XtraReports.UI.XRLabel xrCurrentWaveformCaption;
        private DevExpress.XtraReports.UI.XRLabel xrVoltageWaveformCaption;
        private DevExpress.XtraReports.UI.XRLabel xrAlgorithmValue;
        private DevExpress.XtraReports.UI.XRLabel xrAlgorithmCaption;
        private DevExpress.XtraReports.UI.XRLabel xrFaultTypeLabel;
        private DevExpress.XtraReports.UI.XRLabel xrFaultTypeValue;
        private DevExpress.XtraReports.UI.XRLabel xrLenghtValue;
        private DevExpress.XtraReports.UI.XRLabel xrLengthTitle;
        private DevExpress.XtraReports.UI.XRLabel xrLineImpedanceCaption;
        private DevExpress.XtraReports.UI.XRPictureBox xrPictureBox1;
        private DevExpress.XtraReports.UI.XRLabel xrDistance;
        private DevExpress.XtraReports.UI.XRLine xrLineValidDistance;
        private DevExpress.XtraReports.UI.XRLine xrLineFaultDistance;
        private DevExpress.XtraReports.UI.XRLabel xrFaultDistanceMessage;
        private DevExpress.XtraReports.UI.XRPageBreak xrAdditionalPageBreak;
        private DevExpress.XtraReports.UI.XRLabel xrLabel2;
        private DevExpress.XtraReports.UI.XRChart xrResistanceChart;
        private DevExpress.DataAccess.ObjectBinding.ObjectDataSource objectDataSource1;
        private DevExpress.XtraReports.UI.XRSubreport xrMultipleFaultsSubreport;
        private DevExpress.XtraReports.UI.XRLabel xrLineNameTitle;
        private DevExpress.XtraReports.UI.XRLabel xrLineNameValue;
        private DevExpress.XtraReports.UI.XRLabel xrTriggerSourceValue;
        private DevExpress.XtraReports.UI.XRLabel xrTriggerSourceTitle;
    }
}
