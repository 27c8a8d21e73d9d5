/*
 * UI element info carrying a text-field code fixed at construction; the report-only flag goes to
 * UIElementInfo.
 */
namespace FENROBEX.PowerQuality.Rules
{
    public class TxtFieldInfo : UIElementInfo
    {
        public string TxtFieldCode
        {
            get;
            private set;
        }
        public TxtFieldInfo(string txtFieldCode, bool isOnlyForReport)
            : base(isOnlyForReport)
        {
            TxtFieldCode = txtFieldCode;
        }
    }
}
