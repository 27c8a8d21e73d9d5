/*
 * Aggregates stored analytics events into higher-level events for each requested time range, one
 * aggregation level at a time. For each level it reads the constituent events of the selected
 * aggregation configurations from the component in pages of up to 10000. It splits them by feeder
 * set and by phase data and passes each subset to AggregateEventForOrCase or
 * AggregateEventForAndCase. Those helpers fill per-page lists of events to insert, update and
 * delete, which are written back to the component after each page. They also fill a per-level list
 * of aggregated event details that is handed to the next level's helper calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Server.Common.EventDetectionModule.EventAggregationData;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.HistoryCalc;
using FENROBEX.Service;
using TelroLor;
using static FENROBEX.Data.Events.Utility.EventsDataUtility;

namespace FENROBEX.Server.Managers.EventsDetection
{
    public partial class FENROBEXEventDetectionManager : FENROBEXService
    {
        #region Aggregated Events Detection

        /// <summary>
        /// Works through comp and returns nothing. It does nothing when the range container is null
        /// or empty, or when the selected configuration list is null. Only aggregation IDs that are
        /// both selected in configSelectedForRecalc and listed in a level of
        /// _eventAggregationConfLevels are processed.
        /// </summary>
        public void DetectAggregatedEvents(FENROBEXLocalComponent comp, TimeRangeContainer timeRangeContainer,
            ConfigSelectedForRecalc<uint> configSelectedForRecalc)
        {
            // A null container or an empty StartTimeList ends the call before any field or
            // component is touched.
            if (timeRangeContainer == null || timeRangeContainer.StartTimeList.Count == 0) return;

            // Upper bound of every system index query. With afterSystemIndex starting at -1, the
            // first page asks for indexes 0 through 1000000000000.
            long lastSysIndex = 1000000000000L;

            List<uint> selectedConfigLst = configSelectedForRecalc.SelectedConfigList;
            // A null list ends the call. An empty list instead makes the first level's
            // intersection empty, which stops each range at once.
            if (selectedConfigLst == null) return;

            // Shallow copy: the outer list is new, but each HashSet is the same instance the field
            // holds. Changing which levels the field lists does not affect this loop, but changing
            // a set's contents would.
            List<HashSet<uint>> eventAggregationConfigs = new List<HashSet<uint>>(_eventAggregationConfLevels);
            var aggregationsConfigDict = _eventsAggregationConfigurations;

            // StartTimeList and EndTimeList are read with the same index, so EndTimeList needs at
            // least as many entries as StartTimeList or indexing past its end fails.
            for (int i = 0; i < timeRangeContainer.StartTimeList.Count; i++)
            {
                var startTime = timeRangeContainer.StartTimeList[i];
                var endTime = timeRangeContainer.EndTimeList[i];
                // The range start as a PQZDateTime. It is used below to drop start events whose
                // EndTime is not after it.
                var startPQTime = new TelroLor.PQZDateTime(startTime);
                // Details produced by the previous level for this range. It is empty at the first
                // level and replaced after each level, so nothing carries over from one range to
                // the next.
                var aggregatedEventsForDay = new List<AggregatedEventDetails>();

                // Levels run in list order. The component writes of an earlier level are already
                // done when a later level queries, and the later level's helpers receive the
                // earlier level's details.
                for (int levelIndex = 0; levelIndex < eventAggregationConfigs.Count; levelIndex++)
                {
                    bool continueQuery = true;
                    // Highest system index already read on this level. -1 makes the first page
                    // start at index 0.
                    long afterSystemIndex = -1;

                    // Lazy Intersect: each ID is yielded once, and it is re-evaluated every time
                    // it is counted or searched below.
                    var selAggregatedConfigIDsForLevel =
                        selectedConfigLst.Intersect(eventAggregationConfigs[levelIndex]);
                    // This is break, not continue. Once a level has no selected configuration, no
                    // later level is processed for this range, even if a later level has selected
                    // ones.
                    if (selAggregatedConfigIDsForLevel.Count() == 0) break;

                    // Union of the constituent event configuration IDs of every selected
                    // aggregation on this level, so one query serves them all. A selected ID
                    // missing from _eventsAggregationConfigurations adds nothing here and is
                    // skipped again in the per-configuration loop.
                    var selectedAggregatedEvConfIDs = new HashSet<int>();
                    foreach (var aggegatedConfigID in selAggregatedConfigIDsForLevel)
                    {
                        if (aggregationsConfigDict.TryGetValue(aggegatedConfigID,
                                out ExploreAggregationConfiguration aggregationConfig))
                        {
                            var aggregatedEventConfigs = GetAggEventConfsID(aggregationConfig);
                            selectedAggregatedEvConfIDs.UnionWith(aggregatedEventConfigs);
                        }
                    }

                    // Collects the details produced on this level across all pages and
                    // configurations. After the page loop it becomes aggregatedEventsForDay for
                    // the next level.
                    var newAggregatedEventByEndTime = new List<AggregatedEventDetails>();

                    // The ID, generated-by and start-event filters depend only on the level, so
                    // they are built once and reused on every page. Only the system index filter
                    // changes per page.
                    var configIDFilter = new ConfigIDFilter();
                    configIDFilter.AddListOfValues(selectedAggregatedEvConfIDs.ToList());
                    var generatedByFilter = new GeneratedByFilter();
                    // The same string is the query's generated-by value and is also handed to
                    // every aggregation helper call below.
                    var dbGeneratedBy = GeneratedByEnum.Analytics.ToString();
                    var startEventFilter = new StartEventFilter(false);
                    generatedByFilter.AddSingleValue(dbGeneratedBy);
                    while (continueQuery)
                    {
                        // Rebuilt for each page so its lower bound moves past what was read. With
                        // afterSystemIndex at 52340, the next page asks for 52341 through
                        // 1000000000000.
                        var systemIndexFilter = new SystemIndexFilter();
                        systemIndexFilter.AddMinMaxValues(afterSystemIndex + 1, lastSysIndex);

                        var filtersGroup = new FiltersGroup();
                        filtersGroup.AddFilter(systemIndexFilter);
                        filtersGroup.AddFilter(startEventFilter);
                        filtersGroup.AddFilter(configIDFilter);
                        filtersGroup.AddFilter(generatedByFilter);

                        var filtersGroupContainer = new FiltersGroupContainer();
                        filtersGroupContainer.FilterGroups.Add(filtersGroup);

                        // Reads at most 10000 events between startTime and endTime that match all
                        // four filters. This limit and the 10000 tested below must stay equal, or
                        // a full page would no longer be recognized.
                        var fetchedEvents = comp.GetPQEvents(startTime, endTime, filtersGroupContainer,
                            maxAllowedEvents: 10000, LimitTypeEnum.AfterSystemIndex, true, true, true);

                        // A full page means more may follow. The next lower bound becomes one past
                        // the highest SystemIndex read, and this page is still processed and
                        // written before the next query. If the total is an exact multiple of
                        // 10000, the last query returns 0 events and leaves through the break
                        // below.
                        if (fetchedEvents.Count == 10000) // more events to read this day
                        {
                            afterSystemIndex = fetchedEvents.Max(ev => ev.SystemIndex);
                        }
                        else if (fetchedEvents.Count == 0) // no events for this day
                        {
                            // Leaves the page loop before the delete, update and insert calls.
                            // Only this empty page is skipped, since earlier pages have already
                            // been written.
                            break;
                        }
                        else // no more events to read this day
                        {
                            // A partial page is the last one: it is processed and written below,
                            // then the loop ends.
                            continueQuery = false;
                        }

                        // Fresh lists per page, filled by the aggregation helpers and written to
                        // comp at the end of the page, so each page's changes are stored before
                        // the next query runs.
                        var newEventsContainer = new List<PQEvent>();
                        var deletedEvents = new List<PQEvent>();
                        var updatedEvents = new List<PQEvent>();

                        // Walks the whole dictionary but acts only on configurations selected on
                        // this level. Processing order follows the dictionary's enumeration, not
                        // selectedConfigLst.
                        foreach (var configAggPair in aggregationsConfigDict)
                        {
                            var exploreAggregationConfiguration = configAggPair.Value;
                            if (!selAggregatedConfigIDsForLevel.Contains(configAggPair.Key)) continue;

                            // Constituent IDs of this aggregation alone, used to narrow the shared
                            // page to its own events.
                            var curAggEvConfIDSet = GetAggEventConfsID(exploreAggregationConfiguration);

                            // Keeps this aggregation's constituent events. The next filter drops
                            // only events that carry the aggregation's own ConfigurationID and
                            // have a non-empty SystemIndexSet whose first entry is 0 or less.
                            // Events with a null or empty set, and events of other configurations,
                            // always stay. ToList fixes the selection so the later passes do not
                            // rerun these filters.
                            var relevantEventsByConfAggConf =
                                fetchedEvents.Where(pqEv => curAggEvConfIDSet.Contains(pqEv.ConfigurationID));

                            //filter ongoing events
                            relevantEventsByConfAggConf = relevantEventsByConfAggConf.Where(ev =>
                                ev.SystemIndexSet == null || ev.SystemIndexSet.Count == 0 ||
                                (ev.ConfigurationID == exploreAggregationConfiguration.ConfigurationID &&
                                 0 < ev.SystemIndexSet.First()) ||
                                ev.ConfigurationID != exploreAggregationConfiguration.ConfigurationID).ToList();

                            // OR logic: start and non-start events are filtered separately, and
                            // each feeder and phase subset goes to AggregateEventForOrCase.
                            if (exploreAggregationConfiguration.LogicBetweenEventsType ==
                                LogicBetweenEventsEnum.IndependentOrCase)
                            {
                                // At most two groups: true for start events, false for all others.
                                // The false group passes through without the start-event filtering
                                // below.
                                var groupedStartEvsByIface = relevantEventsByConfAggConf.GroupBy(ev =>
                                    EventsDataUtility.IsStartEvent(ev));
                                foreach (var startEventFlar in groupedStartEvsByIface)
                                {
                                    var isStrtEv = startEventFlar.Key;
                                    var startEvents = startEventFlar.AsEnumerable();

                                    if (isStrtEv)
                                    {
                                        // Canceled start events, marked by
                                        // CanceledEventStartTime() as their StartTime, are removed
                                        // before AddEndForStartEvents sees them.
                                        startEvents = startEvents.Where(startEv => 
                                            startEv.StartTime != CanceledEventStartTime());
                                        // startEvents is a lazy query over the materialized list,
                                        // so this call and the later filters work on the same
                                        // event objects. It runs before the EndTime test, so that
                                        // test sees any end this call sets.
                                        AddEndForStartEvents(startEvents);

                                        // Start events carrying the aggregation's own
                                        // ConfigurationID are dropped, so only start events of
                                        // other configurations are aggregated here.
                                        startEvents = startEvents.Where(startEv =>
                                            startEv.ConfigurationID != exploreAggregationConfiguration.ConfigurationID);

                                        // For a range starting at 00:00, a start event whose
                                        // EndTime is 23:50 the day before is dropped, while one
                                        // ending at 00:05 is kept.
                                        startEvents = startEvents.Where(startEv => startPQTime < startEv.EndTime); // start drop before 00, we need to cut him from last day and create it for new day   
                                    }

                                    // Events are aggregated only with others that have the same
                                    // FeedersToString value, so events on different feeder sets
                                    // never share a helper call.
                                    var eventsByFeeders = startEvents.GroupBy(ev => ev.FeedersToString());
                                    foreach (var feederSet in eventsByFeeders)
                                    {
                                        // Phase types with no case here, such as SetContainingAll
                                        // or PositiveNegativeZeroSequence1, match nothing and add
                                        // no aggregate for this group.
                                        switch (exploreAggregationConfiguration.AggEventPhaseType)
                                        {
                                            // The whole feeder group goes to one call, whatever
                                            // its phase data.
                                            case EventPhaseTypeEnum.SetContainingOne:
                                                AggregateEventForOrCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer, updatedEvents, deletedEvents, exploreAggregationConfiguration, feederSet);
                                                break;
                                            // Four calls: single-phase voltage, multi-phase
                                            // voltage, single-phase current, multi-phase current.
                                            // An event with both voltage and current phases falls
                                            // in one voltage subset and one current subset, so it
                                            // can be passed twice.
                                            case EventPhaseTypeEnum.ThreePhase:
                                                // An event's phase class is decided only by the
                                                // first entry of NamePhases. The Count test comes
                                                // first because First throws on an empty sequence.
                                                var withVoltageDataForOrCaseThreePhase = feederSet.Where(ev => ev.VoltagePhases.NamePhases.Count != 0);
                                                var withOnlyOnePhaseVoltageDataForOrCaseThreePhase = withVoltageDataForOrCaseThreePhase.Where(ev => IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                                AggregateEventForOrCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer, updatedEvents, deletedEvents, exploreAggregationConfiguration, withOnlyOnePhaseVoltageDataForOrCaseThreePhase);

                                                var withThreePhaseVoltageDataForOrCaseThreePhase = withVoltageDataForOrCaseThreePhase.Where(ev => !IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                                AggregateEventForOrCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer, updatedEvents, deletedEvents, exploreAggregationConfiguration, withThreePhaseVoltageDataForOrCaseThreePhase);

                                                var withCurrentDataForOrCaseThreePhase = feederSet.Where(ev => ev.CurrentPhases.NamePhases.Count != 0);
                                                var withOnlyOnePhaseCurrentDataForOrCaseThreePhase = withCurrentDataForOrCaseThreePhase.Where(ev => IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                                AggregateEventForOrCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer, updatedEvents, deletedEvents, exploreAggregationConfiguration, withOnlyOnePhaseCurrentDataForOrCaseThreePhase);

                                                var withThreePhaseCurrentDataDataForOrCaseThreePhase = withCurrentDataForOrCaseThreePhase.Where(ev => !IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                                AggregateEventForOrCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer, updatedEvents, deletedEvents, exploreAggregationConfiguration, withThreePhaseCurrentDataDataForOrCaseThreePhase);
                                                break;
                                            // Two calls: all events that are single-phase by
                                            // voltage or by current, then all that are multi-phase
                                            // by either. An event single-phase in voltage but
                                            // multi-phase in current lands in both.
                                            case EventPhaseTypeEnum.OneTwoThreePhase1:
                                                var withVoltageDataForOrCase1P2P3P = feederSet.Where(ev => ev.VoltagePhases.NamePhases.Count != 0);
                                                var withOnlyOnePhaseVoltageDataForOrCase1P2P3P = withVoltageDataForOrCase1P2P3P.Where(ev => IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                                var withCurrentDataForOrCase1P2P3P = feederSet.Where(ev => ev.CurrentPhases.NamePhases.Count != 0);
                                                var withOnlyPhaseCurrentDataForOrCase1P2P3P = withCurrentDataForOrCase1P2P3P.Where(ev => IsSinglePhase(ev.CurrentPhases.NamePhases.First()));

                                                // Union with PQEventEqualityComparer removes an
                                                // event that qualifies through both its voltage and
                                                // its current phases, so it appears once in this
                                                // subset.
                                                var unionWithOnlyOnePhaseDataForOrCase1P2P3P = (withOnlyOnePhaseVoltageDataForOrCase1P2P3P.Union(withOnlyPhaseCurrentDataForOrCase1P2P3P, new PQEventEqualityComparer()));
                                                AggregateEventForOrCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer, updatedEvents, deletedEvents, exploreAggregationConfiguration, unionWithOnlyOnePhaseDataForOrCase1P2P3P);

                                                var unionWithThreePhaseDataForOrCase1P2P3P = (withVoltageDataForOrCase1P2P3P.Where(ev => !IsSinglePhase(ev.VoltagePhases.NamePhases.First()))
                                                    .Union(withCurrentDataForOrCase1P2P3P.Where(ev => !IsSinglePhase(ev.CurrentPhases.NamePhases.First())), new PQEventEqualityComparer()));
                                                AggregateEventForOrCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer, updatedEvents, deletedEvents, exploreAggregationConfiguration, unionWithThreePhaseDataForOrCase1P2P3P);
                                                break;
                                            // Single-phase only, with voltage and current subsets
                                            // in separate calls. Multi-phase events are not
                                            // aggregated under this type.
                                            case EventPhaseTypeEnum.OneTwoThreePhase2:
                                                var withVoltageOnePhaseDataForOrCase1P2P3P2 = feederSet.Where(ev => ev.VoltagePhases.NamePhases.Count != 0).Where(ev => IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                                AggregateEventForOrCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer, updatedEvents, deletedEvents, exploreAggregationConfiguration, withVoltageOnePhaseDataForOrCase1P2P3P2);
                                                var withCurrentOnePhaseDataForOrCase1P2P3P2 = feederSet.Where(ev => ev.CurrentPhases.NamePhases.Count != 0).Where(ev => IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                                AggregateEventForOrCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer, updatedEvents, deletedEvents, exploreAggregationConfiguration, withCurrentOnePhaseDataForOrCase1P2P3P2);
                                                break;
                                            // Multi-phase only, with voltage and current subsets
                                            // in separate calls. Single-phase events are left out.
                                            case EventPhaseTypeEnum.OneTwoThreePhase3:
                                                var withVoltageThreePhaseDataForOrCase1P2P3P = feederSet.Where(ev => ev.VoltagePhases.NamePhases.Count != 0).Where(ev => !IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                                AggregateEventForOrCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer, updatedEvents, deletedEvents, exploreAggregationConfiguration, withVoltageThreePhaseDataForOrCase1P2P3P);
                                                var withCurrentThreePhaseDataForOrCase1P2P3P = feederSet.Where(ev => ev.CurrentPhases.NamePhases.Count != 0).Where(ev => !IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                                AggregateEventForOrCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents, exploreAggregationConfiguration, withCurrentThreePhaseDataForOrCase1P2P3P);
                                                break;
                                            // Uses voltage phases only: single-phase voltage
                                            // events in one call, all other voltage events in
                                            // another. Events with only current phases are
                                            // ignored.
                                            case EventPhaseTypeEnum.OneOtherPhase:
                                                var withVoltageDataForOrCase1POther = feederSet.Where(ev => ev.VoltagePhases.NamePhases.Count != 0);
                                                var withVoltageOnePhaseForOrCase1POther = withVoltageDataForOrCase1POther.Where(ev => IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                                AggregateEventForOrCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer, updatedEvents, deletedEvents, exploreAggregationConfiguration, withVoltageOnePhaseForOrCase1POther);
                                                var withVoltageOtherPhaseForOrCase1POther = withVoltageDataForOrCase1POther.Where(ev => !IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                                AggregateEventForOrCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer, updatedEvents, deletedEvents, exploreAggregationConfiguration, withVoltageOtherPhaseForOrCase1POther);
                                                break;
                                            // The same split as OneOtherPhase, but on current
                                            // phases. Events with only voltage phases are ignored.
                                            case EventPhaseTypeEnum.OtherPhase:
                                                var withCurrentDataForOrCaseOPhase = feederSet.Where(ev => ev.CurrentPhases.NamePhases.Count != 0);
                                                var withCurrentOnePhaseForOrCaseOPhase = withCurrentDataForOrCaseOPhase.Where(ev => IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                                AggregateEventForOrCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer, updatedEvents, deletedEvents, exploreAggregationConfiguration, withCurrentOnePhaseForOrCaseOPhase);
                                                var withCurrentOtherPhaseForOrCaseOPhase = withCurrentDataForOrCaseOPhase.Where(ev => !IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                                AggregateEventForOrCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer, updatedEvents, deletedEvents, exploreAggregationConfiguration, withCurrentOtherPhaseForOrCaseOPhase);
                                                break;
                                        }
                                    }
                                }
                            }
                            else if (exploreAggregationConfiguration.LogicBetweenEventsType ==
                                     LogicBetweenEventsEnum.IndependentAndCase)
                            {
                                // startEvents validation
                                var endedEvents = relevantEventsByConfAggConf.Where(ev =>
                                    ev.Duration != StartEventDuration());
                                // AND logic identifies start events by a Duration equal to
                                // StartEventDuration(), not by IsStartEvent as the OR branch does.
                                // Every other duration counts as ended and passes through
                                // unfiltered, while canceled start events are dropped.
                                var startEvents = relevantEventsByConfAggConf.Where(startEv =>
                                    startEv.Duration == StartEventDuration() && startEv.StartTime != CanceledEventStartTime());
                                // As in the OR branch, ends are assigned before the own-ID and
                                // EndTime filters below, which re-enumerate the same event
                                // objects.
                                AddEndForStartEvents(startEvents);

                                startEvents = startEvents.Where(startEv =>
                                    startEv.ConfigurationID != exploreAggregationConfiguration.ConfigurationID);

                                startEvents = startEvents.Where(startEv => startPQTime < startEv.EndTime); // start drop before 00, we need to cut him from last day and create it for new day   
                                
                                // Ended and start events are merged, with Union removing
                                // duplicates under PQEvent's default equality, then grouped by
                                // feeder string. Unlike the OR branch, one group can hold both
                                // kinds.
                                var eventsByFeeders = endedEvents.Union(startEvents).GroupBy(ev => ev.FeedersToString());
                                foreach (var feederSet in eventsByFeeders)
                                {
                                    // This switch handles SetContainingAll and
                                    // PositiveNegativeZeroSequence1 but not SetContainingOne.
                                    // Unmatched types add nothing for the group.
                                    switch (exploreAggregationConfiguration.AggEventPhaseType)
                                    {
                                        // The whole feeder group, started and ended events
                                        // together, goes to one call.
                                        case EventPhaseTypeEnum.SetContainingAll:
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents, exploreAggregationConfiguration, feederSet);
                                            break;
                                        // The same four-way split as the OR ThreePhase case,
                                        // handed to the AND helper. An event can again appear in
                                        // both a voltage and a current subset.
                                        case EventPhaseTypeEnum.ThreePhase:
                                            var thPhAndCaseWithVoltage = feederSet.Where(ev => ev.VoltagePhases.NamePhases.Count != 0);
                                            var thPhAndCaseOnePhaseVoltage = thPhAndCaseWithVoltage.Where(ev => IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents, exploreAggregationConfiguration, thPhAndCaseOnePhaseVoltage);

                                            var thPhAndCaseThreePhaseVoltage = thPhAndCaseWithVoltage.Where(ev => !IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents, exploreAggregationConfiguration, thPhAndCaseThreePhaseVoltage);

                                            var thPhAndCaseWithCurrent = feederSet.Where(ev => ev.CurrentPhases.NamePhases.Count != 0);
                                            var thPhAndCaseOnePhaseCurrent = thPhAndCaseWithCurrent.Where(ev => IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents, exploreAggregationConfiguration, thPhAndCaseOnePhaseCurrent);

                                            var thPhAndCaseThreePhaseCurrent = thPhAndCaseWithCurrent.Where(ev => !IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents, exploreAggregationConfiguration, thPhAndCaseThreePhaseCurrent);
                                            break;
                                        // The same two unions as the OR OneTwoThreePhase1 case:
                                        // single-phase by either quantity, then multi-phase by
                                        // either, each deduplicated by PQEventEqualityComparer.
                                        case EventPhaseTypeEnum.OneTwoThreePhase1:
                                            var withVoltageDataForAndCase1P2P3P =
                                                feederSet.Where(ev => ev.VoltagePhases.NamePhases.Count != 0);
                                            var withOnlyOnePhaseVoltageDataForAndCase1P2P3P =
                                                withVoltageDataForAndCase1P2P3P.Where(ev =>
                                                    IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                            var withCurrentDataForAndCase1P2P3P =
                                                feederSet.Where(ev => ev.CurrentPhases.NamePhases.Count != 0);
                                            var withOnlyPhaseCurrentDataForAndCase1P2P3P =
                                                withCurrentDataForAndCase1P2P3P.Where(ev =>
                                                    IsSinglePhase(ev.CurrentPhases.NamePhases.First()));

                                            var unionWithOnlyOnePhaseDataForAndCase1P2P3P =
                                                (withOnlyOnePhaseVoltageDataForAndCase1P2P3P.Union(
                                                    withOnlyPhaseCurrentDataForAndCase1P2P3P,
                                                    new PQEventEqualityComparer()));
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime,
                                                dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents,
                                                exploreAggregationConfiguration,
                                                unionWithOnlyOnePhaseDataForAndCase1P2P3P);

                                            var unionWithThreePhaseDataForAndCase1P2P3P =
                                                (withVoltageDataForAndCase1P2P3P
                                                    .Where(ev => !IsSinglePhase(ev.VoltagePhases.NamePhases.First()))
                                                    .Union(
                                                        withCurrentDataForAndCase1P2P3P.Where(ev =>
                                                            !IsSinglePhase(ev.CurrentPhases.NamePhases.First())),
                                                        new PQEventEqualityComparer()));
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime,
                                                dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents,
                                                exploreAggregationConfiguration,
                                                unionWithThreePhaseDataForAndCase1P2P3P);
                                            break;
                                        // Single-phase voltage and single-phase current go in
                                        // separate calls. Multi-phase events are skipped.
                                        case EventPhaseTypeEnum.OneTwoThreePhase2:
                                            var withVoltageOnePhaseDataForAndCase1P2P3P2 = feederSet
                                                .Where(ev => ev.VoltagePhases.NamePhases.Count != 0)
                                                .Where(ev => IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime,
                                                dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents,
                                                exploreAggregationConfiguration, withVoltageOnePhaseDataForAndCase1P2P3P2);
                                            var withCurrentOnePhaseDataForAndCase1P2P3P2 = feederSet
                                                .Where(ev => ev.CurrentPhases.NamePhases.Count != 0)
                                                .Where(ev => IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime,
                                                dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents,
                                                exploreAggregationConfiguration, withCurrentOnePhaseDataForAndCase1P2P3P2);
                                            break;
                                        // Multi-phase voltage and multi-phase current go in
                                        // separate calls. Single-phase events are skipped.
                                        case EventPhaseTypeEnum.OneTwoThreePhase3:
                                            var withVoltageThreePhaseDataForAndCase1P2P3P = feederSet
                                                .Where(ev => ev.VoltagePhases.NamePhases.Count != 0)
                                                .Where(ev => !IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime,
                                                dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents,
                                                exploreAggregationConfiguration,
                                                withVoltageThreePhaseDataForAndCase1P2P3P);
                                            var withCurrentThreePhaseDataForAndCase1P2P3P = feederSet
                                                .Where(ev => ev.CurrentPhases.NamePhases.Count != 0)
                                                .Where(ev => !IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime,
                                                dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents,
                                                exploreAggregationConfiguration,
                                                withCurrentThreePhaseDataForAndCase1P2P3P);
                                            break;
                                        // Voltage phases only, split into single-phase and other.
                                        // Current-only events are ignored.
                                        case EventPhaseTypeEnum.OneOtherPhase:
                                            var withVoltageDataForAndCase1POther = feederSet
                                                .Where(ev => ev.VoltagePhases.NamePhases.Count != 0);
                                            var withVoltageOnePhaseForAndCase1POther = withVoltageDataForAndCase1POther
                                                .Where(ev => IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime,
                                                dbGeneratedBy, newEventsContainer,updatedEvents,deletedEvents,
                                                exploreAggregationConfiguration, withVoltageOnePhaseForAndCase1POther);
                                            var withVoltageOtherPhaseForAndCase1POther = withVoltageDataForAndCase1POther
                                                .Where(ev => !IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime,
                                                dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents,
                                                exploreAggregationConfiguration, withVoltageOtherPhaseForAndCase1POther);
                                            break;
                                        // Current phases only, split into single-phase and other.
                                        // Voltage-only events are ignored.
                                        case EventPhaseTypeEnum.OtherPhase:
                                            var withCurrentDataForAndCaseOPhase = feederSet
                                                .Where(ev => ev.CurrentPhases.NamePhases.Count != 0);
                                            var withCurrentOnePhaseForAndCaseOPhase = withCurrentDataForAndCaseOPhase
                                                .Where(ev => IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime,
                                                dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents,
                                                exploreAggregationConfiguration, withCurrentOnePhaseForAndCaseOPhase);
                                            var withCurrentOtherPhaseForAndCaseOPhase = withCurrentDataForAndCaseOPhase
                                                .Where(ev => !IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime,
                                                dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents,
                                                exploreAggregationConfiguration, withCurrentOtherPhaseForAndCaseOPhase);
                                            break;
                                        // Built the same way as OneTwoThreePhase1: one call for
                                        // events single-phase in voltage or current, one for the
                                        // multi-phase ones. Both are deduplicated by
                                        // PQEventEqualityComparer.
                                        case EventPhaseTypeEnum.PositiveNegativeZeroSequence1:
                                            var withVoltageDataForAndCasePNO1 = feederSet.Where(ev => ev.VoltagePhases.NamePhases.Count != 0);
                                            var withOnlyOnePhaseVoltageDataForAndCasePNO1 = withVoltageDataForAndCasePNO1.Where(ev => IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                            var withCurrentDataForAndCasePNO1 = feederSet.Where(ev => ev.CurrentPhases.NamePhases.Count != 0);
                                            var withOnlyOnePhaseCurrentDataForAndCasePNO1 = withCurrentDataForAndCasePNO1.Where(ev => IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                            var unionWithOnlyOnePhaseDataForAndCasePNO1 = withOnlyOnePhaseVoltageDataForAndCasePNO1.Union(withOnlyOnePhaseCurrentDataForAndCasePNO1, new PQEventEqualityComparer());
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents, exploreAggregationConfiguration, unionWithOnlyOnePhaseDataForAndCasePNO1);

                                            var withThreePhaseVoltageDataForAndCasePNO1 = withVoltageDataForAndCasePNO1.Where(ev => !IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                            var withThreePhaseCurrentDataDataForAndCasePNO1 = withCurrentDataForAndCasePNO1.Where(ev => !IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                            var unionWithThreePhaseDataForAndCasePNO1 = withThreePhaseVoltageDataForAndCasePNO1.Union(withThreePhaseCurrentDataDataForAndCasePNO1, new PQEventEqualityComparer());
                                            AggregateEventForAndCase(aggregatedEventsForDay, newAggregatedEventByEndTime, dbGeneratedBy, newEventsContainer,updatedEvents, deletedEvents, exploreAggregationConfiguration, unionWithThreePhaseDataForAndCasePNO1);
                                            break;
                                    }
                                }
                            }
                        }

                        // Writes run once per page, after every configuration on the level has
                        // been processed, in this order: deletes, then updates, then the insert of
                        // new events.
                        comp.DeletePQEvent(deletedEvents); // remove already aggregated start events
                        comp.UpdatePQEvent(updatedEvents); // update events which are part of aggregated events
                        // The container is passed by ref, so InsertEventContainer may replace the
                        // local reference.
                        var newEventContainer = new EventsContainer(newEventsContainer);
                        comp.InsertEventContainer(ref newEventContainer); // new aggregated events
                    }

                    // Runs even when the page loop ended on an empty first page, so a level that
                    // produced nothing hands the next level an empty list.
                    aggregatedEventsForDay = newAggregatedEventByEndTime;
                }
            }
        }

        #endregion
    }
}
