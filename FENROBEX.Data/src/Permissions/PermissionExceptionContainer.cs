/*
 * Stores at most one permission exception per component ID. Adding or updating for an existing ID
 * replaces the stored entry, lookups report Deny when nothing is stored, and enumeration yields
 * the stored exceptions in dictionary order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FENROBEX.Data.Permissions
{
    public class PermissionExceptionContainer : IEnumerable<PermissionException>
    {
        /// <summary>
        /// Keyed by ComponentID, so a later AddException for the same ID overwrites the earlier
        /// one.
        /// </summary>
        private Dictionary<Guid, PermissionException> _exceptions;

        public int Count { get { return _exceptions.Count; } }

        public PermissionExceptionContainer()
        {
            _exceptions = new Dictionary<Guid, PermissionException>();
        }

        public void AddException(PermissionException exception)
        {
            _exceptions[exception.ComponentID] = exception;
        }

        public void RemoveException(Guid componentID)
        {
            _exceptions.Remove(componentID);
        }

        /// <summary>
        /// Stores a new object rather than changing the old one, so references held elsewhere keep
        /// the old level. It also adds an entry when the ID is absent.
        /// </summary>
        public void UpdateException(Guid componentID, PermissionLevel selectedPermissionLevel)
        {
            _exceptions[componentID] = new PermissionException(componentID, selectedPermissionLevel);
        }

        /// <summary>
        /// Returns false with Deny when no exception exists for the component; otherwise returns
        /// true with the stored level.
        /// </summary>
        public bool TryGetPermissionLevel(Guid componentID, out PermissionLevel permissionLevel)
        {
            bool found = false;
            PermissionException exception = null;
            permissionLevel = PermissionLevel.Deny;
            if (_exceptions.TryGetValue(componentID, out exception))
            {
                permissionLevel = exception.Permission;
                found = true;
            }
            return found;
        }

        /// <summary>
        /// A foreach over this type binds to this public method, so items arrive as object and are
        /// cast to the loop variable's declared type. LINQ and generic callers use the explicit
        /// generic method below.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _exceptions.Values.GetEnumerator();
        }

        IEnumerator<PermissionException> IEnumerable<PermissionException>.GetEnumerator()
        {
            return _exceptions.Values.GetEnumerator();
        }
    }
}
