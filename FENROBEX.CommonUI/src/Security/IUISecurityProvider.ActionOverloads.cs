using System;
using System.Collections.Generic;
using FENROBEX.Data.Permissions.Enums;

namespace FENROBEX.CommonUI.Security
{
    /// <summary>
    /// Local checks take only the action, while remote checks also need the server identity and
    /// address.
    /// </summary>
    public interface IUISecurityProvider
    {
        /// <summary>
        /// Validate if an action can be perform. Use this method to validate actions on the local server.
        /// </summary>
        SecurityState Validate(SecurityActions action);

        /// <summary>
        /// Validate if an action can be perform on a remote server. Use this method on all remote servers.
        /// </summary>
        SecurityState Validate(SecurityActions action, Guid serverID, string serverURL);

        /// <summary>
        /// Validate if an action can be perform on a remote server and for a list of components. Use this method on all remote servers.
        /// </summary>
        SecurityState Validate(SecurityActions action, Guid serverID, string serverURL, IEnumerable<Guid> components);

        /// <summary>
        /// Event fired when someone change the credentials on a service.
        /// </summary>
        event EventHandler SecurityChanged;
    }
}
