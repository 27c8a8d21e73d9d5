using System;

namespace Quartz
{
    /// <summary>
    /// Triggers are compared by next fire time, then priority, then key. Cloning lets the scheduler
    /// keep its own copy.
    /// </summary>
    public interface ITrigger
        : ICloneable, IComparable<ITrigger>
    {
        /// <summary>
        /// Key identifies the trigger and JobKey identifies the job it fires. Many triggers may
        /// share one JobKey.
        /// </summary>
        TriggerKey Key { get; }
        JobKey JobKey { get; }
        /// <summary>
        /// Returns a builder preloaded with this trigger's settings, so a changed copy can be built
        /// without mutating this instance.
        /// </summary>
        TriggerBuilder GetTriggerBuilder();
        IScheduleBuilder GetScheduleBuilder();
        string Description { get; }

        /// <summary>
        /// Get the name of the associated <see cref="ICalendar" />.
        /// </summary>
        string CalendarName { get; }

        /// <summary>
        /// Get the <see cref="Quartz.JobDataMap" /> that is associated with the 
        /// <see cref="ITrigger" />.
        /// </summary>
        JobDataMap JobDataMap { get; }

        ///<summary>
        /// Returns the final time the <see cref="ITrigger" /> will
        /// fire.
        /// </summary>
        DateTimeOffset? FinalFireTimeUtc { get; }

        /// <summary>
        /// Get the instruction the <see cref="IScheduler" />
        /// should be given for handling misfire situations for this
        /// <see cref="ITrigger" />.
        /// </summary>
        int MisfireInstruction { get; }

        /// <summary>
        /// Get the time at which the <see cref="ITrigger" /> should quit
        /// repeating - regardless of any remaining repeats (based on the
        /// trigger's particular repeat settings).
        /// </summary>
        DateTimeOffset? EndTimeUtc { get; }

        /// <summary>
        /// Get the time at which the <see cref="ITrigger" /> should occur.
        /// </summary>
        DateTimeOffset StartTimeUtc { get; }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Triggers with higher priority will be fired prior to Triggers with lower priority
        /// if both had the same scheduled time.
        /// </para>
        /// 
        /// <para>
        /// <see cref="TriggerConstants.DefaultPriority"/> is the default priority.
        /// </para>
        /// </remarks>
        /// <value>The priority.</value>
        int Priority { get; set; }

        /// <summary>
        /// Used by the <see cref="IScheduler" /> to determine whether or not
        /// it is possible for this <see cref="ITrigger" /> to fire again.
        /// </summary>
        bool GetMayFireAgain();

        /// <summary>
        /// Returns the next time at which the <see cref="ITrigger" /> will
        /// fire.
        /// </summary>
        /// <returns>
        /// Returns a null if the trigger will never fire again.
        /// </returns>
        DateTimeOffset? GetNextFireTimeUtc();

        /// <summary>
        /// Returns the previous time at which the <see cref="ITrigger" />
        /// fired, or <see langword="null" /> if it has not fired yet.
        /// </summary>
        DateTimeOffset? GetPreviousFireTimeUtc();

        /// <summary>
        /// Returns the next time at which the <see cref="ITrigger" /> will
        /// fire, after the given time. 
        /// </summary>
        /// <returns>
        /// Returns a null if the trigger will never fire again.
        /// </returns>
        DateTimeOffset? GetFireTimeAfter(DateTimeOffset? afterTime);

        /// <summary>
        /// When false, fire times are handled in whole seconds.
        /// </summary>
        bool HasMillisecondPrecision { get; }
    }

    /// <summary>
    /// The values that may be returned from the <see cref="IJob"/> <see cref="IJob.Execute"/>
    /// method.
    /// </summary>
    public enum SchedulerInstruction : int
    {
        /// <summary>
        /// The members take the int values 0 to 6 in order, so NoInstruction is the default 0.
        /// </summary>
        NoInstruction,
        ReExecuteJob,
        SetTriggerComplete,
        DeleteTrigger,
        SetAllJobTriggersComplete,
        SetAllJobTriggersError,
        SetTriggerError
    }
    /// <summary>
    /// TimeSpanParseRule
    /// </summary>
    public enum TimeSpanParseRule
    {
        /// <summary>
        /// Each value selects the unit used when parsing a time span.
        /// </summary>
        Milliseconds = 0,
        Seconds = 1,
        Minutes = 2,
        Hours = 3,
        Days = 4
    }

    /// <summary>
    /// Constants used by <see cref="ITrigger"/>.
    /// </summary>
    public static class TriggerConstants
    {
        /// <summary>
        /// Priority trigger property by default.
        /// </summary>
        public const int DefaultPriority = 5;
    }

    /// <summary>
    /// Blocked means the trigger's job is already running and cannot run concurrently. None means
    /// no such trigger exists.
    /// </summary>
    public enum TriggerState
    {
        Normal,
        Paused,
        Complete,
        Error,
        Blocked,
        None
    }
}
