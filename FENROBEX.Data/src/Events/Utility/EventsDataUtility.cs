using System;
using System.Collections.Generic;

using TelroLor;

using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.Data.Events.Utility
{
    /// <summary>
    /// various debug constant and function for events
    /// </summary>
    public static class EventsDataUtility
    {
        /// <summary>
        /// events id that are grater that this number will mark as events made by user
        /// </summary>
        private const uint CUSTOM_EVENT_ID_START_RANGE = 1000;
        public static uint CustomEventConfigStartRange
        {
            get { return CUSTOM_EVENT_ID_START_RANGE; }
        }

        /// <summary>
        /// checking whether the event is a start event
        /// we need to know if the event is a start event or not so we could decide what to do in the events managment
        /// each type of event has to be handled in a different way
        /// </summary>
        /// <param name="ev"></param>
        /// <returns></returns>
        public static bool IsStartEvent(EventBase ev)
        {
            // A start event is recognised only by its duration being exactly StartEventDuration(),
            // so any event whose duration is zero is treated as a start event regardless of its
            // end time.
            if (ev.Duration == StartEventDuration())
                return true;

            return false;
        }

        /// <summary>
        /// returning the duration of the start event (the special duration we are using for start events)
        /// </summary>
        /// <returns></returns>
        public static PQZTimeSpan StartEventDuration()
        {
            return PQZTimeSpan.Zero;
        }

        /// <summary>
        /// returning the end time of the start event (the special end time)
        /// </summary>
        /// <returns></returns>
        public static PQZDateTime StartEventEndTime()
        {
            return PQZDateTime.MaxValue;
        }
        /// <summary>
        /// parsing a ListValueContainer type which contains a list of strings in to Events Codes
        /// the string must be a special format
        /// </summary>
        /// <param name="codesAndValues"></param>
        /// <returns></returns>
        public static IEnumerable<Tuple<int, string, EventClass, AggregationEnum, bool>> ParseEventsCodeAndNames(ListValuesContainer<string> codesAndValues)
        {
            // Each entry has the form Code&Name[&EventClass[&Aggregation[&FireSnapShot]]], e.g.
            // "12&Sag&Voltage&1" gives code 12, name "Sag", the parsed class and aggregation value
            // 1.
            List<Tuple<int, string, EventClass, AggregationEnum, bool>> list = new List<Tuple<int, string, EventClass, AggregationEnum, bool>>();

            foreach (string str in codesAndValues)
            {
                // Null or empty entries are skipped instead of producing a tuple.
                if (string.IsNullOrEmpty(str)) continue;

                string[] spplitValue = str.Split(new char[] { '&' });

                int code;
                // Entries with a non-numeric code or no name part are dropped without error;
                // entries with six or more parts keep only code and name and use the defaults for
                // the rest.
                if (spplitValue.Length >= 2 && int.TryParse(spplitValue[0], out code))
                {
                    // Defaults used when a part is missing or cannot be parsed: class None, not
                    // aggregated, no snapshot.
                    EventClass eventClassEnum = EventClass.None;
                    AggregationEnum aggregation = AggregationEnum.NotAggregated;
                    bool fireSnapShotFromAggregation = false;

                    if (spplitValue.Length == 4)
                    {   // Code & Name & EventClass & Aggregation
                        // An unknown class name leaves the class at its default value without
                        // failing.
                        Enum.TryParse<EventClass>(spplitValue[2], out eventClassEnum);
                        // Unlike the class, the aggregation part uses Byte.Parse, so a non-numeric
                        // or out-of-range value (above 255) throws and aborts the whole parse.
                        aggregation = (AggregationEnum)(Byte.Parse(spplitValue[3]));
                    }
                    else if (spplitValue.Length == 5)
                    {   // Code & Name & EventClass & Aggregation & FireSnapShotFromAggregation
                        Enum.TryParse<EventClass>(spplitValue[2], out eventClassEnum);
                        aggregation = (AggregationEnum)(Byte.Parse(spplitValue[3]));
                        // A value that is not "true" or "false" (case-insensitive) means no
                        // snapshot.
                        if (!bool.TryParse(spplitValue[4], out fireSnapShotFromAggregation))
                            fireSnapShotFromAggregation = false;
                    }
                    else if (spplitValue.Length == 3)
                    {   // Code & Name & EventClass 
                        Enum.TryParse<EventClass>(spplitValue[2], out eventClassEnum);
                    }

                    list.Add(new Tuple<int, string, EventClass, AggregationEnum, bool>(code, spplitValue[1], eventClassEnum, aggregation, fireSnapShotFromAggregation));

                }
            }

            return list;
        }

        public static string ToEventDurationFormattedString(this EventBase e)
        {
            // A null event and a start event with zero duration both give an empty string.
            if (e == null)
                return string.Empty;
            if (e.Duration == PQZTimeSpan.Zero)
                return string.Empty;
            // Minutes are floored totals, not capped at 59, so 75 min 3 s 4 ms 5 µs becomes
            // "75:03.004005"; milliseconds and microseconds are joined into one six-digit
            // fraction.
            return String.Format("{0:00}:{1:00}.{2:000}{3:000}", Math.Floor(e.Duration.TotalMinutes), e.Duration.Seconds, e.Duration.Milliseconds, e.Duration.Microseconds);
        }

        /// <summary>
        /// checks if event is created by user
        /// created events will start from number 1000 see <seealso cref="CUSTOM_EVENT_ID_START_RANGE"/>
        /// </summary>
        /// <param name="eventConfID"></param>
        /// <returns></returns>
        public static bool IsEventTypeCreatedByUser(uint eventConfID)
        {
            // The boundary is inclusive: 1000 counts as user-created and 999 does not.
            if (eventConfID < CUSTOM_EVENT_ID_START_RANGE)
                return false;
            else
                return true;
        }

        /// <summary>
        /// checks if a certain event belong to a certain phase
        /// </summary>
        /// <param name="curEvent"></param>
        /// <param name="complianceTopologyEnum"></param>
        /// <returns></returns>
        public static bool IsEventInPhase(PQEvent curEvent, TopologyEnum complianceTopologyEnum)
        {
            // An event matches when any of its voltage or current phases is one of the phases that
            // belong to the topology; a null phase set is simply skipped.
            bool flag = false;
            EventPhases vPhases = curEvent.VoltagePhases;
            EventPhases cPhases = curEvent.CurrentPhases;

            switch (complianceTopologyEnum)
            {
                // Split-phase and wye topologies share the line-to-neutral phases 1, 2 and 3.
                case TopologyEnum.TRSPLIT_LLN:
                case TopologyEnum.WYE:
                    if (vPhases != null)
                    {
                        foreach (EventsPhasesEnum pEnum in vPhases.NamePhases)
                        {
                            if (pEnum == EventsPhasesEnum.PH1 ||
                                pEnum == EventsPhasesEnum.PH2 ||
                                pEnum == EventsPhasesEnum.PH3)
                                flag = true;
                        }
                    }
                    // Current phases are checked only when no voltage phase has matched.
                    if (cPhases != null && !flag)
                    {
                        foreach (EventsPhasesEnum pEnum in cPhases.NamePhases)
                        {
                            if (pEnum == EventsPhasesEnum.PH1 ||
                                pEnum == EventsPhasesEnum.PH2 ||
                                pEnum == EventsPhasesEnum.PH3)
                                flag = true;
                        }
                    }
                    return flag;
                // Delta uses only the line-to-line pairs, so an event recorded on PH1 does not
                // match here.
                case TopologyEnum.DELTA:
                    if (vPhases != null)
                    {
                        foreach (EventsPhasesEnum pEnum in vPhases.NamePhases)
                        {
                            if (pEnum == EventsPhasesEnum.PH12 ||
                                pEnum == EventsPhasesEnum.PH23 ||
                                pEnum == EventsPhasesEnum.PH31)
                                flag = true;
                        }
                    }
                    if (cPhases != null && !flag)
                    {
                        foreach (EventsPhasesEnum pEnum in cPhases.NamePhases)
                        {
                            if (pEnum == EventsPhasesEnum.PH12 ||
                                pEnum == EventsPhasesEnum.PH23 ||
                                pEnum == EventsPhasesEnum.PH31)
                                flag = true;
                        }
                    }
                    return flag;
                case TopologyEnum.SINGLE_LN:
                    if (vPhases != null)
                    {
                        foreach (EventsPhasesEnum pEnum in vPhases.NamePhases)
                        {
                            if (pEnum == EventsPhasesEnum.PH1)
                                flag = true;
                        }
                    }
                    if (cPhases != null && !flag)
                    {
                        foreach (EventsPhasesEnum pEnum in cPhases.NamePhases)
                        {
                            if (pEnum == EventsPhasesEnum.PH1)
                                flag = true;
                        }
                    }
                    return flag;
                case TopologyEnum.SINGLE_LL:
                    if (vPhases != null)
                    {
                        foreach (EventsPhasesEnum pEnum in vPhases.NamePhases)
                        {
                            if (pEnum == EventsPhasesEnum.PH12)
                                flag = true;
                        }
                    }
                    if (cPhases != null && !flag)
                    {
                        foreach (EventsPhasesEnum pEnum in cPhases.NamePhases)
                        {
                            if (pEnum == EventsPhasesEnum.PH12)
                                flag = true;
                        }
                    }
                    return flag;
                // Any topology not listed here never matches, so events are excluded rather than
                // reported.
                default:
                    return false;
            }
        }
    }
}
