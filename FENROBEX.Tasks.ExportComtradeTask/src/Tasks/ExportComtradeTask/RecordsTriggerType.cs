/*
 * Marks records as triggered periodically or by an event, with fixed values 0 and 1.
 */
namespace FENROBEX.Tasks.ExportComtradeTask
{
    internal enum RecordsTriggerType
    {
        Periodic = 0,
        Event = 1
    }
}
