/*
 * Completes measurement result containers for a request and prepares the energy requests used to
 * compute demand. AddParametersWithoutData walks the requested parameters and adds each missing
 * one to the shared container. A missing parameter becomes either a synthesized series of zero or
 * NaN points, whose point statuses are copied from a related parameter, or a not-applicable entry;
 * not-applicable entries may then become NaN series. For demand, each demand parameter is cloned
 * into an energy parameter and filed under a general parameter, whose data and status dictionaries
 * UpdateDemandVal later fills, while GetIntervalDuration and GetNumOfNeededEnergyRequest size the
 * sub-requests. UpdateFlagedEventData maps each event onto the time rows of a result and unions
 * the affected row indexes into per-parameter sets before statuses are updated.
 */
namespace FENROBEX.Server.Managers.DataComposer
{
    #region Using Directives

    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Events;
    using FENROBEX.Data.Events.Enums;
    using FENROBEX.Data.Exceptions;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.Enums;
    using FENROBEX.Data.Measurements.StandardParameter;
    using FENROBEX.Data.RecordsContainer;
    using FENROBEX.Logging;
    using FENROBEX.Server.Components;
    using FENROBEX.Service;
    using TelroLor;

    #endregion Using Directives

    public partial class DataComposerManager : FENROBEXService
    {
        #region Private Methods

