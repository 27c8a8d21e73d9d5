namespace FENROBEX.Server.Common.Configuration
{
    using System;

    /// <summary>
    /// Built-in values of the server settings, used when a setting is not stored. Settings not
    /// listed give default(T).
    /// </summary>
    public static class ConfigDefaults
    {
        public static T GetDefaultValue<T>(ConfigParams prmParam)
        {
            object objValue = null;
            switch (prmParam)
            {
                //Notifications: attachments are not loaded unless enabled
                case ConfigParams.EMAIL_ALLOW_EMAIL_ATTACHMENTS:
                case ConfigParams.POPUP_INCLUDE_ATTACHMENTS:
                    objValue = false;
                    break;
                //Logger pruning is off unless enabled
                case ConfigParams.LOGGER_DELETE_BY_TIME_NEEDED:
                case ConfigParams.LOGGER_DELETE_BY_NUMBER_OF_ROWS_NEEDED:
                    objValue = false;
                    break;
                //Security: strong passwords are not required unless enabled
                case ConfigParams.SECURITY_SECURE_PASSWORD:
                    objValue = false;
                    break;
                case ConfigParams.EMAIL_PASSWORD:
                case ConfigParams.WEBSERVER_PASSWORD:
                    objValue = string.Empty;
                    break;
                default:
                    break;
            }
            return (objValue == null ? default(T) : (T)Convert.ChangeType(objValue, typeof(T), System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
