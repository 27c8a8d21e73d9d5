/*
 * Reports a fixed, hard-coded add-on version string.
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
