/*
 * Base report class for chart exports: a derived chart supplies BuildChart and CreateDisplayName,
 * and RenderChartToImage places the built chart alone in a temporary report and writes it to a
 * stream as a bitmap. The constructor stores the chart data source and task configuration, names
 * the data source, then builds the designer layout. Protected properties give derived charts the
 * angle and power-factor modes from the task configuration, and the view's time range in UTC and
 * in local time, converted through the shared localization settings.
 */
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Data;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout.Enums;
using TelroLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
	public abstract class BaseChart : XtraReport
	{
		protected ChartDataSourceBase _chartDataSource;
		protected TaskConfigurationData _taskConfigurations;
		private System.ComponentModel.IContainer components = null;
		private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
		private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
		private DevExpress.XtraReports.UI.DetailBand Detail;
		private DevExpress.XtraReports.UI.XRChart xrTrendChart;

		/// <summary>
		/// chartData must not be null, because its DisplayName is set here. A null configuration is
		/// replaced by a default instance so the properties below have an object to read.
		/// CreateDisplayName is a virtual call made from the base constructor, so an override runs
		/// before the derived constructor body.
		/// </summary>
		public BaseChart(ChartDataSourceBase chartData, TaskConfigurationData taskConfigurations)
		{
			_chartDataSource = chartData;
			_taskConfigurations = taskConfigurations;
			if (_taskConfigurations == null)
			{
				_taskConfigurations = new TaskConfigurationData();
			}
			_chartDataSource.DisplayName = CreateDisplayName();
			InitializeComponent();
		}

		#region Abstract methods
		protected abstract XRChart BuildChart();
		protected abstract String CreateDisplayName();
		#endregion

		#region Virtual Methods
		/// <summary>
		/// Width and height replace the Globals export size only when both are given; with one or
		/// neither, both defaults are used. If BuildChart returns null, nothing is written to the
		/// stream.
		/// </summary>
		public virtual void RenderChartToImage(Stream stream, int? width = null, int? height = null)
		{
			XRChart chart = BuildChart();
			if (chart == null)
			{
				return;
			}
			// The chart is exported from a fresh report with a single detail band, so this
			// report's own margins and bands do not affect the image.
			XtraReport report = new XtraReport();
			var imageWidth = Globals.ExportImageWidthInPx;
			var imageHeight = Globals.ExportImageHeightInPx;
			if (width.HasValue && height.HasValue)
			{
				imageWidth = width.Value;
				imageHeight = height.Value;
			}
			chart.SizeF = new SizeF(imageWidth, imageHeight);
			DetailBand mainBand = new DetailBand();
			mainBand.Controls.Add(chart);
			report.Bands.Add(mainBand);
			// The image is a BMP at Globals.DEFAULT_DPI, and the built chart is disposed once it
			// has been written.
			report.ExportOptions.Image.Resolution = (int)Globals.DEFAULT_DPI;
			report.ExportOptions.Image.Format = System.Drawing.Imaging.ImageFormat.Bmp;
			report.ExportToImage(stream);
			chart.Dispose();
		}
		#endregion

		#region Properties

		protected AngleModeEnum AngleMode
		{
			get
			{
				return _taskConfigurations.BasedOnTemplateDataContainer.AngelMode;
			}
		}

		protected PowerFactorDisplayModeEnum PowerFactorDisplayMode
		{
			get
			{
				return _taskConfigurations.BasedOnTemplateDataContainer.PowerFactorDisplayMode;
			}
		}

		protected PQZDateTime UtcStartTime
		{
			get { return _chartDataSource.ParentViewDataSource.StartTime; }
		}

		protected PQZDateTime UtcEndTime
		{
			get { return _chartDataSource.ParentViewDataSource.EndTime; }
		}

		/// <summary>
		/// Each read converts again from UTC through the shared LocalizationSettings offset, so the
		/// result follows the current settings.
		/// </summary>
		protected PQZDateTime LocalStartTime
		{
			get
			{
				return LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(UtcStartTime);
			}
		}

		protected PQZDateTime LocalEndTime
		{
			get
			{
				var offset = LocalizationSettings.Instance.UtcOffset.GetUtcOffset(UtcStartTime.DateTime);
				return LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(UtcEndTime);
			}
		}

		protected TimeSyncObject TimeSyncObj
		{
			get
			{
				return _chartDataSource.ParentViewDataSource.TimeSyncObj;
			}
		}

		/// <summary>
		/// Starts as OK; derived charts may set it.
		/// </summary>
		protected ChartDataStatus Status { get; set; } = ChartDataStatus.OK;
		#endregion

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
			this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
			this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
			this.Detail = new DevExpress.XtraReports.UI.DetailBand();
			this.xrTrendChart = new DevExpress.XtraReports.UI.XRChart();
			((System.ComponentModel.ISupportInitialize)(this.xrTrendChart)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// TopMargin
			// 
			this.TopMargin.HeightF = 0F;
			this.TopMargin.Name = "TopMargin";
			// 
			// BottomMargin
			// 
			this.BottomMargin.HeightF = 55.20833F;
			this.BottomMargin.Name = "BottomMargin";
			// 
			// Detail
			// 
			this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
			this.xrTrendChart});
			this.Detail.HeightF = 452.0833F;
			this.Detail.Name = "Detail";
			// 
			// xrTrendChart
			// 
			this.xrTrendChart.BorderColor = System.Drawing.Color.Black;
			this.xrTrendChart.Borders = DevExpress.XtraPrinting.BorderSide.None;
			this.xrTrendChart.Legend.Name = "Default Legend";
			this.xrTrendChart.LocationFloat = new DevExpress.Utils.PointFloat(0F, 0F);
			this.xrTrendChart.Name = "xrTrendChart";
			this.xrTrendChart.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
			this.xrTrendChart.SeriesTemplate.SeriesColorizer = null;
			this.xrTrendChart.SizeF = new System.Drawing.SizeF(650F, 452.0833F);
			// 
			// BaseChart
			// 
			this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
			this.TopMargin,
			this.BottomMargin,
			this.Detail});
			this.Font = new System.Drawing.Font("Arial", 9.75F);
			this.Margins = new System.Drawing.Printing.Margins(100, 100, 0, 55);
			this.Version = "19.1";
			((System.ComponentModel.ISupportInitialize)(this.xrTrendChart)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
	}
}
