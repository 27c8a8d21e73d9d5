using FENROBEX.Client.Infrastructers.Data.Configurations.MultipleComponentConfiguration;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
    /// <summary>
    /// Server's configurations groups
    /// </summary>
    public static class ServerConfigurationGroups
    {
        /// <summary>
        /// Contains constants or configurations group
        /// </summary>
        public const string GENERAL_CONFIGURATION = "General";
        /// <summary>
        /// These strings are passed as the group argument of the data source methods, so they must
        /// match exactly.
        /// </summary>
        public const string SECURITY_CONFIGURATION = "Security";
        public const string EVENTS_CONFIGURATION = "Events";

        public const string EMAIL_CONFIGURATION = "Email";
        public const string SMS_CONFIGURATION = "SMS";
        public const string SERVER_COMMUNICATION = "Communication";
    }

    /// <summary>
    /// Tracks how a tag configuration differs from what the server holds.
    /// </summary>
    public enum TagConfigurationState
    {
        Added, Removed, Changed,
        // Names the server and other parts use.
        Modified
    }
}
