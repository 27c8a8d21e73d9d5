using FENROBEX.CommonUI.Data;

namespace FENROBEX.CommonUI.Enums
{
    /// <summary>
    /// Device debug events that the event selection pages hide (EventsUtils.GetDebugEvents). Their
    /// device codes are not known here, so they are numbered in the device debug band that
    /// CommonUIGlobals gives (from 23000); EXTRACT_PREV_PROG comes last because the 450 codes from it
    /// on are debug events as well.
    /// </summary>
    public enum PQEvents
    {
        ERROR_IN_EXTRACTION = CommonUIGlobals.SYSTEM_EVENT_START_RANGE_OF_DEVICE_DEBUG_EVENTS + 1,
        ALLOC_SMOOTH,
        WARNING_EXTRACTION,
        WARNING_DEADZONE,
        WARNING_INTERRUPTIONS,
        WARNING_RMS_NEG,
        WARNING_INCONSISTENT_NOMINALS,
        WARNING_PREEVENT_RMS,
        WARNING_NO_FAULTS,
        ALLOC_TRIG_TIMEOUT,
        ALLOC_n5RMSxA_HYST_MAXDIFF,
        ALLOC_n5RMSxV_HYST_MAXDIFF,
        ALLOC_CHANGES_IN_PREVIOUS_MASKS,
        ALLOC_PREVALOR_A,
        ALLOC_PULL_DTIPOS_FAIL,
        ALLOC_CHANGING_QUALIFIED,
        ALLOC_CHANGING_QUALIFIED_NO_AFTER,
        WARNING_PART_NO_GAPS,
        ALLOC_LOSS_1CYCLE,
        ALLOC_n5RMSxV_HYST_NEGDIFF,
        ALLOC_RMS_OSC_RECAL,
        ALLOC_50RMS_ANALYZED,
        ALLOC_ADD_USER_ALARM,
        ALLOC_ALARM_SMOOTH,
        ALLOC_ADJUST_CTPV,
        ALLOC_CHANGING_QUALIFIED_TRANSIENT,
        ALLOC_TRANSIENT_INTERRUPT,
        ALLOC_TRANSIENT_START_FAIL_BLANK,
        ALLOC_TRANSIENT_STARTKO,
        ALLOC_TRANSIENT_END_FAIL_BLANK,
        ALLOC_TRANSIENT_TOO_SHORT,
        GPS_SYNC_LOST,
        SET_CONS_EXTRACTKO,
        SET_NEW_FRAME_TYPE_CHECK_IND,
        SET_STOP_RECORDING,
        SET_EXTRACT_REASON_CHECK_IND,
        SET_EXTRACT_REASON_SAVE_IND,
        EXTRACT_PREV_PROG
    }
}
