/*
 * Supplies the add-in's fixed version string, the same literal as the factory's AddIn attribute.
 */
namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion : IAddOnVersion
    {
        public string Version
        {
            get
            {
                return "1.0.0.14";
            }
        }
    }
}
