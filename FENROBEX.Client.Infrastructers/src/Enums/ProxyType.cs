namespace FENROBEX.Client.Infrastructers.Enums
{
    public enum ProxyType
    {
        /// <summary>
        /// How the client reaches the server through a proxy.
        /// </summary>
        NoProxy,
        AutoDetect,
        SystemProxy,
        AutomaticConfiguration,
        ManualConfiguration,
        // Names the server and other parts use.
        NonConfigured,
        AutoDetectSettings
    }
}
