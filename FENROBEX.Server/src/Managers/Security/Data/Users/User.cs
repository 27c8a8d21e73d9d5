/*
 * Computes and caches a user's permission level for each component, combining the user's own
 * permission data with that of its groups. CalculateComponentPermissionLevel decides a level from
 * per-component exceptions, admin flags and tag-matched rules, checking tags through the tag
 * manager singleton. The two refresh methods store its results in ComponentsWithPermissionLevel,
 * keyed by component GUID. Admin status, from the user or any group, switches to a separate path
 * that never yields Deny. Groups may be null, and every method that walks it checks for that
 * first.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.Configurations;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Security.Data.Groups;
using FENROBEX.Server.Managers.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace FENROBEX.Server.Managers.Security.Data.Users
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public class User
    {
        public Credentials Credentials;
        public Guid ID { get; set; }
        public Permission Permissions{ get; set; }
        public List<Group> Groups { get; set; }
        public string Mail { get; set; }
        /// <summary>
        /// Filled only by the refresh methods and pruned by RemoveComponentFromUser, so it goes
        /// stale after permission or group changes until a refresh runs.
        /// </summary>
        public Dictionary<Guid, PermissionLevel> ComponentsWithPermissionLevel { get; private set; }
        public int Priority { get; set; }
        /// <summary>
        /// Only the cache is created here; Groups and Permissions stay unset until assigned, and
        /// Permissions must be set before any permission method is called.
        /// </summary>
        public User()
        {
            ComponentsWithPermissionLevel = new Dictionary<Guid, PermissionLevel>();
        }
        /// <summary>
        /// Delegates to the user's own Permissions only; group rules are not considered here.
        /// </summary>
        public PermissionLevel GetRullPermission(ConfigurationParameterAndValueContainer values)
        {
            return Permissions.GetRullPermission(values);
        }
        /// <summary>
        /// Recomputes every listed component into a new map and then swaps it in whole, so entries
        /// for components missing from the list are dropped; a repeated CompGuid keeps its last
        /// value.
        /// </summary>
        public void RefreshComponentsPermissionLevel(List<SolsaVel> allComponents)
        {
            Dictionary<Guid, PermissionLevel> permissionLevelByComponentID_tmp = new Dictionary<Guid, PermissionLevel>();
            foreach (var comp in allComponents)
            {
                PermissionLevel permissionLevel = CalculateComponentPermissionLevel(comp.CompGuid);
                permissionLevelByComponentID_tmp[comp.CompGuid] = permissionLevel;
            }
            this.ComponentsWithPermissionLevel = permissionLevelByComponentID_tmp;
            
        }
        /// <summary>
        /// Updates or adds one entry in place, leaving every other cached level untouched.
        /// </summary>
        public void RefreshComponentPermissionLevel(SolsaVel comp)
        {
            var permissionLevel = CalculateComponentPermissionLevel(comp.CompGuid);
            ComponentsWithPermissionLevel[comp.CompGuid] = permissionLevel;
        }
        /// <summary>
        /// Starts from Deny. Admins get WRITE when a group exception or a group WRITE rule matching
        /// the component's tags grants it, otherwise Read. Other users are judged first by
        /// exceptions (their own and their groups'), and only when none exists by their own tag
        /// rules.
        /// </summary>
        private PermissionLevel CalculateComponentPermissionLevel(Guid compID)
        {
            PermissionLevel permission = PermissionLevel.Deny;
            // On this path only group data is consulted; the user's own exceptions and rules don't
            // affect an admin's level.
            if (IsAdminOrBelongsToAdminGroup())
            {
                bool configReadFlag = false;
                if (this.Groups != null)
                {
                    PermissionLevel componentPermissionLevel = PermissionLevel.Read;
                    // Stops at the first group whose exception for the component is WRITE;
                    // exceptions with any other level are ignored here.
                    foreach (Group _group in Groups)
                    {
                        if (_group.Permissions.Exceptions.TryGetPermissionLevel(compID, out componentPermissionLevel))
                        {
                            if (componentPermissionLevel == PermissionLevel.WRITE)
                            {
                                permission = PermissionLevel.WRITE;
                                configReadFlag = true;
                                break;
                            }
                        }
                    }
                    if (!configReadFlag)
                    {
                        // Union drops duplicate rules across groups before each is tested against
                        // the component's tags; any single match gives WRITE.
                        var readPermission_tmp = new List<PermissionRule>();
                        foreach (var _group in Groups)
                            readPermission_tmp = readPermission_tmp.Union(_group.Permissions.Rules.Where(p=>p.Permission == PermissionLevel.WRITE)).ToList();
                        bool res = false;
                        foreach (var rule in readPermission_tmp)
                            if (FENROBEXTagManager.Instance.IsComponentHasTagValues(rule.GetRuleParts(), compID))
                            { res = true; break; }
                        if (res)
                        {
                            permission = PermissionLevel.WRITE;
                            configReadFlag = true;
                        }
                    }

                }
                // Reached with no WRITE grant, including when Groups is null, so an admin's floor
                // is Read.
                if (!configReadFlag)
                    permission = PermissionLevel.Read;
            }
            else//user doesn't belong to admin group
            {
                //**************************************************************** (User) *****************************************

                #region a.

                //Check for User - if has any permission
                PermissionLevel componentPermissionLevel = PermissionLevel.Read;
                // componentPermissionLevel holds the user's exception level only when this returns
                // true; otherwise it is ignored below.
                bool isUserHasPermission = this.Permissions.Exceptions.TryGetPermissionLevel(compID, out componentPermissionLevel);

                //**************************************************************** (Groups) ***************************************
                #region b.
                // Handle with groups
                bool isGroupsHasPermissions = false;
                // The maximum starts at Read and is replaced only by a greater level in enum
                // order, so the group result is never below Read even when every group exception
                // is lower.
                PermissionLevel maxGroupsPermissionLevel = PermissionLevel.Read;
                PermissionLevel componentGroupPermissionLevel = PermissionLevel.Read;
                if (Groups != null)
                    foreach (var _group in Groups)
                    {
                        if (_group.Permissions.Exceptions.TryGetPermissionLevel(compID, out componentGroupPermissionLevel))//Check for each group - conclude that we found atleast one
                        {
                            if (componentGroupPermissionLevel > maxGroupsPermissionLevel)
                                maxGroupsPermissionLevel = componentGroupPermissionLevel;
                            isGroupsHasPermissions = true;
                        }
                    }
                #endregion b.

                #region v.
                //use A and B
                if (isUserHasPermission)
                {
                    // When both exist the greater level wins, so a group exception can raise the
                    // user's own exception but never lower it.
                    if (isGroupsHasPermissions)
                    {
                        //Set Max from user and group
                        if (maxGroupsPermissionLevel > componentPermissionLevel)
                            permission = maxGroupsPermissionLevel;
                        else
                            permission = componentPermissionLevel;
                    }
                    else
                    {
                        // return only user level
                        permission = componentPermissionLevel;
                    }
                }
                else//User doesnt have a permission for this component
                {
                    //Check groups
                    if (isGroupsHasPermissions)
                    {
                        // Group exceptions decide alone only when the user has no exception of its
                        // own.
                        permission = maxGroupsPermissionLevel;
                    }

                    else//groups don't have permission
                    {
                        #region g.
                        //Check for Tags
                        //**************************************************************** (User - Tags) **********************************
                        //***********************************DENY***************
                        bool res = false;
                        // Tag rules are reached only when neither the user nor any group has an
                        // exception for the component, and only the user's rules are read, not the
                        // groups'. A matching Deny rule returns at once, ahead of any WRITE or
                        // Read rule.
                        var denyRules = this.Permissions.Rules.Where(p => p.Permission == PermissionLevel.Deny);
                        foreach (var rule in denyRules)
                            if (FENROBEXTagManager.Instance.IsComponentHasTagValues(rule.GetRuleParts(), compID))
                            {
                                res = true;
                                break;
                            }
                        if (res) //check if we have DENY
                        {
                            permission = PermissionLevel.Deny;
                            return permission;
                        }
                        // WRITE rules count only after no Deny rule matched, so a user with both a
                        // matching Deny and a matching WRITE rule gets Deny.
                        bool res2 = false;
                        var writeRules = this.Permissions.Rules.Where(p => p.Permission == PermissionLevel.WRITE);
                        foreach (var rule in writeRules)
                            if (FENROBEXTagManager.Instance.IsComponentHasTagValues(rule.GetRuleParts(), compID))
                            {
                                res2 = true;
                                break;
                            }
                        if (res2) //check if we have WRITE
                        {
                            permission = PermissionLevel.WRITE;
                            return permission;                            
                        }
                        // If no Read rule matches either, the level stays at the initial Deny.
                        bool res3 = false;
                        var readRules = this.Permissions.Rules.Where(p => p.Permission == PermissionLevel.Read);
                        foreach (var rule in readRules)
                            if (FENROBEXTagManager.Instance.IsComponentHasTagValues(rule.GetRuleParts(), compID))
                            {
                                res3 = true;
                                break;
                            }
                        if (res3) //check if we have READ
                        {
                            permission = PermissionLevel.Read;                            
                        }

                        #endregion g.
                    }
                }
                #endregion v


                #endregion a.
            }
            return permission;
        }

        /// <summary>
        /// Concatenates rules of the given level from the user and then from each group without
        /// removing duplicates, so a rule held in several places appears more than once.
        /// </summary>
        public List<ConfigurationParameterAndValueContainer> GetRulsOfPermission(PermissionLevel permission)
        {
            List<ConfigurationParameterAndValueContainer> rulesOfThePermissionLevel = new List<ConfigurationParameterAndValueContainer>();
            rulesOfThePermissionLevel.AddRange(Permissions.GetRulsOfPermission(permission));

            if (Groups != null)
            {
                foreach (var _group in Groups)
                {
                    rulesOfThePermissionLevel.AddRange(_group.Permissions.GetRulsOfPermission(permission));
                }
            }

            return rulesOfThePermissionLevel;
        }

        /// <summary>
        /// Only the user's own exception is removed; group exceptions stay, so a later refresh can
        /// give the component a level again through a group.
        /// </summary>
        public void RemoveComponentFromUser(Guid compID)
        {
            this.ComponentsWithPermissionLevel.Remove(compID);
            Permissions.Exceptions.RemoveException(compID);
        }

        public void RemoveTags(IEnumerable<ConfigurationParameterBase> tasgToRemove)
        {
            this.Permissions.RemoveTags(tasgToRemove);
        }

      
        /// <summary>
        /// True when the user's own permissions or any one group's are marked admin; with Groups
        /// null only the user's flag counts.
        /// </summary>
        public bool IsAdminOrBelongsToAdminGroup()
        {
            bool isUserAdminOrBelongsToAdminGroup = Permissions.IsAdmin;
            if (Groups != null)
                foreach (var _group in Groups)
                {
                    if (_group.Permissions.IsAdmin)
                    {
                        isUserAdminOrBelongsToAdminGroup = true;
                        break;
                    }
                }

            return isUserAdminOrBelongsToAdminGroup;
        }
    }
}
