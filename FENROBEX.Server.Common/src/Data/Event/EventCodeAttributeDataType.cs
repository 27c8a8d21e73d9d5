namespace FENROBEX.Server.Common.Data.Event
{
    /// <summary>
    /// Names of the attributes a job event carries in its additional data (missing from the
    /// sources; written from the site's JobUtils, which adds them, and the readers that look them
    /// up by the same names, such as the DAL's "FullFileName" and the clients' "ErrorMessage").
    /// </summary>
    public static class EventCodeAttributeDataType
    {
        public const string ErrorMessage = "ErrorMessage";
        public const string ParameterName = "ParameterName";
        public const string PhysicalName = "PhysicalName";
        public const string PercentOfDataExists = "PercentOfDataExists";
        public const string FullFileName = "FullFileName";
    }
}
