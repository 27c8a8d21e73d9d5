namespace FENROBEX.Data.Events.Log
{
    using FENROBEX.Data.Events.Enums;
    using TelroLor;

    /// <summary>
    /// Log event record.
    /// contains: level, message, log record time, trace data, exception data.
    /// </summary>
    public class LogEventRecord
    {
        /// <summary>
        /// Owner of the records the system writes (the constructor's default owner).
        /// </summary>
        public const string SYSTEM_LOG_RECORD = "system";

        /// <summary>
        /// Level type of message.
        /// </summary>
        LogEventLevelEnum _levelType;

        /// <summary>
        /// Message.
        /// </summary>
        string _message;

        /// <summary>
        /// Keyword tag enum of log.
        /// </summary>
        KeywordTagEnum _keywordTag;

        /// <summary>
        /// Name of owner.
        /// </summary>
        string _owner;

        /// <summary>
        /// The log record time in ticks.
        /// </summary>
        long _logTime;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="levelType">Level type of log</param>
        /// <param name="message">Message</param>
        /// <param name="keywordTag">Keyword tag enum of log</param>
        /// <param name="owner">Name of owner of log</param>
        public LogEventRecord(LogEventLevelEnum levelType, string message, KeywordTagEnum keywordTag, string owner = "system")
        {
            this._levelType = levelType;
            this._message = message;
            this._keywordTag = keywordTag;
            // Stamped when the record is built. A record read back from the database is given its
            // stored time through LogEventRecordTime.
            this._logTime = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
            // Defaults to "system" when the caller omits the owner. An explicit null is stored as
            // null.
            this._owner = owner;
        }

        /// <summary>
        /// Gets or sets the owner.
        /// </summary>
        /// <value>
        /// The owner.
        /// </value>
        public string Owner { get => this._owner; set => this._owner = value; }

        /// <summary>
        /// Gets the keyword tag.
        /// </summary>
        /// <value>
        /// The keyword tag.
        /// </value>
        public KeywordTagEnum KeywordTag { get => this._keywordTag; }

        /// <summary>
        /// Gets or sets the type of the level.
        /// </summary>
        /// <value>
        /// The type of the level.
        /// </value>
        public LogEventLevelEnum LevelType { get => this._levelType; set => this._levelType = value; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get => this._message; set => this._message = value; }

        /// <summary>
        /// Gets or sets the log event record time.
        /// </summary>
        /// <value>
        /// The log event record time.
        /// </value>
        public long LogEventRecordTime { get => this._logTime; set => this._logTime = value; }

        /// <summary>
        /// Gets or sets the trace data.
        /// </summary>
        /// <value>
        /// The trace data.
        /// </value>
        public string TraceData
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the exception data.
        /// </summary>
        /// <value>
        /// The exception data.
        /// </value>
        public string ExceptionData
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the system information.
        /// </summary>
        /// <value>
        /// The system information.
        /// </value>
        public string SystemInformation
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the type of the exception.
        /// </summary>
        /// <value>
        /// The type of the exception.
        /// </value>
        public string ExceptionType
        {
            get;
            set;
        }

        /// <summary>
        /// A plain flag with no link to TraceData or ExceptionData. Setting those leaves it
        /// unchanged, so the caller keeps it in step.
        /// </summary>
        public bool IsContainsLogData
        {
            get;set;
        }
    }
}
