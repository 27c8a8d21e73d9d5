using FENROBEX.Data.Configurations;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// Configuration values of one component as one reply (instant configuration or operation result).
    /// </summary>
    public class ComponentConfigurationParameterAndValueContainer : IComponentData
    {
        public ConfigurationParameterAndValueContainer ConfigurationsContainer;
    }
}
