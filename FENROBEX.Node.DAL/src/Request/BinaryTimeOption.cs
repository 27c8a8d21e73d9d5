using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.DAL.Request
{
    /// <summary>
    /// Sent to the database as its integer value, so members must keep their order.
    /// </summary>
    public enum BinaryTimeOption
    {
        /// <summary>
        /// Gives any binaries that overlaps the requested time range, even if it's only half of the range 
        /// </summary>
        BinaryOverlapsTimeRange,

        /// <summary>
        /// Gives any binaries that all or some of their data occur within the requested time range, but can start before the requested time range
        /// </summary>
        BinaryStartsInTimeRange,

        /// <summary>
        /// Gives any binaries that all or some of their data occur within the requested time range, but can be continued before
        /// </summary>
        BinaryEndsInTimeRange,

        /// <summary>
        /// Gives only data that occur within the requested time range
        /// </summary>
        BinaryInTimeRange
    }
}
