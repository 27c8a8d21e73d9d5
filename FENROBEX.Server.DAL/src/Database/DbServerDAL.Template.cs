/*
 * Builds the server data access layer over a database connection. The abstract DbServerDAL creates
 * its configuration, components, logs, security and notifications parts in its constructor,
 * passing itself as each part's parent, and exposes them through explicit IServerDAL members.
 * DbServerDALTemplate is a concrete subclass that only forwards its connection arguments. The
 * IServerDAL security methods pass straight to the security part, and the user-name check scans
 * the full user list.
 */
using FENROBEX.DAL.Database;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common;
using FENROBEX.Server.DAL.DalComponents.Interfaces;
using FENROBEX.Server.DAL.DalComponents.Shared;
using FENROBEX.Logger;
using System.Data.Common;
using FENROBEX.Server.Common.Legacy;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.Server;

namespace FENROBEX.Server.DAL.Database
{
    internal class DbServerDALTemplate : DbServerDAL
    {
        public DbServerDALTemplate(string ConnectionString, string DatabaseName, DBFramework.DataSourceType DS_Type) : base(ConnectionString, DatabaseName, DS_Type) { }
    }

    public abstract class DbServerDAL : DbDAL, IServerDAL
    {
        #region VARIABLES

        DalComponents.Shared.ServerConfiguration _ConfigManager;
        DalComponents.Shared.Components _Components;
        DalComponents.Shared.Logs _LogsManager;
        DalComponents.Shared.Notifications _Notifications;
        DalComponents.Shared.Security _Security;
        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Runs after the base DbDAL constructor, so each part is handed this object once the base
        /// has been built from the connection arguments.
        /// </summary>
        protected DbServerDAL(string ConnectionString, string DatabaseName, DBFramework.DataSourceType DS_Type) : base(ConnectionString, DatabaseName, DS_Type) 
        {
            _ConfigManager = new DalComponents.Shared.ServerConfiguration(this);
            _Components = new DalComponents.Shared.Components(this);
            _LogsManager = new DalComponents.Shared.Logs(this);
            _Security = new DalComponents.Shared.Security(this);
            _Notifications = new DalComponents.Shared.Notifications(this);
        }
        #endregion

        #region IMPLEMENTATIONS
        /// <summary>
        /// Explicit implementation: this and the other IServerDAL members are reachable only
        /// through an IServerDAL reference, not through a DbServerDAL variable.
        /// </summary>
        IServerConfiguration IServerDAL.Configuration
        {
            get
            {
                return _ConfigManager;
            }
        }
        #endregion

        #region IServerDAL Members


        INotifications IServerDAL.Notifications
        {
            get {return _Notifications;}
        }

        void IServerDAL.SecurityAddUserData(UserData userData)
        {
            _Security.AddUserData(userData);
        }

        AuthenticationCode IServerDAL.SecurityModifyUserData(UserData userData)
        {
            return _Security.ModifyUserData(userData);
        }


        /// <summary>
        /// Fetches users with a null status and returns true on the first exact match; == on
        /// strings is case-sensitive, so "Admin" does not match a stored "admin".
        /// </summary>
        bool IServerDAL.SecurityCheckIfUserNameExist(string userName)
        {
            foreach (UserData user in _Security.GetUsers(null))
            {
                
                if (user.Username == userName)
                    return true;
            }
            return false;
        }

        #endregion

        #region IServerDAL Members


        IComponents IServerDAL.Components
        {
            get { return _Components; }
        }

        #endregion

        #region IServerDAL Members


        ILogs IServerDAL.Logs
        {
            get { return _LogsManager; }
        }

        #endregion

        #region IServerDAL Members


        ISecurity IServerDAL.Security
        {
            get { return _Security; }
        }

        #endregion
    }
}
