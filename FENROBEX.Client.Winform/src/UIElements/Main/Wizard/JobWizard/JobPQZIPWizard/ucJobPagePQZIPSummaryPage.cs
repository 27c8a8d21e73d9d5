// Written from its caller (frmJobPQZIPWizard; the original page is not in the sources): the PQZIP export job's
// summary: the common job summary followed by its output folder and file prefix.
using System.Text;

using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Jobs;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobPQZIPWizard
{
    public class ucJobPagePQZIPSummaryPage : ucJobSummaryPage
    {
        protected override string OnPrintJobData(object obj)
        {
            JobRecord record = obj as JobRecord;
            JobParametersBase data = record != null ? record.Job.JobData as JobParametersBase : null;
            if (data == null)
                return null;

            StringBuilder builder = new StringBuilder();
            builder.AppendLine(LanguagePack.Instance.Translate("WizardJob_PageOutputPath_RootDirectory") + ": " + data.DataRootDirectory);
            builder.AppendLine(LanguagePack.Instance.Translate("WizardJob_PageOutputPath_Prefix") + ": " + data.Prefix);
            return builder.ToString();
        }
    }
}
