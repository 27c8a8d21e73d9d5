// Written from its caller (ucMainTreeList's jobs view columns; the original file is not in the sources): the job
// status column, the job record's status text (running with its progress, cancelling, not running...).
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    public class JobStatusColumn : ColumnBase
    {
        public JobStatusColumn()
        {
        }

        protected override string OnLoadLanguage()
        {
            return FENROBEX.Server.Common.LanguagePack.Instance.Translate(@"JobTreeList_Column_JobStatus");
        }

        protected override string OnGetStatusForCell(
            string ServerPhysicalName,
            JobRecord job,
            out System.Object DisplayCell,
            out double DisplayProgress,
            out string DisplayTooltip,
            out ucMainTreeList.CellStatusStyle CellStyle,
            bool ReturnDisplayCell,
            bool ReturnDisplayTooltip)
        {
            string realValue = string.Empty;
            DisplayCell = (object)"###";
            DisplayTooltip = string.Empty;
            DisplayProgress = 0.0;
            CellStyle = ucMainTreeList.CellStatusStyle.Normal;
            if (ReturnDisplayCell)
            {
                DisplayCell = job.GetComponentStatuseForCell(ucMainTreeList.ColumnHeaders.JobStatus, out DisplayProgress, out realValue);
            }
            return realValue;
        }
    }
}
