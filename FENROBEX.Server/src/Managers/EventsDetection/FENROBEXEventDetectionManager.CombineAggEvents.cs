/*
 * Turns power-quality events into aggregated events for one exploration aggregation configuration,
 * in an AND variant and an OR variant. Both variants sort the input events by start time and try
 * to pair each qualifying event with later events that overlap it. They collect the resulting
 * AggregatedEventDetails records and, by each record's state, append built PQEvents to
 * caller-supplied insert, update and delete lists. The AND variant also runs CombineAggEvents to
 * merge overlapping records. The OR variant instead reuses records built earlier in the same run
 * and emits a standalone event for any unpaired event from another configuration. Helpers supply
 * start-event timing constants, find aggregation configurations that depend on given ones, and
 * classify phases.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.Common.EventDetectionModule.EventAggregationData;
using FENROBEX.Server.Common.EventDetectionModule.Enums;
using TelroLor;

namespace FENROBEX.Server.Managers.EventsDetection
{
	public partial class FENROBEXEventDetectionManager : FENROBEX.Service.FENROBEXService
	{
		#region AND
		/// <summary>
		/// AND aggregation. The four output lists are only appended to, never cleared, so the
		/// caller owns and resets them between runs.
		/// </summary>
		private void AggregateEventForAndCase(List<AggregatedEventDetails> generalEventToDeleteList, List<AggregatedEventDetails> eventToDeleteInCurrentLevelList, string generatedTypeString, List<PQEvent> aggEventToInsertList, List<PQEvent> aggEventToUpdateList, List<PQEvent> aggEventToDeleteList, ExploreAggregationConfiguration exploreAggregationConfiguration, IEnumerable<PQEvent> pqEventCollection)
		{
			List<AggregatedEventDetails> aggEventDetailsToMatchList = new List<AggregatedEventDetails>();
			List<AggregatedEventDetails> eventToDeleteList = null;

			// Sorting by start time lets the inner loop stop at the first later event that starts
			// at or after the current event's end, since every event after it starts even later.
			// Touching intervals do not overlap: an event ending at 10:05 and one starting at
			// 10:05 break the loop.
			var pqEventList = pqEventCollection.OrderBy(ev => ev.StartTime).ToList();

			for (int eIndex = 0; eIndex < pqEventList.Count; eIndex++)
			{
				PQEvent curEv = pqEventList[eIndex];
				bool isCurEventSourceIsConf = false;
				// An event of this configuration itself is taken as a valid origin without a
				// lookup. Events from other configurations must pass
				// IsEventHaveMatchingIdentifier, which also reports through its out argument
				// whether the event is a source of the configuration. Events that fail are skipped
				// entirely.
				bool isCurEventOriginConf = true;
				if (curEv.ConfigurationID != exploreAggregationConfiguration.ConfigurationID)
				{
					isCurEventOriginConf = AggregatedEventDetails.IsEventHaveMatchingIdentifier(curEv, exploreAggregationConfiguration, out isCurEventSourceIsConf);
				}
				if (isCurEventOriginConf)
				{
					int nextEventIndex = eIndex + 1;
					bool isCurEventAdded = false;
					for (; nextEventIndex < pqEventList.Count; nextEventIndex++)
					{
						PQEvent nextEvent = pqEventList[nextEventIndex];
						if (curEv.EndTime <= nextEvent.StartTime)
							break;

						// Every overlapping pair is tried. A null result means the pair produced
						// no aggregation, and a non-null list may add several records.
						var newAggEventList = AggregatedEventDetails.CombineEventsForAggregation(curEv, nextEvent, generatedTypeString, exploreAggregationConfiguration, isCurEventOriginConf, isCurEventSourceIsConf);

						if (newAggEventList != null)
						{
							isCurEventAdded = true;
							foreach (var ev in newAggEventList)
								aggEventDetailsToMatchList.Add(ev);
						}
					}
					// When the configuration is built from a single event, an event from another
					// configuration that paired with nothing still becomes a one-event record of
					// its own.
					if (exploreAggregationConfiguration.IsAggConfBuildOfSingleEventAndNotCondition &&
						!isCurEventAdded && curEv.ConfigurationID != exploreAggregationConfiguration.ConfigurationID)
					{
						var ev = BuildAggEventRecord(generatedTypeString, exploreAggregationConfiguration, curEv);
						aggEventDetailsToMatchList.Add(ev);
					}
				}
			}

			// CombineAggEvents breaks its inner loop on the first non-overlapping record, so the
			// records must be in start-time order before the call.
			aggEventDetailsToMatchList = aggEventDetailsToMatchList.OrderBy(aggEv => aggEv.AggEventStartTime).ToList();

			bool isEventAgg = false;
			aggEventDetailsToMatchList = CombineAggEvents(exploreAggregationConfiguration, aggEventDetailsToMatchList, eventToDeleteList, ref isEventAgg);

			eventToDeleteList = new List<AggregatedEventDetails>();
			foreach (var aggEvRecord in aggEventDetailsToMatchList)
			{
				// States not listed here, such as Ignore, are dropped and reach none of the output
				// lists.
				switch (aggEvRecord.EventAggStateType)
				{
					case EventAggStateEnum.EnoughAgg:
						aggEvRecord.BuildAggEvent(exploreAggregationConfiguration);
						aggEventToInsertList.Add(aggEvRecord.AggregationEvent);
						break;
					case EventAggStateEnum.UpdateNeeded:
						aggEvRecord.BuildAggEvent(exploreAggregationConfiguration);
						PQEvent updatedAggEvent = aggEvRecord.AggregationEvent;
						// Indices of events being deleted elsewhere are removed from the rebuilt
						// event. With two or more indices left it is an update, otherwise the
						// whole aggregate is deleted. For example, {4,7,9} minus 9 leaves {4,7},
						// which is an update, while also removing 7 leaves {4}, which is a delete.
						foreach (var item in generalEventToDeleteList)
							if (updatedAggEvent.SystemIndexSet.Contains(item.SystemIndex))
								updatedAggEvent.SystemIndexSet.Remove(item.SystemIndex);
						if (1 < updatedAggEvent.SystemIndexSet.Count)
						{
							aggEventToUpdateList.Add(updatedAggEvent);
						}
						else
						{
							eventToDeleteList.Add(aggEvRecord);
						}
						break;
					case EventAggStateEnum.DeleteNeeded:
					case EventAggStateEnum.CanceledAndDelete:
						eventToDeleteList.Add(aggEvRecord);
						break;
				}
			}

			// Each record for deletion is built here, since DeleteNeeded and CanceledAndDelete
			// records were not built above. It is then recorded both as details for the current
			// level and as a PQEvent for the delete list.
			foreach (var item in eventToDeleteList)
			{
				eventToDeleteInCurrentLevelList.Add(item);
				item.BuildAggEvent(exploreAggregationConfiguration);
				aggEventToDeleteList.Add(item.AggregationEvent);
			}
		}

		/// <summary>
		/// Wraps one event as an EnoughAgg record, copying its index, feeders and start and end
		/// times, under the aggregation configuration's ID.
		/// </summary>
		private AggregatedEventDetails BuildAggEventRecord(string generatedTypeString, ExploreAggregationConfiguration exploreAggregationConfiguration, PQEvent curEvent)
		{
			AggregatedEventDetails aggEvent = new AggregatedEventDetails(generatedTypeString);
			aggEvent.EventInAggregationList.Add(curEvent);
			aggEvent.SystemIndexSet.Add(curEvent.SystemIndex);
			aggEvent.ConfigurationID = exploreAggregationConfiguration.ConfigurationID;
			aggEvent.EventAggStateType = EventAggStateEnum.EnoughAgg;
			foreach (var f in curEvent.Feeders)
				aggEvent.AggEventFeedersSet.Add(f);
			aggEvent.AggEventStartTime = curEvent.StartTime;
			aggEvent.AggEventEndTime = curEvent.EndTime;

			return aggEvent;
		}

		#endregion AND

		#region OR
		/// <summary>
		/// OR aggregation. It differs from the AND variant in three ways: each event is first
		/// checked against records already built in this run, an event pairs with at most one later
		/// event, and unpaired foreign events are re-emitted as standalone events.
		/// </summary>
		private void AggregateEventForOrCase(List<AggregatedEventDetails> generalEventToDeleteList, List<AggregatedEventDetails> eventToDeleteInCurrentLevelList, string generatedTypeString, List<PQEvent> aggEventToInsertList, List<PQEvent> aggEventToUpdateList, List<PQEvent> aggEventToDeleteList, ExploreAggregationConfiguration exploreAggregationConfiguration, IEnumerable<PQEvent> pqEventCollection)
		{
            List<AggregatedEventDetails> aggEventDetailsToMatchList = new List<AggregatedEventDetails>();
			List<AggregatedEventDetails> eventToDeleteList = new List<AggregatedEventDetails>();
			List<AggregatedEventDetails> incoherentAggEventList = new List<AggregatedEventDetails>();

			var pqEventList = pqEventCollection.OrderBy(ev => ev.StartTime).ToList();

			for (int curEventIndex = 0; curEventIndex < pqEventList.Count; curEventIndex++)
			{
				bool isEventAgg = false;
				bool isEventAggPartiallyExist = false;
				PQEvent curEv = pqEventList[curEventIndex];
				bool isCurEventSourceIsConf = false;
				bool isCurEventOriginConf = true;
				if (curEv.ConfigurationID != exploreAggregationConfiguration.ConfigurationID)
				{
					isCurEventOriginConf = AggregatedEventDetails.IsEventHaveMatchingIdentifier(curEv, exploreAggregationConfiguration, out isCurEventSourceIsConf);
				}
				if (isCurEventOriginConf)
				{
					#region combine with aggregated events already builded
					// Scanning stops once the current event ends at or before a record's start.
					// Records are appended in processing order, as events are visited in start
					// order.
					for (int aggEvIndex = 0; aggEvIndex < aggEventDetailsToMatchList.Count; aggEvIndex++)
					{
						AggregatedEventDetails aggEv = aggEventDetailsToMatchList[aggEvIndex];
						if (curEv.EndTime <= aggEv.AggEventStartTime)
							break;

						// When the event is already partly covered by an existing record, the
						// event counts as aggregated and the scan ends. A non-null result from
						// that combination is queued for deletion.
						var newAggEvent = AggregatedEventDetails.CombineEventsForAggregation(curEv, aggEv, exploreAggregationConfiguration, isCurEventOriginConf, isCurEventSourceIsConf, out isEventAggPartiallyExist);

						if (isEventAggPartiallyExist)
						{
							isEventAgg = true;
							if (newAggEvent != null)
							{
								eventToDeleteList.Add(newAggEvent);
								break;
							}
							else
								break;
						}
					}
					#endregion combine with aggregated events already builded

					if (!isEventAggPartiallyExist)
					{
						#region combine with  events for building
						// Runs only when no existing record covered the event. The first later
						// overlapping event that yields records ends the search.
						for (int nextEventIndex = curEventIndex + 1; nextEventIndex < pqEventList.Count; nextEventIndex++)
						{
							PQEvent nextEvent = pqEventList[nextEventIndex];
							if (curEv.EndTime <= nextEvent.StartTime)
								break;
							var newAggEventList = AggregatedEventDetails.CombineEventsForAggregation(curEv, nextEvent, generatedTypeString, exploreAggregationConfiguration, isCurEventOriginConf, isCurEventSourceIsConf);
							if (newAggEventList != null)
							{
								isEventAgg = true;
								// Moves the outer index to the partner event, so the loop's
								// increment resumes after it. Events lying between the two are
								// never visited as the current event.
								curEventIndex = nextEventIndex;
								foreach (var newAggEventDetail in newAggEventList)
								{
									switch (newAggEventDetail.EventAggStateType)
									{
										case EventAggStateEnum.EnoughAgg:
										case EventAggStateEnum.UpdateNeeded:
											aggEventDetailsToMatchList.Add(newAggEventDetail);
											break;
										case EventAggStateEnum.DeleteNeeded:
											eventToDeleteList.Add(newAggEventDetail);
											break;
										case EventAggStateEnum.Ignore:
											break;
									}
								}
								break;
							}
						}
						#endregion combine with events for building
					}
					// A foreign event that joined nothing is kept as an "incoherent" record. Its
					// system index is stored negated in the record's set.
					if (!isEventAgg && curEv.ConfigurationID != exploreAggregationConfiguration.ConfigurationID)
					{
						AggregatedEventDetails incoherentAggEvent = new AggregatedEventDetails(generatedTypeString);
						incoherentAggEvent.EventInAggregationList.Add(curEv);
						incoherentAggEvent.SystemIndexSet.Add(-curEv.SystemIndex);
						incoherentAggEvent.ConfigurationID = exploreAggregationConfiguration.ConfigurationID;
						incoherentAggEventList.Add(incoherentAggEvent);
					}
				}
			}
			foreach (var aggEvRecord in aggEventDetailsToMatchList)
			{
				switch (aggEvRecord.EventAggStateType)
				{
					case EventAggStateEnum.EnoughAgg:
						aggEvRecord.BuildAggEvent(exploreAggregationConfiguration);
						// EnoughAgg aggregates longer than MaxEventDuration are silently dropped:
						// they are neither inserted nor deleted.
						if (aggEvRecord.AggregationEvent.Duration <= exploreAggregationConfiguration.MaxEventDuration)
							aggEventToInsertList.Add(aggEvRecord.AggregationEvent);
						break;
					case EventAggStateEnum.UpdateNeeded:
						aggEvRecord.BuildAggEvent(exploreAggregationConfiguration);
						PQEvent updatedAggEvent = aggEvRecord.AggregationEvent;
						foreach (var item in generalEventToDeleteList)
							if (updatedAggEvent.SystemIndexSet.Contains(item.SystemIndex))
								updatedAggEvent.SystemIndexSet.Remove(item.SystemIndex);

						// Unlike the AND variant, an update survives if any index remains, or if
						// the record's own index set was empty to begin with. An update that now
						// exceeds MaxEventDuration is deleted instead.
						if (0 < updatedAggEvent.SystemIndexSet.Count || aggEvRecord.SystemIndexSet.Count == 0)
						{
							if (updatedAggEvent.Duration <= exploreAggregationConfiguration.MaxEventDuration)
								aggEventToUpdateList.Add(updatedAggEvent);
							else
								eventToDeleteList.Add(aggEvRecord);
						}
						else
						{
							eventToDeleteList.Add(aggEvRecord);
						}
						break;
				}
			}

			foreach (var item in eventToDeleteList)
			{
				eventToDeleteInCurrentLevelList.Add(item);
				item.BuildAggEvent(exploreAggregationConfiguration);
				aggEventToDeleteList.Add(item.AggregationEvent);
			}
			// Each incoherent record yields a new event that copies its single event's times,
			// phases, values and metadata. It takes the configuration's event type and ID in place
			// of the original's, the negated original system index as a string in the last
			// argument, and literal constructor values -1, Guid.Empty, 0 and true.
			foreach (var incoherentAggEv in incoherentAggEventList)
			{
				PQEvent originalEvent = incoherentAggEv.EventInAggregationList.First();
				PQEvent event2Insert = new PQEvent(-1, Guid.Empty, exploreAggregationConfiguration.EventType,
					originalEvent.StartTime, originalEvent.EndTime, originalEvent.Duration, (int)exploreAggregationConfiguration.ConfigurationID,
					originalEvent.VoltagePhases, originalEvent.Value, originalEvent.UserTag, originalEvent.Severity, originalEvent.Deviation,
					originalEvent.Channels, originalEvent.Networks, originalEvent.Feeders, originalEvent.AdditionalData, originalEvent.IsMask,
					0, originalEvent.GeneratedBy, originalEvent.Note, originalEvent.Attachments, originalEvent.Status,
					originalEvent.CurrentPhases, originalEvent.ActivateThreshold, true, (-originalEvent.SystemIndex).ToString()
					);
				aggEventToInsertList.Add(event2Insert);
			}
		}
		#endregion OR

		#region common methods for building events

		/// <summary>
		/// Overwrites EndTime on every given event in place as StartTime plus 40 seconds, e.g.
		/// 12:00:00 becomes 12:00:40. A start event has zero duration, so without this its EndTime
		/// would equal its StartTime and the overlap checks (EndTime &lt;= next StartTime) would
		/// never pair it with a later event.
		/// </summary>
		private void AddEndForStartEvents(IEnumerable<PQEvent> startEventCollection)
		{
			foreach (var startEv in startEventCollection)
			{
				PQZTimeSpan durationToSubtract = StartEventDurationForAggregation();
				startEv.EndTime = startEv.StartTime + durationToSubtract;
			}
		}

		/// <summary>
		/// True only for zero-duration events whose start time is not PQZDateTime.MaxValue, the
		/// value CanceledEventStartTime returns.
		/// </summary>
		internal bool IsStartAndNotCanceledEvent(PQEvent ev)
		{
			if (ev.Duration == StartEventDuration() && ev.StartTime != CanceledEventStartTime())
				return true;

			return false;
		}

		internal PQZTimeSpan StartEventDuration()
		{
			return PQZTimeSpan.Zero;
		}

		internal PQZDateTime CanceledEventStartTime()
		{
			return PQZDateTime.MaxValue;
		}

		internal PQZTimeSpan StartEventDurationForAggregation()
		{
			return PQZTimeSpan.FromSeconds(40);
		}
		#endregion common methods for building events

		#region event combination
		/// <summary>
		/// Aggregate events that their time overlap. If time of two events overlap, it combine this events by add time of starting and end to event, and if need to aggregate these two events
		/// </summary>
		private List<AggregatedEventDetails> CombineAggEvents(ExploreAggregationConfiguration exploreAggregationConfiguration, List<AggregatedEventDetails> aggEventsOfCurEventList, List<AggregatedEventDetails> aggEventsToDeleteList, ref bool isEventAgg)
		{
			// Makes repeated passes over all ordered pairs, at most 10, until a pass leaves every
			// pair's two states unchanged. Changes to times alone do not trigger another pass. The
			// same list object is returned.
			AggregatedEventDetails remAggEv;
			bool isSomeEventsChanged = true;
			int maxNumOfIteration = 10;
			for (int iterationIndex = 0; isSomeEventsChanged && iterationIndex < maxNumOfIteration; iterationIndex++)
			{
				isSomeEventsChanged = false;
				for (int outerAggEvIndex = 0; outerAggEvIndex < aggEventsOfCurEventList.Count; outerAggEvIndex++)
				{
					AggregatedEventDetails outerAggEv = aggEventsOfCurEventList[outerAggEvIndex];
					for (int innerAggEvIndex = outerAggEvIndex + 1; innerAggEvIndex < aggEventsOfCurEventList.Count; innerAggEvIndex++)
					{
						AggregatedEventDetails innerAggEv = aggEventsOfCurEventList[innerAggEvIndex];
						// Relies on start-time order: once an inner record starts at or after the
						// outer's end, no later record can overlap it.
						if (outerAggEv.AggEventEndTime <= innerAggEv.AggEventStartTime)
							break;
						EventAggStateEnum outerEventAggStateType = outerAggEv.EventAggStateType;
						EventAggStateEnum innerEventAggStateType = innerAggEv.EventAggStateType;
						// The out argument replaces the local outer record, so later comparisons
						// in this inner loop use the returned record while the list entry stays as
						// it was. isEventAgg is overwritten by each call, so the caller sees only
						// the last pair's value.
						AggregatedEventDetails.CombineEventsForAggregation( outerAggEv, innerAggEv, exploreAggregationConfiguration, out isEventAgg, out remAggEv, out outerAggEv );
						if (outerEventAggStateType != outerAggEv.EventAggStateType || innerEventAggStateType != innerAggEv.EventAggStateType)
							isSomeEventsChanged = true;
					}
				}
			}
			return aggEventsOfCurEventList;
		}



		/// <summary>
		/// Collects the configuration's own ID plus the ConfID of each non-null EventIdA through
		/// EventIdD. Repeated IDs collapse into one entry, so the set holds one to five entries.
		/// </summary>
		private HashSet<int> GetAggEventConfsID(ExploreAggregationConfiguration exploreAggregationConfiguration)
		{
			HashSet<int> confsIDList = new HashSet<int>();
			confsIDList.Add((int)exploreAggregationConfiguration.ConfigurationID);
			if (exploreAggregationConfiguration.EventIdA != null)
				confsIDList.Add((int)exploreAggregationConfiguration.EventIdA.ConfID);
			if (exploreAggregationConfiguration.EventIdB != null)
				confsIDList.Add((int)exploreAggregationConfiguration.EventIdB.ConfID);
			if (exploreAggregationConfiguration.EventIdC != null)
				confsIDList.Add((int)exploreAggregationConfiguration.EventIdC.ConfID);
			if (exploreAggregationConfiguration.EventIdD != null)
				confsIDList.Add((int)exploreAggregationConfiguration.EventIdD.ConfID);

			return confsIDList;
		}

		#endregion event combination

		/// <summary>
		/// Returns the IDs of aggregation configurations that depend, directly or through other
		/// aggregations, on the given IDs, and returns null for null input. Levels are walked in
		/// order and earlier results count as inputs, so given {5}, a level-0 configuration 20
		/// using ConfID 5 is added, and then a level-1 configuration 30 using 20 is added, giving
		/// {20,30}. The given IDs appear in the result only if they themselves depend on another
		/// given ID.
		/// </summary>
		internal List<uint> GetAggEventsThatDependsOnGivenEvents(List<uint> compConfigIDList)
		{
			if (compConfigIDList == null)
				return null;
			else
			{
				HashSet<uint> compConfigIDSet = new HashSet<uint>(compConfigIDList);
				HashSet<uint> resConfigIDSet = new HashSet<uint>();
				// Copies the outer level list only; the HashSets inside are the same instances.
				var aggEventConfigsHierarchy = new List<HashSet<uint>>(_eventAggregationConfLevels);
				var evAggConfList = _eventsAggregationConfigurations;

				for (int hierLevel = 0; hierLevel < aggEventConfigsHierarchy.Count; hierLevel++)
				{
					foreach (var evConfID in aggEventConfigsHierarchy[hierLevel])
					{
						ExploreAggregationConfiguration evConf;
						// Level entries with no configuration in _eventsAggregationConfigurations
						// are skipped.
						if (evAggConfList.TryGetValue(evConfID, out evConf))
						{
							if (evConf.EventIdA != null)
							{
								if (compConfigIDSet.Contains(evConf.EventIdA.ConfID) || resConfigIDSet.Contains(evConf.EventIdA.ConfID))
								{
									resConfigIDSet.Add(evConfID);
									// One matching input is enough to include the configuration,
									// so the remaining inputs are not checked.
									continue;
								}
							}
							if (evConf.EventIdB != null)
							{
								if (compConfigIDSet.Contains(evConf.EventIdB.ConfID) || resConfigIDSet.Contains(evConf.EventIdB.ConfID))
								{
									resConfigIDSet.Add(evConfID);
									continue;
								}
							}
							if (evConf.EventIdC != null)
							{
								if (compConfigIDSet.Contains(evConf.EventIdC.ConfID) || resConfigIDSet.Contains(evConf.EventIdC.ConfID))
								{
									resConfigIDSet.Add(evConfID);
									continue;
								}
							}
							if (evConf.EventIdD != null)
							{
								if (compConfigIDSet.Contains(evConf.EventIdD.ConfID) || resConfigIDSet.Contains(evConf.EventIdD.ConfID))
								{
									resConfigIDSet.Add(evConfID);
									continue;
								}
							}
						}
					}
				}
				return resConfigIDSet.ToList();
			}
		}

		/// <summary>
		/// True for PhaseA, PhaseB, PhaseC, Ground and Bus. False for phase combinations,
		/// NotInPhase and any other value.
		/// </summary>
		internal static bool IsSinglePhase(EventsPhasesEnum phase)
		{
			switch (phase)
			{
				case EventsPhasesEnum.PhaseA:
				case EventsPhasesEnum.PhaseB:
				case EventsPhasesEnum.PhaseC:
				case EventsPhasesEnum.Ground:
				case EventsPhasesEnum.Bus:
					return true;
				case EventsPhasesEnum.PhaseA_B:
				case EventsPhasesEnum.PhaseB_C:
				case EventsPhasesEnum.PhaseA_C:
				case EventsPhasesEnum.PhaseA_B_C:
				case EventsPhasesEnum.NotInPhase:
					return false;
			}
			return false;
		}
	}
}
