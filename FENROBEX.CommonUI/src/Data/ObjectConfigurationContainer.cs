using FENROBEX.Data.Common;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// Pairs a key, such as a server URL or component ID, with the status of its request and the
    /// configuration received for it.
    /// </summary>
    public class ObjectConfigurationContainer<TKey, TConfiguration>
    {
        public ObjectConfigurationContainer(TKey objectKey, PQZStatus status, TConfiguration configuration)
        {
            Status = status;
            Key = objectKey;
            Configuration = configuration;
        }

        /// <summary>
        /// Status of request.
        /// </summary>
        public PQZStatus Status { get; set; }

        /// <summary>
        /// Key of the object.
        /// </summary>
        public TKey Key { get; private set; }

        /// <summary>
        /// Received configuration object.
        /// </summary>
        public TConfiguration Configuration { get; set; }
    }
}
