/*
 * Prints one line setting's impedance inputs as a DevExpress report section. Z1 and its angle go
 * in one column pair, and the K value and its angle go in another. The parameterless constructor
 * only builds the layout. The four-argument constructor builds it, then fills the captions with
 * translated text and the values with the user's culture and decimal places. InitializeComponent
 * must run before any label is written, because every label field stays null until it is assigned
 * there.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using FENROBEX.Translator;
using DevExpress.XtraReports.UI;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Common.Units;

namespace FENROBEX.Tasks.FaultLocationTasks.Output.InputLayout
{
    /// <summary>
    /// Summary description for K&amp;Z.
    /// </summary>
    public class K_ZInput : DevExpress.XtraReports.UI.XtraReport
    {
        /// <summary>
        /// Dispose only touches this container when it is non-null.
        /// </summary>
        private IContainer components = null;
        private DevExpress.XtraReports.UI.DetailBand Detail;
        private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
        private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
        /// <summary>
        /// Value labels sit at x 200.625 for the Z1 column and x 500.625 for the K column, with
        /// captions to their left. Magnitudes go on the row at y 10 and angles on the row at y 33.
        /// </summary>
        private XRLabel xrZ1_Value;
        private XRLabel xrZ1_Caption;
        private XRLabel xrK_Caption;
        private XRLabel xrZ1_Angle_Value;
        private XRLabel xrK_Value;
        private XRLabel xrZAngleValue;




        /// <summary>
        /// Used by the designer. The value labels stay blank and the captions keep their
        /// untranslated designer text.
        /// </summary>
        public K_ZInput()
        {
            //
            // Required for designer support
            //
            InitializeComponent();
        }
        /// <summary>
        /// Fills the section for one line setting. z1 and z1angle go under the Z1 caption, and z0
        /// and z0angle go under the K caption. All four are plain doubles, so swapped arguments
        /// print without error.
        /// </summary>
        public K_ZInput(double z1, double z1angle, double z0, double z0angle)
        {
            //
            // Required for designer support
            //
            InitializeComponent();
            // Read once so all four values share the same number of decimal places.
            var decimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            // The default text passed here equals the caption the designer sets in
            // InitializeComponent.
            xrZ1_Caption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_Z1_Caption","Z1:");
            xrK_Caption.Text = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_K_Caption","K:");
            // Magnitudes carry a literal ohm sign, and angles carry the description of
            // UnitsEnum.STD_DEGREES.
            xrZ1_Value.Text = NumericFormatUtils.Format(z1, "Ω", LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
            xrZ1_Angle_Value.Text= NumericFormatUtils.Format(z1angle, EnumHelper.Description(UnitsEnum.STD_DEGREES), LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
            // z0 fills the top value label of the right-hand K column, not a label named for Z0.
            xrK_Value.Text = NumericFormatUtils.Format(z0, "Ω", LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
            // Only this angle is rounded to one decimal first, so 76.84 becomes 76.8 before the
            // user's decimal places are applied.
            xrZAngleValue.Text = NumericFormatUtils.Format(Math.Round(z0angle, 1), EnumHelper.Description(UnitsEnum.STD_DEGREES), LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, as when called from a finalizer, the container is left
            // alone.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Base cleanup runs in both cases, after the container is released.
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
            this.xrZ1_Value = new DevExpress.XtraReports.UI.XRLabel();
            this.xrZ1_Caption = new DevExpress.XtraReports.UI.XRLabel();
            this.xrK_Caption = new DevExpress.XtraReports.UI.XRLabel();
            this.xrZ1_Angle_Value = new DevExpress.XtraReports.UI.XRLabel();
            this.xrK_Value = new DevExpress.XtraReports.UI.XRLabel();
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            this.xrZAngleValue = new DevExpress.XtraReports.UI.XRLabel();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // Detail
            // 
            this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.xrZAngleValue,
            this.xrZ1_Value,
            this.xrZ1_Caption,
            this.xrK_Caption,
            this.xrZ1_Angle_Value,
            this.xrK_Value});
            this.Detail.Dpi = 100F;
            this.Detail.HeightF = 75F;
            this.Detail.Name = "Detail";
            this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.Detail.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrZ1_Value
            // 
            this.xrZ1_Value.Dpi = 100F;
            this.xrZ1_Value.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrZ1_Value.LocationFloat = new DevExpress.Utils.PointFloat(200.625F, 10.00001F);
            this.xrZ1_Value.Name = "xrZ1_Value";
            this.xrZ1_Value.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrZ1_Value.SizeF = new System.Drawing.SizeF(148.9583F, 23F);
            this.xrZ1_Value.StylePriority.UseFont = false;
            // 
            // xrZ1_Caption
            // 
            this.xrZ1_Caption.Dpi = 100F;
            this.xrZ1_Caption.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrZ1_Caption.LocationFloat = new DevExpress.Utils.PointFloat(49.58337F, 10.00001F);
            this.xrZ1_Caption.Name = "xrZ1_Caption";
            this.xrZ1_Caption.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrZ1_Caption.SizeF = new System.Drawing.SizeF(151.0417F, 23F);
            this.xrZ1_Caption.StylePriority.UseFont = false;
            this.xrZ1_Caption.Text = "Z1:";
            // 
            // xrK_Caption
            // 
            this.xrK_Caption.Dpi = 100F;
            this.xrK_Caption.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xrK_Caption.LocationFloat = new DevExpress.Utils.PointFloat(349.5833F, 10.00001F);
            this.xrK_Caption.Name = "xrK_Caption";
            this.xrK_Caption.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrK_Caption.SizeF = new System.Drawing.SizeF(151.0417F, 23F);
            this.xrK_Caption.StylePriority.UseFont = false;
            this.xrK_Caption.Text = "K:";
            // 
            // xrZ1_Angle_Value
            // 
            this.xrZ1_Angle_Value.Dpi = 100F;
            this.xrZ1_Angle_Value.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrZ1_Angle_Value.LocationFloat = new DevExpress.Utils.PointFloat(200.625F, 33.00002F);
            this.xrZ1_Angle_Value.Name = "xrZ1_Angle_Value";
            this.xrZ1_Angle_Value.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrZ1_Angle_Value.SizeF = new System.Drawing.SizeF(148.9583F, 23F);
            this.xrZ1_Angle_Value.StylePriority.UseFont = false;
            // 
            // xrK_Value
            // 
            this.xrK_Value.Dpi = 100F;
            this.xrK_Value.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrK_Value.LocationFloat = new DevExpress.Utils.PointFloat(500.625F, 10.00001F);
            this.xrK_Value.Name = "xrK_Value";
            this.xrK_Value.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrK_Value.SizeF = new System.Drawing.SizeF(148.9583F, 23F);
            this.xrK_Value.StylePriority.UseFont = false;
            // 
            // TopMargin
            // 
            this.TopMargin.Dpi = 100F;
            this.TopMargin.HeightF = 0F;
            this.TopMargin.Name = "TopMargin";
            this.TopMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.TopMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // BottomMargin
            // 
            this.BottomMargin.Dpi = 100F;
            this.BottomMargin.HeightF = 0F;
            this.BottomMargin.Name = "BottomMargin";
            this.BottomMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.BottomMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            // 
            // xrZAngleValue
            // 
            this.xrZAngleValue.Dpi = 100F;
            this.xrZAngleValue.Font = new System.Drawing.Font("Times New Roman", 11.25F);
            this.xrZAngleValue.LocationFloat = new DevExpress.Utils.PointFloat(500.625F, 33.00002F);
            this.xrZAngleValue.Name = "xrZAngleValue";
            this.xrZAngleValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
            this.xrZAngleValue.SizeF = new System.Drawing.SizeF(148.9583F, 23F);
            this.xrZAngleValue.StylePriority.UseFont = false;
            // 
            // K_ZInput
            // 
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.Detail,
            this.TopMargin,
            this.BottomMargin});
            this.Margins = new System.Drawing.Printing.Margins(0, 1, 0, 0);
            this.Version = "16.1";
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }
}
