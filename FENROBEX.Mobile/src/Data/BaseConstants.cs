namespace FENROBEX.Mobile.Data
{
    public static class BaseConstants
    {
        /// <summary>
        /// No fragment / no index.
        /// </summary>
        public const int InvalidID = -1;
    }
}
