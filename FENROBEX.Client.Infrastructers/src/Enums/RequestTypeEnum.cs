namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Types of requests that splash windows sends to services
    /// </summary>
    public enum RequestTypeEnum
    {
        /// <summary>
        /// Request splash window get server name - validation task
        /// </summary>
        ServerName,
        /// <summary>
        /// Request splash window get server tags - validation task
        /// </summary>
        ServerTags,
        /// <summary>
        /// Request splash window for components basic data - validation task
        /// </summary>
        ComponentsBasicData,
        /// <summary>
        /// Request connect to remote servers - validation task
        /// </summary>
        RemoteServers,
        /// <summary>
        /// Request to get all feeder mappings configuration
        /// </summary>
        FeederMapping,
        // Names the server and other parts use.
        GetServerConfiguration,
        ObjectConfigurationRequest,
        MonitorsRequest,
        Regular,
        Configurations,
        Objects
    }
}
