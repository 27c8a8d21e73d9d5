/*
 * Two trigger kinds; Periodic is the enum's default value, zero.
 */
namespace FENROBEX.Tasks.NotificationTask
{
    enum RecordsTriggerType
    {
        Periodic,
        Event
    }
}
