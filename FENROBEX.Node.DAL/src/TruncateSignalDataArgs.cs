using FENROBEX.DAL.Database;

namespace FENROBEX.Node.DAL
{
    /// <summary>
    /// Represents information used when data is truncated.
    /// </summary>
    public class TruncateSignalDataArgs
    {
        /// <summary>
        /// Gets or sets a value determining whether binaries wave form data is truncated. Default is false.
        /// </summary>
        public bool Binary = false;
        /// <summary>
        /// Gets or sets a value determining whether the one-cycle interval summaries data is truncated. Default is false.
        /// </summary>
        public bool Summary1 = false;
        /// <summary>
        /// Gets or sets a value determining whether the 1-second interval summaries data is truncated. Default is false.
        /// </summary>
        public bool Summary2 = false;
        /// <summary>
        /// Gets or sets a value determining whether the 10-minute interval summaries data is truncated. Default is false.
        /// </summary>
        public bool Summary3 = false;
        /// <summary>
        /// Gets or sets a value determining whether the 1-week interval summaries data is truncated. Default is false.
        /// </summary>
        public bool Summary4 = false;
        /// <summary>
        /// Gets or sets a value determining whether power quality events are truncated. Default is false.
        /// </summary>
        public bool PQEvents = false;
        /// <summary>
        /// Gets or sets a value determining whether system events are truncated. Default is false.
        /// </summary>
        public bool SystemEvents = false;
        /// <summary>
        /// Gets or sets a value determining whether energy module data is truncated. Default is false.
        /// </summary>
        public bool Energy = false;
        /// <summary>
        /// Gets or sets a value determining whether flickering module data is truncated. Default is false.
        /// </summary>
        public bool Flickering = false;
        /// <summary>
        /// Gets or sets a value determining whether temperature module data is truncated. Default is false.
        /// </summary>
        public bool Temperature = false;
        /// <summary>
        /// Gets or sets a value determining whether compliance module data is truncated. Default is false.
        /// </summary>
        public bool Compliance = false;
    }
}
