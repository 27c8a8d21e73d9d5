/*
 * Defines a debug event record that adds no behaviour of its own: both constructors pass their
 * arguments unchanged to the SystemEventRecord base.
 */
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.FromStorage;

namespace FENROBEX.PQZIP.Records.EventRecords
{
    public class DebugEventRecord : SystemEventRecord
    {
        #region CONSTRUCTORS
        public DebugEventRecord(EventCode code)
            : base(code)
        {
        }

        public DebugEventRecord(FENROBEX.Server.Common.Data.FromStorage.EventRecord events, int eventIndex)
            : base(events, eventIndex)
        {
        }
        #endregion CONSTRUCTORS
    }
}
