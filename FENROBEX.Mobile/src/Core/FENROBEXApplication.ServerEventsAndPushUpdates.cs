/*
 * Keeps the app's per-component caches of server PQ events and system events in step with what the
 * server sends, either as a full list per component or as events pushed one long-poll round at a
 * time. Each cache is a pair of maps keyed by component ID: one holds the event list, the other
 * the set of SystemIndex values in that list, and both are updated together so membership checks
 * don't scan the list. Every change is also logged in a to-add list and a to-remove set, which the
 * push rounds clear before applying each batch under a wait handle and a write lock. The push
 * operations send a request, read the returned status, close the push session when the server
 * reports no data, and post a notification when events arrive. Static helpers map product unit
 * types to names and list positions.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using System.Collections.Generic;
using Android.App;
using Firebase;
using Android.OS;
using Android.Content;
using Android.Util;

using Android.Gms.Maps;
using Android.Gms.Common;
using Android.Views;


using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Events;
using FENROBEX.Data.Component;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Common;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Core.Communication;
using System.Net.Http.Headers;
using FENROBEX.Mobile.Core.Enums;
using FENROBEX.Data;

namespace FENROBEX.Mobile.Core
{
	public partial class FENROBEXApplication
	{
		#region Server RD PQ Events Data

		/// <summary>
		/// Reconciles one component's cached PQ events with the full list in the server record.
		/// Cached events whose SystemIndex is missing from the record are dropped and put in
		/// ServerPQEventsToRemoveSet; events with new indexes are appended and put in
		/// ServerPQEventsToAddList. Example: cache holds indexes [1,2,3] and the record holds
		/// [2,3,4], so 1 is removed, 4 is appended and the cache becomes [2,3,4]. The returned list
		/// is the freshly built one, which is the cached list only when the component was not
		/// cached before.
		/// </summary>
		private Tuple<List<MobilePQEvent>, PQZStatus> UpdateServerPQEventCollection(HashSet<Guid> newCompIDSetForEvents, EventsRecord er)
		{
			Guid objID = Guid.Empty;
			MobilePQEvent tempMPQEvent = null;
			if (er.ObjectID.HasValue)
			{
				objID = er.ObjectID.Value;
			}
			else if (tempMPQEvent != null)
			{
				objID = tempMPQEvent.ObjectID;
			}
			else
			{
				// Without a component ID the events can't be filed under any key, so nothing is
				// changed and a null list with ProcessingError is returned.
				return new Tuple<List<MobilePQEvent>, PQZStatus>(null, PQZStatus.ProcessingError);
			}
			List<MobilePQEvent> mobilePQEventList = new List<MobilePQEvent>();
			HashSet<long> newSystemIndexSet = new HashSet<long>();
			List<MobilePQEvent> compEventsList = null;
			// The index set built here is the identity used to compare with the cache; two events
			// with the same SystemIndex both enter the list but count once in the set.
			foreach (EventBase e in er.GetEventsContainer())
			{
				tempMPQEvent = new MobilePQEvent(e as PQEvent);
				mobilePQEventList.Add(tempMPQEvent);
				newSystemIndexSet.Add(tempMPQEvent.SystemIndex);
			}
			// Added before the cache lookup, so the component is recorded as seen even when the
			// record holds no events.
			newCompIDSetForEvents.Add(objID);
			if (CompIDToMobilePQEventListMap.TryGetValue(objID, out compEventsList))
			{
				// The index set is read without a check because both maps are always written
				// together for a component.
				HashSet<long> currentSystemIndexSet = CompIDToMobilePQEventIDMap[objID];

				// Walks backwards so that RemoveAt doesn't shift elements that are still to be
				// visited.
				for (int i = compEventsList.Count - 1; 0 <= i; i--)
				{
					if (!newSystemIndexSet.Contains(compEventsList[i].SystemIndex))
					{
						currentSystemIndexSet.Remove(compEventsList[i].SystemIndex);
						ServerPQEventsToRemoveSet.Add(compEventsList[i]);
						compEventsList.RemoveAt(i);
					}
				}
				// After the removals every cached index is also in the new set, so equal counts
				// mean there is nothing to add and the scan is skipped.
				if (compEventsList.Count != newSystemIndexSet.Count)
				{
					for (int i = 0; i < mobilePQEventList.Count; i++)
					{

						// Tests the live index set, which is updated as it goes, so an index
						// repeated within the new list is appended only once.
						if (!currentSystemIndexSet.Contains(mobilePQEventList[i].SystemIndex))
						{
							currentSystemIndexSet.Add(mobilePQEventList[i].SystemIndex);
							compEventsList.Add(mobilePQEventList[i]);
							ServerPQEventsToAddList.Add(mobilePQEventList[i]);
						}
					}
				}

			}
			else
			{
				// First sighting of this component: every event counts as added, and the new list
				// and set become its cache entries.
				foreach (MobilePQEvent e in mobilePQEventList)
				{
					ServerPQEventsToAddList.Add(e);
				}
				CompIDToMobilePQEventListMap[objID] = mobilePQEventList;
				CompIDToMobilePQEventIDMap[objID] = newSystemIndexSet;
			}

			return new Tuple<List<MobilePQEvent>, PQZStatus>(mobilePQEventList, PQZStatus.OK);
		}

		/// <summary>
		/// Same reconciliation as the PQ version, but only SystemEvent entries of the record are
		/// taken, and the changes go to the system-event maps and to ServerSystemEventsToAddList
		/// and ServerSystemEventsToRemoveSet.
		/// </summary>
		private Tuple<List<MobileSystemEvent>, PQZStatus> UpdateServerSystemEventCollection(HashSet<Guid> newCompIDSetForEvents, EventsRecord er)
		{
			Guid objID = Guid.Empty;
			MobileSystemEvent tempSysEvent = null;
			if (er.ObjectID.HasValue)
			{
				objID = er.ObjectID.Value;
			}
			else if (tempSysEvent != null)
			{
				objID = tempSysEvent.ObjectID;
			}
			else
			{
				return new Tuple<List<MobileSystemEvent>, PQZStatus>(null, PQZStatus.ProcessingError);
			}
			List<MobileSystemEvent> mobileSysEventList = new List<MobileSystemEvent>();
			HashSet<long> newSystemIndexSet = new HashSet<long>();
			List<MobileSystemEvent> compEventsList = null;
			foreach (EventBase e in er.GetEventsContainer())
			{
				// Other event kinds are skipped, so they neither enter the cache nor count in
				// newSystemIndexSet.
				if (e is SystemEvent)
				{
					tempSysEvent = new MobileSystemEvent(e as SystemEvent);
					mobileSysEventList.Add(tempSysEvent);
					newSystemIndexSet.Add(tempSysEvent.SystemIndex);
				}
			}
			newCompIDSetForEvents.Add(objID);
			if (CompIDToSystemEventListMap.TryGetValue(objID, out compEventsList))
			{
				HashSet<long> currentSystemIndexSet = CompIDToMobileSystemEventIDMap[objID];
				for (int i = compEventsList.Count - 1; 0 <= i; i--)
				{
					if (!newSystemIndexSet.Contains(compEventsList[i].SystemIndex))
					{
						currentSystemIndexSet.Remove(compEventsList[i].SystemIndex);
						ServerSystemEventsToRemoveSet.Add(compEventsList[i]);
						compEventsList.RemoveAt(i);
					}
				}
				if (compEventsList.Count != newSystemIndexSet.Count)
				{
					for (int i = 0; i < mobileSysEventList.Count; i++)
					{

						if (!currentSystemIndexSet.Contains(mobileSysEventList[i].SystemIndex))
						{
							currentSystemIndexSet.Add(mobileSysEventList[i].SystemIndex);
							compEventsList.Add(mobileSysEventList[i]);
							ServerSystemEventsToAddList.Add(mobileSysEventList[i]);
						}
					}
				}

			}
			else
			{
				foreach (MobileSystemEvent e in mobileSysEventList)
				{
					ServerSystemEventsToAddList.Add(e);
				}
				CompIDToSystemEventListMap[objID] = mobileSysEventList;
				CompIDToMobileSystemEventIDMap[objID] = newSystemIndexSet;
			}

			return new Tuple<List<MobileSystemEvent>, PQZStatus>(mobileSysEventList, PQZStatus.OK);
		}

		#endregion Server RD PQ Events Data

		#region Static Utils

		/// <summary>
		/// Runs one push round for added or deleted components; when the server reports a change it
		/// reloads the component configuration and updates the component collection. Without a push
		/// session ID, or if anything throws, it returns ProcessingError; otherwise it returns the
		/// push or reload status.
		/// </summary>
		public async Task<PQZStatus> UpdatePushNewOrDeleteCompOperation()
		{
			if (PushDeleteOrNewCompsSessionID.HasValue)
			{
				try
				{
					uint addOrDeleteCompSesID = PushDeleteOrNewCompsSessionID.Value;

					FiltersGroupContainer AddOrDelCompFiltersContainer = GetDeleteOrNewFilterForPush();
					Guid serviceSessionID = Guid.Empty;
					// With no service session the request carries Guid.Empty.
					if (ServiceSessionID != null)
						serviceSessionID = (Guid)ServiceSessionID;
					FENROBEXRequest req = new FENROBEXRequest
					{
						SessionID = serviceSessionID
					};
					// Requests the last events with an XAmount limit of 1000, filtered for
					// add/delete pushes and tagged with this push session ID and the Start
					// command.
					GetPushEventsRecord gerAdd = new GetPushEventsRecord(null, 0, 0, EventRequestTypeEnum.LastEventsXAmount, 1000, LimitTypeEnum.XAmount, SegmentationTypeEnum.PQEvents, AddOrDelCompFiltersContainer,
						addOrDeleteCompSesID, PushEventCommand.Start);
					req.AddRecord(gerAdd);
					// SendPushEvents returns a plain tuple, so this call blocks the calling thread
					// until it returns, using the long push timeout and the shared cancellation
					// token.
					Tuple<PushEventsRecord, PQZStatus> responceRes = FENROBEXCommunicationUtils.SendPushEvents(ServiceURL, req, LONG_PUSH_TIMEOUT, TokenSource.Token);

					// SuccessWithDataID is handled like OK: in both cases the components are
					// reloaded from the server rather than changed from the pushed events.
					if (responceRes.Item2 == PQZStatus.OK || responceRes.Item2 == PQZStatus.SuccessWithDataID)
					{
						if (responceRes.Item2 == PQZStatus.OK)
						{
							EventsContainer er = responceRes.Item1.GetEventsContainer();
						}

						// loading the updated components

						FENROBEXRequest componentRequest = new FENROBEXRequest(Guid.NewGuid(), serviceSessionID);

						// Asks for the configuration parameters that Instance lists for a
						// component refresh, with no object filter.
						List<ConfigurationParameterBase> confsToGet = Instance.GetComponentRefreshConfigurations();

						ObjectsRequestRecord objRecComponents = new ObjectsRequestRecord(null, ObjectType.ConfigurationParameters, ObjectFilterType.NoFilter, null, confsToGet);
						componentRequest.AddRecord(objRecComponents);

						Tuple<FENROBEXResponse, PQZStatus> responce = await FENROBEXCommunicationUtils.SendResponseAsync(ServiceURL, componentRequest, REGULAR_REQUEST_TIMEOUT, true);

						try
						{
							if (responce.Item2 == PQZStatus.OK)
							{
								// Only the first record of the response is read; it must be an OK
								// ObjectsResponseRecord for the collection to change, yet the
								// method still returns OK when it isn't.
								FENROBEXRecordBase getAllCompObj = responce.Item1.GetRecord(0);
								if (getAllCompObj != null && getAllCompObj is ObjectsResponseRecord)
								{
									ObjectsResponseRecord getAllCompObjRec = getAllCompObj as ObjectsResponseRecord;
									if (getAllCompObjRec.Status == PQZStatus.OK)
									{
										UpdateComponentsCollection(getAllCompObjRec.ObjectsAndConfigurations);
									}
								}
							}
							else
							{
								// A failed reload returns the reload's own status, not the push
								// status.
								return responce.Item2;
							}
						}
						catch (Exception ex)
						{

						}
						return PQZStatus.OK;
					}
					else if (((int)responceRes.Item2) == (150))
					{
						return responceRes.Item2; // for some reason it`s doesn`t find the status 150: Request, number of type 1, exceed 10 limit per client
					}
					else if (responceRes.Item2 == PQZStatus.No_Data_Available)
					{
						// No_Data_Available ends the add/delete push session; the status is still
						// returned to the caller.
						await ClosePushSession(ServiceSessionID, PushSessionTypeEnum.AddOrDeleteCompPush);
					}
					return responceRes.Item2;
				}
				catch (System.Exception ex)
				{
					return PQZStatus.ProcessingError;
				}
			}
			else
			{
				return PQZStatus.ProcessingError;
			}
		}


		/// <summary>
		/// Runs one push round for PQ events: works out a per-component event cap, builds a filter,
		/// asks the server for new events and merges each one into the per-component caches and
		/// ServerMobilePQEventsToShow. Both ServiceSessionID and PushMobilePQEventsSessionID must
		/// be set, otherwise ProcessingError is returned.
		/// </summary>
		public async Task<PQZStatus> UpdatePushMobilePQEventsOperation()
		{
			if (ServiceSessionID != null && PushMobilePQEventsSessionID != null)
			{
				try
				{
					Dictionary<string, bool> filterMap;
					int maxEventsToLoadForEveryComp, totalComps, compsWithNoEvents;
					uint pushPQEventID = PushMobilePQEventsSessionID.Value;
					int maxEventsToLoad;
					// The total event budget is split by FindMaxNumberOfEventsForComp into a
					// per-component cap, which also fills filterMap; the same cap goes to the
					// server as XAmountPerComp and is used locally to trim each component's list.
					FindMaxMobilePQEventsToLoad(out maxEventsToLoad);
					maxEventsToLoadForEveryComp = FindMaxNumberOfEventsForComp(maxEventsToLoad, out filterMap, out totalComps, out compsWithNoEvents);
					uint loadedEvents = (uint)maxEventsToLoadForEveryComp;

					FiltersGroupContainer eventFiltersContainer = GetMobilePQEventFilterForPush(filterMap);

					// A null filter means no request is sent and ProcessingError is returned.
					if (eventFiltersContainer != null)
					{
						FENROBEXRequest req = new FENROBEXRequest();
						req.SessionID = ServiceSessionID.Value;
						GetPushEventsRecord ger = new GetPushEventsRecord(null, 0, 0, EventRequestTypeEnum.LastEventsXAmount,
							loadedEvents, LimitTypeEnum.XAmountPerComp,
							SegmentationTypeEnum.PQEvents, eventFiltersContainer,
							PushMobilePQEventsSessionID.Value, PushEventCommand.Start);
						req.AddRecord(ger);
						Tuple<PushEventsRecord, PQZStatus> responceRes = FENROBEXCommunicationUtils.SendPushEvents(ServiceURL, req, LONG_PUSH_TIMEOUT, TokenSource.Token);

						if (responceRes.Item2 == PQZStatus.OK)
						{
							EventsContainer er = responceRes.Item1.GetEventsContainer();

							// An OK response with no events returns before any lock is taken,
							// leaving the caches and the add/remove records as they were.
							if (er.Count == 0)
							{
								return PQZStatus.OK; // there is no event to push;
							}

							// Waits on the update handle, then takes the write lock for the whole
							// merge; the branch for other statuses below uses the same order.
							UpdateServerPQEventWaitHandle.WaitOne();
							ServerPQEventRWLock.EnterWriteLock();

							try
							{
								// The add and remove records describe only this batch, so they are
								// emptied before merging.
								ServerPQEventsToRemoveSet.Clear();
								ServerPQEventsToAddList.Clear();

								Dictionary<Guid, List<MobilePQEvent>> compIDToEventsMap = new Dictionary<Guid, List<MobilePQEvent>>();
								List<MobilePQEvent> compEventsList;
								// Gathers the cached lists of components present in this batch so
								// each list is sorted once, not once per event.
								foreach (EventBase e in er)
								{
									if (CompIDToMobilePQEventListMap.TryGetValue(e.ObjectID, out compEventsList))
									{
										compIDToEventsMap[e.ObjectID] = compEventsList;
									}
								}
								foreach (var compIDToEventPair in compIDToEventsMap)
								{
									// Sorted with CompareEventsByTime before merging, because the
									// merge inserts at index 0 and evicts from the end, so this
									// order decides which event is dropped.
									compIDToEventPair.Value.Sort(CompareEventsByTime);
								}
								// Events are merged in the order the server sent them; each goes
								// to the front, so the last event of the batch ends up first.
								foreach (EventBase e in er)
								{
									MobilePQEvent newMobilePQEvent = new MobilePQEvent(e as PQEvent);
									UpdatePQEventCollectionForPush(maxEventsToLoadForEveryComp, ServerMobilePQEventsToShow, newMobilePQEvent);
								}

							}
							finally
							{
								// Releasing the lock and raising the arrival event in finally
								// means listeners are notified even when the merge throws; the
								// exception then reaches the outer catch and becomes
								// ProcessingError.
								ServerPQEventRWLock.ExitWriteLock();
								RaiseArrivedServerMobilePQEvent();
							}
							if (0 < er.Count)
							{
								// Posts or updates a notification with the fixed arguments 1000
								// and 2.
								AddOrUpdateEventPushNotification(1000, 2, "New PQ Events!");
							}
							return PQZStatus.OK;
						}
						else if (((int)responceRes.Item2) == (150))
						{
							return responceRes.Item2; // for some reason it`s doesn`t find the status 150: Request, number of type 1, exceed 10 limit per client
						}
						else
						{
							// For any other status, add records left over from an earlier round
							// are cleared under the same handle and lock, and the handle is Set
							// again once done.
							if (0 < ServerPQEventsToAddList.Count)
							{
								UpdateServerPQEventWaitHandle.WaitOne();
								ServerPQEventRWLock.EnterWriteLock();
								try
								{
									ServerPQEventsToRemoveSet.Clear();
									ServerPQEventsToAddList.Clear();
								}
								finally
								{
									ServerPQEventRWLock.ExitWriteLock();
									UpdateServerPQEventWaitHandle.Set();
								}
							}
							if (responceRes.Item2 == PQZStatus.No_Data_Available)
							{
								// No_Data_Available also closes the PQ event push session before
								// the status is returned.
								await ClosePushSession(ServiceSessionID, PushSessionTypeEnum.PQEventPush);
							}
							return responceRes.Item2;
						}
					}
					else return PQZStatus.ProcessingError;
				}
				catch (System.Exception ex)
				{
					return PQZStatus.ProcessingError;
				}
			}
			else
			{
				return PQZStatus.ProcessingError;
			}
		}


		/// <summary>
		/// Same round as the PQ version for system events: its own push session ID, a budget from
		/// FindMaxSystemEventsToLoad, filters from GetSystemEventFilterForPush, results merged into
		/// ServerSystemEvents, and notification arguments 1001 and 3.
		/// </summary>
		public async Task<PQZStatus> UpdatePushSystemEventsOperation()
		{
			if (ServiceSessionID != null && PushSystemEventsSessionID != null)
			{
				try
				{
					Dictionary<string, bool> filterMap;
					int maxEventsToLoadForEveryComp, totalComps, compsWithNoEvents;
					uint pushSystemEventID = PushSystemEventsSessionID.Value;
					int maxEventsToLoad;
					FindMaxSystemEventsToLoad(out maxEventsToLoad);
					maxEventsToLoadForEveryComp = FindMaxNumberOfEventsForComp(maxEventsToLoad, out filterMap, out totalComps, out compsWithNoEvents);
					uint loadedEvents = (uint)maxEventsToLoadForEveryComp;

					FiltersGroupContainer eventFiltersContainer = GetSystemEventFilterForPush(filterMap);

					if (eventFiltersContainer != null)
					{
						FENROBEXRequest req = new FENROBEXRequest();
						req.SessionID = ServiceSessionID.Value;
						GetPushEventsRecord ger = new GetPushEventsRecord(null, 0, 0, EventRequestTypeEnum.LastEventsXAmount, loadedEvents, LimitTypeEnum.XAmountPerComp,
							SegmentationTypeEnum.PQEvents, eventFiltersContainer,
							PushSystemEventsSessionID.Value, PushEventCommand.Start);
						req.AddRecord(ger);

						Tuple<PushEventsRecord, PQZStatus> responceRes = FENROBEXCommunicationUtils.SendPushEvents(ServiceURL, req, LONG_PUSH_TIMEOUT, TokenSource.Token);

						if (responceRes.Item2 == PQZStatus.OK)
						{
							EventsContainer er = responceRes.Item1.GetEventsContainer();

							if (er.Count == 0)
							{
								return PQZStatus.OK; // there is no event to push;
							}

							Dictionary<Guid, List<MobileSystemEvent>> compIDToEventsMap = new Dictionary<Guid, List<MobileSystemEvent>>();

							// Same handle-then-lock order as the PQ round, on the system-event
							// handle and lock.
							UpdateSerevrSystemEventWaitHandle.WaitOne();
							ServerSystemEventRWLock.EnterWriteLock();

							try
							{
								ServerSystemEventsToRemoveSet.Clear();
								ServerSystemEventsToAddList.Clear();
								List<MobileSystemEvent> compEventsList;
								foreach (EventBase e in er)
								{
									if (CompIDToSystemEventListMap.TryGetValue(e.ObjectID, out compEventsList))
									{
										compIDToEventsMap[e.ObjectID] = compEventsList;
									}
								}
								foreach (var compIDToEventPair in compIDToEventsMap)
								{
									compIDToEventPair.Value.Sort(CompareEventsByTime);
								}
								foreach (EventBase e in er)
								{
									// Each pushed event is cast to SystemEvent before being
									// wrapped and merged.
									MobileSystemEvent newMobilePQEvent = new MobileSystemEvent(e as SystemEvent);
									UpdateSystemEventColletionForPush(maxEventsToLoadForEveryComp, ServerSystemEvents, newMobilePQEvent);
								}

							}
							finally
							{
								ServerSystemEventRWLock.ExitWriteLock();
								RaiseArrivedServerSystemEvent();
							}
							if (0 < er.Count)
							{
								AddOrUpdateEventPushNotification(1001, 3, "New System Events!");
							}
							return PQZStatus.OK;
						}
						else if (((int)responceRes.Item2) == (150))
						{
							return responceRes.Item2; // for some reason it`s doesn`t find the status 150: Request, number of type 1, exceed 10 limit per client
						}
						else
						{
							// Clears leftover system-event records under the same handle and lock,
							// then Sets the handle.
							if (0 < ServerSystemEventsToAddList.Count)
							{
								UpdateSerevrSystemEventWaitHandle.WaitOne();
								ServerSystemEventRWLock.EnterWriteLock();
								try
								{
									ServerSystemEventsToRemoveSet.Clear();
									ServerSystemEventsToAddList.Clear();
								}
								finally
								{
									ServerSystemEventRWLock.ExitWriteLock();
									UpdateSerevrSystemEventWaitHandle.Set();
								}
							}
							if (responceRes.Item2 == PQZStatus.No_Data_Available)
							{
								await ClosePushSession(ServiceSessionID, PushSessionTypeEnum.SystemEventPush);
							}
							return responceRes.Item2;
						}
					}
					else return PQZStatus.ProcessingError;
				}
				catch (System.Exception ex)
				{
					return PQZStatus.ProcessingError;
				}
			}
			else
			{
				return PQZStatus.ProcessingError;
			}
		}

		/// <summary>
		/// Merges one pushed PQ event into the caches. For a known component with a new
		/// SystemIndex, the event goes to the front of the component list and the total list, and
		/// its index into the set; when the list already holds the cap or more, the last element is
		/// evicted from all three and put in ServerPQEventsToRemoveSet. Example: cap 3, list
		/// [C,B,A], new D gives [D,C,B] and A is removed. An index already cached is ignored.
		/// </summary>
		private void UpdatePQEventCollectionForPush(int maxEventsToLoadForEveryComp, List<MobilePQEvent> mobilePQEventListTotal, MobilePQEvent newMobilePQEvent)
		{
			List<MobilePQEvent> srcEventsListPerComp;
			if (CompIDToMobilePQEventListMap.TryGetValue(newMobilePQEvent.ObjectID, out srcEventsListPerComp))
			{
				HashSet<long> src_SysIndexSetPerComp;
				// The index set is assumed present whenever the component's list is.
				CompIDToMobilePQEventIDMap.TryGetValue(newMobilePQEvent.ObjectID, out src_SysIndexSetPerComp);
				if (!src_SysIndexSetPerComp.Contains(newMobilePQEvent.SystemIndex))
				{
					ServerPQEventsToAddList.Insert(0, newMobilePQEvent);
					if (maxEventsToLoadForEveryComp <= srcEventsListPerComp.Count)
					{
						// Inserting before reading the last element keeps the list length
						// unchanged and evicts the oldest entry by the sort order.
						srcEventsListPerComp.Insert(0, newMobilePQEvent);
						MobilePQEvent lastExEvent = srcEventsListPerComp[srcEventsListPerComp.Count - 1];
						srcEventsListPerComp.RemoveAt(srcEventsListPerComp.Count - 1);
						src_SysIndexSetPerComp.Add(newMobilePQEvent.SystemIndex);
						src_SysIndexSetPerComp.Remove(lastExEvent.SystemIndex);
						ServerPQEventsToRemoveSet.Add(lastExEvent);
						mobilePQEventListTotal.Insert(0, newMobilePQEvent);
						// Remove on the total list drops the first element equal to the evicted
						// event, wherever it sits.
						mobilePQEventListTotal.Remove(lastExEvent);
					}
					else
					{
						src_SysIndexSetPerComp.Add(newMobilePQEvent.SystemIndex);
						srcEventsListPerComp.Insert(0, newMobilePQEvent);
						mobilePQEventListTotal.Insert(0, newMobilePQEvent);
					}
				}
			}
			else //new comp, with new event.
			{
				// A component not yet cached gets a one-event list and index set, with no cap
				// check.
				ServerPQEventsToAddList.Insert(0, newMobilePQEvent);
				HashSet<long> newSysIndexSet = new HashSet<long>();
				newSysIndexSet.Add(newMobilePQEvent.SystemIndex);

				mobilePQEventListTotal.Insert(0, newMobilePQEvent);
				CompIDToMobilePQEventListMap.Add(newMobilePQEvent.ObjectID, new List<MobilePQEvent> { newMobilePQEvent });
				CompIDToMobilePQEventIDMap.Add(newMobilePQEvent.ObjectID, newSysIndexSet);
			}
		}
		/// <summary>
		/// Same merge as the PQ version, applied to the system-event maps,
		/// ServerSystemEventsToAddList and ServerSystemEventsToRemoveSet.
		/// </summary>
		private void UpdateSystemEventColletionForPush(int maxEventsToLoadForEveryComp, List<MobileSystemEvent> mobileSystemEventListTotal, MobileSystemEvent newMobileSystemEvent)
		{
			List<MobileSystemEvent> srcEventsListPerComp;
			if (CompIDToSystemEventListMap.TryGetValue(newMobileSystemEvent.ObjectID, out srcEventsListPerComp))
			{
				HashSet<long> src_SysIndexSetPerComp;
				CompIDToMobileSystemEventIDMap.TryGetValue(newMobileSystemEvent.ObjectID, out src_SysIndexSetPerComp);
				if (!src_SysIndexSetPerComp.Contains(newMobileSystemEvent.SystemIndex))
				{
					ServerSystemEventsToAddList.Insert(0, newMobileSystemEvent);
					if (maxEventsToLoadForEveryComp <= srcEventsListPerComp.Count)
					{
						srcEventsListPerComp.Insert(0, newMobileSystemEvent);
						MobileSystemEvent lastExEvent = srcEventsListPerComp[srcEventsListPerComp.Count - 1];
						srcEventsListPerComp.RemoveAt(srcEventsListPerComp.Count - 1);
						src_SysIndexSetPerComp.Add(newMobileSystemEvent.SystemIndex);
						src_SysIndexSetPerComp.Remove(lastExEvent.SystemIndex);
						ServerSystemEventsToRemoveSet.Add(lastExEvent);
						mobileSystemEventListTotal.Insert(0, newMobileSystemEvent);
						mobileSystemEventListTotal.Remove(lastExEvent);
					}
					else
					{
						src_SysIndexSetPerComp.Add(newMobileSystemEvent.SystemIndex);
						srcEventsListPerComp.Insert(0, newMobileSystemEvent);
						mobileSystemEventListTotal.Insert(0, newMobileSystemEvent);
					}
				}
			}
			else //new comp, with new event.
			{
				ServerSystemEventsToAddList.Insert(0, newMobileSystemEvent);

				mobileSystemEventListTotal.Insert(0, newMobileSystemEvent);
				CompIDToSystemEventListMap.Add(newMobileSystemEvent.ObjectID, new List<MobileSystemEvent> { newMobileSystemEvent });
				CompIDToMobileSystemEventIDMap.Add(newMobileSystemEvent.ObjectID, new HashSet<long> { newMobileSystemEvent.SystemIndex });
			}
		}

		/// <summary>
		/// Maps a unit type to its product name; both G6_Single kinds share "G6_Single", and any
		/// other value falls back to "G4500".
		/// </summary>
		public static string GetProductType(ComponentUnitTypeEnum productType)
		{
			switch (productType)
			{
				case ComponentUnitTypeEnum.G4420: return "G4420";
				case ComponentUnitTypeEnum.G4500: return "G4500";
				case ComponentUnitTypeEnum.G5: return "G5";
				case ComponentUnitTypeEnum.G6_Poly: return "G6_Poly";
				case ComponentUnitTypeEnum.G6_Single:
				case ComponentUnitTypeEnum.G6_Single_Portable: return "G6_Single";
				default: return "G4500";
			}
		}
		/// <summary>
		/// Gives the list position of a unit type, matching the int overload of GetProductType:
		/// positions 1 to 5 map back to the same names, and unknown types give 0, which that
		/// overload turns into an empty string.
		/// </summary>
		public static int GetProductTypePosition(ComponentUnitTypeEnum productType)
		{
			switch (productType)
			{
				case ComponentUnitTypeEnum.G4420: return 1;
				case ComponentUnitTypeEnum.G4500: return 2;
				case ComponentUnitTypeEnum.G5: return 3;
				case ComponentUnitTypeEnum.G6_Poly: return 4;
				case ComponentUnitTypeEnum.G6_Single:
				case ComponentUnitTypeEnum.G6_Single_Portable: return 5;
				default: return 0;
			}
		}
		/// <summary>
		/// Reverse of GetProductTypePosition: 0 gives an empty string and 1 to 5 the product names,
		/// so G6_Single_Portable goes to 5 and back to "G6_Single"; any other position falls back
		/// to "G4500".
		/// </summary>
		public static string GetProductType(int selectedItemPosition)
		{
			switch (selectedItemPosition)
			{
				case 0: return "";
				case 1: return "G4420";
				case 2: return "G4500";
				case 3: return "G5";
				case 4: return "G6_Poly";
				case 5: return "G6_Single";
				default: return "G4500";
			}
		}
		#endregion Static Utils

	}
}
