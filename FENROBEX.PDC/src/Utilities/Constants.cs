namespace FENROBEX.PDC.Utilities
{
    public static class Constants
    {
        /// <summary>
        /// Separates station, type and label in measurement source names.
        /// </summary>
        public const char NAME_SEPARATOR = '.';
        /// <summary>
        /// Any character other than a dot, a digit or a Latin letter matches this pattern.
        /// </summary>
        public const string NAME_REGEX = "[^.0-9a-zA-Z]"; // Reject anything that I don't whitelist
    }
}
