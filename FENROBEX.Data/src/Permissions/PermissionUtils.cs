namespace FENROBEX.Data.Permissions
{
    public static class PermissionUtils
    {
        private const string SPLIT_BETWEEN_DOMAIN_AND_USERNAME = "\\";

        /// <summary>
        /// True for names that contain a backslash, as in the domain\name form. Null or empty gives
        /// false.
        /// </summary>
        public static bool IsDomainUserGroup(string userGroupName)
        {
            if (string.IsNullOrEmpty(userGroupName))
            {
                return false;
            }
            if (userGroupName.IndexOf(SPLIT_BETWEEN_DOMAIN_AND_USERNAME) == -1)
            {
                return false;
            }

            return true;
        }
    }
}
