/*
 * Reports the add-on version string, matching the factory's AddIn attribute version.
 */
namespace FENROBEX.AddOn.Views.Version
{
    public class AddonVersion : IAddOnVersion
    {
        public string Version { get => "1.0.0.23"; }
    }
}