        /// <summary>
        /// Mutates parametersContainer in place. numOfValues is the number of points each
        /// synthesized series gets, so every series read as a template must hold at least
        /// numOfValues entries of BaseDataValue&lt;float&gt;. Only the keys of
        /// isDataExistsInSomeHarmonic are read, never its values.
        /// </summary>
        private void AddParametersWithoutData(List<MeasurementParameterBase> requestParameters, ref MeasurementParameterAndValuesContainer parametersContainer, Dictionary<MeasurementParameterBase, bool> isDataExistsInSomeHarmonic, int numOfValues)
        {
            // Taken from the first parameter already in the container. It stays null when the
            // container is empty and is then never used as a template.
            MeasurementParameterAndValues parameterForTime = null; // parameter uses to calculate number of points for parameters without data
            if (parametersContainer.GetAllMeasurementsParameter().Count() > 0)
                parameterForTime = parametersContainer.GetMeasurementValue(parametersContainer.GetAllMeasurementsParameter().First());

            foreach (MeasurementParameterBase parameter in requestParameters)
            {
                // Parameters already present are left untouched; only missing ones are filled
                // below.
                if (!parametersContainer.IsParameterExist(parameter)) // parameter not exists in the container, there wasn't data for this parameter
                {
                    if (parameter.IsHarmonicParameter)
                    {
                        // Fill 0 according to parameter.Quantity
                        if (parameter.Quantity == QuantityEnum.Volt_N) {
                            // A neutral-voltage harmonic is filled from the matching line voltage,
                            // which is the same parameter with Quantity Volt. If that parameter is
                            // absent or its status isn't OK, control falls through to the generic
                            // sibling search below.
                            MeasurementParameterBase parameterVoltL = parameter.Clone() as MeasurementParameterBase;
                            parameterVoltL.Quantity = QuantityEnum.Volt;
                            MeasurementParameterAndValues parameterVoltLValues = null;
                            if (parametersContainer.TryGetValue(parameterVoltL, out parameterVoltLValues) && parameterVoltLValues.Status == PQZStatus.OK)
                            {
                                // Example: for an HRMSPL or HRMSPP parameter every point is NaN.
                                // For other groups a point is 0 unless the voltage point at the
                                // same index is Invalid, in which case it is NaN. Each point keeps
                                // the status of that voltage point.
                                float nanOrZeroValue = 0;
                                var standardParam = parameter as StandardMeasurementParameter;
                                if (standardParam != null && (standardParam.Group == Group.HRMSPL || standardParam.Group == Group.HRMSPP))
                                    nanOrZeroValue = Single.NaN; // power can't be calculated without phase voltage, should be N/A
                                    
                                List<BaseValue> voltL = new List<BaseValue>();
                                for (int i = 0; i < numOfValues; i++)
                                {
                                    BaseDataValue <float> voltLValue = parameterVoltLValues.MeasurementValues[i] as BaseDataValue<float>;
                                    float val = nanOrZeroValue;
                                    if (voltLValue.Status == DataValueStatus.Invalid)
                                        val = Single.NaN;

                                    voltL.Add(new BaseDataValue<float>(val, FENROBEXType.REAL4, voltLValue.Status));
                                }

                                parametersContainer.Add(parameter, voltL, status: PQZStatus.OK);
                                // Skips the generic harmonic handling, which would otherwise add
                                // the parameter a second time.
                                continue;
                            }

                        }

                        // Searches the container for another harmonic of the same parameter. The
                        // first match wins and supplies the point statuses for the synthesized
                        // series.
                        var parametersValues = parametersContainer.GetAllMeasurementsParameterAndValues().ToList();
                        bool isAnySamePParameter = false;
                        MeasurementParameterAndValues paramValues = null;
                        foreach (var paramV in parametersValues)
                        {
                            if (paramV.MeasurementParameter.IsEqualExceptHarmonicNum(parameter))
                            {
                                paramValues = paramV;
                                isAnySamePParameter = true;
                                break;
                            }
                        }

                        if (!isAnySamePParameter) // look in only in params that belong to request - some harmonic could not have data and then it can be in the request and not exists in the container
                        {
                            // Fallback: a requested parameter that differs only by harmonic
                            // number, or that matches under AreEqualHarmonicParamsSampleCase, is
                            // treated as a sibling. The entry built for it is a local placeholder
                            // with OK status; it isn't added to the container.
                            foreach (MeasurementParameterBase requestParam in isDataExistsInSomeHarmonic.Keys)
                            {
                                if (requestParam.IsEqualExceptHarmonicNum(parameter) || AreEqualHarmonicParamsSampleCase(parameter, requestParam))
                                {
                                    paramValues = new MeasurementParameterAndValues(requestParam, PQZStatus.OK);
                                    isAnySamePParameter = true;
                                    break;
                                }
                            }
                        }

                        if (isAnySamePParameter) // some harmonic paramter from the same group is exists in the container
                        {
                            // A sibling whose status isn't OK yields a not-applicable entry below,
                            // unless the requested harmonic number is -1, in which case nothing is
                            // added.
                            if (paramValues.Status == PQZStatus.OK) // parameter has data - only one harmonic parameter can have value
                            {
                                // A min/max parameter is expanded into one series per harmonic in
                                // its inclusive range, each cloned from the sibling's parameter;
                                // minimum 2 and maximum 5 give harmonics 2, 3, 4 and 5. The
                                // min/max parameter itself isn't added, so it stays absent from
                                // the container.
                                if (parameter.MinimumHarmonicNum != null) // minmax parameter
                                {
                                    float dcOrValue = 0;
                                    var standardParam = parameter as StandardMeasurementParameter;
                                    if (standardParam != null && (standardParam.Group == Group.HRMSPL || standardParam.Group == Group.HRMSPP))
                                        dcOrValue = Single.NaN; // power can't be calculated without phase voltage, should be N/A

                                    for (int harNum = (int)parameter.MinimumHarmonicNum; harNum <= parameter.MaximumHarmonicNum.Value; harNum++)
                                    {
                                        MeasurementParameterBase newParam = paramValues.MeasurementParameter.CloneWithDiffrentHarmonic(harNum) as MeasurementParameterBase;
                                        // Harmonics already present, whether from data or from an
                                        // earlier request parameter, are not overwritten.
                                        if (!parametersContainer.IsParameterExist(newParam))
                                        {
                                            List<BaseValue> paramHarmonicValues = new List<BaseValue>();
                                            for (int i = 0; i < numOfValues; i++)
                                            {
                                                // Each point is 0, or NaN for HRMSPL/HRMSPP, and
                                                // becomes NaN wherever the sibling point is Invalid.
                                                // It keeps the sibling point's status.
                                                BaseDataValue<float> paramValue = paramValues.MeasurementValues[i] as BaseDataValue<float>;
                                                float val = dcOrValue;
                                                if (paramValue.Status == DataValueStatus.Invalid)
                                                    val = Single.NaN;

                                                paramHarmonicValues.Add(new BaseDataValue<float>(val, FENROBEXType.REAL4, paramValue.Status));
                                            }
                                            parametersContainer.Add(newParam, paramHarmonicValues, status: PQZStatus.OK);
                                        }                                    
                                    }
                                }
                                else if (parameter.HarmonicNum.Value != -1)
                                {
                                    // Reached only when the harmonic number isn't -1. A -1
                                    // parameter without a minimum adds nothing in the OK-sibling
                                    // case.
                                    float dcOrValue = 0;
                                    var standardParam = parameter as StandardMeasurementParameter;
                                    if (standardParam != null && (standardParam.Group == Group.HRMSPL || standardParam.Group == Group.HRMSPP))
                                        dcOrValue = Single.NaN; // power can't be calculated without phase voltage, should be N/A

                                    List<BaseValue> paramHarmonicValues = new List<BaseValue>();
                                    List<BaseValue> paramHarmonicValuesToCopy = null;
                                    // Point statuses come from the sibling's values when it has
                                    // them, else from the first container parameter. If neither
                                    // exists, an empty series is still added with OK status.
                                    if (paramValues.MeasurementValues != null)
                                        paramHarmonicValuesToCopy = paramValues.MeasurementValues;
                                    else if (parameterForTime != null)
                                        paramHarmonicValuesToCopy = parameterForTime.MeasurementValues;
                                    
                                    if (paramHarmonicValuesToCopy != null)
                                    {
                                        for (int i = 0; i < numOfValues; i++)
                                        {
                                            BaseDataValue<float> paramValue = paramHarmonicValuesToCopy[i] as BaseDataValue<float>;
                                            float val = dcOrValue;
                                            if (paramValue.Status == DataValueStatus.Invalid)
                                                val = Single.NaN;

                                            paramHarmonicValues.Add(new BaseDataValue<float>(val, FENROBEXType.REAL4, paramValue.Status));
                                        }
                                    }
                                    
                                    parametersContainer.Add(parameter, paramHarmonicValues, status: PQZStatus.OK);
                                }                             
                            }
                            else if (parameter.HarmonicNum.Value != -1) // parameter can be minmax po params from range
                            {
                                // Reached when the sibling has no OK data and the harmonic number
                                // isn't -1.
                                parametersContainer.Add(parameter, null, status: PQZStatus.NotApplicable);
                            }
                        }
                        else // not data exists for thi parameter
                        {
                            // No harmonic of this parameter was found in the container or among
                            // the request keys.
                            parametersContainer.Add(parameter, null, status: PQZStatus.NotApplicable);
                        }
                    }
                    else // not all params are harmonics - add N/A for not existing params
                    {
                        // Non-harmonic parameters without data become not-applicable here; the
                        // step below may still turn them into NaN series.
                        parametersContainer.Add(parameter, null, status: PQZStatus.NotApplicable);
                    }
                }
            }

            // The request and container sizes can differ, for example after a min/max parameter
            // was expanded into several harmonics or a -1 harmonic parameter added nothing. When
            // they differ and there are points to fill, every not-applicable entry in the
            // container, including ones present before this call, gets a NaN series and OK status.
            // When the sizes match, not-applicable entries stay as they are.
            if (requestParameters.Count != parametersContainer.Count && numOfValues > 0)
            {
                // One list of numOfValues Invalid NaN points. The same list instance is assigned
                // to every converted entry, so changing one entry's values changes all of them.
                List<BaseValue> baseValuesNaN = new List<BaseValue>();
                for (int k = 0; k < numOfValues; k++)
                {
                    baseValuesNaN.Add(new BaseDataValue<float>(Single.NaN, FENROBEXType.REAL4, DataValueStatus.Invalid));
                }

                foreach (MeasurementParameterAndValues mVal in parametersContainer.GetAllMeasurementsParameterAndValues())
                {
                    if (mVal.Status == PQZStatus.NotApplicable)
                    {
                        mVal.MeasurementValues = baseValuesNaN;
                        mVal.Status = PQZStatus.OK;
                    }
                }
            }
            

            // Removes at most one parameter: the first whose group code starts with HRMSPER and
            // whose harmonic number is 1. It is removed even when it was present before this call.
            MeasurementParameterBase paramForTime = parametersContainer.GetAllMeasurementsParameter().FirstOrDefault(p => p.GroupCode.StartsWith("HRMSPER") && p.HarmonicNum.HasValue && p.HarmonicNum == 1);
            if (paramForTime != null)
                parametersContainer.Remove(paramForTime);
        }

