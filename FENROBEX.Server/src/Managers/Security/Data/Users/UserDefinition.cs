namespace FENROBEX.Server.Managers.Security.Data.Users
{
    /// <summary>
    /// Internal is 0, so an unassigned value reads as Internal. LocalMachine is 1 and
    /// ActiveDirectory is 2.
    /// </summary>
    public enum UserDefinition
    {
        /// <summary>
        /// PQWeb users are declared internally 
        /// </summary>
        Internal = 0,
        /// <summary>
        /// PQScada Server is using local machine as user authentication provider
        /// Active Directory Deleguate is available in FENROBEX AD component data
        /// </summary>
        LocalMachine = 1,
        /// <summary>
        /// PQScada WEB users are outside the internal list
        /// PQScada PowerSetting software is declaring users
        /// </summary>
        ActiveDirectory = 2,
    }
}
