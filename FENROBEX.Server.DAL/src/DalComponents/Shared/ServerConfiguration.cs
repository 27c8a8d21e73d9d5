/*
 * Wraps the generic configuration store with ConfigParams keys, turning each enum value into its
 * name string before calling the base class. The two password parameters go to encrypted storage.
 * Setting one is refused when the secure-password setting is on and the value fails the strength
 * check. A read that finds no stored value falls back to ConfigDefaults and caches that default.
 */
using FENROBEX.DAL.Database;
using FENROBEX.Server.Common.Configuration;
using FENROBEX.Server.Common;

namespace FENROBEX.Server.DAL.DalComponents.Shared
{
    [System.Diagnostics.DebuggerStepThrough]
    public class ServerConfiguration : Configuration, IServerConfiguration
    {
        #region CONSTRUCTOR

        protected internal ServerConfiguration(Database.DbServerDAL Parent) : base(Parent) { }

        #endregion

        #region IMPLEMENTATIONS
        public bool SetConfiguration<T>(ConfigParams Param, T Value)
        {
            // SECURITY_SECURE_PASSWORD is read through GetConfiguration below, so if it was never
            // stored its default decides whether strength is checked.
            if (Param == ConfigParams.EMAIL_PASSWORD || Param == ConfigParams.WEBSERVER_PASSWORD)
            {
                bool checkStrength = this.GetConfiguration<bool>(ConfigParams.SECURITY_SECURE_PASSWORD);
                if (checkStrength && !Security.CheckPasswordSecure(Value.ToString()))
                    throw new Security.PasswordNotStrongEnoughException("Not Strong Enough Password");
                return base.SetEncryptePassword(Param.ToString(), Value.ToString());
            }

            return base.SetConfiguration(Param.ToString(), Value);
        }

        public bool DeleteConfiguration(ConfigParams Param)
        {
            return base.DeleteConfiguration(Param.ToString());
        }

        public T GetConfiguration<T>(ConfigParams Param)
        {
            try
            {
                if (Param == ConfigParams.EMAIL_PASSWORD || Param == ConfigParams.WEBSERVER_PASSWORD)
                    return base.GetEncryptePassword<T>(Param.ToString());
                else   
                return base.GetConfiguration<T>(Param.ToString());
            }
            catch (Configuration.ConfigurationInfoNotFoundException ex)
            {
                T Value;
                // The default is handed to AddToCache under the parameter's name, so it is
                // returned instead of the not-found exception.
                Value = ConfigDefaults.GetDefaultValue<T>(Param);
                base.AddToCache(Param.ToString(),Value);
                return Value;
            }
            
        }

        /// <summary>
        /// Skips the store entirely and returns the built-in default for the parameter.
        /// </summary>
        public T GetDefaultConfiguration<T>(ConfigParams Param)
        {
            return ConfigDefaults.GetDefaultValue<T>(Param);
        }
        #endregion
    }
}
