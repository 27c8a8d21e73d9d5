using System;

namespace Quartz
{
    /// <summary>
    /// The repeat count and/or time interval must be set after the other
    /// optional parameters, and before any of the build methods are called.
    /// </summary>
    public interface ISimpleTrigger : ITrigger
    {
        /// <summary>
        /// Get the the number of times the
        /// <code>SimpleTrigger</code> should
        /// repeat, after which it will be automatically deleted.
        /// </summary>
        int RepeatCount { get; set; }
        
        /// <summary>
        /// Get the the time interval at which the
        /// <code>SimpleTrigger</code> should repeat.
        /// </summary>
        TimeSpan RepeatInterval { get; set; }

        /// <summary>
        /// Gets or sets the number of times the <code>SimpleTrigger</code> has already fired.
        /// </summary>
        int TimesTriggered { get; set; }
    }
}
