/*
 * Holds a security group: its ID, name, permission set, priority and member users. User reads a
 * group's Permissions for exceptions, rules and the admin flag.
 */
using FENROBEX.Data.Permissions;
using FENROBEX.Server.Managers.Security.Data.Users;
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.Managers.Security.Data.Groups
{
    public class Group
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public Permission Permissions { get; set; }
        public int Priority { get; set; }
        public List<User> Users { get; set; }
        public Group()
        {
        }
    }
}
