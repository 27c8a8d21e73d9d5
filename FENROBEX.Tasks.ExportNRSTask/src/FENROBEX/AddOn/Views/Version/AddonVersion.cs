/*
 * Reports the add-on version through IAddOnVersion as a fixed string.
 */
namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion : IAddOnVersion
    {
        public string Version { get { return "1.0.0.61"; } }
    }
}