        /// <summary>
        /// Used as an extra sibling test; the first argument is the parameter being filled and the
        /// second a requested parameter. Only nominal, harmonic flag, group code, calculation base
        /// and averaging type are compared. Quantity, harmonic number and sync interval are not.
        /// </summary>
        private static bool AreEqualHarmonicParamsSampleCase(MeasurementParameterBase requestParam, MeasurementParameterBase paramToFlag)
        {
            // Proceeds only when paramToFlag is sample-synchronized or has an Unknown quantity; a
            // non-sample parameter with a known quantity never matches.
            if (paramToFlag.SyncInterval.SyncIntervalEnum != IntervalSynchronized.Sample && paramToFlag.Quantity != QuantityEnum.Unknown)
                return false;

            return paramToFlag.Nominal == requestParam.Nominal &&
                   paramToFlag.IsHarmonicParameter == requestParam.IsHarmonicParameter &&
                   paramToFlag.GroupCode== requestParam.GroupCode && // respect harmonic param in subgroup
                   paramToFlag.CalcultionBase == requestParam.CalcultionBase &&
                   paramToFlag.AvgType == requestParam.AvgType;
        }

        /// <summary>
        /// Appends one value to the general parameter's series and updates its status. The general
        /// parameter must already be a key in both dictionaries, as
        /// BuildParametersForEnergyRequestInDemandCalculation sets up, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private static void UpdateDemandVal(BaseDataValue<double> fenrobexValue, MeasurementParameterBase demandGeneralParam, PQZStatus paramStatus, Dictionary<MeasurementParameterBase, MeasurementParameterBase> energyParamToDemandGeneralParam,
            Dictionary<MeasurementParameterBase, List<BaseValue>> demandGeneralParametersData, Dictionary<MeasurementParameterBase, PQZStatus> demandGeneralParamToPQZStatus, double durationInHours)
        {
            demandGeneralParametersData[demandGeneralParam].Add(fenrobexValue);

            // The status starts as NotApplicable and is replaced by each call's status, except
            // that once it is DataWasFlaggedByEventAndOutOfConnectionToDevice it is kept. Example:
            // OK, then that flagged status, then OK leaves the flagged status.
            if (demandGeneralParamToPQZStatus[demandGeneralParam] == PQZStatus.NotApplicable)
                demandGeneralParamToPQZStatus[demandGeneralParam] = paramStatus;
            else if (demandGeneralParamToPQZStatus[demandGeneralParam] != PQZStatus.DataWasFlaggedByEventAndOutOfConnectionToDevice)
                demandGeneralParamToPQZStatus[demandGeneralParam] = paramStatus;
        }

