/*
 * Describes group changes on one server in three optional lists: added groups with their parameter
 * values, removed group IDs, and updated groups whose parameters each carry an update status.
 * Omitted lists stay null, and the optional parent server key is passed to the base.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent
{
    public class GroupsDataUpdatedEventArgs : BaseDataUpdatedEventArgs
    {
        public List<Tuple<Guid, List<ConfigurationParameterAndValue>>> AddedGroups { get; private set; }

        public List<Guid> RemovedGroups { get; private set; }

        public List<Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>>> UpdatedGroups { get; private set; }

        public GroupsDataUpdatedEventArgs(ServerCompositeKey serverKey, List<Tuple<Guid, List<ConfigurationParameterAndValue>>> addedGroups = null,
                                          List<Guid> removedGroups = null,
                                          List<Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>>> updatedGroups = null,
                                          ServerCompositeKey? parentServerKey = null)
            : base(serverKey, parentServerKey)
        {
            // Lists are stored by reference, so later changes by the caller are visible to
            // subscribers.
            this.AddedGroups = addedGroups;
            this.RemovedGroups = removedGroups;
            this.UpdatedGroups = updatedGroups;
        }
    }
}
