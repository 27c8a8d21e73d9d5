/*
 * Trigger states that Scheduler.GetTriggerState maps Quartz states onto by name.
 */
namespace FENROBEX.Scheduler
{
  public enum TriggerState { Normal, Paused, Complete, Error, Blocked, None };
}
