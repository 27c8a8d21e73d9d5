/*
 * Describes component changes on one server in three optional lists: added components with their
 * parameter values, removed component IDs, and updated components whose parameters each carry an
 * update status. Any list left out stays null, so handlers must check each list, and no parent
 * server key is passed to the base.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent
{
    public class ComponentsDataUpdatedEventArgs : BaseDataUpdatedEventArgs
    {
        public List<Tuple<Guid, List<ConfigurationParameterAndValue>>> AddedComponents { get; private set; }

        public List<Guid> RemovedComponents { get; private set; }

        public List<Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>>> UpdatedComponents { get; private set; }

        public ComponentsDataUpdatedEventArgs(ServerCompositeKey serverKey, List<Tuple<Guid, List<ConfigurationParameterAndValue>>> addedComponents = null,
                                              List<Guid> removedComponents = null,
                                              List<Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>>> updatedComponents = null,
                                              List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> serverConfigurations = null)
            : base(serverKey)
        {
            // The lists are stored as given, not copied, so the caller's instances are shared with
            // subscribers.
            this.AddedComponents = addedComponents;
            this.RemovedComponents = removedComponents;
            this.UpdatedComponents = updatedComponents;
        }
    }
}
