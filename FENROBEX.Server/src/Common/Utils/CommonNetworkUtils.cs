/*
 * Answers two Windows account questions through System.DirectoryServices.AccountManagement: it
 * looks up a domain user's email address, and it checks whether the current process user belongs
 * to the local Administrators group. Both methods catch lookup exceptions and return a neutral
 * result (an empty string or false) instead of throwing. IsAdministrator first resolves the user
 * on the local machine. If that finds no match or fails, it repeats the check with the user
 * resolved in the domain.
 */
namespace FENROBEX.Server.Common.Utils
{
    using System;
    using System.DirectoryServices.AccountManagement;
    using System.Net.NetworkInformation;
    using System.Security.Principal;

    public static class CommonNetworkUtils
    {
        /// <summary>
        /// Returns the EmailAddress of the principal found for userName in the given domain. It
        /// returns an empty string when no principal is found or when any exception is thrown
        /// during binding or lookup.
        /// </summary>
        public static string GetAciveDirectoryUserEmail(string userName, string domain, bool usSecureChannel)
        {
            try
            {
                // Negotiate authentication is always used, and SSL is added only when
                // usSecureChannel is true, so passing false binds without it.
                ContextOptions contextOptions = ContextOptions.Negotiate | ContextOptions.SecureSocketLayer;
                if (!usSecureChannel)
                {
                    contextOptions = ContextOptions.Negotiate;
                }

                using (PrincipalContext ctx = new PrincipalContext(ContextType.Domain, @domain, null, contextOptions))
                {
                    // find a user
                    UserPrincipal user = UserPrincipal.FindByIdentity(ctx, userName);

                    if (user != null)
                    {
                        return user.EmailAddress;
                    }
                }

            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns true as soon as an Administrators member matches the current user in either
        /// pass. Members of nested groups are checked too, because GetMembers is called with true.
        /// </summary>
        public static bool IsAdministrator()
        {
            try
            {
                using (PrincipalContext ctx = new PrincipalContext(ContextType.Machine, Environment.MachineName))
                {
                    using (PrincipalContext ctx2 = new PrincipalContext(ContextType.Machine))
                    {
                        UserPrincipal currentUser = UserPrincipal.FindByIdentity(ctx2, IdentityType.SamAccountName, Environment.UserName);

                        if (currentUser == null)
                        {
                            currentUser = UserPrincipal.FindByIdentity(ctx2, IdentityType.SamAccountName, Environment.UserName);
                        }

                        GroupPrincipal administrators = GroupPrincipal.FindByIdentity(ctx, "Administrators");

                        foreach (UserPrincipal administrator in administrators.GetMembers(true))
                        {
                            // Accounts are compared by SID, and the account must be the one
                            // this process runs as, so a domain user named like a local
                            // administrator does not match.
                            if (currentUser != null && currentUser.Sid == administrator.Sid && currentUser.Sid == WindowsIdentity.GetCurrent().User)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // The second pass checks the same local group, but resolves the current user in the
            // domain, which covers a domain account that was added to the local group. An
            // exception in this pass returns false.
            try
            {
                using (PrincipalContext ctx = new PrincipalContext(ContextType.Machine, Environment.MachineName))
                {
                    using (PrincipalContext ctx2 = new PrincipalContext(ContextType.Domain))
                    {
                        UserPrincipal currentUser = UserPrincipal.FindByIdentity(ctx2, IdentityType.SamAccountName, Environment.UserName);

                        GroupPrincipal administrators = GroupPrincipal.FindByIdentity(ctx, "Administrators");

                        foreach (UserPrincipal administrator in administrators.GetMembers(true))
                        {
                            if (currentUser != null && currentUser.Sid == administrator.Sid && currentUser.Sid == WindowsIdentity.GetCurrent().User)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return false;
        }
    }
}
