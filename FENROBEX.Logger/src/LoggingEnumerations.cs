/*
 * Defines the levels and tags that callers pass to SolsaVelLog.Report. A level picks the entry's
 * trace severity, and each tag becomes a log category name.
 */
using System.Runtime.Serialization;

namespace FENROBEX.Logger
{
    [DataContract()]
    public enum LogType
    {
        [EnumMember()]
        Debug,
        [EnumMember()]
        Info,
        [EnumMember()]
        Warning,
        [EnumMember()]
        Error,
        [EnumMember()]
        Fatal,
        /// <summary>
        /// DatabaseLogListener stores Verbose entries with this level. Report maps no
        /// TraceEventType to it.
        /// </summary>
        [EnumMember()]
        Off,
        // Names the server and other parts use.
        Information,
        /// <summary>
        /// These values, Information included, carry no EnumMember attribute, so they are not part
        /// of the data contract, and Report maps none of them to a severity.
        /// </summary>
        Assert,
        Informational,
        Verbose,
        DATA,
        FULL,
        FileOnly,
        Critical,
        Informative,
        FILE,
        REPOSITORY,
        Standard,
        File,
        FileAndEvent,
        Normal,
        FatalError,
        Trace,
        DebugOnly,
        Exception,
        CRITICAL,
        CriticalError,
        High,
        Low,
    };


    /// <summary>
    /// Members are numbered by position, so inserting one in the middle shifts the number of every
    /// later member.
    /// </summary>
    public enum LogTag
    {
        /// <summary>
        /// Report uses each tag's name as the category string, so renaming a member changes the
        /// category that the logging configuration must match.
        /// </summary>
        FTPFetcher,
        Downloading,
        DeviceFolder,
        DataCoordinator,
        FileParsing,
        SummariesProcess,
        Notifications,
        Task,
        StartupAndShutdown,
        Request, //Dealing with incoming requests.
        Configuration,
        Database,
        MathProcessor,
        Security,
        Maintenance,
        System,
        // Names the server and other parts use.
        ServerDisplay,
        Communication,
        NetworkEvent,
        General,
        Server,
        Component,
        NODE,
        Debug,
        DATA_WONT_RESIZE_TO_GRAPH_POINTS,
        User,
        Upload,
        Nodes,
        CatchAll,
        Subsystem,
        Event,
        Control,
        Error,
        FAULT,
        Job,
        Linkable,
        MailingList,
        COMMON,
        PROG,
        CNFG,
        PQ_DATA_FILES,
        JobExecution,
        DB,
        SOLSAVEL,
        PQSSITE,
        Site,
        Reports,
        RuntimeException,
        BusinessFlow
    }
}
