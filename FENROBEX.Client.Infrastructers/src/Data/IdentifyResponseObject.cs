using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.RecordsContainer;


namespace FENROBEX.Client.Infrastructers.Data
{
    /// <summary>
    /// Object for ping identify response
    /// </summary>
    public struct IdentifyResponseObject
    {
        /// <summary>
        /// Server URL
        /// </summary>
        public string URL;
        /// <summary>
        /// Identyfy response
        /// </summary>
        public IdentifyResponse Response;

    }
}