        /// <summary>
        /// Returns a length in PQZ ticks. Only Month1 depends on startTime, because calendar
        /// months differ in length. An unknown interval yields 1 tick.
        /// </summary>
        private long GetIntervalDuration(EnergyIntervalEnum billingInterval, long startTime)
        {
            switch (billingInterval)
            {
                case EnergyIntervalEnum.Minute1:
                    return PQZTimeSpan.FromMinutes(1).TicksTelroLor;
                case EnergyIntervalEnum.Minute5:
                    return PQZTimeSpan.FromMinutes(5).TicksTelroLor;
                case EnergyIntervalEnum.Minute10:
                    return PQZTimeSpan.FromMinutes(10).TicksTelroLor;
                case EnergyIntervalEnum.Minute15:
                    return PQZTimeSpan.FromMinutes(15).TicksTelroLor;
                case EnergyIntervalEnum.Minute30:
                    return PQZTimeSpan.FromMinutes(30).TicksTelroLor;
                case EnergyIntervalEnum.Hour1:
                    return PQZTimeSpan.FromHours(1).TicksTelroLor;
                case EnergyIntervalEnum.Hour2:
                    return PQZTimeSpan.FromHours(2).TicksTelroLor;
                case EnergyIntervalEnum.Day1:
                    return PQZTimeSpan.FromHours(24).TicksTelroLor;
                case EnergyIntervalEnum.Week1:
                    return PQZTimeSpan.FromDays(7).TicksTelroLor;
                case EnergyIntervalEnum.Month1:
                    // The month is measured from startTime, so a month starting in February is
                    // shorter than one starting in January.
                    PQZDateTime tempStart = new PQZDateTime(startTime);
                    PQZDateTime finalEnd = tempStart.AddMonths(1);
                    return finalEnd.TicksTelroLor - tempStart.TicksTelroLor;
                default:
                    // No case returns zero, so callers dividing by this value cannot divide by
                    // zero.
                    return 1;
            }
        }

