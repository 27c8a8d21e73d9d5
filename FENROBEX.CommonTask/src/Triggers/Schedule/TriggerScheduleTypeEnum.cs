namespace FENROBEX.Data.Triggers.Schedule
{
    /// <summary>
    /// A schedule trigger is composed from many sub schedule trigger (CalendarIntervalTrigger or CronTrigger) and those are composaing when creating an trigger from the Triggers Task wizard (TriggersTaskWizardViewModel)
    /// </summary>
    public enum TriggerScheduleTypeEnum
    {
        /// <summary>
        /// The explicit values keep the stored numbers stable even if the members are reordered.
        /// </summary>
        CalendarIntervalTrigger = 0,
        CronTrigger = 1
    }
}
