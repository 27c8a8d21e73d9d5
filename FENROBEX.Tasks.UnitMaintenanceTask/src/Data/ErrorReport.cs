/*
 * Builds a report page with one label in its detail band that shows error text. The constructor's
 * InitializeComponent creates the bands and the label, so SetError only works on a constructed
 * instance. Either SetError overload ends in the string overload, which sets the text and shows
 * the label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
namespace FENROBEX.Tasks.UnitMaintenanceTask.Data
{
    /// <summary>
    /// A report page holding one red, centred, multiline label for error text.
    /// </summary>
    public class ErrorReport : DevExpress.XtraReports.UI.XtraReport
    {
        private IContainer components;
        private DetailBand Detail;
        private TopMarginBand TopMargin;
        private BottomMarginBand BottomMargin;
        /// <summary>
        /// The label sits 10 units down and is about 275 high, so it fits inside the 346.875-high
        /// detail band.
        /// </summary>
        private XRLabel xrErrorMessoge;

        public ErrorReport() { InitializeComponent(); }
        /// <summary>
        /// ex.ToString() includes the type, the message and the stack trace, which is why the label
        /// is multiline. A null ex throws NullReferenceException here.
        /// </summary>
        internal void SetError(Exception ex) {
           SetError(ex.ToString());
        }
        /// <summary>
        /// The label is made visible on every call, whatever its state before.
        /// </summary>
        internal void SetError(string error) {
            xrErrorMessoge.Text = error;
            xrErrorMessoge.Visible = true;
        }
        /// <summary>
        /// The components container is disposed only on an explicit dispose, not from a finalizer.
        /// The base report is released in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            this.xrErrorMessoge = new DevExpress.XtraReports.UI.XRLabel();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // Detail
            // 
            this.Detail.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.xrErrorMessoge});
            this.Detail.HeightF = 346.875F;
            this.Detail.Name = "Detail";
            this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.Detail.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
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
            this.BottomMargin.HeightF = 100F;
            this.BottomMargin.Name = "BottomMargin";
            this.BottomMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            this.BottomMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
            // 
            // xrErrorMessoge
            // 
            this.xrErrorMessoge.ForeColor = System.Drawing.Color.Red;
            this.xrErrorMessoge.LocationFloat = new DevExpress.Utils.PointFloat(0F, 10.00001F);
            this.xrErrorMessoge.Multiline = true;
            this.xrErrorMessoge.Name = "xrErrorMessoge";
            this.xrErrorMessoge.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 96F);
            this.xrErrorMessoge.SizeF = new System.Drawing.SizeF(650F, 275.4583F);
            this.xrErrorMessoge.StylePriority.UseForeColor = false;
            this.xrErrorMessoge.StylePriority.UseTextAlignment = false;
            this.xrErrorMessoge.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // 
            // ErrorReport
            //  
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.Detail,
            this.TopMargin,
            this.BottomMargin});
         
            this.Margins = new System.Drawing.Printing.Margins(100, 100, 0, 100);
            this.Version = "15.2";               
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion


    }


}
