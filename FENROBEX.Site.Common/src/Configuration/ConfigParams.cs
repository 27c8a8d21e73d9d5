/*
 * Names configuration parameters as enum members with implicit values, so inserting a member
 * shifts the numbers of every later one.
 */
namespace FENROBEX.Site.Common.Configuration
{
    public enum ConfigParams
    {
        /// <summary>
        /// Being first, this member has value zero, so an unassigned ConfigParams equals it.
        /// </summary>
        SITE_VIRTUAL_NAME,
        SITE_DESCRIPTION,
        SITE_MAP,
        SERVICE_INITIALIZATION_STATUS__EVENT_MANAGER,
        SERVICE_INITIALIZATION_STATUS__EVENT_TRACKER,
        DATACOORDINATOR_LIMIT_DATA_SIZE_IN_DATABASE,
        DATACOORDINATOR_MAX_DATA_SIZE_IN_DATABASE,
        // Names the server and other parts use.
        HeartBeatInterval,
        IndividualDataIntegrity
    }
}
