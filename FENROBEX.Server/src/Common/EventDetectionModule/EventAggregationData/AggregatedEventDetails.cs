/*
 * Groups events that overlap in time and share at least one feeder into aggregates belonging to
 * one aggregation configuration. It records on each aggregate a state (PartialAgg, EnoughAgg,
 * UpdateNeeded, DeleteNeeded, Ignore, Canceled, CanceledAndDelete) describing the outcome of its
 * merges. The public CombineEventsForAggregation overloads handle three pairings: two PQEvents, a
 * PQEvent against an AggregatedEventDetails, and two AggregatedEventDetails. A PQEvent whose
 * ConfigurationID equals the configuration's is treated as an aggregate rather than a raw event.
 * Merges go through private helpers that append members, union indexes and feeders, and widen (Or)
 * or narrow (And) the shared time window. BuildAggEvent then folds the collected members into one
 * PQEvent and needs a non-empty member list.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Server.Common.EventDetectionModule.Enums;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Common.EventDetectionModule.EventAggregationData
{
    /// <summary>
    /// Mutable working record for one aggregate: its members, the indexes they cover, the union of
    /// their feeders, a time window and a state. The static methods change the instances passed to
    /// them in place, so every holder of the same instance sees the changes.
    /// </summary>
    internal class AggregatedEventDetails
    {
        /// <summary>
        /// Set on the aggregate that receives a PQEvent. When two aggregates merge, it is set on
        /// the absorbed side instead, and the receiver's state stays as it was unless the caller
        /// sets it.
        /// </summary>
        public EventAggStateEnum EventAggStateType { get; set; }

        /// <summary>
        /// Null until BuildAggEvent runs; once set, BuildAggEvent feeds it back in as an extra
        /// input, so a rebuild includes the previous result.
        /// </summary>
        public PQEvent AggregationEvent { get; set; }

        /// <summary>
        /// Members in insertion order. BuildAggEvent takes ObjectID from the first entry, and
        /// aggregate-to-aggregate merges skip entries whose SystemIndex is already present.
        /// </summary>
        public List<PQEvent> EventInAggregationList { get; set; }

        /// <summary>
        /// PQZDateTime.MaxValue means unset, and UpdateStartAndEndTimes replaces it with the first
        /// start it receives. After that it becomes the earliest start under Or logic and the
        /// latest start under And.
        /// </summary>
        public PQZDateTime AggEventStartTime { get; set; }

        /// <summary>
        /// Uses the same MaxValue sentinel as the start. It tracks the latest end under Or and the
        /// earliest under And; once PQZDateTime.MinValue is stored here, later merges keep it.
        /// </summary>
        public PQZDateTime AggEventEndTime { get; set; }

        /// <summary>
        /// Union of the feeders of everything merged so far. Overlap checks require at least one
        /// feeder in common, so an aggregate with an empty set never matches anything.
        /// </summary>
        public HashSet<uint> AggEventFeedersSet { get; set; }

        /// <summary>
        /// Compared with the configuration's ID before a PQEvent or another aggregate is merged
        /// into this one; it can be set only inside this assembly.
        /// </summary>
        public long ConfigurationID { get; internal set; }

        /// <summary>
        /// -1 means no index; BuildAggEvent copies this value onto the built PQEvent, and
        /// UpdateAggregatedCurrGroupValues skips any member whose SystemIndex is -1.
        /// </summary>
        public long SystemIndex { get; set; }

        /// <summary>
        /// Indexes of every member merged so far. A PQEvent whose SystemIndex is found both here
        /// and in the member list is not merged a second time.
        /// </summary>
        public HashSet<long> SystemIndexSet { get; set; }

        /// <summary>
        /// Passed on to every AggregatedEventDetails created from this one, and used as the
        /// generatedBy value of the built PQEvent.
        /// </summary>
        public string GeneratedByType { get; private set; }

        /// <summary>
        /// Creates a new instance of the AggregatedEventDetails
        /// </summary>
        public AggregatedEventDetails(string generatedByType)
        {
            // -1 and MaxValue are sentinels that the merge helpers test for. The collections start
            // empty so every Add and UnionWith call can run without a null check.
            SystemIndex = -1;
            AggEventStartTime = PQZDateTime.MaxValue;
            AggEventEndTime = PQZDateTime.MaxValue;
            EventInAggregationList = new List<PQEvent>();
            SystemIndexSet = new HashSet<long>();
            AggEventFeedersSet = new HashSet<uint>();
            GeneratedByType = generatedByType;
        }

        /// <summary>
        /// Rebuilds AggregationEvent from the members and, when one exists, the previous aggregate.
        /// It passes isStartAndEndTimeAlreadyCalculated as true, so the window already held in
        /// AggEventStartTime and AggEventEndTime is used unchanged. EventInAggregationList must
        /// hold at least one event, because First() throws on an empty list.
        /// </summary>
        public void BuildAggEvent(ExploreAggregationConfiguration exploreAggregationConfiguration)
        {
            List<PQEvent> inAggEvents = null;

            // A copy is made so that adding the previous aggregate leaves EventInAggregationList
            // itself unchanged; with no previous aggregate the member list is passed directly and
            // only read.
            if (AggregationEvent != null)
            {
                inAggEvents = new List<PQEvent>(EventInAggregationList);
                inAggEvents.Add(AggregationEvent);
            }
            else
            {
                inAggEvents = EventInAggregationList;
            }

            // The configuration ID is cast to int for the PQEvent constructor. The deviation mode
            // decides how Deviation, Value and ActivateThreshold of the inputs are combined.
            PQEvent aggregatedPqEvent = UpdateAggregatedCurrGroupValues(true, (int)exploreAggregationConfiguration.ConfigurationID,
                                                                                 inAggEvents, (exploreAggregationConfiguration.LogicBetweenEventsType == LogicBetweenEventsEnum.Or),
                                                                                 exploreAggregationConfiguration.EventAggDevModeType, GeneratedByType, exploreAggregationConfiguration.EventType);

            // ObjectID comes from the first member, and SystemIndex from this instance rather than
            // from the members, so the rebuilt aggregate carries this instance's index.
            aggregatedPqEvent.ObjectID = EventInAggregationList.First().ObjectID;
            AggregationEvent = aggregatedPqEvent;
            AggregationEvent.SystemIndex = SystemIndex;
        }

        /// <summary>
        /// Combine events for aggregation
        /// </summary>
        public static AggregatedEventDetails CombineEventsForAggregation(PQEvent pqEvent, AggregatedEventDetails aggEvent, ExploreAggregationConfiguration exploreAggregationConfiguration,
                                                                         bool isEventHaveMatchingIdentifier, bool isNeedToDeleteAggEventDueEvent, out bool isEventAggregated)
        {
            // Merges one PQEvent into aggEvent in place. isEventAggregated ends true only when the
            // event was folded in. The return value is a record from BuildDeleteEvent in the
            // UpdateNeeded, Canceled and CanceledAndDelete branches for aggregate events, and null
            // otherwise. The two flags let a caller pass an identifier result it already computed;
            // both are recomputed only when isEventHaveMatchingIdentifier is false.
            AggregatedEventDetails newDeleteEvent = null;
            isEventAggregated = false;

            // Overlap is strict on both sides. With an aggregate spanning 100 to 105, an event
            // starting exactly at 105 fails the second test and nothing changes. A shared feeder
            // and a matching configuration are also required; if any test fails, null is returned
            // with isEventAggregated false.
            if ((aggEvent.AggEventStartTime < pqEvent.EndTime && pqEvent.StartTime < aggEvent.AggEventEndTime) && aggEvent.AggEventFeedersSet.Any(feeder => pqEvent.Feeders.Contains(feeder)) && aggEvent.ConfigurationID == exploreAggregationConfiguration.ConfigurationID)
            {
                // An event already present in both the index set and the member list returns null
                // at once, so feeding the same event twice adds no duplicate.
                if (aggEvent.SystemIndexSet.Contains(pqEvent.SystemIndex) && 0 < aggEvent.EventInAggregationList.Where(ev => ev.SystemIndex == pqEvent.SystemIndex).Count()) //for smart recalc
                {
                    return newDeleteEvent;
                }
                // An event carrying this configuration's ID is treated as an aggregate. It is
                // merged through the overload that unions its whole SystemIndexSet rather than
                // adding a single index.
                if (pqEvent.ConfigurationID == exploreAggregationConfiguration.ConfigurationID)
                {
                    isEventAggregated = true;
                    switch (aggEvent.EventAggStateType)
                    {
                        // Partial or enough aggregates become UpdateNeeded and take over the
                        // event's SystemIndex, so the merged result is keyed to that event's
                        // index.
                        case EventAggStateEnum.PartialAgg:
                        case EventAggStateEnum.EnoughAgg:
                            CombineEventsForAggregation(pqEvent, aggEvent, EventAggStateEnum.UpdateNeeded, exploreAggregationConfiguration);
                            aggEvent.SystemIndex = pqEvent.SystemIndex;
                            break;
                        // An aggregate that is already UpdateNeeded absorbs the event, and a
                        // DeleteNeeded record holding only that event is returned as well.
                        case EventAggStateEnum.UpdateNeeded:
                            CombineEventsForAggregation(pqEvent, aggEvent, EventAggStateEnum.UpdateNeeded, exploreAggregationConfiguration);
                            newDeleteEvent = BuildDeleteEvent(pqEvent, aggEvent, exploreAggregationConfiguration, EventAggStateEnum.DeleteNeeded);
                            break;
                        // DeleteNeeded and Ignore aggregates take nothing, and the flag set just
                        // above is reset to false.
                        case EventAggStateEnum.DeleteNeeded:
                            isEventAggregated = false;
                            break;
                        case EventAggStateEnum.Ignore:
                            isEventAggregated = false;
                            break;
                        // A Canceled aggregate stays Canceled after absorbing the event, and the
                        // returned record is CanceledAndDelete. A CanceledAndDelete aggregate
                        // keeps its state and returns the same kind of record.
                        case EventAggStateEnum.Canceled:
                            CombineEventsForAggregation(pqEvent, aggEvent, EventAggStateEnum.Canceled, exploreAggregationConfiguration);
                            newDeleteEvent = BuildDeleteEvent(pqEvent, aggEvent, exploreAggregationConfiguration, EventAggStateEnum.CanceledAndDelete);
                            break;
                        case EventAggStateEnum.CanceledAndDelete:
                            CombineEventsForAggregation(pqEvent, aggEvent, EventAggStateEnum.CanceledAndDelete, exploreAggregationConfiguration);
                            newDeleteEvent = BuildDeleteEvent(pqEvent, aggEvent, exploreAggregationConfiguration, EventAggStateEnum.CanceledAndDelete);
                            break;
                    }
                }
                else
                {
                    // The event is a raw event. The identifier lookup also overwrites
                    // isNeedToDeleteAggEventDueEvent, so the caller's value for that flag is kept
                    // only when the caller also passed true for the match.
                    if (!isEventHaveMatchingIdentifier)
                    {
                        isEventHaveMatchingIdentifier = IsEventHaveMatchingIdentifier(pqEvent, exploreAggregationConfiguration, out isNeedToDeleteAggEventDueEvent);
                    }

                    if (isEventHaveMatchingIdentifier)
                    {
                        isEventAggregated = true;

                        // No cancellation is required (a non-negated identifier, or Or logic): the
                        // event is merged, and the aggregate's current state picks the resulting
                        // state.
                        if (!isNeedToDeleteAggEventDueEvent)
                        {
                            switch (aggEvent.EventAggStateType)
                            {
                                // A partial aggregate is re-evaluated with the new event placed
                                // first, followed by the existing members. The result of
                                // IsAggregationConditionSatisfied becomes the new state.
                                case EventAggStateEnum.PartialAgg:
                                    List<PQEvent> inEvents = new List<PQEvent>();
                                    inEvents.Add(pqEvent);
                                    inEvents.AddRange(aggEvent.EventInAggregationList);

                                    EventAggStateEnum aggState = exploreAggregationConfiguration.IsAggregationConditionSatisfied(inEvents.ToArray());
                                    CombineEventsForAggregation(aggEvent, pqEvent, aggState, exploreAggregationConfiguration);
                                    break;
                                // Enough, UpdateNeeded, Canceled and CanceledAndDelete aggregates
                                // keep their state while absorbing the event; DeleteNeeded and
                                // Ignore aggregates are left untouched and report no aggregation.
                                case EventAggStateEnum.EnoughAgg:
                                    CombineEventsForAggregation(aggEvent, pqEvent, EventAggStateEnum.EnoughAgg, exploreAggregationConfiguration);
                                    break;
                                case EventAggStateEnum.UpdateNeeded:
                                    CombineEventsForAggregation(aggEvent, pqEvent, EventAggStateEnum.UpdateNeeded, exploreAggregationConfiguration);
                                    break;
                                case EventAggStateEnum.DeleteNeeded:
                                    isEventAggregated = false;
                                    break;
                                case EventAggStateEnum.Ignore:
                                    isEventAggregated = false;
                                    break;
                                case EventAggStateEnum.Canceled:
                                    CombineEventsForAggregation(aggEvent, pqEvent, EventAggStateEnum.Canceled, exploreAggregationConfiguration);
                                    break;
                                case EventAggStateEnum.CanceledAndDelete:
                                    CombineEventsForAggregation(aggEvent, pqEvent, EventAggStateEnum.CanceledAndDelete, exploreAggregationConfiguration);
                                    break;
                            }
                        }
                        else
                        {
                            // Under And logic the event matched a negated identifier, so the event
                            // is merged and the aggregate is canceled. PartialAgg, EnoughAgg,
                            // Ignore and Canceled become Canceled; UpdateNeeded, DeleteNeeded and
                            // CanceledAndDelete become CanceledAndDelete.
                            switch (aggEvent.EventAggStateType)
                            {
                                case EventAggStateEnum.PartialAgg:
                                case EventAggStateEnum.EnoughAgg:
                                case EventAggStateEnum.Ignore:
                                case EventAggStateEnum.Canceled:
                                    CombineEventsForAggregation(aggEvent, pqEvent, EventAggStateEnum.Canceled, exploreAggregationConfiguration);
                                    break;
                                case EventAggStateEnum.UpdateNeeded:
                                case EventAggStateEnum.DeleteNeeded:
                                case EventAggStateEnum.CanceledAndDelete:
                                    CombineEventsForAggregation(aggEvent, pqEvent, EventAggStateEnum.CanceledAndDelete, exploreAggregationConfiguration);
                                    break;
                            }
                        }
                    }
                }
            }
            // Null unless one of the aggregate-event branches above built a delete record.
            return newDeleteEvent;
        }
        /// <summary>
        /// Combine events for aggregation
        /// </summary>
        public static void CombineEventsForAggregation(AggregatedEventDetails aggEventA, AggregatedEventDetails aggEventB, ExploreAggregationConfiguration exploreAggregationConfiguration, out bool isEventAggregated,
                                                       out AggregatedEventDetails aggEventToIgnore, out AggregatedEventDetails aggEventToUpdate)
        {
            // Merges two overlapping aggregates of the same configuration. aggEventToUpdate
            // receives the other's members, and aggEventToIgnore is the absorbed one. The default
            // pairing (B receives A) is what the caller gets when a precondition fails, or when
            // both are Ignore or both DeleteNeeded; isEventAggregated is then false.
            isEventAggregated = false;
            aggEventToUpdate = aggEventB;
            aggEventToIgnore = aggEventA;

            // Applies the same strict overlap test as for single events to the two windows. It
            // also requires a shared feeder and both IDs equal to the configuration's.
            if (aggEventA.ConfigurationID == exploreAggregationConfiguration.ConfigurationID && aggEventB.ConfigurationID == exploreAggregationConfiguration.ConfigurationID &&
                aggEventA.AggEventStartTime < aggEventB.AggEventEndTime && aggEventB.AggEventStartTime < aggEventA.AggEventEndTime &&
                aggEventA.AggEventFeedersSet.Any(feeder => aggEventB.AggEventFeedersSet.Contains(feeder)))
            {
                // Two Ignore or two DeleteNeeded aggregates are left alone, with no merge and no
                // state change.
                if (aggEventA.EventAggStateType == EventAggStateEnum.Ignore && aggEventB.EventAggStateType == EventAggStateEnum.Ignore)
                    return;

                if (aggEventA.EventAggStateType == EventAggStateEnum.DeleteNeeded && aggEventB.EventAggStateType == EventAggStateEnum.DeleteNeeded)
                    return;

                // By default the aggregate with the earlier end receives the other. If A ends at
                // 105 and B at 110, A receives B; with equal ends, B receives A. Later branches
                // may change this pairing.
                if (aggEventA.AggEventEndTime < aggEventB.AggEventEndTime)
                {
                    aggEventToUpdate = aggEventA;
                    aggEventToIgnore = aggEventB;
                }
                else
                {
                    aggEventToUpdate = aggEventB;
                    aggEventToIgnore = aggEventA;
                }
                isEventAggregated = true;
                // Under And logic, cancellation is handled first and partial aggregates next. Each
                // of these branches returns before reaching the generic state table below.
                if (exploreAggregationConfiguration.LogicBetweenEventsType == LogicBetweenEventsEnum.And)
                {
                    // When only one side is Canceled, that side receives the other, so the
                    // cancellation spreads onto the absorbed one. When both are Canceled, the
                    // earlier-ending receiver chosen above is kept.
                    if (aggEventA.EventAggStateType == EventAggStateEnum.Canceled || aggEventB.EventAggStateType == EventAggStateEnum.Canceled)
                    {
                        if (aggEventA.EventAggStateType == EventAggStateEnum.Canceled && aggEventB.EventAggStateType == EventAggStateEnum.Canceled)
                        {
                            HandleFirstEventCancelState(aggEventToUpdate, aggEventToIgnore, exploreAggregationConfiguration);
                            return;
                        }

                        if (aggEventA.EventAggStateType == EventAggStateEnum.Canceled)
                        {
                            aggEventToUpdate = aggEventA;
                            aggEventToIgnore = aggEventB;
                            HandleFirstEventCancelState(aggEventA, aggEventB, exploreAggregationConfiguration);
                            return;
                        }
                        aggEventToUpdate = aggEventB;
                        aggEventToIgnore = aggEventA;
                        HandleFirstEventCancelState(aggEventB, aggEventA, exploreAggregationConfiguration);
                        return;
                    }
                    // The same rule applies to CanceledAndDelete. This is checked only when
                    // neither side is plainly Canceled.
                    if (aggEventA.EventAggStateType == EventAggStateEnum.CanceledAndDelete || aggEventB.EventAggStateType == EventAggStateEnum.CanceledAndDelete)
                    {
                        if (aggEventA.EventAggStateType == EventAggStateEnum.CanceledAndDelete && aggEventB.EventAggStateType == EventAggStateEnum.CanceledAndDelete)
                        {
                            HandleFirstEventCancelState(aggEventToUpdate, aggEventToIgnore, exploreAggregationConfiguration);
                            return;
                        }
                        if (aggEventA.EventAggStateType == EventAggStateEnum.CanceledAndDelete)
                        {
                            aggEventToUpdate = aggEventA;
                            aggEventToIgnore = aggEventB;
                            HandleFirstEventCancelState(aggEventA, aggEventB, exploreAggregationConfiguration);
                            return;
                        }
                        aggEventToUpdate = aggEventB;
                        aggEventToIgnore = aggEventA;
                        HandleFirstEventCancelState(aggEventB, aggEventA, exploreAggregationConfiguration);
                        return;
                    }

                    // Reached only when neither side is canceled in either form. The partial
                    // aggregate is passed first; when both are partial, A is passed first.
                    if ((aggEventA.EventAggStateType == EventAggStateEnum.PartialAgg) || (aggEventB.EventAggStateType == EventAggStateEnum.PartialAgg))
                    {
                        if (aggEventA.EventAggStateType == EventAggStateEnum.PartialAgg)
                        {
                            CombineWithPartialEventAggregation(aggEventA, aggEventB, out aggEventToIgnore, out aggEventToUpdate, exploreAggregationConfiguration);
                        }
                        else
                        {
                            CombineWithPartialEventAggregation(aggEventB, aggEventA, out aggEventToIgnore, out aggEventToUpdate, exploreAggregationConfiguration);
                        }
                        return;
                    }
                }

                // Or logic, or And logic with neither side canceled nor partial, ends up here. The
                // pair is reordered by state, and the table below then picks the absorbed side's
                // new state.
                GetAggEventToUpdate(aggEventToUpdate, aggEventToIgnore, out aggEventToUpdate, out aggEventToIgnore);
                // A receiver whose state has no case in this switch merges nothing, while
                // isEventAggregated remains true.
                switch (aggEventToUpdate.EventAggStateType)
                {
                    // An EnoughAgg receiver marks the absorbed side Ignore, except a DeleteNeeded
                    // partner, which keeps DeleteNeeded.
                    case EventAggStateEnum.EnoughAgg:
                        switch (aggEventToIgnore.EventAggStateType)
                        {
                            case EventAggStateEnum.EnoughAgg:
                            case EventAggStateEnum.Ignore:
                                CombineEventsForAggregation(aggEventToUpdate, aggEventToIgnore, EventAggStateEnum.Ignore, exploreAggregationConfiguration);
                                break;
                            case EventAggStateEnum.DeleteNeeded:
                                CombineEventsForAggregation(aggEventToUpdate, aggEventToIgnore, EventAggStateEnum.DeleteNeeded, exploreAggregationConfiguration);
                                break;
                            default:
                                CombineEventsForAggregation(aggEventToUpdate, aggEventToIgnore, EventAggStateEnum.Ignore, exploreAggregationConfiguration);
                                break;
                        }
                        break;
                    // With two UpdateNeeded aggregates, the absorbed one becomes DeleteNeeded.
                    // Enough and Ignore partners become Ignore, and a DeleteNeeded partner stays
                    // DeleteNeeded.
                    case EventAggStateEnum.UpdateNeeded:
                        switch (aggEventToIgnore.EventAggStateType)
                        {
                            case EventAggStateEnum.UpdateNeeded:
                                CombineEventsForAggregation(aggEventToUpdate, aggEventToIgnore, EventAggStateEnum.DeleteNeeded, exploreAggregationConfiguration);
                                break;
                            case EventAggStateEnum.EnoughAgg:
                            case EventAggStateEnum.Ignore:
                                CombineEventsForAggregation(aggEventToUpdate, aggEventToIgnore, EventAggStateEnum.Ignore, exploreAggregationConfiguration);
                                break;
                            case EventAggStateEnum.DeleteNeeded:
                                CombineEventsForAggregation(aggEventToUpdate, aggEventToIgnore, EventAggStateEnum.DeleteNeeded, exploreAggregationConfiguration);
                                break;
                            default:
                                CombineEventsForAggregation(aggEventToUpdate, aggEventToIgnore, EventAggStateEnum.Ignore, exploreAggregationConfiguration);
                                break;
                        }
                        break;
                    // A DeleteNeeded receiver with an Ignore partner is reported as not aggregated
                    // and nothing is merged. The mirrored pair below does the same. Any other
                    // partner is merged and set to Ignore.
                    case EventAggStateEnum.DeleteNeeded:
                        if (aggEventToIgnore.EventAggStateType == EventAggStateEnum.Ignore)
                        {
                            isEventAggregated = false;
                        }
                        else
                        {
                            CombineEventsForAggregation(aggEventToUpdate, aggEventToIgnore, EventAggStateEnum.Ignore, exploreAggregationConfiguration);
                        }
                        break;
                    case EventAggStateEnum.Ignore:
                        if (aggEventToIgnore.EventAggStateType == EventAggStateEnum.DeleteNeeded)
                        {
                            isEventAggregated = false;
                        }
                        else
                        {
                            CombineEventsForAggregation(aggEventToUpdate, aggEventToIgnore, EventAggStateEnum.Ignore, exploreAggregationConfiguration);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Picks the receiver by end time and then lets the other aggregate's state decide the
        /// outcome. The result is either a merge with re-evaluation, a forced handover to a settled
        /// aggregate, or only a state change on the partial one with no merge.
        /// </summary>
        private static void CombineWithPartialEventAggregation(AggregatedEventDetails partialAggEvent, AggregatedEventDetails otherAggEvent, out AggregatedEventDetails aggEventToIgnore, out AggregatedEventDetails aggEventToUpdate,
            ExploreAggregationConfiguration exploreAggregationConfiguration)
        {
            if (partialAggEvent.AggEventEndTime < otherAggEvent.AggEventEndTime)
            {
                aggEventToUpdate = partialAggEvent;
                aggEventToIgnore = otherAggEvent;
            }
            else
            {
                aggEventToUpdate = otherAggEvent;
                aggEventToIgnore = partialAggEvent;
            }

            switch (otherAggEvent.EventAggStateType)
            {
                // When both are partial, the combined members are re-evaluated and the receiver
                // takes the result. The absorbed side becomes Canceled if the result is Canceled,
                // and Ignore otherwise. The Ignore case below follows the same steps.
                case EventAggStateEnum.PartialAgg:
                   
                    List<PQEvent> aggIds = new List<PQEvent>(otherAggEvent.EventInAggregationList);
                    aggIds.AddRange(partialAggEvent.EventInAggregationList);

                    EventAggStateEnum aggState = exploreAggregationConfiguration.IsAggregationConditionSatisfied(aggIds.ToArray());
                    aggEventToUpdate.EventAggStateType = aggState;
                    EventAggStateEnum stateForNotAggEvent;
                    if (aggState == EventAggStateEnum.Canceled)
                    {
                        stateForNotAggEvent = EventAggStateEnum.Canceled;
                    }
                    else
                    {
                        stateForNotAggEvent = EventAggStateEnum.Ignore;
                    }

                    CombineEventsForAggregation(aggEventToUpdate, aggEventToIgnore, stateForNotAggEvent, exploreAggregationConfiguration);
                    break;
                // An Enough or UpdateNeeded partner receives the partial aggregate regardless of
                // end times, and the partial one becomes Ignore.
                case EventAggStateEnum.EnoughAgg:
                case EventAggStateEnum.UpdateNeeded:
                    aggEventToUpdate = otherAggEvent;
                    aggEventToIgnore = partialAggEvent;
                    CombineEventsForAggregation(otherAggEvent, partialAggEvent, EventAggStateEnum.Ignore, exploreAggregationConfiguration);
                    break;
                // No merge happens here: the out values keep the end-time pairing, and only the
                // partial aggregate's state changes.
                case EventAggStateEnum.DeleteNeeded:
                    partialAggEvent.EventAggStateType = EventAggStateEnum.Ignore;
                    break;
                case EventAggStateEnum.Ignore:
                    List<PQEvent> aggIds1 = new List<PQEvent>(otherAggEvent.EventInAggregationList);
                    aggIds1.AddRange(partialAggEvent.EventInAggregationList);

                    EventAggStateEnum aggState1 = exploreAggregationConfiguration.IsAggregationConditionSatisfied(aggIds1.ToArray());
                    aggEventToUpdate.EventAggStateType = aggState1;
                    EventAggStateEnum stateForNotAggEvent1;
                    if (aggState1 == EventAggStateEnum.Canceled)
                    {
                        stateForNotAggEvent1 = EventAggStateEnum.Canceled;
                    }
                    else
                    {
                        stateForNotAggEvent1 = EventAggStateEnum.Ignore;
                    }

                    CombineEventsForAggregation(aggEventToUpdate, aggEventToIgnore, stateForNotAggEvent1, exploreAggregationConfiguration);
                    break;
                // No merge happens here either: a canceled partner of either kind sets the partial
                // aggregate to Canceled.
                case EventAggStateEnum.Canceled:
                case EventAggStateEnum.CanceledAndDelete:
                    partialAggEvent.EventAggStateType = EventAggStateEnum.Canceled;
                    break;
            }
        }

        /// <summary>
        /// Creates the aggregated events details.
        /// </summary>
        /// <param name="eventA">The event a. which is in procces</param>
        /// <param name="eventB">The event b. which is already in DataBase</param>
        /// <returns>Return the new aggregated event and also the aggregated event to delete</returns>
        public static List<AggregatedEventDetails> CombineEventsForAggregation(PQEvent eventA, PQEvent eventB, string generatedByType,
            ExploreAggregationConfiguration exploreAggregationConfiguration, bool isEventHaveMatchingIdentifier, bool isNeedToDeleteAggEventDueEvent)
        {
            // Returns null when the events do not overlap, share no feeder, or fail the identifier
            // and phase checks. Otherwise it returns one new aggregate, or two when both inputs
            // carry the configuration's ID. The two flags are forwarded only when exactly one
            // input is an aggregate, and then they describe the raw event.
            List<AggregatedEventDetails> aggEvents = null;
            if ((eventA.StartTime < eventB.EndTime && eventB.StartTime < eventA.EndTime) && eventA.Feeders.Any(feeder => eventB.Feeders.Contains(feeder)))
            {
                // Neither input carries this configuration's ID, so both are raw events. Each must
                // match one of the configured identifiers, and the pair must pass IsEventsMatch.
                if (eventA.ConfigurationID != exploreAggregationConfiguration.ConfigurationID
                    && eventB.ConfigurationID != exploreAggregationConfiguration.ConfigurationID)
                {
                    bool isEventACancelEventType;
                    bool isEventHaveMatchingIdentifierA = IsEventHaveMatchingIdentifier(eventA, exploreAggregationConfiguration, out isEventACancelEventType);
                    bool isEventBCancelEventType;
                    bool isEventHaveMatchingIdentifierB = IsEventHaveMatchingIdentifier(eventB, exploreAggregationConfiguration, out isEventBCancelEventType);

                    if (isEventHaveMatchingIdentifierA && isEventHaveMatchingIdentifierB && IsEventsMatch(exploreAggregationConfiguration, eventA, eventB))
                    {
                        AggregatedEventDetails aggEventDetails = new AggregatedEventDetails(generatedByType);
                        // eventA is added first, so BuildAggEvent would take its ObjectID.
                        aggEventDetails.EventInAggregationList.Add(eventA);
                        aggEventDetails.EventInAggregationList.Add(eventB);
                        aggEventDetails.SystemIndexSet.Add(eventA.SystemIndex);
                        aggEventDetails.SystemIndexSet.Add(eventB.SystemIndex);
                        aggEventDetails.ConfigurationID = exploreAggregationConfiguration.ConfigurationID;

                        aggEvents = new List<AggregatedEventDetails>() { aggEventDetails };

                        // If either event matched a negated identifier under And logic, the new
                        // aggregate is Canceled without consulting
                        // IsAggregationConditionSatisfied.
                        if (!isEventACancelEventType && !isEventBCancelEventType)
                        {
                            EventAggStateEnum eventAggState = exploreAggregationConfiguration.IsAggregationConditionSatisfied(eventA, eventB);
                            aggEventDetails.EventAggStateType = eventAggState;
                        }
                        else
                        {
                            aggEventDetails.EventAggStateType = EventAggStateEnum.Canceled;
                        }

                        aggEventDetails.UpdateAggEventInfo(eventA, eventB, exploreAggregationConfiguration);
                    }
                }
                else if (eventA.ConfigurationID == exploreAggregationConfiguration.ConfigurationID
                      && eventB.ConfigurationID == exploreAggregationConfiguration.ConfigurationID)
                {
                    // Both inputs are aggregates of this configuration, which produces an update
                    // record and a delete record.
                    aggEvents = CombineAggEventAndAggEvent(eventA, eventB, generatedByType, exploreAggregationConfiguration);
                }
                else if (eventA.ConfigurationID == exploreAggregationConfiguration.ConfigurationID)
                {
                    // Exactly one input is an aggregate, and it is always passed first to
                    // CombineAggEventAndNewEvent.
                    aggEvents = CombineAggEventAndNewEvent(eventA, eventB, generatedByType, exploreAggregationConfiguration, isEventHaveMatchingIdentifier, isNeedToDeleteAggEventDueEvent);
                }
                else
                {
                    aggEvents = CombineAggEventAndNewEvent(eventB, eventA, generatedByType, exploreAggregationConfiguration, isEventHaveMatchingIdentifier, isNeedToDeleteAggEventDueEvent);
                }
            }
            return aggEvents;
        }

        /// <summary>
        /// Outside DifferentPhases mode every pair matches. In that mode, A's voltage phases must
        /// share a phase with B's current phases. A's current phases are compared with B's voltage
        /// phases only when one of the first two lists is null or empty. So if A's voltage and B's
        /// current lists are both filled but disjoint, the result is false even when the other pair
        /// overlaps.
        /// </summary>
        private static bool IsEventsMatch(ExploreAggregationConfiguration exploreAggregationConfiguration, PQEvent eventA, PQEvent eventB)
        {
            if (exploreAggregationConfiguration.AggEventPhaseType == EventPhaseTypeEnum.DifferentPhases)
            {
                if (eventA.VoltagePhases.NamePhases != null && 0 < eventA.VoltagePhases.NamePhases.Count &&
                    eventB.CurrentPhases.NamePhases != null && 0 < eventB.CurrentPhases.NamePhases.Count)
                {
                    if (eventA.VoltagePhases.NamePhases.Any(ph => eventB.CurrentPhases.NamePhases.Contains(ph)))
                    {
                        return true;
                    }
                }
                else if (eventA.CurrentPhases.NamePhases != null && 0 < eventA.CurrentPhases.NamePhases.Count &&
                         eventB.VoltagePhases.NamePhases != null && 0 < eventB.VoltagePhases.NamePhases.Count)
                {
                    if (eventA.CurrentPhases.NamePhases.Any(ph => eventB.VoltagePhases.NamePhases.Contains(ph)))
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// The first aggregate receives the second and keeps its own state. The merge helper
        /// briefly gives the second that state, and the next line replaces it. The second ends
        /// CanceledAndDelete if it was UpdateNeeded, DeleteNeeded or CanceledAndDelete, and
        /// Canceled otherwise.
        /// </summary>
        private static void HandleFirstEventCancelState(AggregatedEventDetails aggEventA, AggregatedEventDetails aggEventB, ExploreAggregationConfiguration exploreAggregationConfiguration)
        {
            switch (aggEventB.EventAggStateType)
            {
                case EventAggStateEnum.UpdateNeeded:
                case EventAggStateEnum.DeleteNeeded:
                case EventAggStateEnum.CanceledAndDelete:
                    CombineEventsForAggregation(aggEventA, aggEventB, aggEventA.EventAggStateType, exploreAggregationConfiguration);
                    aggEventB.EventAggStateType = EventAggStateEnum.CanceledAndDelete;
                    break;
                default:
                    CombineEventsForAggregation(aggEventA, aggEventB, aggEventA.EventAggStateType, exploreAggregationConfiguration);
                    aggEventB.EventAggStateType = EventAggStateEnum.Canceled;
                    break;
            }
        }

        /// <summary>
        /// The record holds only pqEvent, with its index and index set. Its time window and feeders
        /// stay at the constructor defaults, and the empty feeder set fails any later overlap
        /// check.
        /// </summary>
        private static AggregatedEventDetails BuildDeleteEvent(PQEvent pqEvent, AggregatedEventDetails aggEvent, ExploreAggregationConfiguration exploreAggregationConfiguration, EventAggStateEnum eventAggStateEnum)
        {
            AggregatedEventDetails newDeleteEvent = new AggregatedEventDetails(aggEvent.GeneratedByType);
            newDeleteEvent.EventAggStateType = eventAggStateEnum;
            newDeleteEvent.EventInAggregationList.Add(pqEvent);
            newDeleteEvent.SystemIndex = pqEvent.SystemIndex;
            newDeleteEvent.SystemIndexSet.UnionWith(pqEvent.SystemIndexSet);
            newDeleteEvent.ConfigurationID = exploreAggregationConfiguration.ConfigurationID;
            return newDeleteEvent;
        }

        /// <summary>
        /// A stays the receiver if A is UpdateNeeded, if A is EnoughAgg and B is not UpdateNeeded,
        /// or if B is DeleteNeeded or Ignore; otherwise the pair is swapped. For example, A
        /// EnoughAgg with B UpdateNeeded swaps so that B receives, and A Ignore with B EnoughAgg
        /// also swaps.
        /// </summary>
        private static void GetAggEventToUpdate(AggregatedEventDetails aggEventA, AggregatedEventDetails aggEventB, out AggregatedEventDetails aggEventToUpdate,
                                                out AggregatedEventDetails aggEvent)
        {
            if (aggEventA.EventAggStateType == EventAggStateEnum.UpdateNeeded
                || ((aggEventA.EventAggStateType == EventAggStateEnum.EnoughAgg && aggEventB.EventAggStateType != EventAggStateEnum.UpdateNeeded)
                    || aggEventB.EventAggStateType == EventAggStateEnum.DeleteNeeded
                    || aggEventB.EventAggStateType == EventAggStateEnum.Ignore))
            {

                aggEventToUpdate = aggEventA;
                aggEvent = aggEventB;
            }
            else
            {
                aggEventToUpdate = aggEventB;
                aggEvent = aggEventA;
            }
        }

        /// <summary>
        /// Adds one raw event. Only its own SystemIndex is recorded, and the receiver takes the
        /// given state.
        /// </summary>
        private static void CombineEventsForAggregation(AggregatedEventDetails aggEventToUpdate, PQEvent pqEvent, EventAggStateEnum stateForAggEventEnum,
                                                        ExploreAggregationConfiguration exploreAggregationConfiguration)
        {
            aggEventToUpdate.EventInAggregationList.Add(pqEvent);
            aggEventToUpdate.SystemIndexSet.Add(pqEvent.SystemIndex);
            aggEventToUpdate.EventAggStateType = stateForAggEventEnum;
            aggEventToUpdate.UpdateAggEventInfo(pqEvent.StartTime, pqEvent.EndTime, pqEvent.Feeders, exploreAggregationConfiguration);
        }

        /// <summary>
        /// Adds an event treated as an aggregate. Its whole SystemIndexSet is merged instead of a
        /// single index, and the receiver takes the given state.
        /// </summary>
        private static void CombineEventsForAggregation(PQEvent aggEvent, AggregatedEventDetails aggEventToUpdate, EventAggStateEnum stateForAggEventEnum,
                                                        ExploreAggregationConfiguration exploreAggregationConfiguration)
        {
            aggEventToUpdate.EventInAggregationList.Add(aggEvent);
            aggEventToUpdate.SystemIndexSet.UnionWith(aggEvent.SystemIndexSet);
            aggEventToUpdate.EventAggStateType = stateForAggEventEnum;
            aggEventToUpdate.UpdateAggEventInfo(aggEvent.StartTime, aggEvent.EndTime, aggEvent.Feeders, exploreAggregationConfiguration);
        }

        /// <summary>
        /// Copies the absorbed aggregate's members, skipping any whose SystemIndex the receiver
        /// already holds, so shared members are not listed twice.
        /// </summary>
        private static void CombineEventsForAggregation(AggregatedEventDetails aggEventToUpdate, AggregatedEventDetails aggEventToIgnore,
                                                        EventAggStateEnum stateForNotAggEventEnum, ExploreAggregationConfiguration exploreAggregationConfiguration)
        {
            for (int i = 0; i < aggEventToIgnore.EventInAggregationList.Count; i++)
            {
                PQEvent pqEventToAdd = aggEventToIgnore.EventInAggregationList[i];
                if (!aggEventToUpdate.EventInAggregationList.Any(ev => ev.SystemIndex == pqEventToAdd.SystemIndex))
                {
                    aggEventToUpdate.EventInAggregationList.Add(pqEventToAdd);
                }
            }
            aggEventToUpdate.SystemIndexSet.UnionWith(aggEventToIgnore.SystemIndexSet);
            // The state argument goes to the absorbed side; the receiver's own state is left for
            // the caller to set. The receiver's window and feeders grow by the absorbed
            // aggregate's span.
            aggEventToIgnore.EventAggStateType = stateForNotAggEventEnum;
            aggEventToUpdate.UpdateAggEventInfo(aggEventToIgnore.AggEventStartTime, aggEventToIgnore.AggEventEndTime, aggEventToIgnore.AggEventFeedersSet, exploreAggregationConfiguration);
        }

        /// <summary>
        /// aggEvent is the input carrying the configuration's ID. The result keeps aggEvent's
        /// SystemIndex and full index set and adds the new event's index. Returns null when the new
        /// event matches no configured identifier.
        /// </summary>
        private static List<AggregatedEventDetails> CombineAggEventAndNewEvent(PQEvent aggEvent, PQEvent newEvent, string generatedByType,
                                                                               ExploreAggregationConfiguration exploreAggregationConfiguration,
                                                                               bool isEventHaveMatchingIdentifier, bool isNeedToDeleteAggEventDueEvent)
        {
            List<AggregatedEventDetails> aggEvents = null;
            if (!isEventHaveMatchingIdentifier)
            {
                isEventHaveMatchingIdentifier = IsEventHaveMatchingIdentifier(newEvent, exploreAggregationConfiguration, out isNeedToDeleteAggEventDueEvent);
            }

            if (isEventHaveMatchingIdentifier)
            {
                // The raw event is listed first, so BuildAggEvent would take its ObjectID.
                AggregatedEventDetails aggEventDetails = new AggregatedEventDetails(generatedByType);
                aggEventDetails.EventInAggregationList.Add(newEvent);
                aggEventDetails.EventInAggregationList.Add(aggEvent);
                aggEventDetails.SystemIndex = aggEvent.SystemIndex;
                aggEventDetails.SystemIndexSet.Add(newEvent.SystemIndex);
                aggEventDetails.SystemIndexSet.UnionWith(aggEvent.SystemIndexSet);
                aggEventDetails.ConfigurationID = exploreAggregationConfiguration.ConfigurationID;
                aggEventDetails.UpdateAggEventInfo(aggEvent, newEvent, exploreAggregationConfiguration);

                aggEvents = new List<AggregatedEventDetails>() { aggEventDetails };
                // A normal match gives UpdateNeeded. Under And logic with a negated identifier,
                // the result is CanceledAndDelete instead.
                if (!isNeedToDeleteAggEventDueEvent)
                {
                    aggEventDetails.EventAggStateType = EventAggStateEnum.UpdateNeeded;
                }
                else
                {
                    aggEventDetails.EventAggStateType = EventAggStateEnum.CanceledAndDelete;
                }
            }
            return aggEvents;
        }

        /// <summary>
        /// Produces an UpdateNeeded record keyed to A's SystemIndex and a DeleteNeeded record keyed
        /// to B's. Both hold the two inputs, the full union of their indexes and the same window.
        /// The delete record comes first in the returned list.
        /// </summary>
        private static List<AggregatedEventDetails> CombineAggEventAndAggEvent(PQEvent aggEventA, PQEvent aggEventB, string generatedByType, ExploreAggregationConfiguration exploreAggregationConfiguration)
        {
            AggregatedEventDetails aggEventDetails = new AggregatedEventDetails(generatedByType);
            aggEventDetails.EventAggStateType = EventAggStateEnum.UpdateNeeded;
            aggEventDetails.EventInAggregationList.Add(aggEventA);
            aggEventDetails.EventInAggregationList.Add(aggEventB);
            aggEventDetails.SystemIndex = aggEventA.SystemIndex;
            aggEventDetails.SystemIndexSet.UnionWith(aggEventB.SystemIndexSet);
            aggEventDetails.SystemIndexSet.UnionWith(aggEventA.SystemIndexSet);
            aggEventDetails.ConfigurationID = exploreAggregationConfiguration.ConfigurationID;
            aggEventDetails.UpdateAggEventInfo(aggEventA, aggEventB, exploreAggregationConfiguration);

            AggregatedEventDetails aggEventToDelete = new AggregatedEventDetails(generatedByType);
            aggEventToDelete.EventAggStateType = EventAggStateEnum.DeleteNeeded;
            aggEventToDelete.EventInAggregationList.Add(aggEventA);
            aggEventToDelete.EventInAggregationList.Add(aggEventB);
            aggEventToDelete.SystemIndex = aggEventB.SystemIndex;
            aggEventToDelete.SystemIndexSet.UnionWith(aggEventB.SystemIndexSet);
            aggEventToDelete.SystemIndexSet.UnionWith(aggEventA.SystemIndexSet);
            aggEventToDelete.ConfigurationID = exploreAggregationConfiguration.ConfigurationID;
            aggEventToDelete.UpdateAggEventInfo(aggEventA, aggEventB, exploreAggregationConfiguration);

            return new List<AggregatedEventDetails>() { aggEventToDelete, aggEventDetails };
        }

        /// <summary>
        /// Tries the four identifiers in the order A, B, C, D and stops at the first match, so an
        /// event matching both A and B takes its negation flag from A. For example, an event
        /// matching only EventIdC, with And logic and IsNotEventIdC set, returns true with the
        /// delete flag true.
        /// </summary>
        internal static bool IsEventHaveMatchingIdentifier(PQEvent newEv, ExploreAggregationConfiguration exploreAggregationConfiguration, out bool isNeedToDeleteAggEvent)
        {
            isNeedToDeleteAggEvent = false;
            if (ExploreAggregationConfiguration.IsSameEventIdentifier(newEv, exploreAggregationConfiguration.EventIdA))
            {
                IsNeedToDeleteAggEvent(exploreAggregationConfiguration.LogicBetweenEventsType, exploreAggregationConfiguration.IsNotEventIdA, out isNeedToDeleteAggEvent);
                return true;
            }
            if (ExploreAggregationConfiguration.IsSameEventIdentifier(newEv, exploreAggregationConfiguration.EventIdB))
            {
                IsNeedToDeleteAggEvent(exploreAggregationConfiguration.LogicBetweenEventsType, exploreAggregationConfiguration.IsNotEventIdB, out isNeedToDeleteAggEvent);

                return true;
            }
            if (ExploreAggregationConfiguration.IsSameEventIdentifier(newEv, exploreAggregationConfiguration.EventIdC))
            {
                IsNeedToDeleteAggEvent(exploreAggregationConfiguration.LogicBetweenEventsType, exploreAggregationConfiguration.IsNotEventIdC, out isNeedToDeleteAggEvent);
                return true;
            }
            if (ExploreAggregationConfiguration.IsSameEventIdentifier(newEv, exploreAggregationConfiguration.EventIdD))
            {
                IsNeedToDeleteAggEvent(exploreAggregationConfiguration.LogicBetweenEventsType, exploreAggregationConfiguration.IsNotEventIdD, out isNeedToDeleteAggEvent);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The flag is true only under And logic with a negated slot; under Or logic it stays
        /// false.
        /// </summary>
        private static void IsNeedToDeleteAggEvent(LogicBetweenEventsEnum logicBetweenEventsEnum, bool isNotEvent, out bool isNeedToDeleteAggEvent)
        {
            isNeedToDeleteAggEvent = false;

            if (logicBetweenEventsEnum == LogicBetweenEventsEnum.And && isNotEvent)
            {
                isNeedToDeleteAggEvent = true;
            }
        }

        /// <summary>
        /// Folds the members into a new PQEvent. It takes the union of phases, feeders, networks,
        /// channels and indexes, the highest severity and the concatenated attachments. Deviation,
        /// trigger value and threshold are chosen by the deviation mode. IsMask stays true only if
        /// every member is masked.
        /// </summary>
        private PQEvent UpdateAggregatedCurrGroupValues(bool isStartAndEndTimeAlreadyCalculated, int configurationID, IEnumerable<PQEvent> eventCollection, bool isOrBetweenEvents, EventAggDevModeEnum eventAggDevModeType, string generatedBy,
                                                        EventClass aggEventClass)
        {
            HashSet<EventsPhasesEnum> voltagePhasesOfAllEvents = new HashSet<EventsPhasesEnum>();
            HashSet<EventsPhasesEnum> currentPhasesOfAllEvents = new HashSet<EventsPhasesEnum>();
            HashSet<long> systemIndexes = new HashSet<long>();
            HashSet<int> channels = new HashSet<int>();
            HashSet<uint> feeders = new HashSet<uint>();
            HashSet<uint> substations = new HashSet<uint>();

            // Running maximum of member severity, later cast to byte for the constructor.
            int severity = Int32.MinValue;
            PQZDateTime currStartTime = PQZDateTime.MaxValue;
            PQZDateTime currEndTime = PQZDateTime.MaxValue;
            float currThreshold = 0;

            string attachments = string.Empty;
            bool isMask = true;

            long maxIndex = 0;

            // With precomputed times, the window comes from this instance and the per-member time
            // merge below is skipped.
            if (isStartAndEndTimeAlreadyCalculated)
            {
                currStartTime = AggEventStartTime;
                currEndTime = AggEventEndTime;
            }

            float deviation;
            float triggerValue;
            // The seeds are chosen so the first member replaces them: the lowest float for
            // maximum, the highest for minimum and first-event, and zero for the running average.
            // Any other mode keeps float.MaxValue with a threshold of 0, because no case below
            // updates them.
            switch (eventAggDevModeType)
            {
                case EventAggDevModeEnum.MaxDeviation:
                    deviation = float.MinValue;
                    triggerValue = float.MinValue;
                    break;
                case EventAggDevModeEnum.MinDeviation:
                case EventAggDevModeEnum.FirstEventDeviation:
                    deviation = float.MaxValue;
                    triggerValue = float.MaxValue;
                    break;
                case EventAggDevModeEnum.AverageDeviation:
                    deviation = 0;
                    triggerValue = 0;
                    break;
                default:
                    deviation = float.MaxValue;
                    triggerValue = float.MaxValue;
                    break;
            }

            bool isContainsStartEvent = false;
            foreach (var item in eventCollection)
            {

                if (!item.IsMask)
                {
                    isMask = false;
                }

                if (EventsDataUtility.IsStartEvent(item))
                {
                    isContainsStartEvent = true;
                }

                switch (eventAggDevModeType)
                {
                    case EventAggDevModeEnum.MaxDeviation:
                        // Deviation and threshold come from the same member, the one with the
                        // largest deviation, and a NaN running value is replaced by the next
                        // member. The trigger value is a separate running maximum and can come
                        // from a different member.
                        if (item.Deviation > deviation || deviation == float.MinValue || Single.IsNaN(deviation))
                        {
                            deviation = item.Deviation;
                            currThreshold = item.ActivateThreshold;
                        }

                        if (item.Value > triggerValue)
                        {
                            triggerValue = item.Value;
                        }
                        break;
                    case EventAggDevModeEnum.MinDeviation:
                        if (item.Deviation < deviation || deviation == float.MaxValue || Single.IsNaN(deviation))
                        {
                            deviation = item.Deviation;
                            currThreshold = item.ActivateThreshold;
                        }

                        if (item.Value < triggerValue)
                        {
                            triggerValue = item.Value;
                        }
                        break;
                    case EventAggDevModeEnum.AverageDeviation:
                        // Each member adds its share of the average: deviations 2 and 4 over two
                        // members give 1 + 2 = 3. Threshold and trigger value are averaged the
                        // same way.
                        int countEvents = eventCollection.Count();
                        deviation += item.Deviation / countEvents;
                        currThreshold += item.ActivateThreshold / countEvents;
                        triggerValue += item.Value / countEvents;
                        break;
                    case EventAggDevModeEnum.FirstEventDeviation:
                        // float.MaxValue marks a value not yet taken, so the first member in
                        // enumeration order sets deviation, threshold and trigger value.
                        if (deviation == float.MaxValue)
                        {
                            deviation = item.Deviation;
                            currThreshold = item.ActivateThreshold;
                            triggerValue = item.Value;
                        }
                        break;
                }



                if (item.Severity > severity)
                {
                    severity = item.Severity;
                }

                // Attachments are appended to each other with no separator.
                if (!string.IsNullOrEmpty(item.Attachments))
                {
                    attachments += item.Attachments;
                }

                if (!isStartAndEndTimeAlreadyCalculated)
                {
                    UpdateStartAndEndTimes(item.StartTime, item.EndTime, isOrBetweenEvents, ref currStartTime, ref currEndTime);
                }

                // For member indexes, a set holding exactly one negative index adds its negation,
                // so {-42} adds 42. Otherwise the member's SystemIndex is added unless it is -1.
                // maxIndex holds only the current member's value.
                maxIndex = item.SystemIndex;
                if (item.SystemIndexSet != null && item.SystemIndexSet.Count == 1 && item.SystemIndexSet.First() < 0)
                {
                    systemIndexes.Add(-item.SystemIndexSet.First());
                }
                else if (maxIndex != -1)
                {
                    systemIndexes.Add(maxIndex);
                }

                if (item.VoltagePhases.NamePhases != null)
                {
                    foreach (var phaseName in item.VoltagePhases.NamePhases)
                    {
                        voltagePhasesOfAllEvents.Add(phaseName);
                    }
                }

                if (item.CurrentPhases.NamePhases != null)
                {
                    foreach (var phaseName in item.CurrentPhases.NamePhases)
                    {
                        currentPhasesOfAllEvents.Add(phaseName);
                    }
                }
                foreach (var feeder in item.Feeders)
                {
                    feeders.Add(feeder);
                }
                foreach (var substation in item.Networks)
                {
                    substations.Add(substation);
                }

                foreach (var ch in item.Channels)
                {
                    channels.Add(ch);
                }
            }

            FENROBEX.Data.Common.EventPhases voltageEventPhases = null;
            if (0 < voltagePhasesOfAllEvents.Count)
            {
                var orderPhasesList = new List<EventsPhasesEnum>(voltagePhasesOfAllEvents);
                orderPhasesList.Sort();
                voltageEventPhases = new FENROBEX.Data.Common.EventPhases(new HashSet<EventsPhasesEnum>(orderPhasesList));
            }

            FENROBEX.Data.Common.EventPhases currentEventPhases = null;
            if (0 < currentPhasesOfAllEvents.Count)
            {
                var orderPhasesList = new List<EventsPhasesEnum>(currentPhasesOfAllEvents);
                orderPhasesList.Sort();
                currentEventPhases = new FENROBEX.Data.Common.EventPhases(new HashSet<EventsPhasesEnum>(orderPhasesList));
            }

            PQZTimeSpan eventDuration;
            // A start event among the members gives a duration of zero and the end time from
            // EventsDataUtility.StartEventEndTime(), overriding the merged window.
            if (isContainsStartEvent)
            {
                eventDuration = PQZTimeSpan.Zero;
                currEndTime = EventsDataUtility.StartEventEndTime();
            }
            else
            {
                eventDuration = currEndTime - currStartTime;
            }

            // Channels and networks are sorted; feeders are passed in hash-set order.
            var orderChannelsList = new List<int>(channels);
            orderChannelsList.Sort();

            var orderSubstationList = new List<uint>(substations);
            orderSubstationList.Sort();

            // The result is flagged as aggregated, with status Pending and the configuration ID
            // passed in.
            PQEvent aggregateEvent = new PQEvent(-1, Guid.Empty, aggEventClass, currStartTime, currEndTime, eventDuration, configurationID, voltageEventPhases, triggerValue,
                                                 0, (byte)severity, deviation, orderChannelsList, orderSubstationList,
                                                 feeders.ToList(), string.Empty, isMask, 0, generatedBy, string.Empty, attachments, EventStatusEnum.Pending,
                                                 currentEventPhases, currThreshold, false, null)
            {
                IsAggregated = true
            };
            // The collected indexes are assigned after construction.
            aggregateEvent.SystemIndexSet = systemIndexes;
            return aggregateEvent;
        }

        /// <summary>
        /// Merges one span and one feeder set into this instance, widening the window under Or
        /// logic and narrowing it under And.
        /// </summary>
        private void UpdateAggEventInfo(PQZDateTime eventStartTime, PQZDateTime eventEndTime, HashSet<uint> feederSet, ExploreAggregationConfiguration exploreAggregationConfiguration)
        {
            UpdateFeeders(feederSet);

            PQZDateTime currStartTime = AggEventStartTime;
            PQZDateTime currEndTime = AggEventEndTime;
            UpdateStartAndEndTimes(eventStartTime, eventEndTime, exploreAggregationConfiguration.LogicBetweenEventsType == LogicBetweenEventsEnum.Or, ref currStartTime, ref currEndTime);

            AggEventStartTime = currStartTime;
            AggEventEndTime = currEndTime;
        }

        /// <summary>
        /// Does the same for two events in turn. Starting from an unset window, the first event
        /// seeds it and the second widens or narrows it.
        /// </summary>
        private void UpdateAggEventInfo(PQEvent pqEventA, PQEvent pqEventB, ExploreAggregationConfiguration exploreAggregationConfiguration)
        {
            UpdateFeeders(pqEventA.Feeders);
            UpdateFeeders(pqEventB.Feeders);

            PQZDateTime currStartTime = AggEventStartTime;
            PQZDateTime currEndTime = AggEventEndTime;
            UpdateStartAndEndTimes(pqEventA.StartTime, pqEventA.EndTime, exploreAggregationConfiguration.LogicBetweenEventsType == LogicBetweenEventsEnum.Or, ref currStartTime, ref currEndTime);
            UpdateStartAndEndTimes(pqEventB.StartTime, pqEventB.EndTime, exploreAggregationConfiguration.LogicBetweenEventsType == LogicBetweenEventsEnum.Or, ref currStartTime, ref currEndTime);

            AggEventStartTime = currStartTime;
            AggEventEndTime = currEndTime;
        }

        private void UpdateFeeders(HashSet<uint> feederSet)
        {
            foreach (var feeder in feederSet)
            {
                AggEventFeedersSet.Add(feeder);
            }
        }

        /// <summary>
        /// With both values set, a current window of 100 to 110 and an incoming 105 to 120 give 100
        /// to 120 under Or and 105 to 110 under And. An unset (MaxValue) bound simply takes the
        /// incoming value.
        /// </summary>
        private void UpdateStartAndEndTimes(PQZDateTime startTime, PQZDateTime endTime, bool isOrBetweenEvents, ref PQZDateTime currStartTime, ref PQZDateTime currEndTime)
        {
            if (currStartTime == PQZDateTime.MaxValue)
            {
                currStartTime = startTime;
            }
            else
            {
                if (isOrBetweenEvents)
                {
                    if (startTime < currStartTime)
                    {
                        currStartTime = startTime;
                    }
                }
                else
                {
                    if (!isOrBetweenEvents)
                    {
                        if (currStartTime < startTime)
                        {
                            currStartTime = startTime;
                        }
                    }
                }
            }

            if (currEndTime == PQZDateTime.MaxValue)
            {
                currEndTime = endTime;
            }
            else
            {
                // An incoming MinValue end replaces the current end. A current MinValue end is
                // never replaced by any other value, so once present it stays.
                if (endTime == PQZDateTime.MinValue)
                {
                    currEndTime = PQZDateTime.MinValue;
                }
                else if (isOrBetweenEvents && currEndTime != PQZDateTime.MinValue && currEndTime < endTime)
                {
                    currEndTime = endTime;
                }
                else if (!isOrBetweenEvents && currEndTime != PQZDateTime.MinValue && endTime < currEndTime)
                {
                    currEndTime = endTime;
                }
            }
        }
    }
}
