/*
 * Defines an event record with no logic of its own, whose two constructors hand either an event
 * code or an archived record with an index to the base class.
 */
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.FromStorage;

namespace FENROBEX.PQZIP.Records.EventRecords
{
    /// <summary>
    /// Adds no fields or overrides, so all stored state and behaviour come from SystemEventRecord.
    /// </summary>
    public class InitEventRecord : SystemEventRecord
    {
        //  From App

        public InitEventRecord(EventCode code)
            : base(code)
        {

        }

        //  From Archive

        public InitEventRecord(FENROBEX.Server.Common.Data.FromStorage.EventRecord events, int eventIndex)
            : base(events, eventIndex)
        {
        }
    }
}
