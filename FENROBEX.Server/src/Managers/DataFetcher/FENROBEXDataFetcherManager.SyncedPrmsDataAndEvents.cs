/*
 * Turns measurement records returned for a physical component into summary records, and runs a
 * chained, request-by-request fetch of that component's events. Both measurement overloads group
 * good samples by timestamp into regular and energy sets. They feed each set oldest first into the
 * two builders of the tuple they are given, and append whatever the builders emit as new records
 * to the caller's container. For events, a periodic pass starts a task for each started component
 * that needs fetching; the task computes a time window, registers the request in _sentRequests
 * under its lock and sends it. On success, FinishHandleEvents saves progress in
 * LastResponseTimeOfFetchEvents, which seeds the next round's window, and either sends the stored
 * follow-up request or clears the component's fetching flag.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using MathNet.Numerics.Statistics;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Common.Scheduler;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Data;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Service;
using TelroLor;

namespace FENROBEX.Server.Managers.DataFetcher
{
    public partial class FENROBEXDataFetcherManager : FENROBEXService
    {
        #region Methods
        /// <summary>
        /// Handles a single instant reading. Because all its samples pass through the shared
        /// builders in the tuple, what is emitted depends on the samples fed in by earlier calls,
        /// not only on this record. New records are appended to containerRes; nothing is returned.
        /// </summary>
        private void GetResponseOfSyncedPrmsData(FENROBEXPhysicalComponent comp, InstantDataRecord dataRecord, Tuple<InstantDataSummaryBuilder, CalcEnergyHistoricalData> instantReportDataSummaryBuilder, ref FENROBEXRecordsContainer containerRes)
        {
            // One "now" is taken for the whole call, so every stale or unstamped parameter below
            // lands in the same timestamp bucket.
            long nowTimeStamp = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
            Dictionary<long, Dictionary<MeasurementParameterBase, float>> timeToPrms = new Dictionary<long, Dictionary<MeasurementParameterBase, float>>();
            Dictionary<long, Dictionary<MeasurementParameterBase, float>> timeToEnergyPrms = new Dictionary<long, Dictionary<MeasurementParameterBase, float>>();

            // The parameters are converted by the component before any timestamp handling, so the
            // checks below see the converted list, not the raw record.
            List<MeasurementParameterAndValue> paramsGotten = dataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues().ToList();
            paramsGotten = comp.BuildOrignialPrmsFromReturnedGatewayMsrPrms(paramsGotten);

            long _hourTicks = PQZTimeSpan.FromHours(1).TicksTelroLor;

            // This pass must finish before the grouping loop, because that loop casts TimeStamp to
            // long and would fail on a null stamp.
            foreach (MeasurementParameterAndValue paramInfoPair in paramsGotten)
            {
                // A stamp more than one hour older than now is replaced by now. With now = T, a
                // stamp of T minus 2 hours becomes T, while T minus 30 minutes is kept. Stamps in
                // the future are not changed.
                if (paramInfoPair.MeasurementParameter.TimeStamp == null || nowTimeStamp - paramInfoPair.MeasurementParameter.TimeStamp > _hourTicks)
                {
                    paramInfoPair.MeasurementParameter.TimeStamp = nowTimeStamp;
                }
            }

            foreach (var prmData in paramsGotten)
            {

                // Only OK samples are grouped; any other status is dropped here and never reaches
                // either builder.
                if (prmData.Status == PQZStatus.OK)
                {
                    // The value must be a FENROBEXValue<float>; any other value type makes this
                    // cast throw.
                    float paramValue = ((FENROBEXValue<float>)prmData.MeasurementValue).Value;
                    // Energy parameters go to the second builder and all others to the first,
                    // keyed by their (now non-null) timestamp.
                    if (IsGroupTypeUtil.IsEnergyParameter(prmData.MeasurementParameter))
                    {
                        Dictionary<MeasurementParameterBase, float> timeDict;
                        if (!timeToEnergyPrms.TryGetValue((long)prmData.MeasurementParameter.TimeStamp, out timeDict))
                        {
                            timeDict = new Dictionary<MeasurementParameterBase, float>();
                            timeToEnergyPrms[(long)prmData.MeasurementParameter.TimeStamp] = timeDict;
                        }
                        // A clone is stored so that setting SyncInterval to Diff does not change
                        // the parameter held by the returned list.
                        MeasurementParameterBase paramCopy = (MeasurementParameterBase)prmData.MeasurementParameter.Clone();
                        paramCopy.SyncInterval = new SyncInterval(IntervalSynchronized.Diff);
                        // Dictionary.Add throws on a duplicate key, so no two equal parameters may
                        // share one timestamp within a reading.
                        timeDict.Add(paramCopy, paramValue);
                        continue;
                    }
                    else
                    {
                        Dictionary<MeasurementParameterBase, float> timeDict;
                        if (!timeToPrms.TryGetValue((long)prmData.MeasurementParameter.TimeStamp, out timeDict))
                        {
                            timeDict = new Dictionary<MeasurementParameterBase, float>();
                            timeToPrms.Add((long)prmData.MeasurementParameter.TimeStamp, timeDict);
                        }
                        MeasurementParameterBase paramCopy = (MeasurementParameterBase)prmData.MeasurementParameter.Clone();
                        paramCopy.SyncInterval = new SyncInterval(IntervalSynchronized.Diff);
                        timeDict.Add(paramCopy, paramValue);
                    }
                }

            }
            // Regular samples are replayed in ascending time order, because Dictionary key order
            // is not sorted and the builder receives them one timestamp at a time.
            if (timeToPrms.Count > 0)
            {
                List<long> orderedTimes = timeToPrms.Keys.OrderBy(t => t).ToList();

                for (int i = 0; i < orderedTimes.Count; ++i)
                {
                    long timeKey = orderedTimes[i];
                    // Every regular timestamp is also recorded in times, even if the builder emits
                    // nothing for it.
                    times.Add(timeKey);
                    Dictionary<MeasurementParameterBase, float> vals = timeToPrms[timeKey];
                    List<Dictionary<MeasurementParameterBase, BaseValue>> rltRecords = null;
                    List<Tuple<long, long>> rltTimes = null;
                    // AddSample may complete zero or more summary intervals. Each entry in
                    // rltRecords is matched by index with a start and end tick pair in rltTimes.
                    instantReportDataSummaryBuilder.Item1.AddSample(vals, timeKey, out rltRecords, out rltTimes);
                    // A null list means this sample closed no interval, so nothing is appended for
                    // it.
                    if (rltRecords != null)
                    {
                        for (int j = 0; j < rltRecords.Count; ++j)
                        {
                            Tuple<long, long> rltTimesTuple = rltTimes[j];
                            long rltKeyStart = rltTimesTuple.Item1;
                            long rltKeyEnd = rltTimesTuple.Item2;
                            PQZDateTime startTime = new PQZDateTime(rltKeyStart);
                            PQZDateTime endTime = new PQZDateTime(rltKeyEnd);
                            Dictionary<MeasurementParameterBase, BaseValue> rltVals = rltRecords[j];
                            MeasurementParameterAndValuesContainer guaranteedPrmsMap = new MeasurementParameterAndValuesContainer();
                            // Only values that are present, not marked Missing and not NaN are
                            // copied into the output. Each becomes a one-element value list with
                            // OK status.
                            foreach (KeyValuePair<MeasurementParameterBase, BaseValue> pair in rltVals)
                            {
                                MeasurementParameterBase prm = pair.Key;
                                BaseValue valueG = pair.Value;
                                if (valueG != null)
                                {
                                    BaseDataValue<float> value = valueG as BaseDataValue<float>;
                                    // The status and NaN test reads the value through a
                                    // BaseDataValue<float> view of it.
                                    if (value.Status != DataValueStatus.Missing &&
                                        !float.IsNaN(value.Value))
                                    {
                                        var list = new List<BaseValue>() { valueG };
                                        guaranteedPrmsMap.Add(prm, list, PQZStatus.OK);
                                    }
                                }
                            }
                            // An interval whose values were all filtered out produces no record at
                            // all rather than an empty one.
                            if (guaranteedPrmsMap.Count > 0)
                            {
                                // The record is stamped with the builder's interval start and end.
                                // Its single data timestamp is the interval start, and both
                                // database times are left at MinValue.
                                BaseDataRecord additionalParams = new BaseDataRecord(objectID: null, status: PQZStatus.OK,
                                                          startTime: startTime,
                                                          endTime: endTime,
                                                          dbStartTime: PQZDateTime.MinValue,
                                                          dBEndTime: PQZDateTime.MinValue,
                                                          dataTimeStamps: new List<PQZDateTime>() { startTime },
                                                          measurementContainer: guaranteedPrmsMap);
                                containerRes.AddRecord(additionalParams);
                            }

                        }
                    }

                }
            }

            // Energy samples are fed to the second builder in the same ascending order, one
            // timestamp at a time.
            if (timeToEnergyPrms.Count > 0)
            {
                List<long> orderedTimes = timeToEnergyPrms.Keys.OrderBy(t => t).ToList();
                for (int i = 0; i < orderedTimes.Count; ++i)
                {
                    long timeKey = orderedTimes[i];
                    Dictionary<MeasurementParameterBase, float> vals = timeToEnergyPrms[timeKey];
                    Dictionary<MeasurementParameterBase, float> rltVals;
                    long startTime, endTime;
                    // UpdateSampleValue returns the values to publish, with their start and end
                    // ticks. An empty result means nothing is appended for this timestamp.
                    instantReportDataSummaryBuilder.Item2.UpdateSampleValue(vals, timeKey, out rltVals, out startTime, out endTime);
                    if (rltVals.Count > 0)
                    {
                        MeasurementParameterAndValuesContainer listMap = new MeasurementParameterAndValuesContainer();
                        foreach (KeyValuePair<MeasurementParameterBase, float> pair in rltVals)
                        {
                            // Each output parameter is cloned before its Quantity is overwritten,
                            // so the builder's keys stay unchanged.
                            MeasurementParameterBase prm = (MeasurementParameterBase)pair.Key.Clone();
                            float prmValue = pair.Value;
                            var list = new List<BaseValue>() { new BaseDataValue<float>(prmValue, FENROBEXType.REAL4) };
                            // Every published energy value is relabelled as NetActive15MinDemand,
                            // whatever its incoming quantity, and wrapped as a REAL4 float.
                            prm.Quantity = QuantityEnum.NetActive15MinDemand;
                            listMap.Add(prm, list, PQZStatus.OK);
                        }
                        if (listMap.Count > 0)
                        {
                            PQZDateTime pqzStartTime = new PQZDateTime(startTime);
                            PQZDateTime pqzEndTime = new PQZDateTime(endTime);
                            BaseDataRecord additionalParams = new BaseDataRecord(objectID: null, status: PQZStatus.OK,
                                                          startTime: pqzStartTime,
                                                          endTime: pqzEndTime,
                                                          dbStartTime: PQZDateTime.MinValue,
                                                          dBEndTime: PQZDateTime.MinValue,
                                                          dataTimeStamps: new List<PQZDateTime>() { pqzStartTime },
                                                          measurementContainer: listMap);

                            containerRes.AddRecord(additionalParams);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Handles a record holding many samples. Each parameter's MeasurementValues list is read
        /// by the same index as DataTimeStamps. Unlike the instant overload, timestamps are used as
        /// given, with no stale check, and they are not added to times.
        /// </summary>
        private void GetResponseOfSyncedPrmsData(FENROBEXPhysicalComponent comp, BaseDataRecord dataRecord, Tuple<InstantDataSummaryBuilder, CalcEnergyHistoricalData> baseDataSummaryBuilder, ref FENROBEXRecordsContainer containerRes)
        {
            Dictionary<long, Dictionary<MeasurementParameterBase, float>> timeToPrms = new Dictionary<long, Dictionary<MeasurementParameterBase, float>>();
            Dictionary<long, Dictionary<MeasurementParameterBase, float>> timeToEnergyPrms = new Dictionary<long, Dictionary<MeasurementParameterBase, float>>();
            // The component converts the raw parameters, and its result is flattened again into a
            // list of parameters with their value series.
            List<MeasurementParameterAndValues> paramsGotten = dataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues().ToList();
            List<MeasurementParameterAndValues> paramsGottenNormal = comp.BuildOrignialPrmsFromReturnedGatewayMsrPrms(paramsGotten).GetAllMeasurementsParameterAndValues().ToList();
            // Samples are regrouped column by column: one dictionary of regular values and one of
            // energy values per data timestamp.
            for (int i = 0; i < dataRecord.DataTimeStamps.Count; i++)
            {
                long timeStamp = dataRecord.DataTimeStamps[i].TicksTelroLor;
                Dictionary<MeasurementParameterBase, float> prms = new Dictionary<MeasurementParameterBase, float>();
                Dictionary<MeasurementParameterBase, float> prmsE = new Dictionary<MeasurementParameterBase, float>();

                foreach (var prmData in paramsGottenNormal)
                {

                    // Each parameter must hold at least as many values as there are
                    // DataTimeStamps, or this index goes out of range.
                    BaseValue val = prmData.MeasurementValues[i];
                    if (val != null)
                    {

                        BaseDataValue<float> value = val as BaseDataValue<float>;
                        // Null, Missing and NaN values are skipped, so such a parameter simply
                        // does not appear at that timestamp.
                        if (value.Status != DataValueStatus.Missing &&
                            !float.IsNaN(value.Value))
                        {
                            float floatValue = value.Value;
                            // Work is done on a clone, so the relabelling below does not touch the
                            // parameters in paramsGottenNormal.
                            MeasurementParameterBase prmG = (MeasurementParameterBase)prmData.MeasurementParameter.Clone();
                            // This check must read the original SyncInterval before it is
                            // overwritten with Diff two lines below. For a G5 unit, a
                            // CalculatedDemand parameter becomes a 15-minute NetActive15MinDemand.
                            if (comp.UnitType == G5_UNIT_TYPE && prmG.SyncInterval.SyncIntervalEnum == IntervalSynchronized.CalculatedDemand)
                            {
                                prmG.Quantity = QuantityEnum.NetActive15MinDemand;
                                prmG.CalcultionBase = CalculationBase.Fifteen_Minutes;
                            }

                            prmG.SyncInterval = new SyncInterval(IntervalSynchronized.Diff);
                            // The energy test runs after the G5 relabelling, so it classifies the
                            // parameter by its adjusted quantity.
                            if (IsGroupTypeUtil.IsEnergyParameter(prmG))
                            {
                                // For G5 units, energy values are sent to the builder as
                                // EnergyActiveConsume on a Third_Second base. The published output
                                // is relabelled to NetActive15MinDemand below.
                                if (comp.UnitType == G5_UNIT_TYPE)
                                {
                                    prmG.Quantity = QuantityEnum.EnergyActiveConsume;
                                    prmG.CalcultionBase = CalculationBase.Third_Second;
                                }
                                // Indexer assignment means a later equal parameter at the same
                                // timestamp overwrites the earlier value instead of throwing.
                                prmsE[prmG] = floatValue;
                            }
                            else
                            {
                                prms[prmG] = floatValue;
                            }

                        }
                    }
                }
                // A timestamp is kept only if at least one valid value survived. Two equal ticks
                // in DataTimeStamps that both keep values would make Add throw.
                if (0 < prms.Count)
                {
                    timeToPrms.Add(timeStamp, prms);
                }
                if (0 < prmsE.Count)
                {
                    timeToEnergyPrms.Add(timeStamp, prmsE);
                }
            }

            if (timeToPrms.Count > 0)
            {
                // From here on, the flow matches the instant overload: samples are fed to the
                // first builder in ascending time order.
                List<long> orderedTimes = timeToPrms.Keys.OrderBy(t => t).ToList();
                for (int i = 0; i < orderedTimes.Count; ++i)
                {
                    long timeKey = orderedTimes[i];
                    Dictionary<MeasurementParameterBase, float> vals = timeToPrms[timeKey];
                    List<Dictionary<MeasurementParameterBase, BaseValue>> rltRecords = null;
                    List<Tuple<long, long>> rltTimes = null;
                    // The builder may emit several finished intervals at once. rltTimes[j] gives
                    // the start and end ticks for rltRecords[j].
                    baseDataSummaryBuilder.Item1.AddSample(vals, timeKey, out rltRecords, out rltTimes);

                    if (rltRecords != null)
                    {
                        for (int j = 0; j < rltRecords.Count; ++j)
                        {                            
                            Tuple<long, long> rltTimesTuple = rltTimes[j];
                            long rltKeyStart = rltTimesTuple.Item1;
                            long rltKeyEnd = rltTimesTuple.Item2;
                            PQZDateTime startTime = new PQZDateTime(rltKeyStart);
                            PQZDateTime endTime = new PQZDateTime(rltKeyEnd);
                            Dictionary<MeasurementParameterBase, BaseValue> rltVals = rltRecords[j];


                            MeasurementParameterAndValuesContainer guaranteedPrmsMap = new MeasurementParameterAndValuesContainer();

                            foreach (KeyValuePair<MeasurementParameterBase, BaseValue> pair in rltVals)
                            {
                                MeasurementParameterBase prm = pair.Key;
                                BaseValue valueG = pair.Value;
                                if (valueG != null)
                                {
                                    BaseDataValue<float> value = valueG as BaseDataValue<float>;
                                    if (value.Status != DataValueStatus.Missing &&
                                        !float.IsNaN(value.Value))
                                    {
                                        List<BaseValue> list = new List<BaseValue>() { valueG };
                                        guaranteedPrmsMap.Add(prm, list, PQZStatus.OK);
                                    }
                                }
                            }
                            // As in the instant path, an interval whose values are all null,
                            // Missing or NaN adds no record.
                            if (guaranteedPrmsMap.Count > 0)
                            {
                                BaseDataRecord additionalParams = new BaseDataRecord(objectID: null, status: PQZStatus.OK,
                                                          startTime: startTime,
                                                          endTime: endTime,
                                                          dbStartTime: PQZDateTime.MinValue,
                                                          dBEndTime: PQZDateTime.MinValue,
                                                          dataTimeStamps: new List<PQZDateTime>() { startTime },
                                                          measurementContainer: guaranteedPrmsMap);

                                containerRes.AddRecord(additionalParams);
                            }

                        }
                    }
                }
            }

            // Energy timestamps go to the second builder oldest first. Each non-empty result
            // becomes one record spanning the returned start and end ticks.
            if (timeToEnergyPrms.Count > 0)
            {
                List<long> orderedTimes = timeToEnergyPrms.Keys.OrderBy(t => t).ToList();
                for (int i = 0; i < orderedTimes.Count; ++i)
                {
                    long timeKey = orderedTimes[i];
                    Dictionary<MeasurementParameterBase, float> vals = timeToEnergyPrms[timeKey];
                    Dictionary<MeasurementParameterBase, float> rltVals;
                    long startTime, endTime;
                    baseDataSummaryBuilder.Item2.UpdateSampleValue(vals, timeKey, out rltVals, out startTime, out endTime);
                    if (rltVals.Count > 0)
                    {
                        MeasurementParameterAndValuesContainer listMap = new MeasurementParameterAndValuesContainer();
                        foreach (KeyValuePair<MeasurementParameterBase, float> pair in rltVals)
                        {
                            MeasurementParameterBase prm = (MeasurementParameterBase)pair.Key.Clone();
                            float prmValue = pair.Value;
                            List<BaseValue> list = new List<BaseValue>() { new BaseDataValue<float>(prmValue, FENROBEXType.REAL4) };
                            // The output quantity is forced to NetActive15MinDemand on a clone,
                            // whatever label the builder held.
                            prm.Quantity = QuantityEnum.NetActive15MinDemand;
                            listMap.Add(prm, list, PQZStatus.OK);
                        }
                        if (listMap.Count > 0)
                        {
                            PQZDateTime pqzStartTime = new PQZDateTime(startTime);
                            PQZDateTime pqzEndTime = new PQZDateTime(endTime);
                            BaseDataRecord additionalParams = new BaseDataRecord(objectID: null, status: PQZStatus.OK,
                                                          startTime: pqzStartTime,
                                                          endTime: pqzEndTime,
                                                          dbStartTime: PQZDateTime.MinValue,
                                                          dBEndTime: PQZDateTime.MinValue,
                                                          dataTimeStamps: new List<PQZDateTime>() { pqzStartTime },
                                                          measurementContainer: listMap);

                            containerRes.AddRecord(additionalParams);
                        }
                    }
                }
            }

        }

        private void FinishHandleReportData(Guid compGuid, Guid requestID, FENROBEXDataManager.DataManagerHandleStatus status)
        {
        }

        /// <summary>
        /// Runs one pass over all physical components and hands each one that needs events to a
        /// background task. _currentlyFetchingEvents makes a call that arrives while a pass is
        /// running return at once, and the finally block clears it even if enumeration throws.
        /// </summary>
        private void FetchEventsDataOpp()
        {
            if (_currentlyFetchingEvents == false)
            {
                _currentlyFetchingEvents = true;

                try
                {
                    foreach (FENROBEXPhysicalComponent comp in SolsaVelsManager.Instance.GetPhysicalComponents())
                    {
                        // Only components in Started status are considered; all others are passed
                        // over silently.
                        if (comp.CompStatus == ComponentStatus.Started)
                        {
                            try
                            {
                                // A component that does not need fetching is skipped before the
                                // service status is checked, so the break below only happens when
                                // a fetch would otherwise start.
                                bool needToFetchEvents = IsComponentNeedToFetchEvents(comp);
                                if (needToFetchEvents == false)
                                {
                                    continue;
                                }
                                // Once the service is not Active, the whole pass stops, and
                                // components later in the list wait for the next pass.
                                if (_serviceStatus != FENROBEXServiceStatusEnum.Active)
                                {
                                    break;
                                }
                                // This only queues a task, so errors inside the task do not reach
                                // the per-component catch here. That catch only isolates failures
                                // from the need check and the queuing.
                                FetchEventData(comp);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    _currentlyFetchingEvents = false;
                }
            }
        }
        /// <summary>
        /// Fire-and-forget: the task runs on the EventFetch scheduler, and the caller does not wait
        /// for it or observe its outcome.
        /// </summary>
        private void FetchEventData(FENROBEXPhysicalComponent comp)
        {
            var taskFactory = new TaskFactory(PQTaskScheduler.EventFetch);
            taskFactory.StartNew(() => FetchEventTask(comp));
        }

        /// <summary>
        /// Starts the first request of an event-fetch chain for one component. Later requests in
        /// the chain are sent from FinishHandleEvents. Every path that ends the chain here stamps
        /// LastTimeFetchingEvents and clears IsComponentFetchingEvents.
        /// </summary>
        private void FetchEventTask(FENROBEXPhysicalComponent localComp)
        {
            // A false result means the clamped window is empty (end before start), so the
            // component is marked idle without sending anything.
            if (BuildFirstEventStartAndEndTimeRequest(localComp, out long requestStartTime, out long requestEndTime))
            {
                Guid requestID = Guid.NewGuid();
                FENROBEXRequest request = BuildEventRequest(reqID: requestID,
                                                       reqStartTime: requestStartTime,
                                                       reqEndTime: requestEndTime);
                SentRequestItem sentReq = new SentRequestItem(request);
                // The request is registered in _sentRequests, under the write lock, before the
                // send begins, so the entry already exists while the send is in progress.
                _sentRequestsLock.EnterWriteLock();
                try
                {
                    _sentRequests.Add(requestID, sentReq);
                }
                finally
                {
                    _sentRequestsLock.ExitWriteLock();
                }
                try
                {
                    // If the component has no stored value for this setting, remote event
                    // receiving is treated as unavailable.
                    if (!localComp.TryGetLastConfiguration(StandardConfigurationEnum.IsRemoteEventReceivingAvailable, out bool isRemoteAvailable))
                    {
                        isRemoteAvailable = false;
                    }
                    SendRequestAsync(localComp, request, -1, isRemoteAvailable);
                }
                catch (Exception ex)
                {
                    // A failed send raises and stores a system event that carries the exception
                    // message, then releases the component so a later pass can retry.
                    SystemEvent se = new SystemEvent(componentID: localComp.CompGuid,
                                            eventCode: EventClass.GeneralErrorSexennium,
                                            startTime: PQZDateTime.UtcNowTelroLor,
                                            messageParameters: new List<string>() { ex.Message },
                                            severity: 120,
                                            message: string.Empty,
                                            generatedBy: string.Empty,
                                            note: string.Empty,
                                            attachments: string.Empty,
                                            status: EventStatusEnum.Active);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(se);
                    localComp.LastTimeFetchingEvents = PQZDateTime.UtcNowTelroLor;
                    localComp.IsComponentFetchingEvents = false;
                }
            }
            else
            {
                localComp.LastTimeFetchingEvents = PQZDateTime.UtcNowTelroLor;
                localComp.IsComponentFetchingEvents = false;
            }
        }

        /// <summary>
        /// Completion callback for an event request. It only acts on Succeeded; any other status
        /// leaves both the pending-request entry and the component's fetching flag as they were.
        /// </summary>
        private void FinishHandleEvents(Guid compGuid, Guid requestID, FENROBEXDataManager.DataManagerHandleStatus status)
        {
            if (status == FENROBEXDataManager.DataManagerHandleStatus.Succeeded)
            {
                // The stored follow-up and its end tick are read and removed under one write lock,
                // so each request ID is consumed at most once. A missing ID makes the indexer
                // throw.
                _eventDataRequestLock.EnterWriteLock();
                GetEventsRecord nextRequest;
                long lastRequestEnd;
                try
                {
                    nextRequest = _requestIDToEventDataRequest[requestID].RequestRecord;
                    lastRequestEnd = _requestIDToEventDataRequest[requestID].LastRequestEnd;
                    _requestIDToEventDataRequest.Remove(requestID);
                }
                finally
                {
                    _eventDataRequestLock.ExitWriteLock();
                }
                FENROBEXPhysicalComponent comp = SolsaVelsManager.Instance.GetPhysicalComponent(compGuid);
                // A nonzero end tick is saved as progress. BuildFirstEventStartAndEndTimeRequest
                // prefers LastResponseTimeOfFetchEvents over stored history, so the next round
                // resumes from here.
                if (lastRequestEnd != 0)
                {
                    comp.InsertHistoricalDataLastTimeInInterval(0, lastRequestEnd, FetchTypeEnum.Events);
                    comp.LastResponseTimeOfFetchEvents = new PQZDateTime(lastRequestEnd);
                }
                // The chain continues only while there is a follow-up, the service is not
                // NotActive and the data manager will accept a task. This is looser than the
                // Active-only check in the periodic pass.
                if (nextRequest != null && _serviceStatus != FENROBEXServiceStatusEnum.NotActive &&
                    FENROBEXDataManager.Instance.IsComponentCanInsertTask(compGuid))
                {
                    // Each follow-up gets a fresh ID, and the stored GetEventsRecord is reused as
                    // its only record.
                    FENROBEXRequest request = new FENROBEXRequest(id: Guid.NewGuid(),
                                            sessionID: Guid.Empty);
                    request.AddRecord(nextRequest);
                    SentRequestItem sentReq = new SentRequestItem(request);


                    // Registered before sending, as with the first request of the chain.
                    _sentRequestsLock.EnterWriteLock();
                    try
                    {
                        _sentRequests.Add(request.ID, sentReq);
                    }
                    finally
                    {
                        _sentRequestsLock.ExitWriteLock();
                    }
                    // When the send starts without error, IsComponentFetchingEvents stays set,
                    // because the chain is still running and this handler will run again.
                    if (comp != null)
                    {
                        try
                        {
                            SendRequestAsync(comp, request);
                        }
                        catch (Exception ex)
                        {
                            SystemEvent se = new SystemEvent(componentID: comp.CompGuid,
                                                    eventCode: EventClass.GeneralErrorSexennium,
                                                    startTime: PQZDateTime.UtcNowTelroLor,
                                                    messageParameters: new List<string>() { ex.Message },
                                                    severity: 120,
                                                    message: string.Empty,
                                                    generatedBy: string.Empty,
                                                    note: string.Empty,
                                                    attachments: string.Empty,
                                                    status: EventStatusEnum.Active);
                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(se);
                            comp.LastTimeFetchingEvents = PQZDateTime.UtcNowTelroLor;
                            comp.IsComponentFetchingEvents = false;
                        }
                    }
                }
                else
                {
                    // With no follow-up, or when the chain may not continue, the component is
                    // released for the next periodic pass.
                    comp.IsComponentFetchingEvents = false;
                }
            }
        }

        /// <summary>
        /// Works out the first window of a fetch round. The start comes from the last saved
        /// response, then from stored history, then 0; the end is now. Both are then clamped to the
        /// component's limitation. Example: with a saved start of 1000 ticks, limits 1500 to 5000
        /// and now 9000, the window is 1500 to 5000 and the result is true. With a limit end of
        /// 1200 instead, the end 1200 falls before the start 1500 and the result is false.
        /// </summary>
        private bool BuildFirstEventStartAndEndTimeRequest(FENROBEXPhysicalComponent comp, out long reqStartTime, out long reqEndTime)
        {
            reqStartTime = 0;
            reqEndTime = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
            // MinValue means no response has been saved yet, so the stored history time for
            // interval 0 of the Events fetch type is used instead.
            if (comp.LastResponseTimeOfFetchEvents.Equals(PQZDateTime.MinValue))
            {
                long lastFetched = comp.GetHistoricalDataLastTimeInInterval(0, FetchTypeEnum.Events).TicksTelroLor;
                // A stored value of MaxValue means there is no history, so the request starts from
                // tick 0 and only the lower limit bounds it.
                if (lastFetched == PQZDateTime.MaxValue.TicksTelroLor)
                {
                    reqStartTime = 0;
                }
                else
                {
                    reqStartTime = lastFetched;
                }
            }
            else
            {
                reqStartTime = comp.LastResponseTimeOfFetchEvents.TicksTelroLor;

            }
            GetComponentTimeLimitation(comp, out long limitationStart, out long limitationEnd);
            reqStartTime = (reqStartTime < limitationStart) ? limitationStart : reqStartTime;
            reqEndTime = (reqEndTime > limitationEnd) ? limitationEnd : reqEndTime;
            // An equal start and end still counts as a valid window; only an end strictly before
            // the start is rejected.
            if (reqEndTime < reqStartTime)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Works out the window that continues a fetch after a reply. It throws on a non-OK status,
        /// and returns false when the count of entire events equals the number of events received.
        /// </summary>
        private bool BuildNextEventStartAndEndTimeRequest(PQZStatus status, uint numberOfEntireEvents, EventsContainer events, long limitStartTime, long limitEndTime, out long nextRequestStartTime, out long nextRequestEndTime)
        {
            if (status != PQZStatus.OK)
            {
                throw (new Exception());
            }
            nextRequestStartTime = long.MinValue;
            nextRequestEndTime = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
            // Returning false ends the chain, and the out values set just above are left unused by
            // this method.
            if (numberOfEntireEvents == events.Count)
            {
                return false;
            }
            // The next start is taken from the latest event start in the reply. Example: events
            // starting at 100, 250 and 180 with a limit start of 200 give max 250, then 251 after
            // the step below.
            foreach (EventBase e in events)
            {
                if (nextRequestStartTime < e.StartTime.TicksTelroLor)
                {
                    nextRequestStartTime = e.StartTime.TicksTelroLor;
                }
            }
            // Clamping to the limit comes before the increment, so with no events the start
            // becomes limitStartTime plus 1 rather than long.MinValue plus 1.
            nextRequestStartTime = (nextRequestStartTime < limitStartTime) ? limitStartTime : nextRequestStartTime;
            // Moving one tick past the latest start means the next window begins after that
            // event's start time.
            nextRequestStartTime = nextRequestStartTime + 1;
            // The end is the current time, capped at limitEndTime; it is not checked against the
            // new start here.
            nextRequestEndTime = (nextRequestEndTime > limitEndTime) ? limitEndTime : nextRequestEndTime;
            return true;
        }

        /// <summary>
        /// Builds the first request of a chain: one GetEventsRecord asking for entire events
        /// between the given ticks, with the session ID left as Guid.Empty.
        /// </summary>
        private FENROBEXRequest BuildEventRequest(Guid reqID, long reqStartTime, long reqEndTime)
        {
            // maxAllowedEvents is fixed at 2000, with an upper limit type and no segmentation.
            // Replies are continued through BuildNextEventStartAndEndTimeRequest, which compares
            // the reply's event count with its count of entire events.
            GetEventsRecord startRecord = new GetEventsRecord(null,
                                            startTime: reqStartTime,
                                            endTime: reqEndTime,
                                            eventRequestType: EventRequestTypeEnum.EntireEvents,
                                            maxAllowedEvents: 2000,
                                            limitType: FENROBEX.Data.Events.Enums.LimitTypeEnum.UpperLimit,
                                            separationType: FENROBEX.Data.Events.Enums.SegmentationTypeEnum.None);


            FENROBEXRequest request = new FENROBEXRequest(id: reqID,
                                                       sessionID: Guid.Empty);
            request.AddRecord(startRecord);
            return request;
        }
        #endregion
    }
}
