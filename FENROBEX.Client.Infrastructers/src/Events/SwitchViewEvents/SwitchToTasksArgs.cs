/*
 * Switch-view payload that always targets ModuleEnumeration.Tasks. It carries a time range, a time
 * offset, the server as both a composite key and an ID, and the selected components with their
 * tags. The times, offset and selection are fixed at construction; the two server values can still
 * be set.
 */
using System;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using TelroLor;
using FENROBEX.Data.Tasks;

namespace FENROBEX.Client.Infrastructers.Events.SwitchViewEvents
{
    public class SwitchToTasksArgs: SwitchViewArgs
    {
        /// <summary>
        /// The times and offset are stored exactly as passed, with no conversion; callers must
        /// already supply them in the form the tasks module expects.
        /// </summary>
        public SwitchToTasksArgs(
            PQZDateTime utcStart, 
            PQZDateTime utcEnd,
            PQZTimeSpan utcOffset, 
            ServerCompositeKey serverKey,
            Guid serverID,
            TaskSelectedComponentsAndTags componentIDsAndFeeders)
            : base (ModuleEnumeration.Tasks)
        {
            Start = utcStart;
            End = utcEnd;
            UTCOffset = utcOffset;
            ServerKey = serverKey;
            ComponentIDs = componentIDsAndFeeders;
            ServerID = serverID;
        }

        public PQZDateTime Start { get; private set; }

        public PQZDateTime End { get; private set; }

        public PQZTimeSpan UTCOffset { get; private set; }

        public ServerCompositeKey ServerKey { get; set; }

        public Guid ServerID { get; set; }

        /// <summary>
        /// Filled from the componentIDsAndFeeders argument, so despite its name it holds the whole
        /// TaskSelectedComponentsAndTags object, not only IDs.
        /// </summary>
        public TaskSelectedComponentsAndTags ComponentIDs { get; private set; }
    }
}
