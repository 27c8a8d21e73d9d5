/*
 * Turns stored energy readings into demand (average power) series for a set of demand parameters,
 * then returns their time slots and values. The one method reads the component's input and output
 * interval settings and widens the requested window backwards. It fetches energy records in one or
 * more offset requests through GetDataAsync and divides each energy sample by the demand interval
 * length in hours. Demand values gather in per-parameter dictionaries filled by
 * BuildParametersForEnergyRequestInDemandCalculation and updated through UpdateDemandVal. They are
 * then either copied straight into the caller's container or resampled onto a synchronized slot
 * list through SynchronizeUtils, and the container is returned with the start and end tick lists.
 */
#region  Using region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.DataComposer.ParametersComposer;
using FENROBEX.Server.MathProcessor;
using FENROBEX.Server.MathProcessor.Data;
using TelroLor;

#endregion

namespace FENROBEX.Server.Managers.DataComposer
{
    #region  Class DataComposerManager
    public partial class DataComposerManager : FENROBEX.Service.FENROBEXService
    {
        #region  BuildTimeListForEnergyCase

        /// <summary>
        /// Returns a tuple of start ticks, end ticks, the last end tick and the same container
        /// passed in as parmatersContainer, which is filled in place. The syncDuration and
        /// noSyncNeeded arguments are assigned before they are read, so their incoming values play
        /// no part. finalStartTimeList and finalEndTimeList are used as given only when non-empty.
        /// </summary>
        private async Task<Tuple<List<long>, List<long>, long, MeasurementParameterAndValuesContainer>>
            BuildTimeListForEnergyCaseAndDemandNotClculatedInDBWithReqInDemandClc(
                FENROBEXLocalComponent localComp,
                long startTimeOriginal,
                long endTimeOriginal,
                List<MeasurementParameterBase> demandParameters,
                MeasurementParameterAndValuesContainer parmatersContainer, long timeShift,
                PQZTimeSpan syncDuration, long startTimeAfterShift, long endTimeAfterShift, bool noSyncNeeded, List<long> finalStartTimeList,
                List<long> finalEndTimeList, int wishNumOfPoints,TimeZoneInfo timeZoneInfo,long clientUTCOffset,bool isMondayStartOfWeek)
        {
            // Set by SyncDataOverlapCase and overwritten for each demand parameter, so it only
            // reflects the parameter currently being added.
            bool wasThereSkippedSamples = false;
            List<long> startTimeList;
            List<long> endTimeList;
            Tuple<List<long>, List<long>, long, MeasurementParameterAndValuesContainer> result = null;

            startTimeList = new List<long>();
            endTimeList = new List<long>();
            // Tracks the end of the latest demand slot seen: the last collected timestamp plus one
            // demand interval.
            long lastEndTimeForDemand = 0;

            #region Handling the case of Energy demand calculation with request

            // Both interval settings are read from the component's last known configuration as one
            // byte each and cast to EnergyIntervalEnum; when a setting is not found, the 15-minute
            // default is kept.
            StandardConfiguration active_Power_Energy_Interval_INConfig =
                new StandardConfiguration(
                    StandardConfigurationEnum.ActivePower_Energy_Interval_ForDemand_Calc_IN,
                    FENROBEXType.UINT1);
            EnergyIntervalEnum activePowerEnergyIntervalINConfig =
                EnergyIntervalEnum.Minute15;
            byte temp1byte;
            if (localComp.TryGetLastConfiguration(active_Power_Energy_Interval_INConfig,
                out temp1byte))
            {
                activePowerEnergyIntervalINConfig = (EnergyIntervalEnum)temp1byte;
            }

            StandardConfiguration active_Power_Energy_Interval_OUTConfig =
                new StandardConfiguration(
                    StandardConfigurationEnum.ActivePower_Energy_Interval_ForDemand_Calc_OUT,
                    FENROBEXType.UINT1);
            EnergyIntervalEnum activePowerEnergyIntervalOUTConfig =
                EnergyIntervalEnum.Minute15;
            byte temp2byte;
            if (localComp.TryGetLastConfiguration(active_Power_Energy_Interval_OUTConfig,
                out temp2byte))
            {
                activePowerEnergyIntervalOUTConfig = (EnergyIntervalEnum)temp2byte;
            }

            // The first dictionary is looked up by the energy parameter of each returned record to
            // find its demand parameter. The others are keyed by demand parameter and hold the
            // collected values, the status, the calculated parameters to output, and whether any
            // usable data arrived.
            Dictionary<MeasurementParameterBase, MeasurementParameterBase>
                originalEnergyParameterByDemandParameter =
                    new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();
            Dictionary<MeasurementParameterBase, List<BaseValue>>
                valuesOfDemandCalcParametersByDemandParameter =
                    new Dictionary<MeasurementParameterBase, List<BaseValue>>();
            Dictionary<MeasurementParameterBase, PQZStatus>
                demandCalcParametersStatusByDemandParameter =
                    new Dictionary<MeasurementParameterBase, PQZStatus>();
            Dictionary<MeasurementParameterBase, List<MeasurementParameterBase>>
                demandCalcParametersListByDemandParameter =
                    new Dictionary<MeasurementParameterBase, List<MeasurementParameterBase>>();
            Dictionary<MeasurementParameterBase, bool> isDataExistsByDemandParameter =
                new Dictionary<MeasurementParameterBase, bool>();
            // Receives the timestamp of every energy sample processed, in the order the nested
            // loop visits them; it later becomes the start list.
            List<long> timeTickListForDemandClcWithNotDataInEnergy = new List<long>();

            long demandIntervalDuration =
                GetIntervalDuration(activePowerEnergyIntervalINConfig, startTimeAfterShift);
            long energyIntervalDuration =
                GetIntervalDuration(activePowerEnergyIntervalOUTConfig, startTimeAfterShift);
            // Moves the start back before the first slot. Example: a 15-minute demand interval and
            // a 5-minute energy interval give start + 5 - 15, ten minutes earlier; equal 15-minute
            // intervals move it back a full 15 minutes.
            if (energyIntervalDuration < demandIntervalDuration)
            {
                startTimeAfterShift += energyIntervalDuration;
                startTimeAfterShift -= demandIntervalDuration;
            }
            else
            {
                startTimeAfterShift -= energyIntervalDuration;
            }

            int interInterval;
            // interInterval is how many energy requests are made, each offset by one energy
            // interval; when the helper reports failure a single request is made.
            if (
                !GetNumOfNeededEnergyRequest(activePowerEnergyIntervalINConfig,
                    activePowerEnergyIntervalOUTConfig, startTimeAfterShift, endTimeAfterShift,
                    out interInterval))
            {
                interInterval = 1;
            }

            long demandClcInterval =
                GetIntervalDuration(activePowerEnergyIntervalINConfig, startTimeAfterShift);

            // Only the request start advances between requests; the end stays fixed for every
            // request.
            long energyStartTimeAfterShift = startTimeAfterShift;
            long energyEndTimeAfterShift = endTimeAfterShift;

            HashSet<MeasurementParameterBase> energyRequestParameters;
            // Fills the dictionaries above and yields the set of energy parameters to request for
            // all demand parameters at once.
            BuildParametersForEnergyRequestInDemandCalculation(demandParameters, false,
                activePowerEnergyIntervalINConfig, originalEnergyParameterByDemandParameter,
                valuesOfDemandCalcParametersByDemandParameter,
                demandCalcParametersStatusByDemandParameter,
                demandCalcParametersListByDemandParameter, isDataExistsByDemandParameter,
                out energyRequestParameters);

            // Holds one record per request; index i is the request whose start was advanced by i
            // energy intervals, the interval being taken from the OUT setting at the end time.
            BaseDataRecord[] energyRecordArray = new BaseDataRecord[interInterval];
            long energyInterval = GetIntervalDuration(activePowerEnergyIntervalOUTConfig,
                energyEndTimeAfterShift);
            for (int i = 0; i < interInterval; i++)
            {
                Tuple<BaseDataRecord, Dictionary<MeasurementParameterBase, SyncInterval>>
                    baseDataRecordAndSyncIntervalByParameterTuple = await GetDataAsync(
                    new GetBaseDataRecord(localComp.CompGuid, energyStartTimeAfterShift,
                        energyEndTimeAfterShift,
                        energyRequestParameters.ToList(),
                        CalculationTypeEnum.BaseRequest), false, false);
                energyRecordArray[i] = baseDataRecordAndSyncIntervalByParameterTuple.Item1;
                // Example: with interInterval 3 and a 5-minute energy interval, the requests start
                // at the shifted start and 5 and 10 minutes later, all ending at
                // endTimeAfterShift.
                energyStartTimeAfterShift += energyInterval;
            }

            // The point count of the first record bounds the outer loop; for records with fewer
            // timestamps, the index checks below skip the missing points.
            var numOfDataPointsInEachInterval =
                (int)(energyRecordArray.First().DataTimeStamps.Count);

            PQZTimeSpan intervlDurationInPQZTicks =
                PQZTimeSpan.FromPQZTicks(demandClcInterval);

            // Energy is divided by this hour length to get demand; a 15-minute interval gives
            // 0.25, so an energy value of 250 becomes a demand of 1000.
            double intervlDurationAsHours =
                intervlDurationInPQZTicks.TotalHours;

            BaseDataRecord dataRecord;
            // Visits the records point by point: sample 0 of every record, then sample 1 of every
            // record, and so on, so values and timestamps are appended in that interleaved order.
            for (int calclNum = 0; calclNum < numOfDataPointsInEachInterval; calclNum++)
            {
                for (int interIntervalNum = 0; interIntervalNum < energyRecordArray.Length; interIntervalNum++)
                {
                    dataRecord = energyRecordArray[interIntervalNum];

                    //Update calculation list by demand parameter
                    foreach (MeasurementParameterAndValues energyParameterAndValues in dataRecord.MeasurementContainer
                        .GetAllMeasurementsParameterAndValues())
                    {
                        // Every energy parameter returned by a record is expected to have been
                        // mapped by the builder; the indexer throws KeyNotFoundException
                        // otherwise.
                        MeasurementParameterBase demandParameter =
                            originalEnergyParameterByDemandParameter[
                                energyParameterAndValues.MeasurementParameter];
                        if (calclNum < dataRecord.DataTimeStamps.Count)
                        {
                            // A parameter whose whole series is marked bad contributes a NaN with
                            // bad status and Uninitialized as its status, without setting the
                            // data-exists flag.
                            if (energyParameterAndValues.Status == PQZStatus.BadData)
                            {
                                UpdateDemandVal(
                                    new BaseDataValue<double>(double.NaN, FENROBEXType.REAL8,
                                        DataValueStatus.BadData), demandParameter,
                                    PQZStatus.Uninitialized, originalEnergyParameterByDemandParameter,
                                    valuesOfDemandCalcParametersByDemandParameter, demandCalcParametersStatusByDemandParameter,
                                    intervlDurationAsHours);
                            }
                            else
                            {
                                // Any parameter not marked wholly bad counts as having data, even
                                // if every individual sample turns out bad.
                                isDataExistsByDemandParameter[demandParameter] = true;
                                var energyValueAsDouble =
                                    energyParameterAndValues.MeasurementValues[calclNum] as
                                        BaseDataValue<float>;
                                if (energyValueAsDouble.Status !=
                                    DataValueStatus.BadData)
                                {
                                    // Energy samples arrive as float values and become double
                                    // demand values by dividing by the interval in hours, keeping
                                    // each sample's own status.
                                    UpdateDemandVal(
                                        new BaseDataValue<double>(
                                            energyValueAsDouble.Value / intervlDurationAsHours, FENROBEXType.REAL8,
                                            energyValueAsDouble.Status), demandParameter,
                                        energyParameterAndValues.Status, originalEnergyParameterByDemandParameter,
                                        valuesOfDemandCalcParametersByDemandParameter,
                                        demandCalcParametersStatusByDemandParameter,
                                        intervlDurationAsHours);
                                }
                                else
                                {
                                    UpdateDemandVal(
                                        new BaseDataValue<double>(Double.NaN, FENROBEXType.REAL8,
                                            DataValueStatus.BadData), demandParameter,
                                        energyParameterAndValues.Status, originalEnergyParameterByDemandParameter,
                                        valuesOfDemandCalcParametersByDemandParameter,
                                        demandCalcParametersStatusByDemandParameter,
                                        intervlDurationAsHours);
                                }
                            }
                        }
                    }

                    // A timestamp is added once per record and point, not once per parameter, and
                    // only when the point index exists in that record.
                    if ((dataRecord.DataTimeStamps.Count > 0) &&
                        (calclNum < dataRecord.DataTimeStamps.Count))
                    {
                        PQZDateTime currentTime =
                            dataRecord.DataTimeStamps[calclNum];
                        long currentTicks = currentTime.TicksTelroLor;
                        timeTickListForDemandClcWithNotDataInEnergy.Add(currentTicks);
                        // Overwritten on each pass, so after the loop it holds the last visited
                        // timestamp plus one demand interval.
                        lastEndTimeForDemand = currentTicks + demandClcInterval;
                    }
                }
            }

            // Demand parameters that never received usable data are added to the container with no
            // values and BadData status, once for each calculated parameter they produce.
            foreach (
                KeyValuePair<MeasurementParameterBase, bool> keyAndValIsDataExistsByDemandParameter in
                isDataExistsByDemandParameter)
            {
                if (!keyAndValIsDataExistsByDemandParameter.Value)
                {
                    List<MeasurementParameterBase> parameterList =
                        demandCalcParametersListByDemandParameter[
                            keyAndValIsDataExistsByDemandParameter.Key];
                    foreach (MeasurementParameterBase measuremntParameter in parameterList)
                    {
                        parmatersContainer.Add(measuremntParameter, null,
                            PQZStatus.BadData);
                    }
                }
            }

            // startTimeList now refers to the same list object as the tick list, not a copy, so a
            // change made through one name is seen through the other.
            startTimeList = timeTickListForDemandClcWithNotDataInEnergy;

            if (startTimeList.Count > 0)
            {
                // Each end is the next start, and the last end is lastEndTimeForDemand. Because
                // the two lists are one object, element j read for an end has already been
                // shifted. Example: ticks 100, 200, 300 with shift 10 and demand interval 100 give
                // starts 90, 190, 290 and ends 190, 290, 390.
                if (timeShift != 0)
                {
                    startTimeList[0] = startTimeList[0] - timeShift;
                    for (int j = 1; j < startTimeList.Count; j++)
                    {
                        startTimeList[j] = startTimeList[j] - timeShift;

                        endTimeList.Add(
                            timeTickListForDemandClcWithNotDataInEnergy[j]);
                    }

                    lastEndTimeForDemand -= timeShift;

                    endTimeList.Add(lastEndTimeForDemand);
                }
                else
                {
                    // Same pairing without a shift: ticks 100, 200, 300 give ends 200, 300 and
                    // then lastEndTimeForDemand.
                    for (int j = 1; j < startTimeList.Count; j++)
                    {
                        endTimeList.Add(
                            timeTickListForDemandClcWithNotDataInEnergy[j]);
                    }

                    endTimeList.Add(lastEndTimeForDemand);
                }
            }

            // The sync duration comes from the first demand parameter, the original requested
            // range and the wished number of points; a zero result means the demand slots are
            // returned as they are.
            syncDuration = BaseParametersComposer.InitSyncDurationNotEnergyCase(demandParameters.First(),
                startTimeOriginal, endTimeOriginal, wishNumOfPoints);
            noSyncNeeded = syncDuration.TicksTelroLor == 0;

            if (noSyncNeeded)
            {
                // Only parameters with data are copied. Values are narrowed from double to float,
                // and the same content is added under every calculated parameter of the demand
                // parameter, with the status collected for it.
                foreach (KeyValuePair<MeasurementParameterBase, List<BaseValue>> keyAndValues in
                    valuesOfDemandCalcParametersByDemandParameter)
                {
                    List<MeasurementParameterBase> parameterList =
                        demandCalcParametersListByDemandParameter[keyAndValues.Key];
                    if (isDataExistsByDemandParameter[keyAndValues.Key])
                    {
                        foreach (MeasurementParameterBase demandCalcParam in parameterList)
                        {
                            List<BaseValue> listOfValues = new List<BaseValue>();
                            for (int k = 0; k < keyAndValues.Value.Count; k++)
                            {
                                BaseDataValue<double> demandValue =
                                    keyAndValues.Value[k] as BaseDataValue<double>;
                                listOfValues.Add(new BaseDataValue<float>((float)demandValue.Value,
                                    FENROBEXType.REAL4, demandValue.Status));
                            }

                            parmatersContainer.Add(demandCalcParam, listOfValues,
                                demandCalcParametersStatusByDemandParameter[keyAndValues.Key]);
                        }
                    }
                }

                // In this branch the returned times are the demand slots built above, and the last
                // end is the last demand slot end.
                result = new Tuple<List<long>, List<long>, long, MeasurementParameterAndValuesContainer>(startTimeList,
                   endTimeList, lastEndTimeForDemand, parmatersContainer);
            }
            else
            {
                // For any sync type other than ISCYC, the duration is replaced by the parameter's
                // fixed interval in seconds; for ISCYC the derived duration is kept.
                if (demandParameters.First().SyncInterval.SyncIntervalEnum != IntervalSynchronized.ISCYC)
                {
                    syncDuration =
                        PQZTimeSpan.FromSeconds(demandParameters.First().SyncInterval.TimeIntervalInSec);
                }

                // A non-empty final slot list from the caller is reused as it is. Otherwise one is
                // built from the shifted start, the time zone, the UTC offset and the week-start
                // setting, and the helper's lastEndTime output is not used here.
                if (finalStartTimeList == null || finalStartTimeList.Count == 0)
                {
                    finalStartTimeList = new List<long>();
                    finalEndTimeList = new List<long>();
                    DateTime startDateTime;
                    TimeZoneInfo usedTimeZoneInfo;
                    long utcOffset;
                    bool isClientTimeZone;
                    long lastEndTime;
                    TimeSpan gmtOffset = BaseParametersComposer.GetGMTOffsetAndTimeZoneInfo(localComp,
                        startTimeAfterShift, timeZoneInfo, clientUTCOffset, out startDateTime,
                        out usedTimeZoneInfo, out utcOffset, out isClientTimeZone);
                    BaseParametersComposer.BuildTimeListForNotCycleTypeSyncAndNotEnergy(demandParameters.First(),
                        startTimeOriginal, endTimeOriginal, startTimeAfterShift, startTimeAfterShift, timeShift,
                        wishNumOfPoints, clientUTCOffset, isMondayStartOfWeek, syncDuration, gmtOffset,
                        isClientTimeZone, utcOffset, usedTimeZoneInfo, out finalStartTimeList,
                        out finalEndTimeList, out lastEndTime);
                }

                // The sync duration in seconds is handed to every SyncValue as its linear rate
                // numerator.
                double linearRateNumerator = syncDuration.TotalSeconds;

                foreach (KeyValuePair<MeasurementParameterBase, List<MeasurementParameterBase>> keyAndVal in
                    demandCalcParametersListByDemandParameter)
                {
                    if (isDataExistsByDemandParameter[keyAndVal.Key])
                    {
                        StandardMeasurementParameter standardMeasurementParameter =
                            keyAndVal.Key as StandardMeasurementParameter;
                        // One sync action per calculated parameter, and one SyncValue per final
                        // slot, all sharing that action list.
                        List<SyncAction> syncActionListForParameter =
                            new List<SyncAction>();
                        foreach (MeasurementParameterBase demandCalcParam in keyAndVal.Value)
                        {
                            syncActionListForParameter.Add(
                                SynchronizeUtils.InitSyncActionParameter(demandCalcParam, true, true));
                        }

                        List<SyncValue> syncValueList = new List<SyncValue>();
                        for (int i = 0; i < finalStartTimeList.Count; i++)
                        {
                            syncValueList.Add(new SyncValue(syncActionListForParameter,
                                linearRateNumerator));
                        }

                        // Maps the demand values, laid out on the start and end lists, onto the
                        // final slots and fills syncValueList; any skipped sample downgrades the
                        // whole parameter to BadData.
                        SynchronizeUtils.SyncDataOverlapCase(
                            valuesOfDemandCalcParametersByDemandParameter[standardMeasurementParameter],
                            startTimeList, endTimeList, syncDuration, finalStartTimeList,
                            finalEndTimeList, ref syncValueList, out wasThereSkippedSamples);

                        PQZStatus status =
                            demandCalcParametersStatusByDemandParameter[standardMeasurementParameter];
                        if (wasThereSkippedSamples)
                        {
                            status = PQZStatus.BadData;
                        }

                        float nomianlVal;
                        // The success flag of the lookup is not checked; nomianlVal is passed to
                        // the container whatever the lookup left in it.
                        localComp.TryGetNominalConfig(standardMeasurementParameter,
                            startTimeAfterShift,
                            endTimeAfterShift, out nomianlVal);

                        foreach (SyncAction syncAction in syncActionListForParameter)
                        {
                            List<BaseValue> listOfValues =
                                BaseParametersComposer.ConvertDataToListOfBaseValues(
                                    standardMeasurementParameter.Group, syncValueList, syncAction,
                                    standardMeasurementParameter,
                                    new List<Tuple<DataValueStatus, double>>());
                            QuantityEnum quantityType =
                                SynchronizeUtils.ConvertSyncActionToQuantity(syncAction);
                            // Each sync action gives one list of values and one quantity; the
                            // parameter carrying that quantity is added only if it is among the
                            // calculated parameters requested for this demand parameter.
                            MeasurementParameterBase parameterWithDifferentQuantity =
                                MeasurementParamName.GetParamWithDiffrentQuantity(
                                    standardMeasurementParameter,
                                    quantityType);
                            if (keyAndVal.Value.Contains(
                                parameterWithDifferentQuantity))
                            {
                                parmatersContainer.Add(parameterWithDifferentQuantity,
                                    listOfValues, status,
                                    nomianlVal);
                            }
                        }
                    }
                }

                // Here the returned times are the final synchronized slots, and the last end tick
                // is the end of the final slot.
                result = new Tuple<List<long>, List<long>, long, MeasurementParameterAndValuesContainer>(finalStartTimeList,
                    finalEndTimeList, finalEndTimeList.Last(), parmatersContainer);
            }

            #endregion
            return result;
        }
        #endregion
    }
    #endregion
}
