using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Translator;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    /// <summary>
    /// View model of the secondary server item showing on the secondary server configuration tag item,
    /// it also showing on the secondary servers map view.
    /// </summary>
    public class SecondaryServerViewModel : BaseWorkspaceViewModel
    {
        /// <summary>
        /// Backing field for ConnectionState. AssignData writes it directly and relies on Reload
        /// for the change notification.
        /// </summary>
        private ConnectionState _connectionState;

        //Constructor
        public SecondaryServerViewModel(ServerCompositeKey key, string serverName)
        {
            // ServerKey is set only here and is read-only from outside, so a row's identity never
            // changes after creation.
            this.ServerKey = key;
            DisplayName = serverName;
        }

        #region Properties
        /// <summary>
        /// Gets or sets server connection state
        /// </summary>
        public ConnectionState ConnectionState
        {
            get { return this._connectionState; }
            set
            {
                // Notification is raised on every set, even when the value is the same.
                this._connectionState = value;
                RaisePropertyChanged("ConnectionState");
            }
        }

        /// <summary>
        /// Gets or sets server web address
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// Gets or sets secondary servers count
        /// </summary>
        public int SecondaryServers { get; set; }

        /// <summary>
        /// Gets server composite identity
        /// </summary>
        public ServerCompositeKey ServerKey { get; private set; }

        /// <summary>
        /// Gets or sets selected 
        /// </summary>
        public bool IsSelected { get; set; }
        #endregion

        #region Overrides
        /// <summary>
        /// Refreshes the server display info generaly used to refresh the UI only
        /// </summary>
        public override void Reload()
        {
            FireUpdate();
        }
        #endregion

        /// <summary>
        /// Fire update  to be called from the UI and update the UI
        /// </summary>
        private void FireUpdate()
        {
            this.RaisePropertyChanged(
                "ConnectionState",
                "URL",
                "SecondaryServers"
                );
        }

        /// <summary>
        /// Assign specific server information to the secondaryServer viewmodel for the UI display.
        /// </summary>
        /// <param name="server">secondary server</param>
        public void AssignData(Server server)
        {
            DisplayName = server.GetVirtualName();
            // The field is set rather than the property, so no notification is raised here; Reload
            // below raises it.
            _connectionState = server.ConnectionState;
            URL = server.URL;

            // The count covers only direct remote servers, not servers further down the chain.
            var dependencyServers = server.GetDirectRemoteServers().Count();
            SecondaryServers = dependencyServers;
        

            // Reload is called last so the notification reflects all values assigned above.
            this.Reload();
        }

        /// <summary>
        /// Gets the connection state types
        /// </summary>
        public IEnumerable<ValueAndDescription> ConnectionStateTypes
        {
            get
            {
                // Lists every value of the enum with its description, for binding to a selector.
                return EnumHelper.GetAllValuesAndDescriptions<FENROBEX.Client.Infrastructers.Enums.ConnectionState>();
            }
        }
    }
}
