/*
 * Lists task states as a byte-sized enum. The first eighteen members, Creating 0 through
 * CalculationTimeIsTooLongDueToBinaryInvestigation 17, carry a resource key and fallback text for
 * display, and the rest carry none. Values are implicit and follow declaration order, so Error,
 * the last member, is 50, well inside byte range, and inserting a member renumbers all that follow
 * it.
 */
namespace FENROBEX.Data.Tasks.Enums
{
    using FENROBEX.Translator.Utils;

    public enum TaskStatus : byte
    {
        [LocalizedDescriptionAttribute("Common_TaskStatus_Creating", "Creating")]
        Creating = 0,
        [LocalizedDescriptionAttribute("Common_TaskStatus_Stop", "Stop")]
        Stop,
        [LocalizedDescriptionAttribute("Common_TaskStatus_Idle", "Idle")]
        Idle,
        [LocalizedDescriptionAttribute("Common_TaskStatus_Running", "Running")]
        Running,
        /// <summary>
        /// This resource key lies outside the Common_TaskStatus_ prefix, as does the key of
        /// TopologyNotMatch, so a search for status keys by that prefix misses both.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Tasks_Stop_Stopping", "Stopping")]
        Stopping,
        [LocalizedDescriptionAttribute("Common_TaskStatus_Pause", "Pause")]
        Pause,
        [LocalizedDescriptionAttribute("Common_TaskStatus_Success", "Succeeded")]
        Success,
        [LocalizedDescriptionAttribute("Common_TaskStatus_Fail", "Fail")]
        Fail,
        [LocalizedDescriptionAttribute("Common_TaskStatus_InvalidConfiguration", "Invalid Configuration")]
        InvalidConfiguration,
        [LocalizedDescriptionAttribute("Common_TaskStatus_AddOnNotExist", "AddOn doesn't exist")]
        AddOnNotExist,
        [LocalizedDescriptionAttribute("Common_TaskStatus_Waiting", "Waiting")]
        Waiting,
        [LocalizedDescriptionAttribute("Common_TaskStatus_Deleted", "Deleted")]
        Deleted,
        [LocalizedDescriptionAttribute("Common_TaskStatus_TimeRangeIsTooLongForReport", "Time range is too long")]
        TimeRangeIsTooLongForReport,
        [LocalizedDescriptionAttribute("Common_TaskStatus_None", "")]
        None,
        [LocalizedDescriptionAttribute("Common_TaskStatus_SuccessFailToWriteOuput", "Succeeded - Fail to write output")]
        SuccessFailToWriteOuput,
        [LocalizedDescriptionAttribute("Common_TaskStatus_Waiting_For_Data", "Waiting for data")]
        WaitingForData,
        [LocalizedDescriptionAttribute("Common_PQZStatus_TOPOLOGY_NOT_MATCH", "Topology of measured points not match")]
        TopologyNotMatch,
        [LocalizedDescriptionAttribute("Common_TaskStatus_CalculationTimeIsTooLongDueToBinaryInvestigation", "Calculation Time Is Too Long Due To Binary Investigation")]
        CalculationTimeIsTooLongDueToBinaryInvestigation,
        // Names the server and other parts use.
        CANC,
        NODA,
        RUN,
        WPRO,
        WAIT,
        FNFA,
        EXCF,
        DONE,
        CER,
        WCER,
        ERR,
        WARN,
        INFO,
        OK,
        NA,
        PAUS,
        NOT_RUNNING,
        MaintainFailed,
        WaitRunFailed,
        WaitSchedule,
        /// <summary>
        /// Incomplete and InComplete differ only in letter case, so parsing by name with case
        /// ignored cannot tell them apart.
        /// </summary>
        Incomplete,
        InComplete,
        Lose,
        WaitRun,
        Active,
        Disabled,
        PendingTermination,
        Created,
        Queued,
        Finished,
        MaxTimeRangeReached,
        Cancel,
        Error
    }
}
