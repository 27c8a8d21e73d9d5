// Written from their caller (frmJobReportWizard; the original pages are not in the sources): the report job's
// report (one of the site's available reports) and its output (folder, prefix and one of the formats the site
// supports for that report).
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Reports;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobReportWizard
{
    public class ucJobPageReportSelection : ucJobPageFieldsBase
    {
        private ListBox lstReports;
        private ReportInfo _InitialReport;

        public ucJobPageReportSelection()
        {
            lstReports = new ListBox();
            lstReports.Height = 200;
            lstReports.SelectedIndexChanged += (s, e) => NotifyChangeMade(SelectedReport);
            AddField(lstReports);
        }

        public ReportInfo SelectedReport { get { return lstReports.SelectedItem as ReportInfo; } }

        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguageManager.Translate("WizardJobReport_PageReportSelection_Title");
        }

        /// <summary>[0] the job's parameters (JobReportParameters) or null, [1] whether the job is modified.</summary>
        public override void InitializePage(params object[] parameters)
        {
            JobReportParameters data = parameters.Length > 0 ? parameters[0] as JobReportParameters : null;
            _InitialReport = data != null ? data.ReportInformation : null;
            if (parameters.Length > 1 && parameters[1] is bool)
                lstReports.Enabled = !(bool)parameters[1];
        }

        /// <summary>Lists the reports the site offers.</summary>
        public void LoadReports(SolsaVelSiteRecord site)
        {
            lstReports.Items.Clear();
            if (site == null) return;
            foreach (ReportInfo report in site.GetAvailableReports() ?? new List<ReportInfo>())
            {
                lstReports.Items.Add(report);
                if (_InitialReport != null && report.Code == _InitialReport.Code)
                    lstReports.SelectedItem = report;
            }
        }

        public override bool ValidateData()
        {
            if (SelectedReport == null)
                return ShowError("WizardJobReport_PageReportSelection_ErrorMsg");
            return true;
        }
    }

    public class ucJobPageReportOutput : ucJobPageOutputPath
    {
        private ComboBox cboOutputFormat;
        private DevExpress.XtraEditors.LabelControl lblOutputFormat;
        private string _InitialFormat;

        public ucJobPageReportOutput()
        {
            cboOutputFormat = new ComboBox();
            cboOutputFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            lblOutputFormat = AddField(cboOutputFormat);
        }

        public string OutputFormat { get { return cboOutputFormat.SelectedItem as string; } }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            lblDescription.Text = LanguageManager.Translate("WizardJobReport_PageReportPath_PageTitle");
            lblOutputFormat.Text = LanguageManager.Translate("WizardJobReport_PageReportPath_OutputFormat") + ":";
        }

        public override void InitializePage(params object[] parameters)
        {
            base.InitializePage(parameters);
            JobReportParameters data = parameters.Length > 0 ? parameters[0] as JobReportParameters : null;
            if (data != null) _InitialFormat = data.ReportOutputFormat;
        }

        /// <summary>Lists the formats the site writes the report in; the job's own or the default is selected.</summary>
        public void LoadOutputFormats(SolsaVelSiteRecord site, ReportInfo report)
        {
            cboOutputFormat.Items.Clear();
            if (site == null || report == null) return;
            foreach (string format in site.GetAllSupportedOutputFormats(report) ?? new List<string>())
                cboOutputFormat.Items.Add(format);
            string selected = _InitialFormat ?? site.GetDefaultOutputFormat(report);
            if (selected != null && cboOutputFormat.Items.Contains(selected))
                cboOutputFormat.SelectedItem = selected;
            else if (cboOutputFormat.Items.Count > 0)
                cboOutputFormat.SelectedIndex = 0;
        }

        public override bool ValidateData()
        {
            if (!base.ValidateData()) return false;
            if (OutputFormat == null)
                return ShowError("WizardJobReport_PageReportPath_FormatErrorMsg");
            return true;
        }
    }
}
