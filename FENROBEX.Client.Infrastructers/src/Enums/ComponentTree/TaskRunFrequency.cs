/*
 * Granularity options for running a task, Minute (0) or Day (1).
 */
namespace FENROBEX.Client.Infrastructers.Enums.ComponentTree
{
    public enum TaskRunFrequency
    {
        Minute,
        Day
    }
}
