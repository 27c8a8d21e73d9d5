/*
 * Holds a device connection status that starts at Offline and raises a change notification on
 * every assignment, even when the new value equals the old one.
 */
using FENROBEX.Data.Device;
using Microsoft.Practices.Prism.ViewModel;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class ConnectionStatusViewModel : NotificationObject
    {
        public DeviceConnectionStatusEnum ConnectionStatus
        {
            get
            {
                return this._connectionStatus;
            }

            set
            {
                this._connectionStatus = value;
                this.RaisePropertyChanged("ConnectionStatus");
            }
        }

        private DeviceConnectionStatusEnum _connectionStatus = DeviceConnectionStatusEnum.Offline;

        public ConnectionStatusViewModel()
        {

        }
    }
}
