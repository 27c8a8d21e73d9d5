namespace FENROBEX.PowerQuality.Results
{
    /// <summary>
    /// Data for "specific text fields" in report
    /// </summary>
    public class TxtFieldSummaryInfo : UIElementSummaryInfo
    {
        public string TxtFieldCode { get; private set; }

        /// <summary>
        /// The code names which report text field to fill.
        /// </summary>
        public TxtFieldSummaryInfo(string txtFieldCode, bool isOnlyForReport)
            : base(isOnlyForReport)
        {
            TxtFieldCode = txtFieldCode;
        }
    }
}
