/*
 * Statistics data type for a site that adds nothing to its base class.
 */
namespace FENROBEX.Server.Common.Data
{
    public class DatabaseDataStatisticsSite : DatabaseDataStatisticBase
    {
        #region Constructors

        public DatabaseDataStatisticsSite() : base()
        {
        }
        #endregion
    }
}
