/*
 * Pairs a component ID with a permission level. Equality and hashing use both fields, so two
 * exceptions for the same component with different levels are unequal;
 * PermissionExceptionContainer, however, keys by component ID alone.
 */
using System;

namespace FENROBEX.Data.Permissions
{
    public class PermissionException
    {
        public Guid ComponentID { get; private set; }

        public PermissionLevel Permission { get; set; }

        public PermissionException(Guid componentID, PermissionLevel permission)
        {
            ComponentID = componentID;
            Permission = permission;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is PermissionException exception))
            {
                return false;
            }

            if (ComponentID.Equals(exception.ComponentID))
            {
                return Permission.Equals(exception.Permission);
            }

            return false;
        }

        public override int GetHashCode()
        {
            // XOR of both hashes, which keeps equal objects hashing alike, as Equals requires.
            return ComponentID.GetHashCode() ^ Permission.GetHashCode();
        }
    }
}
