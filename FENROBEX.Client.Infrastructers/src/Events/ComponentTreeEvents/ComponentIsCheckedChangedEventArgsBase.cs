/*
 * Abstract payload for check-state change events. It holds a parent server key, a root server key
 * and component IDs paired with bool values. Each value is set once by the constructor; the
 * private setters keep it read-only after that.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents
{
    public abstract class ComponentIsCheckedChangedEventArgsBase
    {
        public ServerCompositeKey ParentServerKey { get; private set; }

        public ServerCompositeKey RootServerKey { get; private set; }

        /// <summary>
        /// Each tuple pairs a component Guid with its bool value. The sequence is kept as the
        /// reference passed in.
        /// </summary>
        public IEnumerable<Tuple<Guid, bool>> ComponentsIDsWithValues { get; private set; }

        public ComponentIsCheckedChangedEventArgsBase(ServerCompositeKey parentServerKey, 
            ServerCompositeKey rootServerKey,
            IEnumerable<Tuple<Guid, bool>> componentsIDsWithValues)
        {
            this.ParentServerKey = parentServerKey;
            this.RootServerKey = rootServerKey;
            this.ComponentsIDsWithValues = componentsIDsWithValues;
        }
    }
}
