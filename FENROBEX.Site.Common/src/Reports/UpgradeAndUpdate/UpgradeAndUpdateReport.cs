/*
 * Builds a report from a collection of entries and a site name. The header labels show the current
 * time, the site name and the entry count. Status and firmware subreports are both fed the same
 * collection. Then, for each entry that has change text, a subreport is appended showing that text
 * as coloured RTF, stacked below the firmware subreport.
 */
using System;
using System.Collections;
using DevExpress.XtraReports.UI;
using FENROBEX.Site.Common.CommonObjects;
using System.Collections.Generic;

namespace FENROBEX.Site.Common.Reports.UpgradeAndUpdate
{
    public partial class UpgradeAndUpdateReport : DevExpress.XtraReports.UI.XtraReport
    {

        public UpgradeAndUpdateReport(ICollection<UpgradeAndUpdateReportObject> ReportData,string SiteName)
        {
            InitializeComponent();
            // ToLongTimeString gives only the time of day, so no date is printed.
            CreateTimeedit.Text = DateTime.Now.ToLongTimeString();
            SiteNameedit.Text = SiteName;
            NumberNodesedit.Text = ReportData.Count.ToString();
            StatusReport SRep = new StatusReport(ReportData);
            StatusSubReport.ReportSource = SRep;
            FirmwareUpgradeReport FREP = new FirmwareUpgradeReport(ReportData);

            FirmwareSubReport.ReportSource = FREP;
            int nFromFirmware = 0;
            foreach (UpgradeAndUpdateReportObject item in ReportData)
            {
                string str = item.ChangesStr;
                if (String.IsNullOrEmpty(str) == false)
                {
                    ChangesInConfigurationXMLReport chReport
                    = new ChangesInConfigurationXMLReport();
                    chReport.NodeNameedit.Text = String.Format("Node Name = {0} Node IP = {1}", item.VirtualName, item.IP);

                    // Backslashes are escaped first; done after the braces, the backslashes added
                    // before braces would be doubled too.
                    string rtfstr = str.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}");
                    rtfstr = rtfstr.Replace("\r\n", "\\line ");
                    // The colour table makes cf1 black, cf2 red and cf3 green, and the text starts
                    // in black after a line break.
                    rtfstr = @"{\rtf1\ansi\deff0{\colortbl;\red0\green0\blue0;\red255\green0\blue0;\red0\green255\blue0;}\line\cf1" + rtfstr + "}";
                    // Quoted Equal becomes green and NotFound or NotEqual becomes red, each
                    // followed by a switch back to black.
                    rtfstr = rtfstr.Replace("\"Equal\"", "\\cf3 \"Equal\" \\cf1");
                    rtfstr = rtfstr.Replace("\"NotFound\"", "\\cf2 \"NotFound\" \\cf1");
                    rtfstr = rtfstr.Replace("\"NotEqual\"", "\\cf2 \"NotEqual\" \\cf1");
                    chReport.XmlBox.Rtf = rtfstr;

                    XRSubreport sr = new XRSubreport();
                    sr.CanGrow = true;
                    // With the designer values, the first appended subreport sits at 466.33 +
                    // 79.17 + 150 + 0 + 5 = 700.5 and the second at 850.5.
                    sr.TopF = FirmwareSubReport.TopF + FirmwareSubReport.HeightF +
                    DISTANCE_FROM_LAST_PAGE + nFromFirmware * DISTANCE_FROM_LAST_PAGE + 5f;
                    sr.ReportSource = chReport;
                    Detail.Controls.Add(sr);
                    // The counter advances only for entries with change text, so skipped entries
                    // leave no gap.
                    nFromFirmware++;
                }

            }
        }

    }

}
