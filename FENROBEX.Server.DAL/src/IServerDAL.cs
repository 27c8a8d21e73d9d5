using System;
using FENROBEX.DAL;
using FENROBEX.Logger;
using FENROBEX.Server.DAL.DalComponents.Interfaces;
using System.Data.Common;
using FENROBEX.Server.DAL.DalComponents.Shared;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.Common.Configuration;

namespace FENROBEX.Server.DAL
{
    /// <summary>
    /// Typed access to configuration by ConfigParams on top of the string-keyed IConfiguration.
    /// </summary>
    public interface IServerConfiguration : IConfiguration
    {
        /// <summary>
        /// Returns the specified configuration from the database.
        /// </summary>
        /// <typeparam name="T">The type of the configuration required.</typeparam>
        /// <param name="Param">The <see cref="ConfigParams"/>Config. Param whose configuration is required.</param>
        T GetConfiguration<T>(ConfigParams Param);
        /// <summary>
        /// Returns the default configuration from the IConfiguration.
        /// </summary>
        /// <typeparam name="T">The type of the configuration required.</typeparam>
        /// <param name="Param">The <see cref="ConfigParams"/>Config. Param whose configuration is required.</param>
        T GetDefaultConfiguration<T>(ConfigParams Param);
        /// <summary>
        /// Sets a configuration value.
        /// </summary>
        /// <typeparam name="T">The type of the configuration set.</typeparam>
        /// <param name="Param">The <see cref="ConfigParams"/>Config. Param whose configuration is required.</param>
        /// <param name="Value">The actual value which the Param will be set</param>
        bool SetConfiguration<T>(ConfigParams Param, T Value);

        /// <summary>
        /// Deletes a configuration from the FENROBEX.
        /// </summary>
        /// <param name="Param">The <see cref="ConfigParams"/>Config. Param whose configuration is required.</param>
        bool DeleteConfiguration(ConfigParams Param);

    }

    /// <summary>
    /// A common interface to all DataAccessLayers with sub managers
    /// This class adds a configuration catagory to the DAL 
    /// </summary>
    public interface IServerDAL : IDAL, IDatabaseMaintenance, IDisposable
    {
        /// <summary>
        /// Returns an object which represents the Configuration of the DataAccessLayer
        /// </summary>
        IServerConfiguration Configuration { get; }
        /// <summary>
        /// Sub-managers for notifications, components, logs and security. Each property returns the
        /// same instance on every call.
        /// </summary>
        DalComponents.Interfaces.INotifications Notifications { get;}
        DalComponents.Interfaces.IComponents Components { get;}
        DalComponents.Interfaces.ILogs Logs { get;}
        DalComponents.Interfaces.ISecurity Security { get;}
        /// <summary>
        /// Shortcuts that forward to the security sub-manager.
        /// </summary>
        void SecurityAddUserData(UserData userData);
        AuthenticationCode SecurityModifyUserData(UserData userData);
        /// <summary>
        /// Returns true only when a user with exactly this name exists, whatever that user's
        /// status.
        /// </summary>
        bool SecurityCheckIfUserNameExist(string userName);
    }
}
