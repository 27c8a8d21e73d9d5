/*
 * Builds, once and on first request, the set of integer event codes treated as special during
 * debug extraction, and hands that same set to every later caller. The set joins a fixed list of
 * PQEvents values with a block of 450 consecutive codes.
 */
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.Utils
{
    public static class EventsUtils
    {
        /// <summary>
        /// Stays null until the first GetDebugEvents call fills it; it is never replaced afterward.
        /// </summary>
        private static HashSet<int> DEBUG_EVENTS = null;
        /// <summary>
        /// Guards only the one-time build of DEBUG_EVENTS.
        /// </summary>
        private static object lock_DEBUG_EVENTS = new object();

        #region Utils-50 Events
        /// <summary>
        /// Get a list of special events to consider when using debug extraction
        /// </summary>
        public static HashSet<int> GetDebugEvents()
        {
            // Double-checked lock: the outer test skips locking once the set exists, and the inner
            // test keeps two threads that both saw null from building it twice.
            if (DEBUG_EVENTS == null)
            {
                lock (lock_DEBUG_EVENTS)
                {
                    if (DEBUG_EVENTS == null)
                    {
                        // Enum values are cast to int so the set can be checked against raw event
                        // codes.
                        var events = new List<int>() {
                            (int)CommonUI.Enums.PQEvents.ERROR_IN_EXTRACTION,
                            (int)CommonUI.Enums.PQEvents.ALLOC_SMOOTH,
                            (int)CommonUI.Enums.PQEvents.WARNING_EXTRACTION,
                            (int)CommonUI.Enums.PQEvents.WARNING_DEADZONE,
                            (int)CommonUI.Enums.PQEvents.WARNING_INTERRUPTIONS,
                            (int)CommonUI.Enums.PQEvents.WARNING_RMS_NEG,
                            (int)CommonUI.Enums.PQEvents.WARNING_INCONSISTENT_NOMINALS,
                            (int)CommonUI.Enums.PQEvents.WARNING_PREEVENT_RMS,
                            (int)CommonUI.Enums.PQEvents.WARNING_NO_FAULTS,
                            (int)CommonUI.Enums.PQEvents.ALLOC_TRIG_TIMEOUT,
                            (int)CommonUI.Enums.PQEvents.ALLOC_n5RMSxA_HYST_MAXDIFF,
                            (int)CommonUI.Enums.PQEvents.ALLOC_n5RMSxV_HYST_MAXDIFF,
                            (int)CommonUI.Enums.PQEvents.ALLOC_CHANGES_IN_PREVIOUS_MASKS,
                            (int)CommonUI.Enums.PQEvents.ALLOC_PREVALOR_A,
                            (int)CommonUI.Enums.PQEvents.ALLOC_PULL_DTIPOS_FAIL,
                            (int)CommonUI.Enums.PQEvents.ALLOC_CHANGING_QUALIFIED,
                            (int)CommonUI.Enums.PQEvents.ALLOC_CHANGING_QUALIFIED_NO_AFTER,
                            (int)CommonUI.Enums.PQEvents.WARNING_PART_NO_GAPS,
                            (int)CommonUI.Enums.PQEvents.ALLOC_LOSS_1CYCLE,
                            (int)CommonUI.Enums.PQEvents.ALLOC_n5RMSxV_HYST_NEGDIFF,
                            (int)CommonUI.Enums.PQEvents.ALLOC_RMS_OSC_RECAL,
                            (int)CommonUI.Enums.PQEvents.ALLOC_50RMS_ANALYZED,
                            (int)CommonUI.Enums.PQEvents.ALLOC_ADD_USER_ALARM,
                            (int)CommonUI.Enums.PQEvents.ALLOC_ALARM_SMOOTH,
                            (int)CommonUI.Enums.PQEvents.ALLOC_ADJUST_CTPV,
                            (int)CommonUI.Enums.PQEvents.ALLOC_CHANGING_QUALIFIED_TRANSIENT,
                            (int)CommonUI.Enums.PQEvents.ALLOC_TRANSIENT_INTERRUPT,
                            (int)CommonUI.Enums.PQEvents.ALLOC_TRANSIENT_START_FAIL_BLANK,
                            (int)CommonUI.Enums.PQEvents.ALLOC_TRANSIENT_STARTKO,
                            (int)CommonUI.Enums.PQEvents.ALLOC_TRANSIENT_END_FAIL_BLANK,
                            (int)CommonUI.Enums.PQEvents.ALLOC_TRANSIENT_TOO_SHORT,
                            (int)CommonUI.Enums.PQEvents.GPS_SYNC_LOST,
                            (int)CommonUI.Enums.PQEvents.SET_CONS_EXTRACTKO,
                            (int)CommonUI.Enums.PQEvents.SET_NEW_FRAME_TYPE_CHECK_IND,
                            (int)CommonUI.Enums.PQEvents.SET_STOP_RECORDING,
                            (int)CommonUI.Enums.PQEvents.SET_EXTRACT_REASON_CHECK_IND,
                            (int)CommonUI.Enums.PQEvents.SET_EXTRACT_REASON_SAVE_IND,
                        };
                        // Adds 450 consecutive codes starting at EXTRACT_PREV_PROG; for a start
                        // value s this covers s through s + 449.
                        events.AddRange(Enumerable.Range((int)CommonUI.Enums.PQEvents.EXTRACT_PREV_PROG, 450));
                        // The HashSet drops any code that appears twice, for instance a fixed
                        // value that falls inside the range, and gives constant-time lookups. The
                        // field is assigned only once the set is complete.
                        DEBUG_EVENTS = new HashSet<int>(events);
                    }
                }

            }

            // Every call returns the same instance, so any change a caller makes to it is seen by
            // all later callers.
            return DEBUG_EVENTS;
        }
        #endregion
    }
}
