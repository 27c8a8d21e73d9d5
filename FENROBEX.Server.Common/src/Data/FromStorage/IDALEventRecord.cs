/*
 * Declares one member that takes a single EventBase to add.
 */
using FENROBEX.Server.Common.Data.Event;

namespace FENROBEX.Server.Common.Data.FromStorage
{
    public interface IDALEventRecord
    {
        void AddEvent(EventBase Event);
    }
}