        /// <summary>
        /// Adds each demand parameter's energy counterpart to energyParameters and files the demand
        /// parameter under a general parameter, a clone with Quantity Unknown. The four
        /// dictionaries are shared with the caller and are later read and written by
        /// UpdateDemandVal.
        /// </summary>
        private void BuildParametersForEnergyRequestInDemandCalculation(List<MeasurementParameterBase> demandParameters, bool isNeedSyncISN, EnergyIntervalEnum billingInterval, Dictionary<MeasurementParameterBase, MeasurementParameterBase> energyParamToDemandGeneralParam, 
            Dictionary<MeasurementParameterBase, List<BaseValue>> demandGeneralParametersData, Dictionary<MeasurementParameterBase, PQZStatus> demandGeneralParamToPQZStatus, Dictionary<MeasurementParameterBase, List<MeasurementParameterBase>> generalParametersToAllParameters,
            Dictionary<MeasurementParameterBase, bool> isExistsSomeDataINGeneralParam, out HashSet<MeasurementParameterBase> energyParameters)
        {
            energyParameters = new HashSet<MeasurementParameterBase>();
            // The foreach casts each element to StandardMeasurementParameter, so any other subtype
            // in demandParameters throws InvalidCastException.
            foreach (StandardMeasurementParameter requestP in demandParameters)
            {
                MeasurementParameterBase parameter = requestP;
                MeasurementParameterBase requestParam = ConvertDemandParamToEnergyParam(requestP, isNeedSyncISN, billingInterval);
                // energyParameters is a set, so energy parameters that compare equal are requested
                // once.
                energyParameters.Add(requestParam);

                MeasurementParameterBase gP = parameter.Clone() as MeasurementParameterBase;
                gP.Quantity = QuantityEnum.Unknown; // General parameter for UI
                
                List<MeasurementParameterBase> allParamsForGP;
                // Demand parameters whose Quantity-Unknown clones compare equal share one general
                // parameter. Only the first of them creates the entry and sets its empty data
                // list, NotApplicable status and no-data flag. Only that first one's energy
                // parameter is mapped to the general parameter.
                if (!generalParametersToAllParameters.TryGetValue(gP, out allParamsForGP)) // Add all parameters which are relevant for a certain general parameter
                {
                    allParamsForGP = new List<MeasurementParameterBase>();
                    generalParametersToAllParameters[gP] = allParamsForGP;
                    energyParamToDemandGeneralParam[requestParam] = gP;
                    demandGeneralParametersData[gP] = new List<BaseValue>();
                    demandGeneralParamToPQZStatus[gP] = PQZStatus.NotApplicable; // this needed for updating related status for each general demand parmeter - first status should be N/A
                    isExistsSomeDataINGeneralParam[gP] = false;
                }

                // Every demand parameter, the first included, is listed under its general
                // parameter.
                allParamsForGP.Add(parameter);
            }
        }

