/*
 * Contract for answering whether a security action is allowed, optionally for a given user, a
 * server (ID and URL) and a set of component IDs, and for signalling through SecurityChanged that
 * answers may have changed, which UISecurityManager forwards.
 */
using FENROBEX.Data.Permissions.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.Security
{
    public interface IUISecurityProvider
    {
        event EventHandler SecurityChanged;
        SecurityState Validate(Guid userid, SecurityActions right);
        SecurityState Validate(Guid userid, SecurityActions right, Guid serverId, string serverUrl);
        SecurityState Validate(Guid userid, SecurityActions right, Guid serverId, string serverUrl, IEnumerable<Guid> componentIDs);
        SecurityState Validate(SecurityActions right);
        SecurityState Validate(SecurityActions right, Guid serverId, string serverUrl);
        SecurityState Validate(SecurityActions right, Guid serverId, string serverUrl, IEnumerable<Guid> componentIDs);
    }
}
