/*
 * Adds nothing to ComponentConfigurationCache; its constructor only calls the base constructor, so
 * all behavior is inherited unchanged.
 */
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Server.DataBase.Data
{
    public class VirtualConfigurationCache : ComponentConfigurationCache
    {
        public VirtualConfigurationCache() : base()
        {
        }
    } // VirtualConfigurationCache
}
