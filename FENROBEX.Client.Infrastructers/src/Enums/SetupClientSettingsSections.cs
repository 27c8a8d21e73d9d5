namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Enumeration of all sections in Client settings setup for configure proxys, map providers and local settings.
    /// </summary>
    public enum SetupClientSettingsSections
    {
        /// <summary>
        /// Proxy section in setup client settings.
        /// </summary>
        Proxy,
        /// <summary>
        /// Map providers section in setup client settings.
        /// </summary>
        MapProviders,
        /// <summary>
        /// Local settings section in setup client settings.
        /// </summary>
        LocalSettings,
        // Names the server and other parts use.
        ProxySettings,
        Localization,
        GeoMap
    }
}
