using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.EventsDetection;
using FENROBEX.Server.Managers.TimeBasedDataSync;
using FENROBEX.Server.MathProcessor;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Server.Managers.DataComposer
{
    /// <summary>
    /// Data Composer Manager class
    /// </summary>
    public partial class DataComposerManager : FENROBEXService
    {
        /// <summary>
        /// Chooses the cheapest query for the filter. With no filter, more than one filter, or an
        /// unhandled filter type, it falls back to all configured event classes.
        /// </summary>
        private EventsContainer GetEvents(long startTime, long endTime, FENROBEXLocalComponent comp, 
            FiltersGroup filter = null)
        {
            EventsContainer foundedEvents = new EventsContainer();
            ///Because geting all events is DB is heavy, create somme optimization:
            ///* First, look if there is a class filter:
            ///  If there is just one class => add query to get just from that class events from db.
            ///  If there more then one class => add query to get just this classe events from db.
            if (null == filter || 0 == filter.FiltersCount)
            {
                foundedEvents = GetFilteredByClassEvents(startTime, endTime, comp, _eventClasses);
                return foundedEvents;
            }
            else if (1 == filter.FiltersCount)
            {
                FilterBase foundedFilter = filter.GetAllFilters().First();
                switch (foundedFilter.FilterType)
                {
                    case FilterTypeEnum.CONFIG_ID:
                        var filters = new FiltersGroupContainer();
                        // This mapping lists configuration IDs whose events are taken by ID
                        // instead of by class.
                        var config = comp.GetLastConfiguration(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.TRAND_TO_EVENT_CLASS_MAPPING);
                        HashSet<EventClass> classesToGet = new HashSet<EventClass>();
                        HashSet<uint> mappedConfIDs = new HashSet<uint>();
                        HashSet<uint> manualConfIDs = new HashSet<uint>();
                        HashSet<uint> classConfIDs = new HashSet<uint>();
                        if (null != config && null != config.ConfigurationValue
                            && config.ConfigurationValue is FENROBEXValue<ListValuesContainer<uint>> mappingValue)
                        {
                            mappedConfIDs = new HashSet<uint>(mappingValue.Value);
                        }
                        var configFilter = foundedFilter as ConfigIDFilter;
                        var eventGeneratedBy = FENROBEXEventDetectionManager.Instance.GetEventsClassMappingByConfID(configFilter
                            .ValueList.Select(e => ((uint)e)));
                        foreach (var item in eventGeneratedBy)
                        {
                            FiltersGroup filterGroup = new FiltersGroup();
                            // A mapped ID adds an empty filter group twice, which puts no class
                            // restriction on the query; the events are narrowed afterwards by
                            // configuration ID.
                            if (mappedConfIDs.Contains(item.Key))
                            {
                                manualConfIDs.Add(item.Key);
                                filters.AddFilterGroup(filterGroup);
                                filters.AddFilterGroup(filterGroup);
                            }
                            else
                            {
                                classesToGet.Add(item.Value);
                                classConfIDs.Add(item.Key);
                                ClassFilter classFilter = new ClassFilter();
                                classFilter.AddSingleValue(item.Value);
                                filterGroup.AddFilter(classFilter);
                                filters.AddFilterGroup(filterGroup);
                            }
                        }
                        uint count = 0;
                        // Only Visual events are requested, capped at 10000 by MaximalCount.
                        foreach (var evt in comp.GetEvents(startTime, endTime, EventRequestTypeEnum.Visual,
                            filters, 10000, LimitTypeEnum.MaximalCount, SegmentationTypeEnum.StillAtRange, true,
                            out count))
                        {
                            if (evt is PQEvent pqEvent)
                            {
                                if (manualConfIDs.Contains((uint)pqEvent.ConfigurationID))
                                {
                                    foundedEvents.AddEvent(pqEvent);
                                }
                                else if (classesToGet.Contains(pqEvent.Class)
                                    && !classConfIDs.Contains((uint)pqEvent.ConfigurationID))
                                {
                                    foundedEvents.AddEvent(pqEvent);
                                }
                            }
                        }
                        return foundedEvents;
                    case FilterTypeEnum.CLASS:
                        var neededEventClassList = (foundedFilter as ClassFilter).GetAllEventClassed().ToList();
                        foundedEvents = GetFilteredByClassEvents(startTime, endTime, comp, neededEventClassList);
                        return foundedEvents;
                    default:
                        foundedEvents = GetFilteredByClassEvents(startTime, endTime, comp, _eventClasses);
                        return foundedEvents;
                }
            }
            else
            {
                foundedEvents = GetFilteredByClassEvents(startTime, endTime, comp, _eventClasses);
                return foundedEvents;
            }
        }

        private EventsContainer GetFilteredByClassEvents(long startTime, long endTime, FENROBEXLocalComponent comp, 
            List<EventClass> neededEventClassList)
        {
            EventsContainer foundedEvents = new EventsContainer();

            var filters = new FiltersGroupContainer();
            var eventClassesMap = comp.GetLastConfiguration(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.TRAND_TO_EVENT_CLASS_MAPPING);

            ///* than look if there is the sub class in the relvant class, and make query for each class 
            ///  requested, with the relevant class filter.
            var eventGeneratedByMode = FENROBEXEventDetectionManager.Instance.GetComplianceEventGeneratedBy(
                comp, neededEventClassList, out bool isCheckParameterInfo, out Dictionary<EventClass, List<uint>> wantedConfIDsDictionary);
            List<EventClass> classNeededToGetByID = new List<EventClass>();
            foreach (var eventGenMode in eventGeneratedByMode)
            {
                FiltersGroup filterGroup = new FiltersGroup();
                ClassFilter clsFilter = new ClassFilter();
                clsFilter.AddSingleValue(eventGenMode.Key);

                GeneratedByFilter genFilter = new GeneratedByFilter();
                genFilter.AddSingleValue(eventGenMode.Value.ToString());

                filterGroup.AddFilter(clsFilter);
                // Only manual classes add a generated-by filter. Automatic classes are queried by
                // class alone, and manual events are removed later.
                if (eventGenMode.Value == GeneratedByEnum.Manual)
                {
                    /// In manual mode need subclasses.
                    filterGroup.AddFilter(genFilter);
                }
                else
                {
                    /// In automatic mode there is no need to filter just in higher class and limit result in the end.
                    classNeededToGetByID.Add(eventGenMode.Key);
                }
                filters.AddFilterGroup(filterGroup);
            }
            uint count = 1;
            foreach (var evt in comp.GetEvents(startTime, endTime, EventRequestTypeEnum.Visual, 
                filters, 10000, LimitTypeEnum.MaximalCount, SegmentationTypeEnum.StillAtRange, true, 
                out count).ToList())
            {
                // Limit-exceeding events and non-PQ events bypass the generated-by rules and are
                // always kept.
                if (evt is PQEvent pq && pq.Class != EventClass.MeasurementsLimitsExceeding)
                {
                    // Indexing both dictionaries assumes the returned class is one that was
                    // requested; any other class throws KeyNotFoundException.
                    if (eventGeneratedByMode[pq.Class] == GeneratedByEnum.Manual)
                    {
                        uint key = (uint)pq.ConfigurationID;
                        bool isWantedEvent = wantedConfIDsDictionary[pq.Class].Contains(key);
                        if (!isWantedEvent)
                        {
                            continue;
                        }
                        else
                        {
                            foundedEvents.AddEvent(evt);
                        }
                    }
                    else
                    {
                        // For an automatic class, manual events that match the class filter are
                        // dropped.
                        if (!pq.GeneratedBy.ToString().Equals(GeneratedByEnum.Manual.ToString()))
                        {
                            foundedEvents.AddEvent(evt);
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    foundedEvents.AddEvent(evt);
                }
            }
            return foundedEvents;
        }

        private List<Tuple<PQZDateTime, PQZDateTime>> GetEventsTimes(long startTime, long endTime, 
            FENROBEXPhysicalComponent copm, ClassFilter filter = null)
        {
            List<Tuple<PQZDateTime, PQZDateTime>> eventsTimeList = new List<Tuple<PQZDateTime, PQZDateTime>>();
            foreach (var item in GetEvents(startTime, endTime, (FENROBEXLocalComponent)copm, filter))
            {
                eventsTimeList.Add(new Tuple<PQZDateTime, PQZDateTime>(item.StartTime, item.EndTime));
            }
            return eventsTimeList;
        }

        /// <summary>
        /// Resets every sync slot that overlaps a valid source cycle, scanning both lists forward
        /// once. Both lists must be sorted by time, because counter never moves back.
        /// </summary>
        private void ZeroSyncDataList(List<long> startTime, List<long> endTime, List<float> data, 
            List<long> syncStartTime, List<long> syncEndTime, ref List<SyncValue> syncDataList)
        {
            int counter = 0;

            for (int i = 0; i < startTime.Count; i++)
            {
                long cycleDuration = (long)(endTime[i] - startTime[i]);
                long cycleDurationBefore = 0;
                if (i > 0)
                {
                    cycleDurationBefore = (long)(endTime[i - 1] - startTime[i - 1]);
                }

                // To handle gap effect.
                if (float.IsNaN(data[i])
                    || (cycleDurationBefore != 0 && cycleDurationBefore * 2 < cycleDuration))
                {
                    if (float.IsNaN(data[i]))
                    {
                        continue;
                    }

                    endTime[i] = startTime[i] + cycleDurationBefore;
                }

                bool found = false;
                while (!found && counter < syncStartTime.Count)
                {
                    /// Either as start inside the range or end inside the range
                    /// or the range start and end are inside the compared range.
                    if ((startTime[i] < syncEndTime[counter]) && (endTime[i] > syncStartTime[counter]))
                    {
                        for (; counter < syncStartTime.Count; counter++)
                        {
                            if ((startTime[i] >= syncEndTime[counter]) || (endTime[i] <= syncStartTime[counter]))
                            {
                                break;
                            }

                            ///* setting the result to NaN indecate
                            ///  that the data point is not valid.
                            syncDataList[counter].Reset();
                            // A cycle that ends inside this slot cannot reach the next slot, so
                            // the inner scan stops there and the next cycle starts from the same
                            // slot.
                            if (endTime[i] < syncEndTime[counter])
                                break;
                        }
                        found = true;
                    }
                    else
                    {
                        counter++;
                    }
                }
            }
        }

        private async Task<ResponseToSpecialParameter> CreateDataForPFParametersAVG(
            GetBaseDataRecord requestRecord, Dictionary<MeasurementParameterBase, PowerFactorParameters> powerFactorParameters,
            Dictionary<MeasurementParameterBase, HashSet<int>> parametersAllHarmonicsToHarmonicsList, 
            FENROBEXLocalComponent localComp, long startTimeOriginal, long endTimeOriginal, long startTimeFromDB, 
            long endTimeFromDB, TimeZoneInfo timeZoneInfo, bool isTimeShiftRelevant, long timeShift, 
            bool isNeededSyncOfCycleType, List<long> finalEndTimeList, PQZTimeSpan syncDuration, bool noSyncNeeded, 
            bool doUseHistoricalScheduler, MeasurementParameterAndValuesContainer parmatersContainer, 
            List<MeasurementParameterBase> wantedParameters, List<long> finalStartTimeList, long lastEndTime,
            Dictionary<CalculationBase, List<Tuple<DataValueStatus, double>>> dataStatusArray, 
            Dictionary<MeasurementParameterBase, bool> isDataExistsInSomeHarmonic)
        {
            List<MeasurementParameterBase> stdParams = GetParamByType.Instance.GetAllStandardParamteres(powerFactorParameters.Keys);
            List<MeasurementParameterBase> trendParams = new List<MeasurementParameterBase>();
            if (isNeededSyncOfCycleType)
            {
                foreach (MeasurementParameterBase mParam in wantedParameters)
                {
                    if (mParam is StandardMeasurementParameter stdParam && stdParam.IsLocal)
                    {
                        // The trend group name built by the parameter must parse as a Group
                        // member, otherwise Enum.Parse throws.
                        Group trendParam = (Group)Enum.Parse(typeof(Group), stdParam.BuildTrendParamGroup());
                        var currentTrind = localComp.GetData(startTimeOriginal, endTimeOriginal,
                            trendParam, DataRequestTypeEnum.Trending);
                        if (null != currentTrind)
                        {
                            MeasurementParameterBase nkfParam = new MeasurementParameterBase(trendParam,
                                mParam.Phase, mParam.Assurement, CalculationBase.Default);

                            if (currentTrind.Parameters.Contains(nkfParam)
                                && currentTrind.DataLongValuesContainer.Keys.Contains(nkfParam))
                            {
                                List<long> longValue = currentTrind.DataLongValuesContainer[nkfParam];
                                // The clone is emptied and reduced to the single trend parameter,
                                // and its values are stored under the requested parameter. The
                                // clone is not returned, so only trendParams carries the result to
                                // the sync call.
                                GetBaseDataRecord trendRecord = (GetBaseDataRecord)currentTrind.Clone();
                                trendRecord.DataLongValuesContainer.Clear();

                                foreach (MeasurementParameterBase parm in currentTrind.Parameters.ToList())
                                {
                                    if (!(parm.Equals(nkfParam)))
                                    {
                                        trendRecord.RemoveParameter(parm);
                                    }
                                    else
                                    {
                                        trendRecord.SetDataLong(mParam, longValue);
                                    }
                                }
                                trendParams.Add(nkfParam);
                            }
                        }
                    }
                }
            }
            var sync = await TimeBasedDataSyncManager.Instance.GetGroupedSyncTask(requestRecord, startTimeFromDB, 
                endTimeFromDB, timeZoneInfo, isTimeShiftRelevant, timeShift, null, stdParams, trendParams, null, 
                isNeededSyncOfCycleType, finalEndTimeList, syncDuration, noSyncNeeded, doUseHistoricalScheduler);

            // With no synced data at all, every wanted parameter is marked both problematic and
            // not done, and its internal inputs are pruned before the empty response is returned.
            if (!sync.ResponseDataDictionary.Any())
            {
                ResponseToSpecialParameter emptyResult = new ResponseToSpecialParameter();
                foreach (MeasurementParameterBase parameterToCheck in wantedParameters.ToList())
                {
                    emptyResult.requestedParametersProblematicCalcs.Add(parameterToCheck);
                    emptyResult.requestedParametersCalcsNotDoneDueToStatus.Add(parameterToCheck);
                    RemoveInternalCalculationParameters(requestRecord, parmatersContainer, wantedParameters, parameterToCheck);
                }
                return emptyResult;
            }
            // Only the first grouped response is read; any further groups from the sync are
            // ignored.
            Dictionary<MeasurementParameterBase, List<SyncValue>> syncDataList = sync.ResponseDataDictionary.First().Value;
            var requestedParametersProblematicCalcs = new List<MeasurementParameterBase>();
            var requestedParametersCalcsNotDoneDueToStatus = new List<MeasurementParameterBase>();
            foreach (MeasurementParameter parameterToCheck in syncDataList.Keys.ToList())
            {
                bool isThdParam = false;
                // The && binds tighter than the ||, so IsHarmonicParameter qualifies only the
                // first group, and any of the other seven THD groups sets the flag on its own.
                if (parameterToCheck.IsHarmonicParameter
                    && parameterToCheck.Group == Group.THDUnifiedLineNeutralRMS1
                    || parameterToCheck.Group == Group.THDUnifiedLineNeutralRMS2
                    || parameterToCheck.Group == Group.THDUnifiedLineNeutralDC
                    || parameterToCheck.Group == Group.THDUnifiedLineNeutralfund
                    || parameterToCheck.Group == Group.THDUnifiedLineLineRMS1
                    || parameterToCheck.Group == Group.THDUnifiedLineLineRMS2
                    || parameterToCheck.Group == Group.THDUnifiedLineLineDC
                    || parameterToCheck.Group == Group.THDUnifiedLineLinefund)
                {
                    isThdParam = true;
                }
                
                // Keys here are the synchronized internal inputs; only those whose synchronized
                // parameter was requested are checked for out-of-bound aggregation. Every other
                // key is reported as problematic at once.
                if (wantedParameters.Contains(parameterToCheck.SynchronizedParameter))
                {
                    // A first sync value with no out-of-bound count means the aggregate is
                    // accepted without any recalculation.
                    if (syncDataList[parameterToCheck].First().AggregationOutOffBoundCount == 0)
                    {
                        continue;
                    }
                    else ///There is out of bounds:
                    {
                        bool isCalcSucceded = false;
                        double p = 0;
                        double q = 0;
                        double s = 0;
                        PowerFactor_IEEE1459_Value fund_p = new PowerFactor_IEEE1459_Value();
                        string problemDescription = "";
                        PowerFactorParameters _powerFactorParameter = powerFactorParameters[parameterToCheck];
                        StandardMeasurementParameter pQParameterTemp = (_powerFactorParameter.ActivePower
                            .SetHarmonicFromOtherParameter(parameterToCheck) as StandardMeasurementParameter);
                        StandardMeasurementParameter pfQParameterTemp = (_powerFactorParameter.ReactivePower
                            .SetHarmonicFromOtherParameter(parameterToCheck) as StandardMeasurementParameter);
                        StandardMeasurementParameter pfSParameterTemp = (_powerFactorParameter.ApparentPower
                            .SetHarmonicFromOtherParameter(parameterToCheck) as StandardMeasurementParameter);

                        // The averaged value is checked only when enough points were aggregated
                        // and the series holds at least wishNumOfPoints entries; otherwise the
                        // start offset is taken to have moved during the sync and the parameter is
                        // reported as not calculated.
                        if (ExceedDataPointCount() >= parameterToCheck.AggregationDataCount && syncDataList[parameterToCheck].Count >= wishNumOfPoints)
                        {
                            // Both the active and apparent inputs must be free of out-of-bound
                            // points before p/s is trusted; the reactive input is not checked
                            // here.
                            if ((syncDataList[pQParameterTemp].First().AggregationOutOffBoundCount == 0) &&
                                (syncDataList[pfSParameterTemp].First().AggregationOutOffBoundCount == 0))
                            {
                                // Only THD groups get a fundamental term passed into
                                // CalculatePower; for the others fund_p stays a
                                // default-constructed value.
                                if (isThdParam)
                                {
                                    fund_p = localComp.GetFund_IEEE1459_Analog(syncDataList, parameterToCheck,
                                        true);
                                }

                                var result = Functions.CalculatePower(syncDataList[pQParameterTemp].First().AggregationRetrieveValue,
                                    syncDataList[pfQParameterTemp].First().AggregationRetrieveValue,
                                    syncDataList[pfSParameterTemp].First().AggregationRetrieveValue, fund_p);
                                p = result.Item1;
                                q = result.Item2;
                                s = result.Item3;
                                // The aggregated value must match 1 - p/s within 0.0001 to count
                                // as a success. For example, with p = 80 and s = 100 the expected
                                // value is 0.2, so a stored 0.20005 passes and 0.2002 fails.
                                if (Math.Abs(syncDataList[parameterToCheck].First().AggregationRetrieveValue
                                        - (1 - (p / s))) < 0.0001)
                                {
                                    isCalcSucceded = true;
                                }
                                else
                                {
                                    problemDescription = "calculation is out of bound, probably " +
                                        "due PF formula";
                                }
                            }
                            else
                            {
                                if (syncDataList[pQParameterTemp].First().AggregationOutOffBoundCount != 0)
                                {
                                    var problemParam = (syncDataList[pQParameterTemp].First() as StandardSyncValue)
                                        .MeasurementParameterBase;
                                    problemDescription = "calculation is out of bound, cause: "
                                        + problemParam.ToString() + " has out of bound";
                                }
                                else
                                {
                                    var problemParam = (syncDataList[pfSParameterTemp].First() as StandardSyncValue)
                                        .MeasurementParameterBase;
                                    problemDescription
                                        = "calculation is out of bound, cause: " + problemParam.ToString() 
                                        + " has out of bound";
                                }
                            }
                        }
                        else
                        {
                            problemDescription = "equation out of bound by the startpoint"
                                + "(startOffset changed after sync from DB)";
                        }
                        if (!isCalcSucceded)
                        {
                            requestedParametersProblematicCalcs.Add(parameterToCheck);
                            PQResultCauses resultCause = new PQResultCauses(
                                new PQR_ExcludeByDataValueStatus(),
                                "The parameter [" + parameterToCheck
                                + "] did not calculate due to over formula calacultion" +
                                " : " + problemDescription);
                            parmatersContainer.ActionResults.Add(new PQActionResult(
                                parameterToCheck.ID, PQResultCode.Error_NoRolePermission,
                                resultCause));
                            RemoveInternalCalculationParameters(requestRecord, parmatersContainer, 
                                wantedParameters, parameterToCheck);
                            // RemoveInternalCalculationParameters may already have dropped the
                            // parameter from wantedParameters. It is added to the
                            // not-done-due-to-status list only in that case; if it is still
                            // wanted, the loop skips that step.
                            if (wantedParameters.Contains(parameterToCheck))
                            {
                                continue;
                            }
                            requestedParametersCalcsNotDoneDueToStatus.Add(parameterToCheck);
                        }
                        else
                        {
                            this.Log($"End of PQRecord calc for parameter [{parameterToCheck.ToString()}] " +
                                $"from [{requestRecord.StartOffset.EpocToDate()}] to " +
                                $"[{requestRecord.RequestEndOffset.EpocToDate()}]");
                        }
                    }

                }
                else
                {
                    requestedParametersProblematicCalcs.Add(parameterToCheck);
                    PQResultCauses resultCause = new PQResultCauses(
                        new PQR_ExcludeByDataValueStatus(), "The parameter [" + parameterToCheck + "] did not " +
                        "calculate due to over formula calacultion : " +
                        ((syncDataList[parameterToCheck].First() as StandardSyncValue).MeasurementParameterBase.ToString() +
                        "has out of bound"));
                    parmatersContainer.ActionResults.Add(new PQActionResult(parameterToCheck.ID,
                        PQResultCode.Error_NoRolePermission, resultCause));
                    RemoveInternalCalculationParameters(requestRecord, parmatersContainer, wantedParameters, 
                        parameterToCheck);
                    if (wantedParameters.Contains(parameterToCheck))
                    {
                        continue;
                    }
                    requestedParametersCalcsNotDoneDueToStatus.Add(parameterToCheck);
                }
            }
            foreach (KeyValuePair<MeasurementParameterBase, List<SyncValue>> item in syncDataList)
            {
                if (wantedParameters.Contains(item.Key))
                {
                    int numOfPoints = item.Value.Count;
                    List<int> aggregationCounter = item.Value.Select(p => p.AggregationDataCount).ToList();
                    List<double> value = item.Value.Select(p => p.AggregationRetrieveValue).ToList();
                    requestRecord.SetNumberOfPointsPerParameterCollection(item.Key, aggregationCounter);
                    if (isNeededSyncOfCycleType)
                    {
                        double[] array = value.ToArray();
                        Array.Resize(ref array, numOfPoints);
                        requestRecord.SetArrayDataPerParameterCollection(item.Key, array);
                    }
                    else
                    {
                        requestRecord.SetArrayDataPerParameterCollection(item.Key, value.Cast<double>().ToArray());
                        /// KLUDGE : If there is time shift setting an valid point on the start of first 
                        /// recieved timestamp make result table to have a LMLM point that should be 
                        /// removed, the point limit 1s from beginning relevant to timeshift,
                        /// will be deleted without mark its. 
                        if (numOfPoints < (int)requestRecord.DataAggregationPointsCount 
                            && 0 != requestRecord.PublishPeriod)
                        {
                            long choppedStart = requestRecord.RecordStartEfectiveTime.GetDateTime().RoundToSecond()
                                .Ticks;
                            // The publish period is scaled by ten thousand to ticks, which assumes
                            // it is held in milliseconds. For example, 1000 becomes 10,000,000
                            // ticks, which is one second.
                            long publishPeriodTick = requestRecord.PublishPeriod * NchanelUtility.NchanelUtility.TEN_THOUSAND;
                            for (int i = 0; i < requestRecord.DataAggregationPointsCount; i++)
                            {
                                if (requestRecord.RealTimeTimestampsPerPoints[i] < choppedStart)
                                {
                                    continue;
                                }

                                // The check compares against slot i+1, but the rewrite uses slot
                                // i, so a mismatching timestamp is moved one period earlier than
                                // the value it was checked against.
                                if (requestRecord.RealTimeTimestampsPerPoints[i] != (choppedStart + (publishPeriodTick 
                                    * (i + 1))))
                                {
                                    requestRecord.RealTimeTimestampsPerPoints[i] = choppedStart + publishPeriodTick * i;
                                }
                            }
                        }
                    }

                    if (dataStatusArray.ContainsKey(item.Key.CalcultionBase))
                    {
                        /// Compute data status for data point, and get info for D4DD exclusion.
                        var currentCalcStatus = dataStatusArray[item.Key.CalcultionBase];
                        // Statuses are walked from newest to oldest while i walks the values from
                        // the end. Each status that is matched removes itself and consumes one
                        // value.
                        int i = value.Count - 1;
                        for (int j = currentCalcStatus.Count - 1; j >= 0; j--)
                        {
                            var tupleVal = currentCalcStatus[j];
                            DataValueStatus tagetStatus = tupleVal.Item1;
                            double statusVal = tupleVal.Item2;
                            if (DataValueStatus.ManualOperation == tagetStatus)
                            {
                                // A manual-operation status at or after the original end time is
                                // skipped. So is one whose preceding status is at or after that
                                // end time.
                                if (statusVal >= endTimeOriginal)
                                {
                                    continue;
                                }

                                if (j > 0 && currentCalcStatus[j - 1].Item2 >= endTimeOriginal)
                                {
                                    continue;
                                }
                            }

                            while (i >= 0)
                            {
                                // Just for remove "Error coverting to datetime" in mock data
                                if (null != requestRecord.RealTimeTimestampsPerPoints)
                                {
                                    int indexTime = requestRecord.RealTimeTimestampsPerPoints.Length - 1;
                                    // indexVal counts from the end of the values, so the timestamp
                                    // taken is the one that lies the same distance from the end of
                                    // the timestamp array.
                                    int indexVal = value.Count - i - 1;
                                    if (indexTime >= indexVal && indexVal >= 0)
                                    {
                                        var currentDataTime =
                                            new PQZDateTime(requestRecord.RealTimeTimestampsPerPoints[indexTime - indexVal],
                                                            true, timeZoneInfo, isTimeShiftRelevant, timeShift);

                                        // The scan stops at an unset status, or once the point's
                                        // time is earlier than the status time or the original end
                                        // time, whichever is smaller; anything earlier is left out
                                        // of the exclusion plan.
                                        if (tagetStatus == DataValueStatus.NotSet ||
                                            (currentDataTime < Math.Min(statusVal, endTimeOriginal))
                                            )
                                        {
                                            break;
                                        }

                                        double currentValue = value[i];
                                        if (!m_measurementExcludingPlan.ContainsKey(item.Key))
                                        {
                                            m_measurementExcludingPlan[item.Key] =
                                                new Dictionary<DataValueStatus, List<DataTimePeriod>>();
                                        }
                                        if (!m_measurementExcludingPlan[item.Key].ContainsKey(tagetStatus))
                                        {
                                            m_measurementExcludingPlan[item.Key][tagetStatus] =
                                                new List<DataTimePeriod>();
                                        }

                                        // The exclusion period always spans the whole requested
                                        // range (original start to lastEndTime), not the single
                                        // matched point.
                                        m_measurementExcludingPlan[item.Key][tagetStatus].Add(
                                            new DataTimePeriod(startTimeOriginal, lastEndTime,
                                                               requestRecord.RecordStartEfectiveTime,
                                                               requestRecord.RecordEndEfectiveTime));
                                        currentCalcStatus.RemoveAt(j);
                                        i -= 1;
                                        break;
                                    }
                                }
                                i -= 1;
                            }
                            // After the scan, i+1 points to the last value visited, and that value
                            // is scaled by its aggregation count. If i has dropped below -1, this
                            // index is out of range.
                            value[i + 1] *= aggregationCounter[i + 1];
                        }
                        if (isMondayStartOfWeek)
                        {
                            value.Reverse();
                            aggregationCounter.Reverse();
                        }
                    }
                }
                // Only standard PF inputs that failed lose their data. The parameter itself is
                // removed only when no harmonic of it has data.
                foreach (MeasurementParameterBase parameterToCheck in requestedParametersProblematicCalcs)
                {
                    if (stdParams.Contains(item.Key) && parameterToCheck.Equals(item.Key))
                    {
                        requestRecord.RemoveDataPerParameterCollection(parameterToCheck);
                        if (!isDataExistsInSomeHarmonic[item.Key])
                        {
                            requestRecord.RemoveParameter(parameterToCheck);
                        }
                    }
                }
            }
            ResponseToSpecialParameter responseToSpecialParameter = new ResponseToSpecialParameter(
                requestRecord, requestedParametersProblematicCalcs, requestedParametersCalcsNotDoneDueToStatus);
            return responseToSpecialParameter;
        }

        /// <summary>
        /// Drops a failed parameter from the container and the wanted list only when the client did
        /// not request it. For harmonic parameters, the check compares codes without the harmonic,
        /// so the parameter stays if any harmonic of the same base is requested.
        /// </summary>
        private static void RemoveInternalCalculationParameters(GetBaseDataRecord requestRecord, 
            MeasurementParameterAndValuesContainer parmatersContainer, List<MeasurementParameterBase> wantedParameters, 
            MeasurementParameterBase parameterToCheck)
        {
            ///* Eliminate internal calculation parameters failed
            ///* For example, if need RMS and direct not requeted,
            ///* but needed direct for RMS calculation, and RMS failed,
            ///* remove the internal direct from results.
            if (!parameterToCheck.IsHarmonicParameter)
            {
                if (!requestRecord.Parameters.Contains(parameterToCheck))
                {
                    parmatersContainer.Remove(parameterToCheck);
                    wantedParameters.Remove(parameterToCheck);
                }
            }
            else
            {
                bool need = false;
                string codeWithoutHarmoic = parameterToCheck.BuidCodeWithoutHarmonicFromParameter();
                foreach (var parameter in requestRecord.Parameters)
                {
                    string codeWithoutHarmoicToCheck =
                        parameter.BuidCodeWithoutHarmonicFromParameter();
                    if (codeWithoutHarmoic.Equals(codeWithoutHarmoicToCheck))
                    {
                        need = true;
                        break;
                    }
                }
                if (need == false)
                {
                    parmatersContainer.Remove(parameterToCheck);
                    wantedParameters.Remove(parameterToCheck);
                }
            }
        }

        /// <summary>
        /// Maps a PF group to the active, reactive and apparent power groups it is derived from.
        /// Any other group throws NotSupportedException.
        /// </summary>
        private PowerFactorParameters BuildPFParameters(StandardMeasurementParameter stdParam,
            FENROBEXLocalComponent localComponent, long reuqestStart, long requestEnd)
        {
            StandardMeasurementParameter pQParameter = stdParam.Clone() as StandardMeasurementParameter;
            StandardMeasurementParameter pfQParameter = stdParam.Clone() as StandardMeasurementParameter;
            StandardMeasurementParameter pfSParameter = stdParam.Clone() as StandardMeasurementParameter;
            List<MeasurementParameterBase> thdParams = null;
            switch (stdParam.Group)
            {
                case Group.PF_Lag:
                case Group.PF_Lead:
                    pQParameter.Group = Group.TotalActivePower;
                    pfQParameter.Group = Group.TotalReactivePower;
                    pfSParameter.Group = Group.TotalApparentPower;
                    break;
                case Group.PF_BlankCoil_1:
                case Group.PF_Worst_1:
                    pQParameter.Group = Group.TotalActivePower_BlankCoil;
                    pfQParameter.Group = Group.TotalReactivePower_BlankCoil;
                    pfSParameter.Group = Group.TotalApparentPower_BlankCoil;
                    break;
                // Network PF mixes the blank-coil active and apparent power with the plain total
                // reactive power, and it also needs THD inputs chosen by the feeder topology.
                case Group.PF_NetworkBlanking:
                case Group.PF_NetworkWorst:
                    pQParameter.Group = Group.TotalActivePower_BlankCoil;
                    pfQParameter.Group = Group.TotalReactivePower;
                    pfSParameter.Group = Group.TotalApparentPower_BlankCoil;
                    NetworkFeederMeasurementParameter cleantpQParameter
                        = (stdParam.Clone() as NetworkFeederMeasurementParameter);
                    cleantpQParameter.Group = Group.THD_fund;
                    cleantpQParameter.CalcultionBase = CalculationBase.RMS;

                    thdParams = new List<MeasurementParameterBase>();
                    var networkFeederMeasurementParameter = (stdParam as NetworkFeederMeasurementParameter);
                    // Only the first topology reported for the feeder over the request range is
                    // used; an empty list makes First() throw.
                    var feederwithoutBlankCoil
                        = localComponent.GetTopologiesListAcoordingToFeederID(
                            cleantpQParameter.FeederNumber,
                            reuqestStart, requestEnd).First().Topology;

                    switch (networkFeederMeasurementParameter.Phase)
                    {
                        case PhaseMeasurementEnum.A:
                            // Split-phase, monophase and two-phase topologies use line-to-line
                            // phases (A→AB, B→BC, C→CA). All other topologies use line-to-neutral
                            // phases.
                            if (feederwithoutBlankCoil == Data.Configurations.Enums.TopologyEnum.SPLIT_PHASE
                                || feederwithoutBlankCoil == Data.Configurations.Enums.TopologyEnum.MONOPHASE
                                || feederwithoutBlankCoil == Data.Configurations.Enums.TopologyEnum.TWO_PHASE)
                            {
                                cleantpQParameter.Phase = PhaseMeasurementEnum.AB;
                            }
                            else
                            {
                                cleantpQParameter.Phase = PhaseMeasurementEnum.A_N;
                            }
                            thdParams.Add(cleantpQParameter);
                            break;
                        case PhaseMeasurementEnum.B:
                            if (feederwithoutBlankCoil == Data.Configurations.Enums.TopologyEnum.SPLIT_PHASE
                                || feederwithoutBlankCoil == Data.Configurations.Enums.TopologyEnum.MONOPHASE
                                || feederwithoutBlankCoil == Data.Configurations.Enums.TopologyEnum.TWO_PHASE)
                            {
                                cleantpQParameter.Phase = PhaseMeasurementEnum.BC;
                            }
                            else
                            {
                                cleantpQParameter.Phase = PhaseMeasurementEnum.B_N;
                            }
                            thdParams.Add(cleantpQParameter);
                            break;
                        case PhaseMeasurementEnum.C:
                            if (feederwithoutBlankCoil == Data.Configurations.Enums.TopologyEnum.SPLIT_PHASE
                                || feederwithoutBlankCoil == Data.Configurations.Enums.TopologyEnum.MONOPHASE
                                || feederwithoutBlankCoil == Data.Configurations.Enums.TopologyEnum.TWO_PHASE)
                            {
                                cleantpQParameter.Phase = PhaseMeasurementEnum.CA;
                            }
                            else
                            {
                                cleantpQParameter.Phase = PhaseMeasurementEnum.C_N;
                            }
                            thdParams.Add(cleantpQParameter);
                            break;
                        // For all phases, three THD_THUD and three THD_RMS1 parameters are
                        // produced, one per phase. The temp variable names do not match the phases
                        // assigned to them.
                        case PhaseMeasurementEnum.all:
                            if (feederwithoutBlankCoil == Data.Configurations.Enums.TopologyEnum.SPLIT_PHASE
                                || feederwithoutBlankCoil == Data.Configurations.Enums.TopologyEnum.MONOPHASE
                                || feederwithoutBlankCoil == Data.Configurations.Enums.TopologyEnum.TWO_PHASE)
                            {
                                cleantpQParameter.Group = Group.THD_THUD;
                                cleantpQParameter.CalcultionBase = CalculationBase.RMS;
                                NetworkFeederMeasurementParameter aBphaseTempParam
                                    = cleantpQParameter.Clone() as NetworkFeederMeasurementParameter;
                                NetworkFeederMeasurementParameter bCphaseTempParam
                                    = cleantpQParameter.Clone() as NetworkFeederMeasurementParameter;
                                cleantpQParameter.Phase = PhaseMeasurementEnum.AB;
                                aBphaseTempParam.Phase = PhaseMeasurementEnum.BC;
                                bCphaseTempParam.Phase = PhaseMeasurementEnum.CA;
                                thdParams.Add(cleantpQParameter);
                                thdParams.Add(aBphaseTempParam);
                                thdParams.Add(bCphaseTempParam);

                                NetworkFeederMeasurementParameter aRmsphaseTempParam
                                    = cleantpQParameter.Clone() as NetworkFeederMeasurementParameter;
                                NetworkFeederMeasurementParameter bRmsphaseTempParam
                                    = aBphaseTempParam.Clone() as NetworkFeederMeasurementParameter;
                                NetworkFeederMeasurementParameter cRmsphaseTempParam
                                    = bCphaseTempParam.Clone() as NetworkFeederMeasurementParameter;
                                aRmsphaseTempParam.Group = Group.THD_RMS1;
                                bRmsphaseTempParam.Group = Group.THD_RMS1;
                                cRmsphaseTempParam.Group = Group.THD_RMS1;
                                thdParams.Add(aRmsphaseTempParam);
                                thdParams.Add(bRmsphaseTempParam);
                                thdParams.Add(cRmsphaseTempParam);
                            }
                            else
                            {
                                cleantpQParameter.Group = Group.THD_THUD;
                                cleantpQParameter.CalcultionBase = CalculationBase.RMS;
                                NetworkFeederMeasurementParameter aNphaseTempParam
                                    = cleantpQParameter.Clone() as NetworkFeederMeasurementParameter;
                                NetworkFeederMeasurementParameter bNphaseTempParam
                                    = cleantpQParameter.Clone() as NetworkFeederMeasurementParameter;
                                cleantpQParameter.Phase = PhaseMeasurementEnum.A_N;
                                aNphaseTempParam.Phase = PhaseMeasurementEnum.B_N;
                                bNphaseTempParam.Phase = PhaseMeasurementEnum.C_N;
                                thdParams.Add(cleantpQParameter);
                                thdParams.Add(aNphaseTempParam);
                                thdParams.Add(bNphaseTempParam);
                                NetworkFeederMeasurementParameter aNRmsphaseTempParam
                                    = cleantpQParameter.Clone() as NetworkFeederMeasurementParameter;
                                NetworkFeederMeasurementParameter bNRmsphaseTempParam
                                    = aNphaseTempParam.Clone() as NetworkFeederMeasurementParameter;
                                NetworkFeederMeasurementParameter cNRmsphaseTempParam
                                    = bNphaseTempParam.Clone() as NetworkFeederMeasurementParameter;
                                aNRmsphaseTempParam.Group = Group.THD_RMS1;
                                bNRmsphaseTempParam.Group = Group.THD_RMS1;
                                cNRmsphaseTempParam.Group = Group.THD_RMS1;
                                thdParams.Add(aNRmsphaseTempParam);
                                thdParams.Add(bNRmsphaseTempParam);
                                thdParams.Add(cNRmsphaseTempParam);
                            }
                            break;
                        // Other phases leave thdParams empty but non-null, so the THD list is
                        // still assigned.
                        default:
                            break;
                    }
                    break;
                case Group.PF_AllFeedersAlarm1:
                case Group.PF_AllFeedersScorecard:
                    pQParameter.Group = Group.TotalActivePower_AllFeeders;
                    pfQParameter.Group = Group.TotalReactivePower_AllFeeders;
                    pfSParameter.Group = Group.TotalApparentPower_AllFeeders;
                    break;
                case Group.PF_HighResALL:
                case Group.PF_HighResIssue:
                    pQParameter.Group = Group.TotalActivePower_PQZHIP;
                    pfQParameter.Group = Group.TotalReactivePower_PQZHIP;
                    pfSParameter.Group = Group.TotalApparentPower_PQZHIP;
                    break;
                default:
                    throw new NotSupportedException();
            }

            PowerFactorParameters powerFactorParameter = new PowerFactorParameters();
            powerFactorParameter.ActivePower = pQParameter;
            powerFactorParameter.ReactivePower = pfQParameter;
            powerFactorParameter.ApparentPower = pfSParameter;
            if (null != thdParams)
            {
                powerFactorParameter.THD = thdParams;
            }

            return powerFactorParameter;
        }

        private async Task<MeasurementParameterAndValuesContainer> CreateDataForILParameters(long startTimeOriginal,
            long endTimeOriginal, long startTimeAfterShift, long endTimeAfterShift, long timeShift, 
            List<StandardMeasurementParameter> ILParameters, List<long> finalStartTimeList,
            List<long> finalEndTimeList, bool noSyncNeeded, int wishNumOfPoints, FENROBEXLocalComponent localComp, 
            long clientUTCOffset, bool isMondayStartOfWeek, bool isNeededCycleTypeSync, PQZTimeSpan syncDuration, 
            MeasurementParameterAndValuesContainer parmatersContainer, 
            Dictionary<PhaseMeasurementEnum, double> ILValueFromCompliance, TimeZoneInfo timeZoneInfo = null)
        {
            int minDiv = 1;
            MeasurementParameterAndValuesContainer measContainer;
            foreach (PhaseMeasurementEnum phase in ILValueFromCompliance.Keys)
            {
                // Each phase's compliance limit is repeated once per wanted point and later scaled
                // according to the sync mode.
                List<int> value = Enumerable.Repeat((int)ILValueFromCompliance[phase], wishNumOfPoints).ToList();
                if (isNeededCycleTypeSync)
                    value = value.Select(v => v *= WishDataDurationSecond / minDiv).ToList();

                if (minDiv > 1)
                    value = value.Select(
                        v => v *= (WishDataDurationSecond / minDiv > 1)
                            ? WishDataDurationSecond / minDiv : 1).ToList();

                // The syncDuration parameter is overwritten with the shifted request span.
                syncDuration = new PQZTimeSpan(endTimeAfterShift - startTimeAfterShift);
                var rootParam = new MeasurementParameterBase(Group.ILphase_rms30_1s_Limit, phase);
                MeasurementParameterAndValuesContainer tempMeasContainer
                    = new MeasurementParameterAndValuesContainer();

                tempMeasContainer.Add(rootParam, value.Select(v => (long)v).ToList());

                GetBaseDataRecord requestRecord = new GetBaseDataRecord(tempMeasContainer)
                {
                    DataChartTypeList = new List<DataChartType>() { DataChartType.Undefined },
                    DataOutputFormat = DataOutputFormatEnum.GroupedContainer,
                    RequstedDataResolution = DataResolutionReqEnum.Undefined,
                    DataAggregationPointsCount = (uint)tempMeasContainer.Count,
                    GetDataType = DataRequestTypeEnum.Listing,
                    PublishPeriod = Timebase / (uint)wishNumOfPoints,
                    StartOffset = startTimeAfterShift,
                    RequestEndOffset = endTimeAfterShift
                };
                var parameterAndValuesContainer
                    = await localComp.GetDataWithAggregationAsync(startTimeAfterShift, endTimeAfterShift, requestRecord,
                                                              FENROBEXLocalComponent.DataRequestCallPlace.Undefined,
                                                              DataResolutionReqLimit.GetNumberOfSeconds(
                                                                DataValueResolution.Undefined, startTimeAfterShift,
                                                                endTimeAfterShift, isNeededCycleTypeSync));

                if (noSyncNeeded && parameterAndValuesContainer != null)
                {
                    Dictionary<MeasurementParameterBase, List<SyncValue>> syncDataList
                        = new Dictionary<MeasurementParameterBase, List<SyncValue>>();
                    // The retrieved values are used as start times after the time shift is taken
                    // off, and each one is paired with finalEndTimeList[i]. Both lists need at
                    // least wishNumOfPoints entries.
                    List<long> startTimeFromDB
                        = parameterAndValuesContainer[rootParam].Select(rTime => rTime - timeShift).ToList();
                    List<SyncValue> syncList = new List<SyncValue>();
                    for (int i = 0; i < wishNumOfPoints; i++)
                    {
                        syncList.Add(new StandardSyncValue((StandardMeasurementParameter)rootParam,
                            startTimeFromDB[i], finalEndTimeList[i], 1, value[i], timeShift, DefaultTimeZoneInfo));
                    }
                    syncDataList[rootParam] = syncList;
                    if (syncDataList.Values.Count > 0)
                    {
                        foreach (StandardMeasurementParameter stdParam in ILParameters)
                        {
                            if (ILValueFromCompliance.ContainsKey(stdParam.Phase))
                            {
                                foreach (SyncValue val in syncDataList[rootParam])
                                {
                                    // All limit parameters share one list of sync values, and each
                                    // pass retags it, so the last phase matched wins the tag.
                                    val.MeasurementParameterBase = stdParam;
                                }
                                syncDataList[stdParam] = syncDataList[rootParam];
                            }
                        }
                    }

                    GetBaseDataRecord finalRequastRecord = new GetBaseDataRecord(tempMeasContainer)
                    {
                        DataChartTypeList = new List<DataChartType>() { DataChartType.Undefined },
                        DataOutputFormat = DataOutputFormatEnum.GroupedContainer,
                        RequstedDataResolution = DataResolutionReqEnum.Undefined,
                        DataAggregationPointsCount = (uint)tempMeasContainer.Count,
                        GetDataType = DataRequestTypeEnum.Listing,
                        PublishPeriod = Timebase / (uint)wishNumOfPoints,
                        StartOffset = startTimeOriginal,
                        RequestEndOffset = endTimeOriginal
                    };

                    foreach (MeasurementParameterBase mParam in parameterAndValuesContainer.Parameters.ToList())
                    {
                        List<SyncValue> _temp = new List<SyncValue>();
                        foreach (SyncValue val in syncDataList[rootParam].ToList())
                        {
                            // Each value that overlaps the original range gets its aggregation
                            // count set to the length of that overlap in time units. For a value
                            // fully inside, later checks give the same result.
                            if ((val.StartTime < endTimeOriginal) && ((val.EndTime > startTimeOriginal)))
                            {
                                if ((val.StartTime < startTimeOriginal) && ((val.EndTime < endTimeOriginal)))
                                {
                                    val.AggregationDataCount = (int)(val.EndTime - startTimeOriginal);
                                }
                                if ((val.StartTime > startTimeOriginal) && ((val.EndTime > endTimeOriginal)))
                                {
                                    val.AggregationDataCount = (int)(endTimeOriginal - val.StartTime);
                                }
                                if ((val.StartTime >= startTimeOriginal) && (val.EndTime <= endTimeOriginal))
                                {
                                    val.AggregationDataCount = (int)(val.EndTime - val.StartTime);
                                }
                                if ((val.StartTime <= startTimeOriginal) && (val.EndTime >= endTimeOriginal))
                                {
                                    val.AggregationDataCount = (int)(endTimeOriginal - startTimeOriginal);
                                }
                                _temp.Add(val);
                            }
                        }
                        bool isMessuredParameter = ILParameters
                            .Select(pParam => pParam.Phase)
                            .Contains(mParam.Phase);
                        if (isMessuredParameter)
                        {
                            finalRequastRecord.SetNumberOfPointsPerParameterCollection(mParam, _temp
                                .Select(p => p.AggregationDataCount).ToList());
                            finalRequastRecord.SetArrayDataPerParameterCollection(mParam, _temp
                                .Select(p => p.AggregationRetrieveValue).ToArray());
                        }
                    }
                    measContainer = new MeasurementParameterAndValuesContainer();
                    measContainer.SetGetDataRecord(finalRequastRecord);
                    measContainer.ActionResults.Add(new PQActionResult(rootParam.ID, PQResultCode.Succeeded));
                }
                else
                {
                    measContainer = parameterAndValuesContainer;
                }

                if (measContainer != null)
                {
                    measContainer.ActionResults.Add(new PQActionResult(rootParam.ID, PQResultCode.Succeeded));
                    parmatersContainer.MergeToMeasurementParameterAndValuesContainer(measContainer);
                    // Processing stops after the first phase that yields a container, so only that
                    // phase's limit is merged.
                    break;
                }

                // The divisor doubles on each failed attempt and stops once it reaches
                // WishDataDurationSecond - 1.
                minDiv *= 2;
                if (minDiv > WishDataDurationSecond - 1) break;
            }
            return parmatersContainer;
        }
    }
}
