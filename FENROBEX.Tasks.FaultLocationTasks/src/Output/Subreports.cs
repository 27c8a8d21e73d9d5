using DevExpress.XtraReports.UI;
using FENROBEX.Translator;

namespace FENROBEX.Tasks.FaultLocationTasks.Output
{
    /// <summary>
    /// The reports' subreport listing each detected fault (type, distance, start time), one detail row per fault
    /// (written here: the part that held the subreport is missing).
    /// </summary>
    public class MultipleFaults : XtraReport
    {
        public MultipleFaults(FaultsList faults)
        {
            DataSource = faults;
            Bands.Add(SubreportRows.Header(
                TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_FaultType", "Fault type"),
                TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Distance", "Distance"),
                TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_StartTime", "Start time")));
            Bands.Add(SubreportRows.Detail(nameof(FaultDataObject.FaultType), nameof(FaultDataObject.Distance), nameof(FaultDataObject.StartTime)));
        }
    }

    /// <summary>
    /// The two-ended report's subreport listing the line's sections and their impedances, one detail row per section
    /// (written here: the part that held the subreport is missing).
    /// </summary>
    public class MultiSectionInput : XtraReport
    {
        public MultiSectionInput(SectionsInputList sections)
        {
            DataSource = sections;
            Bands.Add(SubreportRows.Header("#", "R1", "X1", "R0", "X0",
                TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Length", "Length")));
            Bands.Add(SubreportRows.Detail(nameof(SectionInputDataObject.SectionNumber), nameof(SectionInputDataObject.R1), nameof(SectionInputDataObject.X1),
                nameof(SectionInputDataObject.R0), nameof(SectionInputDataObject.X0), nameof(SectionInputDataObject.LineDistance)));
        }
    }

    internal static class SubreportRows
    {
        private const float COLUMN_WIDTH = 110F, ROW_HEIGHT = 23F;

        public static ReportHeaderBand Header(params string[] captions)
        {
            var band = new ReportHeaderBand { HeightF = ROW_HEIGHT };
            for (int i = 0; i < captions.Length; i++)
            {
                band.Controls.Add(Cell(i, captions[i]));
            }
            return band;
        }

        public static DetailBand Detail(params string[] members)
        {
            var band = new DetailBand { HeightF = ROW_HEIGHT };
            for (int i = 0; i < members.Length; i++)
            {
                XRLabel cell = Cell(i, string.Empty);
                cell.DataBindings.Add(new XRBinding("Text", null, members[i]));
                band.Controls.Add(cell);
            }
            return band;
        }

        private static XRLabel Cell(int column, string text)
        {
            return new XRLabel { Text = text, LocationFloat = new DevExpress.Utils.PointFloat(column * COLUMN_WIDTH, 0F), SizeF = new System.Drawing.SizeF(COLUMN_WIDTH, ROW_HEIGHT) };
        }
    }
}
