/*
 * Reports a fixed add-on version string through IAddOnVersion.
 */
namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion: IAddOnVersion
    {
        public string Version
        {
            get { return "1.0.0.49"; }
        }
    }
}
