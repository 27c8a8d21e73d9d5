using System.Text.RegularExpressions;

namespace FENROBEX.PDC.Utilities
{
    public static class PmuHelpers
    {
        /// <summary>
        /// A station, channel or label name as the gateway keys it: only letters, digits and dots are kept
        /// (Constants.NAME_REGEX), e.g. "Sub 1/VA" gives "Sub1VA".
        /// </summary>
        public static string CleanName(this string name)
        {
            return name == null ? string.Empty : Regex.Replace(name, Constants.NAME_REGEX, string.Empty);
        }
    }
}
