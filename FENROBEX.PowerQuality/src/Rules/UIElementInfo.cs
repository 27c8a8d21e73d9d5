/*
 * Abstract base for UI element info, holding a report-only flag set once by the constructor.
 */
namespace FENROBEX.PowerQuality.Rules
{
    public abstract class UIElementInfo
    {
        public bool IsOnlyForReport
        {
            get;
            private set;
        }
        public UIElementInfo(bool isOnlyForReport)
        {
            IsOnlyForReport = isOnlyForReport;
        }
    }
}
