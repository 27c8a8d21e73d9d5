/*
 * Describes user changes on one server in three optional lists: added users with their parameter
 * values, removed user IDs, and updated users whose parameters each carry an update status.
 * Omitted lists stay null, and the parent server key is optional too.
 */
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent
{
    public class UsersDataUpdatedEventArgs : BaseDataUpdatedEventArgs
    {
        public List<Tuple<Guid, List<ConfigurationParameterAndValue>>> AddedUsers { get; private set; }

        public List<Guid> RemovedUsers { get; private set; }

        public List<Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>>> UpdatedUsers { get; private set; }

        public UsersDataUpdatedEventArgs(ServerCompositeKey serverKey, List<Tuple<Guid, List<ConfigurationParameterAndValue>>> addedUsers = null,
                                         List<Guid> removedUsers = null,
                                         List<Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>>> updatedUsers = null,
                                         ServerCompositeKey? parentServerKey = null)
            : base(serverKey, parentServerKey)
        {
            // The lists are kept by reference, not copied, so subscribers share the caller's
            // instances.
            this.AddedUsers = addedUsers;
            this.RemovedUsers = removedUsers;
            this.UpdatedUsers = updatedUsers;
        }
    }
}