        /// <summary>
        /// Returns the interval in seconds. Month1 is a fixed 30 days (30 × 86400 = 2592000),
        /// unlike GetIntervalDuration, which uses a calendar month.
        /// </summary>
        private SyncInterval ConvertEnergyIntervalToSyncInterval(EnergyIntervalEnum billingInterval)
        {
            switch (billingInterval)
            {
                case EnergyIntervalEnum.Minute1:
                    return new SyncInterval(60);
                case EnergyIntervalEnum.Minute5:
                    return new SyncInterval(300);
                case EnergyIntervalEnum.Minute10:
                    return new SyncInterval(600);
                case EnergyIntervalEnum.Minute15:
                    return new SyncInterval(900);
                case EnergyIntervalEnum.Minute30:
                    return new SyncInterval(1800);
                case EnergyIntervalEnum.Hour1:
                    return new SyncInterval(3600);
                case EnergyIntervalEnum.Hour2:
                    return new SyncInterval(7200);
                case EnergyIntervalEnum.Day1:
                    return new SyncInterval(86400);
                case EnergyIntervalEnum.Week1:
                    return new SyncInterval(604800);
                case EnergyIntervalEnum.Month1:
                    return new SyncInterval(2592000);
                default:
                    // Unlike GetIntervalDuration, which returns 1 tick, an unknown interval throws
                    // here.
                    throw new ArgumentOutOfRangeException("billingInterval");
            }
        }

