/*
 * Empty base class that CalculatedConfigIEEE519Individual derives from.
 */
namespace FENROBEX.Server.Common.EventDetectionModule.EventConfigData
{
    public class CalculatedConfigurations
    {
        public CalculatedConfigurations() { }
    }
}
