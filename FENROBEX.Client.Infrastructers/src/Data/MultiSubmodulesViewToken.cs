/*
 * Builds a view token that groups several child view tokens under one toolbar entry, and it always
 * requests the Access security action for the parent token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Permissions.Enums;

namespace FENROBEX.Client.Infrastructers.Data
{
    /// <summary>
    /// Composite Token for Options Toolbar tabs that have multiple securable parameters. i.e. Configurations from servers
    /// </summary>
    public class MultiSubmodulesViewToken : ViewToken
    {
        public MultiSubmodulesViewToken(String code,
                                 String regionName,
                                 ToolbarSettings toolbarSettings,
                                 IEnumerable<ViewToken> optionsList)
            : base(code, regionName, toolbarSettings, SecurityActions.Access)
        {
            // The options are copied into a new list, so later changes to the caller's collection
            // don't reach Submodules, and a null argument yields an empty list rather than a null
            // property.
            if (optionsList != null)
            {
                Submodules = new List<ViewToken>(optionsList);
            }
            else
            {
                Submodules = new List<ViewToken>();
            }
        }

        public IEnumerable<ViewToken> Submodules { get; private set; }
    }

    
}