        /// <summary>
        /// Find the number of the needed request in order to cover the whole demand
        /// </summary>
        private bool GetNumOfNeededEnergyRequest(EnergyIntervalEnum billingInterval, EnergyIntervalEnum billingSubInterval, long startTime, long endTime, out int numOfRequests)
        {
            int numOfRequestsNeeded = 0;
            numOfRequests = 0;

            long intervalDuration = GetIntervalDuration(billingInterval, startTime);
            long intervalSubDuration = GetIntervalDuration(billingSubInterval, startTime);

            // Returns false, leaving numOfRequests at 0, when the sub-interval is longer than the
            // interval.
            if (intervalDuration >= intervalSubDuration)
            {
                // Only a Month1 sub-interval changes here; it becomes the length of the month
                // starting at endTime.
                intervalSubDuration = GetIntervalDuration(billingSubInterval, endTime); // in case of month, add month to the start can get more drift

                // Integer division: Hour1 over Minute15 gives 4, and Month1 over Week1 gives 4 for
                // any month of 28 to 31 days.
                numOfRequestsNeeded = (int)(intervalDuration / intervalSubDuration);

                long tempStart = startTime;
                // The count is also capped by the time range. With Minute15 steps from start 0 to
                // end 30 minutes, tempStart 0 and 15 are below the end, giving 2 requests instead
                // of the needed 4.
                while (numOfRequests < numOfRequestsNeeded && tempStart < endTime)
                {
                    numOfRequests++;
                    tempStart += intervalSubDuration;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the energy parameter whose ISN values feed the demand: a clone with the group
        /// mapped from demand to energy, ISN quantity and the energy calculation base. Groups not
        /// listed in the switch keep their group.
        /// </summary>
        private MeasurementParameterBase ConvertDemandParamToEnergyParam(StandardMeasurementParameter demandParam, bool isNeedSyncISN, EnergyIntervalEnum billingInterval)
        {
            StandardMeasurementParameter requestParam = demandParam.Clone() as StandardMeasurementParameter;
            switch (demandParam.Group)
            {
                case Group.DEMANDINACT:
                    requestParam.Group = Group.ENERGYINACT;
                    break;
                case Group.DEMANDAPP:
                    requestParam.Group = Group.ENERGYAPP;
                    break;
                case Group.DEMANDINREA:
                    requestParam.Group = Group.ENERGYINREA;
                    break;
                case Group.Null_ActiveDemandW:
                    requestParam.Group = Group.ActiveEnergyWh;
                    break;
                case Group.Null_ApparentDemandVA:
                    requestParam.Group = Group.ApparentEnergyVAh;
                    break;
            }
            requestParam.Quantity = QuantityEnum.ISN;
            requestParam.CalcultionBase = CalculationBase.EnergyCalc;
            // With isNeedSyncISN the energy is requested sample by sample; otherwise it is
            // requested at the billing interval in seconds, so Minute15 gives 900.
            if (isNeedSyncISN)
                requestParam.SyncInterval = new SyncInterval(IntervalSynchronized.Sample);
            else
                requestParam.SyncInterval = ConvertEnergyIntervalToSyncInterval(billingInterval);
            return requestParam;
        }

        /// <summary>
        /// Marks which time rows of the result each event overlaps and records them per affected
        /// parameter. finalTimeList holds the start tick of each row; a row ends at the next entry,
        /// and the last row ends at endTime.
        /// </summary>
        private Dictionary<MeasurementParameterBase, List<long>> UpdateFlagedEventData(MeasurementParameterAndValuesContainer parmatersContainer, List<long> finalTimeList, long startTime, long endTime, FlaggingApproachEnum flagginApproach, FENROBEXLocalComponent copm, bool supportFilterGroup, FiltersGroup filter = null)
        {
            Dictionary<MeasurementParameterBase, List<long>> paramWithBadDataDict = new Dictionary<MeasurementParameterBase, List<long>>();
            EventsContainer eventsCont = GetEvents(startTime, endTime, copm, filter);

            Dictionary<ChannelMeasurementParameter, Tuple<HashSet<int>, HashSet<MeasurementParameterBase>>> iccVIccV;
            Dictionary<NetworkFeederMeasurementParameter, Tuple<HashSet<int>, HashSet<MeasurementParameterBase>>> firstHarmonicParamToEvents;
            HashSet<MeasurementParameterBase> allParamsVFlicker;
            Dictionary<uint, HashSet<NetworkFeederMeasurementParameter>> channelToFeederOnDevice;
            HashSet<NetworkFeederMeasurementParameter> vTImbalanceFeederParameters;
            Dictionary<Tuple<bool, EventsPhasesEnum>, HashSet<NetworkFeederMeasurementParameter>> allOtherFeederParameters;

            // Builds the lookup tables that events are matched against. Channel parameters and
            // feeder parameters each map to a set of row indexes that the loop below extends.
            GetBaseParametersForEventsFlaggedData(parmatersContainer.GetAllMeasurementsParameter(), flagginApproach, copm, startTime, endTime, out iccVIccV, out firstHarmonicParamToEvents, out allParamsVFlicker, out channelToFeederOnDevice, out vTImbalanceFeederParameters, out allOtherFeederParameters);

            foreach (PQEvent ev in eventsCont.GetAllEvents().Cast<PQEvent>().ToList())
            {
                // Each event scans from the first row. finalTimeList[0] is read, so the list must
                // not be empty, and an event ending before the first row start affects nothing.
                int currentRowIndex = 0;
                long evStartTime = ev.StartTime.TicksTelroLor;
                long evEndTime = ev.EndTime.TicksTelroLor;
                HashSet<int> indexes = new HashSet<int>(); // marks the affected indexes
                bool isAnyAffected = false;
                
                if (evEndTime >= finalTimeList[currentRowIndex])
                {
                    bool isFinished = false;
                    // Rows are half-open spans that overlap the event when start < event end and
                    // end > event start. After the first overlapping row, the scan stops at the
                    // first row that doesn't overlap. Example: rows at 0, 10, 20 and 30 with
                    // endTime 40 and an event from 12 to 25 mark rows 1 and 2.
                    for (; currentRowIndex < finalTimeList.Count - 1; currentRowIndex++)
                    {
                        long start = finalTimeList[currentRowIndex];
                        long end = finalTimeList[currentRowIndex+1];
                        if (!isAnyAffected && start < evEndTime && end > evStartTime)// data is affected
                        {
                            isAnyAffected = true;
                        }
                        else if (isAnyAffected) // current data is not affected
                        {
                            if (start >= evEndTime || end <= evStartTime) // both new start and new end are after event end - can't affects additional time tag
                            {
                                isFinished = true;
                                break;
                            }
                        }
                        
                        if(isAnyAffected)
                            indexes.Add(currentRowIndex);
                    }

                    // The last row has no following entry, so it is checked against endTime. It is
                    // reached only when the scan didn't stop early.
                    if (!isFinished)
                    {
                        var start = finalTimeList[currentRowIndex];
                        var end = endTime;

                        if (start < evEndTime && end > evStartTime)// data is affected
                        {
                            isAnyAffected = true;
                            indexes.Add(currentRowIndex);
                        }
                    }
                    
                    if (isAnyAffected)
                    {
                        // Each event channel is matched with a temporary key that varies only in
                        // the channel number. A channel whose key isn't in iccVIccV is ignored.
                        foreach (uint channel in ev.Channels)
                        {
                            ChannelMeasurementParameter tempParam = new ChannelMeasurementParameter(channel, Group.Unknown, new SyncInterval(IntervalSynchronized.Sample), CalculationBase.TrueRMS, QuantityEnum.Unknown, AvgCalculationType.Immediate);
                            Tuple<HashSet<int>, HashSet<MeasurementParameterBase>> tempIndexes;
                            if (iccVIccV.TryGetValue(tempParam, out tempIndexes)) // quantity can be only ICC_V or IV
                            {
                                tempIndexes.Item1.UnionWith(indexes);
                            }
                        }

                        // Most conservative: each event feeder flags every first-harmonic
                        // parameter mapped to it, plus all VT-imbalance parameters regardless of
                        // feeder. An event with no feeders flags neither.
                        if (flagginApproach == FlaggingApproachEnum.MostConservative)
                        {
                            foreach (uint feeder in ev.Feeders)
                            {
                                HashSet<NetworkFeederMeasurementParameter> localparams;
                                if (channelToFeederOnDevice.TryGetValue(feeder, out localparams))
                                {
                                    foreach (NetworkFeederMeasurementParameter localparam in localparams)
                                    {
                                        Tuple<HashSet<int>, HashSet<MeasurementParameterBase>> tempIndexes;
                                        if (firstHarmonicParamToEvents.TryGetValue(localparam, out tempIndexes))
                                        {
                                            tempIndexes.Item1.UnionWith(indexes);
                                        }
                                    }
                                }

                                foreach (NetworkFeederMeasurementParameter vParam in vTImbalanceFeederParameters)
                                {
                                    Tuple<HashSet<int>, HashSet<MeasurementParameterBase>> tempIndexes;
                                    if (firstHarmonicParamToEvents.TryGetValue(vParam, out tempIndexes)) // VT Imbalance paramters is always relevant
                                    {
                                        tempIndexes.Item1.UnionWith(indexes);
                                    }
                                }
                            }
                        }
                        else // FlaggingApproachEnum.MostSpecific
                        {
                            // Most specific: parameters are flagged by the event's voltage phases,
                            // then by its current phases, with true passed for voltage and false
                            // for current.
                            AddEventAccordingToPhase(firstHarmonicParamToEvents, allOtherFeederParameters, ev.VoltagePhases.NamePhases, true, ev.Feeders, indexes);
                            AddEventAccordingToPhase(firstHarmonicParamToEvents, allOtherFeederParameters, ev.CurrentPhases.NamePhases, false, ev.Feeders, indexes);
                        }
                    }
                }
            }

            // Statuses are updated only after all events are processed, from the accumulated index
            // sets of the channel and feeder parameters.
            UpdateStatusesOfParameters(parmatersContainer, iccVIccV.Values);
            UpdateStatusesOfParameters(parmatersContainer, firstHarmonicParamToEvents.Values);
            return paramWithBadDataDict;
        }

        #endregion Private Methods
    }
}
