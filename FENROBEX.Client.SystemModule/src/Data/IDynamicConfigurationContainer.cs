namespace FENROBEX.Client.SystemModule.Data
{
    /// <summary>
    /// Defines component and line row, which supports dynamic configuration to be shown in the grids
    /// </summary>
    public interface IDynamicConfigurationContainer
    {
        /// <summary>
        /// Tries to get value for specific configuration PQZXButes, if value is not available configuration defined value is returned. If more configuration is defined,
        /// first valid will be used.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        bool TryGetDynamicValue(IDynamicConfiguration configuration, out string value);
    }
}
