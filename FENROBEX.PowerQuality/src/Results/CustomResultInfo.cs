/*
 * Pairs a result tag string with a compliance result value. Both are set in the constructor and
 * read-only afterwards.
 */
namespace FENROBEX.PowerQuality.Results
{
    using FENROBEX.Data.PowerQuality.Enums;

    public class CustomResultInfo
    {
        #region properties

        public string ResultTag { get; private set; }

        public ComplianceResultEnum ComplianceResultType { get; private set; } 

        #endregion

        public CustomResultInfo(string resultTag, ComplianceResultEnum complianceResultType) 
        {
            ResultTag = resultTag;
            ComplianceResultType = complianceResultType;
        }
    }
}
