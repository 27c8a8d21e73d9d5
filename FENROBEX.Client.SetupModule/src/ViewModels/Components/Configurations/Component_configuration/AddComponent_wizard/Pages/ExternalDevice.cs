/*
 * Plain pair of a numeric device ID and a name, both set by the constructor and writable later,
 * with no change notification.
 */
namespace FENROBEX.Client.SetupModule.ViewModels.Components.Configurations.Component_configuration.AddComponent_wizard.Pages
{
    public class ExternalDevice
    {
        public ExternalDevice(int id, string name)
        {
            DeviceID = id;
            DeviceName = name;
        }

        public int DeviceID { get; set; }

        public string DeviceName { get; set; }

    }
}
