using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraReports.UI;
using FENROBEX.Site.Common.CommonObjects;
using FENROBEX.Site.Common.TOU_Data;

namespace FENROBEX.Site.Common.Report.EnergyReport
{
    /// <summary>
    /// A titled table of Date, Tariff and Energy rows. The rows are printed once each from the
    /// list given; BindData ties the cells to them.
    /// </summary>
    public class TariffDateTableSubReport : DevExpress.XtraReports.UI.XtraReport
    {
        private List<TariffDataTableObject> _TariffDataTableObject;
        private List<string> _DatesList;

        public TariffDateTableSubReport(List<TariffDataTableObject> TariffDataTableObject, string Title)
        {
            InitializeComponent();
            _TariffDataTableObject = TariffDataTableObject;
            _DatesList = new List<string>();
            TitleLabel.Text = Title;
        }

        public void BindData()
        {
            DateCell.DataBindings.Add(new XRBinding("Text", null, "Date"));
            TariffCell.DataBindings.Add(new XRBinding("Text", null, "TariffName"));
            EnergyCell.DataBindings.Add(new XRBinding("Text", null, "EnergyValue"));
            this.DataSource = _TariffDataTableObject;
        }

        /// <summary>
        /// Adds one row per tariff of each period, periods in key order and tariffs in their
        /// default order. The key is read as DateTime ticks and shown in DateFormat.
        /// </summary>
        protected void AddPeriodRows(Dictionary<long, Dictionary<Tariff, float>> EnergyPerTariffValues, string DateFormat)
        {
            foreach (KeyValuePair<long, Dictionary<Tariff, float>> period in new SortedDictionary<long, Dictionary<Tariff, float>>(EnergyPerTariffValues))
            {
                string date = new DateTime(period.Key).ToString(DateFormat);
                foreach (KeyValuePair<Tariff, float> energyToTariff in new SortedDictionary<Tariff, float>(period.Value))
                {
                    AddRow(date, energyToTariff.Key.Name, (float)Math.Round((double)energyToTariff.Value, 4));
                }
            }
        }

        /// <summary>
        /// A date already shown is left blank, so only the first row of a period shows it. Zero
        /// prints as "0", other values with "N4".
        /// </summary>
        protected void AddRow(string Date, string TariffName, float EnergyValue)
        {
            TariffDataTableObject tariffDataTableObject = new TariffDataTableObject();
            if (_DatesList.Contains(Date))
            {
                tariffDataTableObject.Date = String.Empty;
            }
            else
            {
                _DatesList.Add(Date);
                tariffDataTableObject.Date = Date;
            }

            tariffDataTableObject.EnergyValue = EnergyValue != 0 ? EnergyValue.ToString("N4") : EnergyValue.ToString();
            tariffDataTableObject.TariffName = TariffName;
            _TariffDataTableObject.Add(tariffDataTableObject);
        }

        #region Designer

        private void InitializeComponent()
        {
            this.ReportHeader = new DevExpress.XtraReports.UI.ReportHeaderBand();
            this.TitleLabel = new DevExpress.XtraReports.UI.XRLabel();
            this.HeaderTable = new DevExpress.XtraReports.UI.XRTable();
            this.HeaderRow = new DevExpress.XtraReports.UI.XRTableRow();
            this.Detail = new DevExpress.XtraReports.UI.DetailBand();
            this.RowTable = new DevExpress.XtraReports.UI.XRTable();
            this.Row = new DevExpress.XtraReports.UI.XRTableRow();
            this.DateCell = new DevExpress.XtraReports.UI.XRTableCell();
            this.TariffCell = new DevExpress.XtraReports.UI.XRTableCell();
            this.EnergyCell = new DevExpress.XtraReports.UI.XRTableCell();
            this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
            this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
            // 
            // TitleLabel
            // 
            this.TitleLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.TitleLabel.LocationFloat = new DevExpress.Utils.PointFloat(0F, 0F);
            this.TitleLabel.SizeF = new System.Drawing.SizeF(706F, 23F);
            this.TitleLabel.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
            // 
            // HeaderTable
            // 
            this.HeaderRow.Cells.AddRange(new DevExpress.XtraReports.UI.XRTableCell[] {
            NewCell("Date", true), NewCell("Tariff", true), NewCell("Energy", true)});
            this.HeaderTable.Rows.Add(this.HeaderRow);
            this.HeaderTable.LocationFloat = new DevExpress.Utils.PointFloat(0F, 30F);
            this.HeaderTable.SizeF = new System.Drawing.SizeF(706F, 25F);
            this.ReportHeader.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] { this.TitleLabel, this.HeaderTable });
            this.ReportHeader.HeightF = 55F;
            // 
            // RowTable
            // 
            this.Row.Cells.AddRange(new DevExpress.XtraReports.UI.XRTableCell[] { this.DateCell, this.TariffCell, this.EnergyCell });
            foreach (XRTableCell cell in this.Row.Cells)
                cell.Borders = DevExpress.XtraPrinting.BorderSide.All;
            this.RowTable.Rows.Add(this.Row);
            this.RowTable.LocationFloat = new DevExpress.Utils.PointFloat(0F, 0F);
            this.RowTable.SizeF = new System.Drawing.SizeF(706F, 25F);
            this.Detail.Controls.Add(this.RowTable);
            this.Detail.HeightF = 25F;
            this.TopMargin.HeightF = 0F;
            this.BottomMargin.HeightF = 0F;
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.ReportHeader,
            this.Detail,
            this.TopMargin,
            this.BottomMargin});
            this.Margins = new System.Drawing.Printing.Margins(68, 76, 0, 0);
        }

        private static XRTableCell NewCell(string Text, bool IsHeader)
        {
            XRTableCell cell = new XRTableCell();
            cell.Text = Text;
            cell.Borders = DevExpress.XtraPrinting.BorderSide.All;
            if (IsHeader)
            {
                cell.Font = new Font("Tahoma", 8F, FontStyle.Bold);
                cell.BackColor = Color.LightGray;
            }
            return cell;
        }

        #endregion

        #region Report Controls

        private DevExpress.XtraReports.UI.ReportHeaderBand ReportHeader;
        private DevExpress.XtraReports.UI.XRLabel TitleLabel;
        private DevExpress.XtraReports.UI.XRTable HeaderTable;
        private DevExpress.XtraReports.UI.XRTableRow HeaderRow;
        private DevExpress.XtraReports.UI.DetailBand Detail;
        private DevExpress.XtraReports.UI.XRTable RowTable;
        private DevExpress.XtraReports.UI.XRTableRow Row;
        private DevExpress.XtraReports.UI.XRTableCell DateCell;
        private DevExpress.XtraReports.UI.XRTableCell TariffCell;
        private DevExpress.XtraReports.UI.XRTableCell EnergyCell;
        private DevExpress.XtraReports.UI.TopMarginBand TopMargin;
        private DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;

        #endregion
    }
}
