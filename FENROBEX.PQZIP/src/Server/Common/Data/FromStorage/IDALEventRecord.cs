/*
 * Declares a single operation that takes an EventBase to record.
 */
using FENROBEX.Server.Common.Data.Event;

namespace FENROBEX.Server.Common.Data.FromStorage
{
    public interface IDALEventRecord
    {
         void AddEvent(EventBase Event);
    }
}
