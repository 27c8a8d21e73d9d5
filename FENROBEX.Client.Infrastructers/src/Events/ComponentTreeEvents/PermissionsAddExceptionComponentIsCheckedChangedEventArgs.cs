/*
 * A concrete checked-changed payload that adds nothing to its abstract base. The constructor only
 * forwards its three arguments, so subscribers can tell this case apart only by its runtime type.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents
{
    public class PermissionsAddExceptionComponentIsCheckedChangedEventArgs : ComponentIsCheckedChangedEventArgsBase
    {
        public PermissionsAddExceptionComponentIsCheckedChangedEventArgs(ServerCompositeKey parentServerKey,
            ServerCompositeKey rootServerKey, IEnumerable<Tuple<Guid, bool>> componentsIDsWithValues)
            : base(parentServerKey, rootServerKey, componentsIDsWithValues)
        { }
    }
}
