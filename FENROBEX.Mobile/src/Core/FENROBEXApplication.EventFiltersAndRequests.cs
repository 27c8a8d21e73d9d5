/*
 * Builds the event filters and server requests that the mobile app uses to fetch power-quality and
 * system events, plus static helpers for unit scaling and series colors. User preferences drive
 * all of it: the time window, the per-type event limits, which event classes are wanted and which
 * components are selected. Class filters and an object-ID filter go into one FiltersGroup inside a
 * FiltersGroupContainer, and the push builders return null when either part ends up empty.
 * CreateGetEventsRequest combines the window, the class filter and an event budget split across
 * the selected components into one GetEventsRecord per selected component. Component data is read
 * from _compMap or copied from Components under the read side of CompRWLock.
 */
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Mobile.Data;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FENROBEX.Mobile.Core
{
    /// <summary>Represents the mobile application</summary>
    public partial class FENROBEXApplication
    {
	    #region Statics

        /// <summary>
        /// Returns 1000 raised to minus valuePower for whole powers from -4 to 4; for example,
        /// valuePower 2 gives 1e-6 and -1 gives 1000. Percentage units, zero and any other power,
        /// including fractional ones, keep the factor 1. The match is made on the float's string
        /// form, so a power is scaled only when it prints exactly as one of these integers.
        /// </summary>
        public static double GetMultiplyFactor(string unitType, float valuePower, string percentageSymbol)
        {
            double result = 1;
            if (unitType != percentageSymbol)
            {
                switch (valuePower.ToString())
                {
                    case "-4":
                        result = 1000000000000;
                        break;
                    case "-3":
                        result = 1000000000;
                        break;
                    case "-2":
                        result = 1000000;
                        break;
                    case "-1":
                        result = 1000;
                        break;
                    case "1":
                        result = 1 / 1000d;
                        break;
                    case "2":
                        result = 1 / 1000000d;
                        break;
                    case "3":
                        result = 1 / 1000000000d;
                        break;
                    case "4":
                        result = 1 / 1000000000000d;
                        break;
                }
            }

            return result;
        }
        /// <summary>
        /// Picks a color by channel number: 1, 5, 12 and 15 map to phase A; 2, 6, 13 and 16 to B;
        /// 3, 7, 14 and 17 to C; 4 and 8 to N. Any other channel, such as 9 to 11, falls back to
        /// GetSeriesColorNotInMap. The leading zeros in the arrays are ordinary decimal literals in
        /// C#.
        /// </summary>
        private static Color GetDefaultSeriesColor(ChannelMeasurementParameter msrPrm)
        {
            //channel - phase A
            if (new uint[] { 01, 05, 12, 15 }.Contains(msrPrm.ChannelNumber))
                return PHASE_TO_SERIES_COLOR_MAP[PhaseMeasurementEnum.A];

            //channel - phase B
            if (new uint[] { 02, 06, 13, 16 }.Contains(msrPrm.ChannelNumber))
                return PHASE_TO_SERIES_COLOR_MAP[PhaseMeasurementEnum.B];

            //channel - phase C
            if (new uint[] { 3, 7, 14, 17 }.Contains(msrPrm.ChannelNumber))
                return PHASE_TO_SERIES_COLOR_MAP[PhaseMeasurementEnum.C];

            //channel - phase N, for channel 4, 8
            if (new uint[] { 04, 08 }.Contains(msrPrm.ChannelNumber))
                return PHASE_TO_SERIES_COLOR_MAP[PhaseMeasurementEnum.N];
            else
                return GetSeriesColorNotInMap();

        }

        /// <summary>
        /// Fallback for channels with no phase mapping; returns black.
        /// </summary>
        private static Color GetSeriesColorNotInMap()
        {
            return Color.Black;
        }

        #endregion

        /// <summary>
        /// Sets end to the current UTC time and moves start back from it by the stored interval
        /// code: 1 is one hour, 2 one day, 3 seven days and 4, the default, thirty days. Any other
        /// code leaves start equal to end, which is an empty range.
        /// </summary>
        public void FindEventReqTimeRange(out PQZDateTime start, out PQZDateTime end)
        {
            // The preference is parsed with int.Parse, so a non-numeric stored value throws
            // FormatException instead of falling back to the default.
            int hours = int.Parse(GetPreferenceData("event_interval_to_load", "4").ToString());
            end = PQZDateTime.UtcNowTelroLor;
            start = end;
            switch (hours)
            {
                case 1:
                    start = end - PQZTimeSpan.FromHours(1);
                    break;
                case 2:
                    start = end - PQZTimeSpan.FromDays(1);
                    break;
                case 3:
                    start = end - PQZTimeSpan.FromDays(7);
                    break;
                case 4:
                    start = end - PQZTimeSpan.FromDays(30);
                    break;
            }
        }

        /// <summary>
        /// Looks up the component map under the shared read lock, and an unknown ID returns null.
        /// The finally block releases the lock even if the lookup throws.
        /// </summary>
        internal SystemElectricalMap GetComponentSystemElectricalMap(Guid objectID)
        {
            CompRWLock.EnterReadLock();
            try
            {
                if (_compMap.TryGetValue(objectID, out var comp))
                {
                    return comp.SysElectricalMap;
                }
                return null;
            }
            finally
            {
                CompRWLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Uses the same locked lookup as above, but an unknown ID falls back to the GUID's string
        /// form, so the caller still gets a label.
        /// </summary>
        internal string GetComponentName(Guid objectID)
        {
            CompRWLock.EnterReadLock();
            try
            {
                if (_compMap.TryGetValue(objectID, out var comp))
                {
                    return comp.VirtualName;
                }
                return objectID.ToString();
            }
            finally
            {
                CompRWLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Builds a one-group container that holds a PQ-event class filter and a component ID
        /// filter. Both helpers run before the check. Null is returned when the PQ selection list
        /// is empty while "all" is off, or when no component is selected.
        /// </summary>
        public FiltersGroupContainer GetMobilePQEventFilterForPush(Dictionary<String, bool> compIDToSelectionState)
        {
            var filtersGroupContainer = new FiltersGroupContainer();
            var filterGroup = new FiltersGroup();
            filtersGroupContainer.AddFilterGroup(filterGroup);
            var classFilter = new ClassFilter();
            filterGroup.AddFilter(classFilter);

            var filtersGroupContainerOk = AddMobilePQEventFilter(classFilter);
            var filtersGroupContainerOk2 = AddCompIDFilter(filterGroup, compIDToSelectionState);
            if (!filtersGroupContainerOk || !filtersGroupContainerOk2)
            {
                return null;
            }

            return filtersGroupContainer;
        }


        /// <summary>
        /// Adds one class filter that receives both the PQ classes and the system classes. It fails
        /// only when both helpers fail; when just one fails, the filter still carries the other's
        /// classes. Unlike the push builders, this method adds no component filter.
        /// </summary>
        public bool AddEventClassFilter(FiltersGroup filterGroup)
        {
            // add class filters
            var classFilter = new ClassFilter();
            filterGroup.AddFilter(classFilter);
            var mobilePqEventsOk = AddMobilePQEventFilter(classFilter);
            var systemEventsOk = AddSystemEventFilterForPush(classFilter);
            if (!mobilePqEventsOk && !systemEventsOk)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Mirrors GetMobilePQEventFilterForPush for system events: it builds the same container
        /// shape and returns null when the system-event selection or the component selection is
        /// empty.
        /// </summary>
        public FiltersGroupContainer GetSystemEventFilterForPush(Dictionary<String, bool> compIDToSelectionState)
        {
            var filtersGroupContainer = new FiltersGroupContainer();
            var filterGroup = new FiltersGroup();
            filtersGroupContainer.AddFilterGroup(filterGroup);
            var classFilter = new ClassFilter();
            filterGroup.AddFilter(classFilter);

            var filtersGroupContainerOk = AddSystemEventFilterForPush(classFilter);
            var filtersGroupContainerOk2 = AddCompIDFilter(filterGroup, compIDToSelectionState);
            if (!filtersGroupContainerOk || !filtersGroupContainerOk2)
            {
                return null;
            }

            return filtersGroupContainer;
        }

        /// <summary>
        /// This method adds filter of class to the given FiltersGroup for System Event for push
        /// </summary>
        /// <param name="classFilter"> classFilter This is where we will add events IDs to</param>
        /// <returns>True if OK and otherwise False</returns>
        private static bool  AddSystemEventFilterForPush(ClassFilter classFilter)
        {
            bool result = true;
            // With all system events enabled, which is the default, only LoggerSetup is added.
            // Both preference reads use direct casts, so a stored value of another type throws
            // InvalidCastException.
            var all_systemEvents = (bool)FENROBEXApplication.Instance.GetPreferenceData("all_systemEvents", true);
            if (!all_systemEvents)
            {
                var system_EventList = (ICollection<String>)FENROBEXApplication.Instance.GetPreferenceData("filter_systemEvents", new List<String>());
                // An empty selection reports failure but leaves the filter empty instead of
                // throwing.
                if (system_EventList.Count == 0)
                {
                    result = false;
                }
                foreach (var selection in system_EventList)
                {
                    // Only selection "1" maps to a class here. Any other entry is ignored, and a
                    // repeated "1" adds LoggerSetup again.
                    if (selection == "1")
                    {
                        classFilter.AddSingleValue(EventClass.LoggerSetup);
                    }
                }
            }
            else
            {
                classFilter.AddSingleValue(EventClass.LoggerSetup);
            }
            return result;
        }

        /// <summary>
        /// Adds an ObjectIDFilter entry for every component whose selection flag is true. Each key
        /// is parsed with Guid.Parse, so a key that is not a GUID throws FormatException. The
        /// filter is attached to the group before it is filled, so it stays there even when the
        /// method returns false because nothing was selected.
        /// </summary>
        public bool AddCompIDFilter(FiltersGroup filterGroup, Dictionary<String, bool> compIDToSelectionState)
        {
            // add comp ID filter
            var compIDFilter = new ObjectIDFilter();
            filterGroup.AddFilter(compIDFilter);
            foreach (var item in compIDToSelectionState)
            {
                if (item.Value)
                {
                    var guid = Guid.Parse(item.Key);
                    compIDFilter.AddSingleValue(guid);
                }
            }

            if (compIDFilter.ObjectsList == null || compIDFilter.ObjectsList.Count() == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a container whose only filter matches the Delete and New event classes. No
        /// component filter is added, and the result is never null.
        /// </summary>
        public FiltersGroupContainer GetDeleteOrNewFilterForPush()
        {
            var filtersGroupContainer = new FiltersGroupContainer();
            var filterGroup = new FiltersGroup();

            filtersGroupContainer.AddFilterGroup(filterGroup);

            //Define the class filter to be added 
            var classFilter = new ClassFilter();
            filterGroup.AddFilter(classFilter);
            classFilter.AddListOfValues(new List<EventClass>() { EventClass.Delete, EventClass.New });
            return filtersGroupContainer;
        }

        /// <summary>
        /// Create a Request container to send the server, with all that we need 
        /// to get events. 
        /// The filter - event type, start and end time, number of events
		/// The Request container also contains the session ID
        /// </summary>
        /// <param name="isMobilePQEvent">isMobilePQEvent - true if it is mobile pq event</param>
        /// <param name="maxEventsToLoadFromServer">Returns how many events to load according to user preferences</param>
        /// <returns></returns>
        private FENROBEXRequest CreateGetEventsRequest(Boolean isMobilePQEvent, out int maxEventsToLoadFromServer)
        {
            // The out value must be assigned on every path, and the preference lookup below
            // overwrites this zero.
            maxEventsToLoadFromServer = 0;

            FindEventReqTimeRange(out var start, out var end);

            if (isMobilePQEvent)
            {
                FindMaxMobilePQEventsToLoad(out maxEventsToLoadFromServer);
            }
            else
            {
                FindMaxSystemEventsToLoad(out maxEventsToLoadFromServer);
            }

            var filtersGroupContainer = new FiltersGroupContainer();
            var filterGroup = new FiltersGroup();
            filtersGroupContainer.AddFilterGroup(filterGroup);

            //Define the class filter to be added 
            var classFilter = new ClassFilter();
            filterGroup.AddFilter(classFilter);

            // Holds the class helper's success flag. False means the user's class selection was
            // empty or, for system events, contained an entry the helper does not recognize.
            var processAllClasses = false;
            if (isMobilePQEvent)
            {
                processAllClasses = AddMobilePQEventFilter(classFilter);
            }
            else
            {
                processAllClasses = AddSystemEventFilterForInstant(classFilter);
            }

            // Splits the budget across the selected components and may raise it so that each one
            // gets at least one event; see FindMaxNumberOfEventsForComp.
            maxEventsToLoadFromServer = FindMaxNumberOfEventsForComp(maxEventsToLoadFromServer, out Dictionary<String, bool> compIDToSelectionState, out int numOfSelectedComponents, out int numOfEventsToLoadFromEachComp);
            // The count here is of dictionary entries, not of selected ones. A dictionary whose
            // flags are all false therefore passes this check and yields a request with no
            // records.
            if (!processAllClasses || compIDToSelectionState.Count == 0)
                return null;

            List<SolsaVel> compsCopy = null;
            // Components is copied under the read lock so that the loop below runs without holding
            // the lock.
            CompRWLock.EnterReadLock();
            try
            {
                compsCopy = new List<SolsaVel>(Components);
            }
            finally
            {
                CompRWLock.ExitReadLock();
            }

            FENROBEXRequest request = null;
            if (0 < compsCopy.Count)
            {
                // A request is created only when at least one component exists; otherwise null is
                // returned.
                request = new FENROBEXRequest() { SessionID = ServiceSessionID.Value };
                foreach (var c in compsCopy)
                {
                    var comSelectedGet = true;
                    // Components missing from the selection dictionary are skipped, and so are
                    // those flagged false.
                    if (compIDToSelectionState.TryGetValue(c.ID.ToString(), out comSelectedGet))
                    {
                        if (comSelectedGet)
                        {
                            // Every record shares the same filtersGroupContainer instance and the
                            // same time window. Only the component ID differs, and each record
                            // asks for numOfEventsToLoadFromEachComp events.
                            request.AddRecord(new GetEventsRecord(c.ID, start.TicksTelroLor, end.TicksTelroLor, EventRequestTypeEnum.Sync_Only, (uint)numOfEventsToLoadFromEachComp, LimitTypeEnum.None, SegmentationTypeEnum.Segmented, filtersGroupContainer));
                        }
                    }
                }
            }

            // Check if we need to increase the num of events to load from 1 comp
            if (null != request && 0 < request.RecordsCount)
            {
                // Integer division in the split can leave a remainder, which is added to the
                // record at the last index. For example, a budget of 100 over 3 selected
                // components gives 33 each, leaving 100 - 99 = 1, so that record asks for 34. The
                // leftover is computed from the selection count, not from the number of records
                // actually added.
                var numOfLeftoverEvents = maxEventsToLoadFromServer - numOfSelectedComponents * numOfEventsToLoadFromEachComp;
                if (0 < numOfLeftoverEvents)
                {
                    var lastRecord = request.GetRecords()[request.RecordsCount - 1] as GetEventsRecord;
                    lastRecord.MaxAllowedEvents += (uint)numOfLeftoverEvents;
                }
            }


            return request;
        }

        /// <summary>
        /// Counts the selected entries returned by GetCompsSelection and divides the budget evenly
        /// among them. When the budget is smaller than that count, each component still gets one
        /// event and the returned total grows to match: a budget of 2 with 3 selected gives 1 each
        /// and returns 3. With nothing selected, the budget comes back unchanged and the
        /// per-component value stays 0.
        /// </summary>
        private int FindMaxNumberOfEventsForComp(int maxEventsToLoadFromServer, out Dictionary<string, bool> compIDToSelectionState, out int numOfSelectedComponents, out int numOfEventsToLoadFromEachComp)
        {
            compIDToSelectionState = GetCompsSelection();
            numOfSelectedComponents = 0;
            foreach (var isSelected in compIDToSelectionState.Values)
            {
                if (isSelected)
                    numOfSelectedComponents++;
            }
            numOfEventsToLoadFromEachComp = 0;
            if (numOfSelectedComponents != 0)
            {
                numOfEventsToLoadFromEachComp = maxEventsToLoadFromServer / numOfSelectedComponents;
                if (numOfEventsToLoadFromEachComp == 0)
                {
                    numOfEventsToLoadFromEachComp = 1;
                    maxEventsToLoadFromServer = numOfSelectedComponents * numOfEventsToLoadFromEachComp;
                }
            }

            return maxEventsToLoadFromServer;
        }

        /// <summary>
        /// Reads the PQ-event budget preference, which defaults to 100. The stored value is unboxed
        /// as int, so a value of any other numeric type throws.
        /// </summary>
        public void FindMaxMobilePQEventsToLoad(out int maxEventsToLoad)
        {
            maxEventsToLoad = (int)GetPreferenceData("comp_max_pq_events", 100);
        }

        /// <summary>
        /// Works like FindMaxMobilePQEventsToLoad but reads the system-event budget from its own
        /// preference key.
        /// </summary>
        public void FindMaxSystemEventsToLoad(out int maxEventsToLoad)
        {
            maxEventsToLoad = (int)GetPreferenceData("comp_max_system_events", 100);
        }

        /// <summary>
        /// Adds class-number ranges for each selected system-event category. Each of "1", "2" and
        /// "3" adds four ranges whose bases step up by 1000 from one category to the next; for "1"
        /// the bases are 0, 10000, 20000 and 25000. Category "2" also adds the single value 30990.
        /// A null or empty list returns false, and so does any other entry; in that case the ranges
        /// already added stay in the filter.
        /// </summary>
        private bool AddSystemEventFilterForInstant(ClassFilter classFilter)
        {
            var AFilter_systemEventsForPresentation = GetPreferenceData("filter_systemEvents_for_presentation", new List<String>()); 

            var systemEvents = (ICollection<string>)AFilter_systemEventsForPresentation;
            if (systemEvents == null || systemEvents.Count == 0)
            {
                return false;
            }

            foreach (var s in systemEvents)
            {
                switch (s)
                {
                    case "1":
                        classFilter.AddMinMaxValues((ushort)0, (ushort)999);
                        classFilter.AddMinMaxValues((ushort)20000, (ushort)20999);
                        classFilter.AddMinMaxValues((ushort)10000, (ushort)10998);
                        classFilter.AddMinMaxValues((ushort)25000, (ushort)25999);
                        break;
                    case "2":
                        classFilter.AddMinMaxValues((ushort)1000, (ushort)1999);
                        classFilter.AddMinMaxValues((ushort)21000, (ushort)21999);
                        classFilter.AddMinMaxValues((ushort)11000, (ushort)11999);
                        classFilter.AddMinMaxValues((ushort)26000, (ushort)26999);
                        classFilter.AddSingleValue((ushort)30990);

                        break;
                    case "3":
                        classFilter.AddMinMaxValues((ushort)2000, (ushort)2999);
                        classFilter.AddMinMaxValues((ushort)22000, (ushort)22999);
                        classFilter.AddMinMaxValues((ushort)12000, (ushort)12999);
                        classFilter.AddMinMaxValues((ushort)27000, (ushort)27999);

                        break;
                    default:
                        return false;

                }
            }

            return true;
        }

        /// <summary>
        /// With all PQ events enabled, which is the default, every class number from
        /// MIN_PQ_EVENT_NUM to MAX_PQ_EVENT_NUM inclusive is added one at a time. Otherwise each
        /// stored selection string is mapped to an event class and then expanded into its related
        /// classes.
        /// </summary>
        private static bool AddMobilePQEventFilter(ClassFilter classFilter)
        {
            bool result = true;
            var all_pqEvents = (bool)FENROBEXApplication.Instance.GetPreferenceData("all_pqEvents", true);
            if (!all_pqEvents)
            {
                var filter_pqEvents = (ICollection<String>)FENROBEXApplication.Instance.GetPreferenceData("filter_pqEvents", new List<String>());
                // An empty selection marks failure, and the loop below then adds nothing.
                if (filter_pqEvents.Count == 0)
                {
                    result = false;
                }

                foreach (var selection in filter_pqEvents)
                {
                    EventClass eventClass;
                    // Selections "1" to "16" each name one class. Any unrecognized string is
                    // treated as a voltage sag instead of being rejected.
                    switch (selection)
                    {
                        case "1":
                            eventClass = EventClass.MobileVoltageSag;
                            break;
                        case "2":
                            eventClass = EventClass.MobileMeasurableVoltageSwell;
                            break;
                        case "3":
                            eventClass = EventClass.MobileVoltageInterruption;
                            break;
                        case "4":
                            eventClass = EventClass.FaultInitiationEvent;
                            break;
                        case "5":
                            eventClass = EventClass.MobileVoltageTransStart;
                            break;
                        case "6":
                            eventClass = EventClass.RVC_Normal_RVC;
                            break;
                        case "7":
                            eventClass = EventClass.RVC_Normal_HighVoltage;
                            break;
                        case "8":
                            eventClass = EventClass.MobileUnknownPQEvent;
                            break;
                        case "9":
                            eventClass = EventClass.MobileFrequencyEvent;
                            break;
                        case "10":
                            eventClass = EventClass.HarmonicsIT_Component;
                            break;
                        case "11":
                            eventClass = EventClass.Harmonics_THDU;
                            break;
                        case "12":
                            eventClass = EventClass.Harmonics_THDI;
                            break;
                        case "13":
                            eventClass = EventClass.Harmonics_Un;
                            break;
                        case "14":
                            eventClass = EventClass.Harmonics_In;
                            break;
                        case "15":
                            eventClass = EventClass.Harmonics_U_I_Harmonics;
                            break;
                        case "16":
                            eventClass = EventClass.MobileFlickerEvent;
                            break;
                        default:
                            eventClass = EventClass.MobileVoltageSag;
                            break;
                    }

                    // Some classes bring companions with them. Fault initiation adds both
                    // RVC_Normal phase classes, and transient start adds transient end. The RVC
                    // normal, high-voltage and unknown classes each add their RVC start
                    // counterpart. Repeated selections add the same values again.
                    switch (eventClass)
                    {
                        case EventClass.MobileVoltageSag:
                            classFilter.AddSingleValue(eventClass);
                            break;
                        case EventClass.MobileVoltageInterruption:
                            classFilter.AddSingleValue(eventClass);
                            break;
                        case EventClass.MobileMeasurableVoltageSwell:
                            classFilter.AddSingleValue(eventClass);
                            break;
                        case EventClass.FaultInitiationEvent:
                        case EventClass.RVC_Normal_Phase:
                        case EventClass.RVC_Normal_Multiphase:
                            classFilter.AddSingleValue(EventClass.FaultInitiationEvent);
                            classFilter.AddSingleValue(EventClass.RVC_Normal_Multiphase);
                            classFilter.AddSingleValue(EventClass.RVC_Normal_Phase);
                            break;
                        case EventClass.MobileVoltageTransStart:
                        case EventClass.MobileVoltageTransEnd:
                            classFilter.AddSingleValue(EventClass.MobileVoltageTransStart);
                            classFilter.AddSingleValue(EventClass.MobileVoltageTransEnd);
                            break;
                        case EventClass.RVC_Start_RVC:
                        case EventClass.RVC_Normal_RVC:
                            classFilter.AddSingleValue(EventClass.RVC_Normal_RVC);
                            classFilter.AddSingleValue(EventClass.RVC_Start_RVC);
                            break;
                        case EventClass.RVC_Start_HighVoltage:
                        case EventClass.RVC_Normal_HighVoltage:
                            classFilter.AddSingleValue(EventClass.RVC_Normal_HighVoltage);
                            classFilter.AddSingleValue(EventClass.RVC_Start_HighVoltage);
                            break;
                        case EventClass.RVC_Start_Unknown:
                        case EventClass.MobileUnknownPQEvent:
                            classFilter.AddSingleValue(EventClass.MobileUnknownPQEvent);
                            classFilter.AddSingleValue(EventClass.RVC_Start_Unknown);
                            break;
                        case EventClass.MobileFrequencyEvent:
                            classFilter.AddSingleValue(EventClass.MobileFrequencyEvent);
                            break;
                        case EventClass.MobileFlickerEvent:
                            classFilter.AddSingleValue(EventClass.MobileFlickerEvent);
                            break;
                        case EventClass.Harmonics_U_I_Harmonics:
                            classFilter.AddSingleValue(EventClass.Harmonics_U_I_Harmonics);
                            break;
                        case EventClass.Harmonics_In:
                            classFilter.AddSingleValue(EventClass.Harmonics_In);
                            break;
                        case EventClass.Harmonics_Un:
                            classFilter.AddSingleValue(EventClass.Harmonics_Un);
                            break;
                        case EventClass.Harmonics_THDI:
                            classFilter.AddSingleValue(EventClass.Harmonics_THDI);
                            break;
                        case EventClass.Harmonics_THDU:
                            classFilter.AddSingleValue(EventClass.Harmonics_THDU);
                            break;
                        case EventClass.HarmonicsIT_Component:
                            classFilter.AddSingleValue(EventClass.HarmonicsIT_Component);
                            break;
                    }
                }
            }
            else
            {
                for (ushort eventNumber = MIN_PQ_EVENT_NUM; eventNumber <= MAX_PQ_EVENT_NUM; eventNumber++)
                {
                    classFilter.AddSingleValue(eventNumber);
                }
            }

            return result;
        }

    }
}
