namespace FENROBEX.Data.Configurations
{
    using FENROBEX.Data.Configurations.Enums;

    /// <summary>
    /// The standard configuration parameter of an enum value, as the mapping holds it (FENROBEX.Client.SetupModule
    /// builds its requests with it).
    /// </summary>
    public static class StandardConfigurationEnumExtensions
    {
        public static StandardConfiguration GetConfiguration(this StandardConfigurationEnum paramEnum)
        {
            return StandardConfigurationMapping.Instance.GetParameterBase(paramEnum) as StandardConfiguration;
        }
    }
}
