/*
 * Abstract server data-access layer built on the shared database DAL base. The constructor passes
 * the data source type and connection string to the base, then builds four component objects
 * (notifications, components, logs, security), each given this instance, and exposes them through
 * IServerDAL. The configuration object comes from the InitInnerDataObjects override and is read
 * back through the base Configuration property. The security wrapper methods apply a
 * configuration-driven password-strength check before handing the call to the security component.
 */
using System;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.DAL.DalComponents.Shared;
using FENROBEX.DAL.Database.Sql;
using FENROBEX.Server.Common.Configuration;
using FENROBEX.DAL;
using FENROBEX.Server.Common.Data;
using FENROBEX.DBFramework;
using FENROBEX.DAL.DalComponents.Shared;
using FENROBEX.DBFramework.Queries;
using FENROBEX.Server.Common;
using FENROBEX.Logger;
using FENROBEX.Server.DAL.DalComponents.Interfaces;

namespace FENROBEX.Server.DAL.Database
{
    public abstract class DbServerDAL : FENROBEX.DAL.Database.DbDAL, IServerDAL
    {
        #region constants

        /// <summary>
        /// Default file sizes in megabytes; the two growth values below are also in megabytes.
        /// </summary>
        public const Int32 DEFAULT_NODE_DATA_FILE_SIZE_IN_MB = 50;
        public const Int32 DEFAULT_NODE_LOG_FILE_SIZE_IN_MB = 3;
        public const Int32 DEFAULT_SITE_DATA_FILE_SIZE_IN_MB = 10;
        public const Int32 DEFAULT_SITE_LOG_FILE_SIZE_IN_MB = 3;
        public const Int32 DEFAULT_LOG_FILE_GROWTH = 5; //Value is in MB
        public const Int32 DEFAULT_DATA_FILE_GROWTH = 50; //Value is in MB

        #endregion

        #region Private Members

        /// <summary>
        /// Set once in the constructor and not reassigned in this class; the read-only interface
        /// properties return these same instances.
        /// </summary>
        Notifications _Notifications;
        Components _Components;
        Logs _Logs;
        Security _Security;

        #endregion

        #region Public Insterfaces properties

        #region IServerDAL Members

        public IServerConfiguration Configuration
        {
            get
            {
                // The `as` cast yields null instead of throwing when the base configuration does
                // not implement IServerConfiguration.
                return base.Configuration as IServerConfiguration;
            }
        }

        public INotifications Notifications
        {
            get { return _Notifications; }
        }

        public IComponents Components
        {
            get { return _Components; }
        }

        public ILogs Logs
        {
            get { return _Logs; }
        }
        public ISecurity Security
        {
            get { return _Security; }
        }
        #endregion

        #endregion

        protected DbServerDAL(DataSourceType DataSourceType, string ConnectionString) :
            base(DataSourceType, ConnectionString)
        {
            // The components are built after the base constructor has run, and each receives this
            // DAL instance.
            _Notifications = new Notifications(this);
            _Components = new Components(this);
            _Logs = new Logs(this);
            _Security = new Security(this);
        }

        #region Abstract Functions

        protected override void InitInnerDataObjects(out FENROBEX.DAL.IConfiguration Configuration)
        {
            // The out parameter is how the base receives its configuration object; here it is a
            // ServerConfiguration bound to this DAL.
            Configuration = new ServerConfiguration(this);
        }

        #endregion

        #region not Interfaces members

        public DataAgent GetNewDataAgent(string ConnectionString)
        {
            return NewDataAgent(ConnectionString);
        }

        public override void InitializeDBState()
        {
            // For the server DAL, initializing database state consists only of loading the
            // configuration cache.
            _Configuration.PopulateCache();
        }

        public void SecurityAddUserData(UserData userData)
        {
            // SECURITY_SECURE_PASSWORD defaults to false when unset; when it is true, a password
            // that fails CheckPasswordSecure throws PasswordNotStrongEnoughException before
            // AddUserData is called, so nothing is stored.
            bool IsStrongPasswordRequired = _Configuration.GetConfiguration<bool>(ConfigParams.SECURITY_SECURE_PASSWORD.ToString(), false);
            if (IsStrongPasswordRequired && !FENROBEX.Server.DAL.DalComponents.Shared.Security.CheckPasswordSecure(userData.Password))
            {
                throw new FENROBEX.Server.DAL.DalComponents.Shared.Security.PasswordNotStrongEnoughException("Not Strong Enough Password");
            }
            _Security.AddUserData(userData);
        }

        public AuthenticationCode SecurityModifyUserData(UserData userData)
        {
            // Same strength rule as in SecurityAddUserData; a weak password throws instead of
            // returning an AuthenticationCode, and ModifyUserData is never reached.
            bool IsStrongPasswordRequired = _Configuration.GetConfiguration<bool>(ConfigParams.SECURITY_SECURE_PASSWORD.ToString(), false);
            if (IsStrongPasswordRequired && !FENROBEX.Server.DAL.DalComponents.Shared.Security.CheckPasswordSecure(userData.Password))
            {
                throw new FENROBEX.Server.DAL.DalComponents.Shared.Security.PasswordNotStrongEnoughException("Not Strong Enough Password");
            }
            return _Security.ModifyUserData(userData);
        }

        public bool SecurityCheckIfUserNameExist(string userName)
        {
            // Both null and empty names raise ArgumentException rather than ArgumentNullException.
            if (String.IsNullOrEmpty(userName))
                throw new ArgumentException("User Name can not be null");
            return _Security.CheckIfUserNameExist(userName);
        }

        #endregion
    }
}
