/*
 * Base class for report UI elements. It holds only the flag saying whether the element appears
 * only in the report.
 */
namespace FENROBEX.PowerQuality.Results
{
    public abstract class UIElementSummaryInfo
    {
        public bool IsOnlyForReport { get; private set; }

        public UIElementSummaryInfo(  bool isOnlyForReport)
        {
            IsOnlyForReport = isOnlyForReport;
        }
    }
}
