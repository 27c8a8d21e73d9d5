namespace FENROBEX.Server.DBScripts.Upgrade.SqlServer.OldObjects
{
    public partial class TimeFrameDefinition
    {
        /// <summary>
        /// Common type of the Fixed, Daily, Weekly and Monthly details that the old XML carries.
        /// </summary>
        public interface ITimeFrameDetails
        {
        }
    }
}
