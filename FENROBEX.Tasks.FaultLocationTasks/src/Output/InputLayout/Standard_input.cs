/*
 * Builds a small printable report block that shows four values, R1, X1, R0 and X0, as caption and
 * value label pairs in two rows. The parameterized constructor first runs the designer layout,
 * then replaces each caption with its translated text and fills each value label with its number
 * formatted in ohms. Formatting uses the current culture and the configured number of decimal
 * places.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using FENROBEX.Translator;
using DevExpress.XtraReports.UI;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;

namespace FENROBEX.Tasks.FaultLocationTasks.Output.InputLayout
{
	/// <summary>
	/// Summary description for Standard_input.
	/// </summary>
	public class Standard_input : DevExpress.XtraReports.UI.XtraReport
	{
        private IContainer components = null;
        private DevExpress.XtraReports.UI.DetailBand Detail;
        private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
        private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
        /// <summary>
        /// Layout from InitializeComponent: captions sit at x≈50 and x≈350 with their values at
        /// x≈201 and x≈501. The R labels form the row at y≈7 and the X labels the row at y≈30.
        /// </summary>
        private DevExpress.XtraReports.UI.XRLabel xrX0_Caption;
        private DevExpress.XtraReports.UI.XRLabel xrX1_Caption;
        private DevExpress.XtraReports.UI.XRLabel xrR0_Value;
        private DevExpress.XtraReports.UI.XRLabel xrX1_Value;
        private DevExpress.XtraReports.UI.XRLabel xrR0_Caption;
        private DevExpress.XtraReports.UI.XRLabel xrR1_Caption;
        private DevExpress.XtraReports.UI.XRLabel xrR1_Value;
        private DevExpress.XtraReports.UI.XRLabel xrX0_Value;



		/// <summary>
		/// Builds only the layout, so the value labels stay without text and the captions keep
		/// their designer defaults.
		/// </summary>
		public Standard_input()
		{
			//
			// Required for designer support
			//
            InitializeComponent();
		}
        /// <summary>
        /// InitializeComponent must run first because it creates the labels that the following
        /// lines assign to.
        /// </summary>
        public Standard_input(double r1, double x1, double r0, double x0)
        {
            //
            // Required for designer support
            //
            InitializeComponent();
            // The decimal-places setting is read once and shared by all four values.
            var decimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            // The second argument repeats the designer default caption text.
            xrX1_Caption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_X1_Caption", "X1:");
            xrR1_Caption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_R1_Caption", "R1:");
            xrX0_Caption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_X0_Caption", "X0:");
            xrR0_Caption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_R0_Caption", "R0:");
            xrX1_Value.Text = NumericFormatUtils.Format(x1, "Ω", LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
            xrR1_Value.Text = NumericFormatUtils.Format(r1, "Ω", LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
            xrR0_Value.Text = NumericFormatUtils.Format(r0, "Ω", LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
            xrX0_Value.Text = NumericFormatUtils.Format(x0, "Ω", LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);

        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Child components are disposed only on an explicit Dispose call, not when finalizing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.xrX0_Caption = new DevExpress.XtraReports.UI.XRLabel();
            this.xrX1_Caption = new DevExpress.XtraReports.UI.XRLabel();
            this.xrR0_Value = new DevExpress.XtraReports.UI.XRLabel();
            this.xrX1_Value = new DevExpress.XtraReports.UI.XRLabel();
            this.xrR0_Caption = new DevExpress.XtraReports.UI.XRLabel();
            this.xrR1_Caption = new DevExpress.XtraReports.UI.XRLabel();
            this.xrR1_Value = new DevExpress.XtraReports.UI.XRLabel();
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            this.xrX0_Value = new DevExpress.XtraReports.UI.XRLabel();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // Detail
            // 
            this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.xrX0_Value,
            this.xrX0_Caption,
            this.xrX1_Caption,
            this.xrR0_Value,
            this.xrX1_Value,
            this.xrR0_Caption,
            this.xrR1_Caption,
            this.xrR1_Value});
            this.Detail.HeightF = 58.33337F;
            this.Detail.Name = "Detail";
            this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.Detail.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrX0_Caption
            // 
            this.xrX0_Caption.CanGrow = false;
            this.xrX0_Caption.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrX0_Caption.LocationFloat = new DevExpress.Utils.PointFloat(350.6249F, 30.04168F);
            this.xrX0_Caption.Name = "xrX0_Caption";
            this.xrX0_Caption.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrX0_Caption.SizeF = new System.Drawing.SizeF(151.0417F, 23F);
            this.xrX0_Caption.StylePriority.UseFont = false;
            this.xrX0_Caption.Text = "X0:";
            // 
            // xrX1_Caption
            // 
            this.xrX1_Caption.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrX1_Caption.LocationFloat = new DevExpress.Utils.PointFloat(50.62497F, 30.04169F);
            this.xrX1_Caption.Name = "xrX1_Caption";
            this.xrX1_Caption.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrX1_Caption.SizeF = new System.Drawing.SizeF(151.0417F, 23F);
            this.xrX1_Caption.StylePriority.UseFont = false;
            this.xrX1_Caption.Text = "X1:";
            // 
            // xrR0_Value
            // 
            this.xrR0_Value.Font = new System.Drawing.Font("Times New Roman", 11.255F);
            this.xrR0_Value.LocationFloat = new DevExpress.Utils.PointFloat(501.6665F, 7.041661F);
            this.xrR0_Value.Name = "xrR0_Value";
            this.xrR0_Value.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrR0_Value.SizeF = new System.Drawing.SizeF(148.9583F, 23F);
            this.xrR0_Value.StylePriority.UseFont = false;
            // 
            // xrX1_Value
            // 
            this.xrX1_Value.Font = new System.Drawing.Font("Times New Roman", 11.255F);
            this.xrX1_Value.LocationFloat = new DevExpress.Utils.PointFloat(201.6666F, 30.04169F);
            this.xrX1_Value.Name = "xrX1_Value";
            this.xrX1_Value.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrX1_Value.SizeF = new System.Drawing.SizeF(148.9583F, 23F);
            this.xrX1_Value.StylePriority.UseFont = false;
            // 
            // xrR0_Caption
            // 
            this.xrR0_Caption.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrR0_Caption.LocationFloat = new DevExpress.Utils.PointFloat(350.6249F, 7.041661F);
            this.xrR0_Caption.Name = "xrR0_Caption";
            this.xrR0_Caption.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrR0_Caption.SizeF = new System.Drawing.SizeF(151.0417F, 23F);
            this.xrR0_Caption.StylePriority.UseFont = false;
            this.xrR0_Caption.Text = "R0:";
            // 
            // xrR1_Caption
            // 
            this.xrR1_Caption.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrR1_Caption.LocationFloat = new DevExpress.Utils.PointFloat(50.62501F, 7.041667F);
            this.xrR1_Caption.Name = "xrR1_Caption";
            this.xrR1_Caption.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrR1_Caption.SizeF = new System.Drawing.SizeF(151.0417F, 23F);
            this.xrR1_Caption.StylePriority.UseFont = false;
            this.xrR1_Caption.Text = "R1:";
            // 
            // xrR1_Value
            // 
            this.xrR1_Value.Font = new System.Drawing.Font("Times New Roman", 11.255F);
            this.xrR1_Value.LocationFloat = new DevExpress.Utils.PointFloat(201.6666F, 7.041667F);
            this.xrR1_Value.Name = "xrR1_Value";
            this.xrR1_Value.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrR1_Value.SizeF = new System.Drawing.SizeF(148.9583F, 23F);
            this.xrR1_Value.StylePriority.UseFont = false;
            // 
            // TopMargin
            // 
            this.TopMargin.HeightF = 0F;
            this.TopMargin.Name = "TopMargin";
            this.TopMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.TopMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // BottomMargin
            // 
            this.BottomMargin.HeightF = 0F;
            this.BottomMargin.Name = "BottomMargin";
            this.BottomMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.BottomMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrX0_Value
            // 
            this.xrX0_Value.Font = new System.Drawing.Font("Times New Roman", 11.255F);
            this.xrX0_Value.LocationFloat = new DevExpress.Utils.PointFloat(501.6665F, 30.04165F);
            this.xrX0_Value.Name = "xrX0_Value";
            this.xrX0_Value.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrX0_Value.SizeF = new System.Drawing.SizeF(148.9583F, 23F);
            this.xrX0_Value.StylePriority.UseFont = false;
            // 
            // Standard_input
            // 
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.Detail,
            this.TopMargin,
            this.BottomMargin});
            this.Margins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
            this.Version = "15.2";
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
	}
}
