namespace FENROBEX.Common
{
    /// <summary>
    /// Written for the build: RAWReportType names FENROBEX.Common.Constants.DATACONTRACT_NAMESPACE
    /// and no file held it. The value is the namespace the server's contracts use.
    /// </summary>
    public static class Constants
    {
        public const string DATACONTRACT_NAMESPACE = "FENROBEXServer";
    }
}
