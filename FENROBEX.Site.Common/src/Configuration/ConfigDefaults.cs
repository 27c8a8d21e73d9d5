/*
 * Maps each configuration parameter to a built-in default, then converts it to the caller's
 * requested type through Convert.ChangeType.
 */
namespace FENROBEX.Site.Common.Configuration
{
    using System;

    public static class ConfigDefaults
    {
        /// <summary>
        /// T must be a type Convert.ChangeType can reach from the stored value; for example, asking
        /// for DATACOORDINATOR_LIMIT_DATA_SIZE_IN_DATABASE as string yields "False".
        /// </summary>
        public static T GetDefaultValue<T>(ConfigParams prmParam)
        {
            object objValue = null;
            switch (prmParam)
            {
                //General Configuration Parameters
                case ConfigParams.SITE_VIRTUAL_NAME:
                    objValue = "FENROBEX Site";
                    break;
                case ConfigParams.SITE_DESCRIPTION:
                    objValue = string.Empty;
                    break;
                case ConfigParams.SITE_MAP:
                    // SITE_MAP, like any parameter without a case, stays null, so the caller gets
                    // default(T).
                    objValue = null;
                    break;
                case ConfigParams.SERVICE_INITIALIZATION_STATUS__EVENT_MANAGER:
                    objValue = "Auto_Start";
                    break;
                case ConfigParams.SERVICE_INITIALIZATION_STATUS__EVENT_TRACKER:
                    objValue = "Auto_Start";
                    break;
                case ConfigParams.DATACOORDINATOR_LIMIT_DATA_SIZE_IN_DATABASE:
                    objValue = false;
                    break;
                case ConfigParams.DATACOORDINATOR_MAX_DATA_SIZE_IN_DATABASE:
                    // Requesting this value as an integer type throws, because NaN cannot convert
                    // to an integer.
                    objValue = double.NaN;
                    break;
                default:
                    break;
            }
            // Invariant culture keeps conversions independent of the current thread's culture.
            return (objValue == null ? default(T) : (T)Convert.ChangeType(objValue, typeof(T), System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
