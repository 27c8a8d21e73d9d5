/*
 * Reports a fixed add-on version string, the same one given in the factory's AddIn attribute.
 */
namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion : IAddOnVersion
    {
        public string Version { get { return "1.0.0.53"; } }
    }
}
