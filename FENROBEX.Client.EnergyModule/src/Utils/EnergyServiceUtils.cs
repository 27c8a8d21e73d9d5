/*
 * Builds server requests for network-feeder measurements (consumption, demand, power factor and
 * real-time energy) and sorts the answers into a caller-owned ConsumptionRawData. Each result is
 * keyed by server, component and feeder number. The usual order is to build instant-configuration
 * records for components whose energy interval is not yet in the caller's map, then let
 * ParseBillingResponse fill that map. After that, one GetBaseDataRecord is built per component
 * grouping, where the grouping key is the component id and its elements are feeder numbers. The
 * Parse methods then copy the OK-status values into the dictionaries of ConsumptionRawData, and
 * FillErrors or ErrorRecord entries set per-component error states. Every GetBaseDataRecord
 * builder reads the local time zone ID and UTC offset, but some of them send long.MinValue through
 * a shorter constructor instead. The name helpers resolve display names through IDataService.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelroLor;
using PQZTimeSpan = TelroLor.PQZTimeSpan;

using FENROBEX.Data.Events;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.EnergyModule;

using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.CommonUI.Data;
using Group = FENROBEX.Data.Measurements.Enums.Group;

namespace FENROBEX.Client.EnergyModule.Utils
{
    /// <summary>
    /// Holds no state of its own: the maps, requests and ConsumptionRawData it fills are created
    /// and passed in by the caller, so two calls only interact through those shared objects.
    /// </summary>
    public static class EnergyServiceUtils
    {
        #region Chart requests
        /// <summary>
        /// Returns one request for the component in compFeedes.Key, carrying two parameters per
        /// feeder at the same interval derived from resolution: summed active consumption
        /// (ENERGYINACT) and average power factor. For example, Resolution.Year maps to IS1DAY,
        /// which sends billing day 0, while Resolution.Today maps to IS1HOUR, which also sends 0.
        /// </summary>
        public static GetBaseDataRecord BuildChartRequest(Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum> timeRange, IGrouping<Guid, uint> compFeedes, Resolution resolution)
        {
            // Parameters are appended per feeder in pairs, so feeders 1 and 2 produce the order
            // consumption-1, PF-1, consumption-2, PF-2.
            var parameters = new List<MeasurementParameterBase>();

            #region Consumption Parameter
            // Item3 of the time range is passed as the billing day only when the chosen interval
            // is IS1MONTH (the billing cycle); for hourly or daily sampling it is forced to 0.
            int billingDay = timeRange.Item3;
            // Unlisted resolutions, and Custom or PreviousPeriod without both start and end, fall
            // back to IS1MONTH here. In that case the billing day from Item3 is kept.
            SyncInterval syncByRes = GetSyncIntervalByResolution(resolution, timeRange.Item1, timeRange.Item2);
            if (syncByRes.SyncIntervalEnum != IntervalSynchronized.IS1MONTH)
            {
                billingDay = 0;
            }
            // An empty grouping still yields a request, just with no parameters.
            foreach (var feeder in compFeedes)
            {
                var consumetionParameter = EnergyUtils.CreateConsumptionParameter(syncByRes, feeder, Group.ENERGYINACT);
                parameters.Add(consumetionParameter);


                // Power factor is requested as an average on the BAUTO calculation base, the
                // same pairing GetCalculationBase and GetQuantityType return for this group.
                var totalPFtotalParameter = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.UP123, Group.PF, syncByRes, CalculationBase.BAUTO, QuantityEnum.QAVG);

                parameters.Add(totalPFtotalParameter);
            }
            #endregion Consumption Parameter

            // The time zone ID and the offset in seconds are both passed to the request, so the
            // server can align sample boundaries to local time.
            Nullable<uint> timezoneIDstd;
            long actualUTCOffset;// Offset from UTC in seconds
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timezoneIDstd, out actualUTCOffset);
            #region Create request
            // The range is sent as the ticks of Item1 and Item2; Item4 of the tuple is not used by
            // this builder.
            var timeReq = new GetBaseDataRecord(
                compFeedes.Key,
                timeRange.Item1.TicksTelroLor,
                timeRange.Item2.TicksTelroLor,
                parameters,
                CalculationTypeEnum.NetworkFeeders,
                billingDay,
                actualUTCOffset,
                null,
                false,
                timezoneIDstd);
            #endregion Create request

            return timeReq;
        }

        /// <summary>
        /// Records the energy interval of each component from an instant-configuration response.
        /// Nothing is written when the response status is not OK, so those components stay
        /// missing from the map and the next BuildBillingIntervalRequest asks for them again.
        /// </summary>
        public static void ParseBillingResponse(
            ref Dictionary<Guid, Tuple<PQZStatus, EnergyIntervalEnum>> compBillingIntervalMap,
            FENROBEXResultStatusPair<FENROBEXResponse> billingResp)
        {
            // Any non-OK response status leaves the map unchanged; there is no partial processing
            // of the records.
            if (billingResp.ResponseStatus == PQZStatus.OK)
            {
                foreach (var rec in billingResp.Response.GetRecords())
                {
                    // An error record still creates a map entry (its status with interval None),
                    // so BuildBillingIntervalRequest will not ask for that component again until
                    // the entry is removed.
                    if (rec is ErrorRecord)
                    {
                        var error = rec as ErrorRecord;
                        compBillingIntervalMap[rec.ObjectID.Value] = new Tuple<PQZStatus, EnergyIntervalEnum>(error.Status, EnergyIntervalEnum.None);
                    }
                    else
                    {
                        var instConfRes = rec as InstantConfigurationRecord;
                        // Records that are neither ErrorRecord nor InstantConfigurationRecord are
                        // ignored.
                        if (instConfRes != null)
                        {
                            byte energyInterval = 0;
                            // When the configuration does not hold the energy interval, nothing is
                            // stored, and the component stays absent from the map so it is
                            // requested again on the next round.
                            if (instConfRes.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.Advanced_EnergyInterval, out energyInterval))
                            {
                                // The byte is cast straight to the enum, so a value with no
                                // matching member is still stored as that number.
                                var interval = (EnergyIntervalEnum)energyInterval;
                                compBillingIntervalMap[rec.ObjectID.Value] = new Tuple<PQZStatus, EnergyIntervalEnum>(PQZStatus.OK, interval);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds to biilingIntervalReq one instant-configuration record per component missing from
        /// compBillingIntervalMap, each asking only for Advanced_EnergyInterval. The map is only
        /// read here, so components listed more than once are each added: the list (A,1),(A,2) with
        /// A unmapped adds two records for A.
        /// </summary>
        public static void BuildBillingIntervalRequest(
            KeyValuePair<ServerCompositeKey, List<Tuple<Guid, uint>>> serverAndComps,
            Dictionary<Guid, Tuple<PQZStatus, EnergyIntervalEnum>> compBillingIntervalMap,
            FENROBEXRequest biilingIntervalReq)
        {
            // Only the component id (Item1) matters; the feeder number and the server key of
            // serverAndComps are not read.
            foreach (var compAndFeeder in serverAndComps.Value)
            {
                if (!compBillingIntervalMap.ContainsKey(compAndFeeder.Item1))
                {
                    var instRec = new GetInstantConfigurationRecord(
                        compAndFeeder.Item1,
                        new List<ConfigurationParameterBase>() { 
                            StandardConfigurationMapping.Instance.GetParameterBase( StandardConfigurationEnum.Advanced_EnergyInterval ) });
                    biilingIntervalReq.AddRecord(instRec);
                }
            }
        }

        /// <summary>
        /// Same as the overload above, for a plain component list without a server key; the same
        /// duplicate behaviour applies.
        /// </summary>
        public static void BuildBillingIntervalRequest(
            List<Tuple<Guid, uint>> components,
            Dictionary<Guid, Tuple<PQZStatus, EnergyIntervalEnum>> compBillingIntervalMap,
            FENROBEXRequest biilingIntervalReq)
        {
            foreach (var compAndFeeder in components)
            {
                if (!compBillingIntervalMap.ContainsKey(compAndFeeder.Item1))
                {
                    var instRec = new GetInstantConfigurationRecord(
                        compAndFeeder.Item1,
                        new List<ConfigurationParameterBase>() { 
                            StandardConfigurationMapping.Instance.GetParameterBase( StandardConfigurationEnum.Advanced_EnergyInterval ) });
                    biilingIntervalReq.AddRecord(instRec);
                }
            }
        }

        /// <summary>
        /// Stores the chart series for one component, keyed by server, component and feeder number.
        /// Parameters without OK status are dropped, and a later entry for the same key
        /// overwrites an earlier one.
        /// </summary>
        public static void ParseChartRawData(ref ConsumptionRawData data, Tuple<ServerCompositeKey, Guid> serverCompKey, MeasurementParameterAndValuesContainer container, List<PQZDateTime> timeVector)
        {
            // The chart time vector is replaced on every call, even when the container has no OK
            // entries, so the last parsed component decides the shared time axis.
            data.ChartTimeVector = timeVector;
            foreach (MeasurementParameterAndValues paramVals in container)
            {
                if (paramVals.Status == PQZStatus.OK)
                {
                    // Only feeder parameters can be keyed, because the feeder number comes from
                    // NetworkFeederMeasurementParameter.
                    var netFeedParam = paramVals.MeasurementParameter as NetworkFeederMeasurementParameter;
                    if (netFeedParam != null)
                    {
                        var nfObje = new Tuple<ServerCompositeKey, Guid, uint>(serverCompKey.Item1, serverCompKey.Item2, netFeedParam.FeederNumber);
                        // Groups other than ENERGYINACT and PF are skipped, which matches the two
                        // groups BuildChartRequest asks for.
                        switch (netFeedParam.Group)
                        {
                            case Group.ENERGYINACT:
                                data.ChartConsumptionParameter[nfObje] = paramVals;
                                break;
                            case Group.PF:
                                data.ChartPFParameter[nfObje] = paramVals;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sorts consumption and demand values into their dictionaries by group, keyed by server,
        /// component and feeder number. Entries without OK status or that are not feeder
        /// parameters are skipped.
        /// </summary>
        public static void ParseRawData(ref ConsumptionRawData data, Tuple<ServerCompositeKey, Guid> serverCompKey, MeasurementParameterAndValuesContainer container, List<PQZDateTime> timeVector)
        {
            // The key pairs the server and component from serverCompKey with the feeder number of
            // each parameter, so the feeders of one component get separate entries.
            foreach (MeasurementParameterAndValues paramVals in container)
            {
                if (paramVals.Status == PQZStatus.OK)
                {
                    var netFeedParam = paramVals.MeasurementParameter as NetworkFeederMeasurementParameter;
                    if (netFeedParam != null)
                    {
                        var nfObje = new Tuple<ServerCompositeKey, Guid, uint>(serverCompKey.Item1, serverCompKey.Item2, netFeedParam.FeederNumber);
                        switch (netFeedParam.Group)
                        {
                            case Group.ENERGYINACT:
                                // Only the active-energy and active-demand entries set the time
                                // vectors. A response that carries only reactive or apparent
                                // values therefore leaves ConsumptionTimeVector and
                                // DemandTimeVector as they were.
                                data.ConsumptionTimeVector = timeVector;
                                data.ConsumptionActiveParameter[nfObje] = paramVals;
                                break;
                            case Group.ENERGYINREA:
                                data.ConsumptionRectiveParameter[nfObje] = paramVals;
                                break;
                            case Group.ENERGYAPP:
                                data.ConsumptionAppParameter[nfObje] = paramVals;
                                break;
                            case Group.DEMANDINACT:
                                data.DemandTimeVector = timeVector;
                                data.DemandActiveParameter[nfObje] = paramVals;
                                break;
                            case Group.DEMANDINREA:
                                data.DemandReactiveParameter[nfObje] = paramVals;
                                break;
                            case Group.DEMANDAPP:
                                data.DemandAppParameter[nfObje] = paramVals;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every component listed for the server gets the same status, overwriting any earlier
        /// state. Feeder numbers are ignored, so several feeders of one component collapse to a
        /// single (server, component) entry.
        /// </summary>
        public static void FillErrors(ConsumptionRawData data, KeyValuePair<ServerCompositeKey, List<Tuple<Guid, uint>>> serverAndComps, PQZStatus errorStatus)
        {
            foreach (var compAndFeeder in serverAndComps.Value)
            {
                var serverCompKey = new Tuple<ServerCompositeKey, Guid>(serverAndComps.Key, compAndFeeder.Item1);
                data.ErrorStates[serverCompKey] = errorStatus;
            }
        }

        /// <summary>
        /// Error records set ErrorStates for their component, and base-data records go to
        /// ParsePFTotalRawData, so only power-factor values are stored here. The component id comes
        /// from each record's ObjectID rather than from serverAndComps.Value.
        /// </summary>
        public static void ParseEnergyResponse(ref ConsumptionRawData er, KeyValuePair<ServerCompositeKey, List<Tuple<Guid, uint>>> serverAndComps, FENROBEXResultStatusPair<FENROBEXResponse> resp)
        {
            var records = resp.Response.GetRecords();
            for (int i = 0; i < records.Count; i++)
            {
                var serverCompKey = new Tuple<ServerCompositeKey, Guid>(serverAndComps.Key, records[i].ObjectID.Value);
                // Records of any other type fall through both branches and are skipped.
                if (records[i] is ErrorRecord)
                {
                    ErrorRecord err = records[i] as ErrorRecord;
                    er.ErrorStates[serverCompKey] = err.Status;
                }
                else if (records[i] is BaseDataRecord)
                {
                    BaseDataRecord bdr = records[i] as BaseDataRecord;
                    ParsePFTotalRawData(ref er, serverCompKey, bdr.MeasurementContainer, bdr.DataTimeStamps);
                }
            }
        }

        /// <summary>
        /// Keeps only OK-status PF values from the container. Its time stamps
        /// are not stored.
        /// </summary>
        private static void ParsePFTotalRawData(ref ConsumptionRawData er, Tuple<ServerCompositeKey, Guid> serverKey, MeasurementParameterAndValuesContainer measurementContainer, List<PQZDateTime> dataTimeStamps)
        {
            foreach (MeasurementParameterAndValues paramVals in measurementContainer)
            {
                if (paramVals.Status == PQZStatus.OK)
                {
                    var netFeedParam = paramVals.MeasurementParameter as NetworkFeederMeasurementParameter;
                    if (netFeedParam != null)
                    {
                        var nfObje = new Tuple<ServerCompositeKey, Guid, uint>(serverKey.Item1, serverKey.Item2, netFeedParam.FeederNumber);
                        // Only Group.PF is stored; any other group in the same container falls
                        // through the switch and is dropped.
                        switch (netFeedParam.Group)
                        {
                            case Group.PF:
                                er.TotalPFParameter[nfObje] = paramVals;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requests average power factor at a fixed 10-minute interval for each feeder of the
        /// component. Billing day 1 and long.MinValue go through the shorter constructor, so no
        /// time zone ID is sent. Item3 and Item4 of timeRange are not read, only the start and end.
        /// </summary>
        public static GetBaseDataRecord BuildPFTotalRequest(Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum> timeRange, IGrouping<Guid, uint> compFeedes)
        {
            var parameters = new List<MeasurementParameterBase>();


            #region PFToatl
            foreach (var feeder in compFeedes)
            {
                var param = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.UP123, Group.PF,
                    new SyncInterval(IntervalSynchronized.IS10MIN), CalculationBase.BAUTO, QuantityEnum.QAVG);
                parameters.Add(param);
            }
            #endregion PFToatl

            Nullable<uint> timezoneIDstd;
            long actualUTCOffset;// Offset from UTC in seconds
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timezoneIDstd, out actualUTCOffset);
            #region Create request
            var timeReq = new GetBaseDataRecord(
                compFeedes.Key,
                timeRange.Item1.TicksTelroLor,
                timeRange.Item2.TicksTelroLor,
                parameters,
                CalculationTypeEnum.NetworkFeeders,
                1,
                long.MinValue);
            #endregion Create request


            return timeReq;
        }

        /// <summary>
        /// Takes a three-item range and asks for monthly active consumption per feeder. Billing day
        /// is fixed at 1 rather than taken from Item3, and the local offset and time zone ID are
        /// sent.
        /// </summary>
        internal static GetBaseDataRecord BuildTotalConsumptionRequest(Tuple<PQZDateTime, PQZDateTime, int> timeRange, IGrouping<Guid, uint> compFeedes)
        {
            var parameters = new List<MeasurementParameterBase>();

            #region Consumption Parameter
            foreach (var feeder in compFeedes)
            {
                var consumetionParameter = EnergyUtils.CreateConsumptionParameter(new SyncInterval(IntervalSynchronized.IS1MONTH), feeder, Group.ENERGYINACT);
                parameters.Add(consumetionParameter);
            }
            #endregion Consumption Parameter

            Nullable<uint> timezoneIDstd;
            long actualUTCOffset;// Offset from UTC in seconds
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timezoneIDstd, out actualUTCOffset);
            #region Create request
            var timeReq = new GetBaseDataRecord(
                compFeedes.Key,
                timeRange.Item1.TicksTelroLor,
                timeRange.Item2.TicksTelroLor,
                parameters,
                CalculationTypeEnum.NetworkFeeders,
                1,
                actualUTCOffset,
                null,
                false,
                timezoneIDstd);
            #endregion Create request

            return timeReq;
        }

        /// <summary>
        /// The interval comes from the caller, for example a demand sync interval, and billing day
        /// is 0, so the samples are not tied to a billing cycle.
        /// </summary>
        internal static GetBaseDataRecord BuildRTConsumptionRequest(Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum> timeRange, IGrouping<Guid, uint> compFeedes, SyncInterval demandTimeSync)
        {
            var parameters = new List<MeasurementParameterBase>();

            #region Consumption Parameter
            foreach (var feeder in compFeedes)
            {
                var consumetionParameter = EnergyUtils.CreateConsumptionParameter(demandTimeSync, feeder, Group.ENERGYINACT);
                parameters.Add(consumetionParameter);
            }
            #endregion Consumption Parameter

            Nullable<uint> timezoneIDstd;
            long actualUTCOffset;// Offset from UTC in seconds
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timezoneIDstd, out actualUTCOffset);
            #region Create request
            var timeReq = new GetBaseDataRecord(
                compFeedes.Key,
                timeRange.Item1.TicksTelroLor,
                timeRange.Item2.TicksTelroLor,
                parameters,
                CalculationTypeEnum.NetworkFeeders,
                0,
                actualUTCOffset,
                null,
                false,
                timezoneIDstd);
            #endregion Create request

            return timeReq;
        }

        /// <summary>
        /// Asks for five summed energy groups per feeder at the caller's interval: active in, real
        /// import total, apparent, reactive in and active out. Two feeders therefore give 10
        /// parameters in that repeating order. The range comes from lastDemandRange, and billing
        /// day is 0.
        /// </summary>
        internal static GetBaseDataRecord BuildRTEnergyRequest(SyncInterval demandTimeSync, Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum> lastDemandRange, IGrouping<Guid, uint> compFeedes)
        {
            var parameters = new List<MeasurementParameterBase>();

            #region RTEnergy
            foreach (var feeder in compFeedes)
            {
                var param = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.UP123, Group.ENERGYINACT,
                    demandTimeSync, CalculationBase.BAUTO, QuantityEnum.QSUM);
                parameters.Add(param);

                param = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.UP123, Group.EnergyRealImportTotalSign,
                    demandTimeSync, CalculationBase.BAUTO, QuantityEnum.QSUM);
                parameters.Add(param);


                param = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.UP123, Group.ENERGYAPP,
                    demandTimeSync, CalculationBase.BAUTO, QuantityEnum.QSUM);
                parameters.Add(param);

                param = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.UP123, Group.ENERGYINREA,
                    demandTimeSync, CalculationBase.BAUTO, QuantityEnum.QSUM);
                parameters.Add(param);

                param = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.UP123, Group.ENERGYOUTACT,
                    demandTimeSync, CalculationBase.BAUTO, QuantityEnum.QSUM);
                parameters.Add(param);
            }
            #endregion RTDemand


            Nullable<uint> timezoneIDstd;
            long actualUTCOffset;// Offset from UTC in seconds
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timezoneIDstd, out actualUTCOffset);
            #region Create request
            var timeReq = new GetBaseDataRecord(
                compFeedes.Key,
                lastDemandRange.Item1.TicksTelroLor,
                lastDemandRange.Item2.TicksTelroLor,
                parameters,
                CalculationTypeEnum.NetworkFeeders,
                0,
                actualUTCOffset,
                null,
                false,
                timezoneIDstd);
            #endregion Create request

            return timeReq;
        }

        /// <summary>
        /// Asks for the maximum (QMAX) of active, reactive and apparent demand per feeder at the
        /// caller's interval, with billing day 0 and the local offset and time zone ID.
        /// ParseRawData sorts these three groups into the Demand dictionaries.
        /// </summary>
        public static GetBaseDataRecord BuildDemandRequest(SyncInterval demandTimeSync, Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum> timeRange, IGrouping<Guid, uint> compFeedes)
        {
            var parameters = new List<MeasurementParameterBase>();


            #region Demand
            // Demand energy
            foreach (var feeder in compFeedes)
            {
                var param = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.UP123, Group.DEMANDINACT,
                    demandTimeSync, CalculationBase.BAUTO, QuantityEnum.QMAX);
                parameters.Add(param);

                param = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.UP123, Group.DEMANDINREA,
                    demandTimeSync, CalculationBase.BAUTO, QuantityEnum.QMAX);
                parameters.Add(param);

                param = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.UP123, Group.DEMANDAPP,
                    demandTimeSync, CalculationBase.BAUTO, QuantityEnum.QMAX);
                parameters.Add(param);
            }
            #endregion Demand


            Nullable<uint> timezoneIDstd;
            long actualUTCOffset;// Offset from UTC in seconds
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timezoneIDstd, out actualUTCOffset);
            #region Create request
            var timeReq = new GetBaseDataRecord(
                compFeedes.Key,
                timeRange.Item1.TicksTelroLor,
                timeRange.Item2.TicksTelroLor,
                parameters,
                CalculationTypeEnum.NetworkFeeders,
                0,
                actualUTCOffset,
                null,
                false,
                timezoneIDstd);
            #endregion Create request


            return timeReq;
        }

        /// <summary>
        /// Requests hourly (IS1HOUR) real, apparent and reactive consumption for each feeder. The
        /// interval does not depend on the length of the range.
        /// </summary>
        public static GetBaseDataRecord BuildConsumptionRequest(Tuple<PQZDateTime, PQZDateTime, int, EnergyIntervalEnum> timeRange, IGrouping<Guid, uint> compFeedes)
        {
            var parameters = new List<MeasurementParameterBase>();

            #region Consumption Parameter
            // Energy
            foreach (var feeder in compFeedes)
            {
                //ConsumptionTotalSign
                var consumetionParameter = EnergyUtils.CreateConsumptionParameter(new SyncInterval(IntervalSynchronized.IS1HOUR), feeder, Group.ENERGYINACT);
                parameters.Add(consumetionParameter);

                //ApparentConsumptionTotalSign
                consumetionParameter = EnergyUtils.CreateConsumptionParameter(new SyncInterval(IntervalSynchronized.IS1HOUR), feeder, Group.ENERGYAPP);
                parameters.Add(consumetionParameter);

                //ReactiveConsumptionTotalSign
                consumetionParameter = EnergyUtils.CreateConsumptionParameter(new SyncInterval(IntervalSynchronized.IS1HOUR), feeder, Group.ENERGYINREA);
                parameters.Add(consumetionParameter);
            }
            #endregion Consumption Parameter

            Nullable<uint> timezoneIDstd;
            long actualUTCOffset;// Offset from UTC in seconds
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timezoneIDstd, out actualUTCOffset);
            #region Create request
            // Billing day 0 and long.MinValue go through the shorter constructor, so no time zone
            // ID is sent with this hourly request.
            var timeReq = new GetBaseDataRecord(
                compFeedes.Key,
                timeRange.Item1.TicksTelroLor,
                timeRange.Item2.TicksTelroLor,
                parameters,
                CalculationTypeEnum.NetworkFeeders,
                0,
                long.MinValue);
            #endregion Create request

            return timeReq;
        }

        /// <summary>
        /// Builds a request for a single feeder rather than a grouping: monthly active, reactive
        /// and apparent consumption for feeder Item2 of component Item1, with billing day 1 and
        /// long.MinValue.
        /// </summary>
        public static GetBaseDataRecord BuildConsumptionBillingDateRequest(Tuple<PQZDateTime, PQZDateTime> timeRange, Tuple<Guid, uint> compAndFeeder)
        {
            var parameters = new List<MeasurementParameterBase>();

            #region Consumption Parameter
            var consumetionParameter = EnergyUtils.CreateConsumptionParameter(new SyncInterval(IntervalSynchronized.IS1MONTH), compAndFeeder.Item2, Group.ENERGYINACT);
            parameters.Add(consumetionParameter);

            consumetionParameter = EnergyUtils.CreateConsumptionParameter(new SyncInterval(IntervalSynchronized.IS1MONTH), compAndFeeder.Item2, Group.ENERGYINREA);
            parameters.Add(consumetionParameter);

            consumetionParameter = EnergyUtils.CreateConsumptionParameter(new SyncInterval(IntervalSynchronized.IS1MONTH), compAndFeeder.Item2, Group.ENERGYAPP);
            parameters.Add(consumetionParameter);
            #endregion Consumption Parameter

            Nullable<uint> timezoneIDstd;
            long actualUTCOffset;// Offset from UTC in seconds
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timezoneIDstd, out actualUTCOffset);
            #region Create request
            var timeReq = new GetBaseDataRecord(
                compAndFeeder.Item1,
                timeRange.Item1.TicksTelroLor,
                timeRange.Item2.TicksTelroLor,
                parameters,
                CalculationTypeEnum.NetworkFeeders,
                1,
                long.MinValue);
            #endregion Create request

            return timeReq;
        }

        /// <summary>
        /// Requests active, reactive and apparent demand for a single feeder. The interval is
        /// IS1HOUR, whether dayLigthsTuning is true or not.
        /// </summary>
        public static GetBaseDataRecord BuildDemandBillingDateRequest(Tuple<PQZDateTime, PQZDateTime> timeRange, Tuple<Guid, uint> compAndFeeder, bool dayLigthsTuning=false)
        {
            var parameters = new List<MeasurementParameterBase>();

            #region Demand Parameter
            SyncInterval syncIntv;
            if (!dayLigthsTuning)
                syncIntv = new SyncInterval(IntervalSynchronized.IS1HOUR);
            else
                syncIntv = new SyncInterval(IntervalSynchronized.IS1HOUR);

            // Demand parameters come from EnergyUtils.CreateDemandParameter, not from explicit
            // constructors as in BuildDemandRequest, so their calculation base and quantity are
            // set there.
            var demandParameter = EnergyUtils.CreateDemandParameter(syncIntv, compAndFeeder.Item2, Group.DEMANDINACT);
            parameters.Add(demandParameter);

            demandParameter = EnergyUtils.CreateDemandParameter(syncIntv, compAndFeeder.Item2, Group.DEMANDINREA);
            parameters.Add(demandParameter);

            demandParameter = EnergyUtils.CreateDemandParameter(syncIntv, compAndFeeder.Item2, Group.DEMANDAPP);
            parameters.Add(demandParameter);
            #endregion Demand Parameter

            Nullable<uint> timezoneIDstd;
            long actualUTCOffset;// Offset from UTC in seconds
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timezoneIDstd, out actualUTCOffset);
            #region Create request
            // Unlike the other single-feeder builders, this one sends billing day 0 together with
            // the local offset and time zone ID.
            var timeReq = new GetBaseDataRecord(
                compAndFeeder.Item1,
                timeRange.Item1.TicksTelroLor,
                timeRange.Item2.TicksTelroLor,
                parameters,
                CalculationTypeEnum.NetworkFeeders,
                0,
                actualUTCOffset,
                null,
                false,
                timezoneIDstd);
            #endregion Create request


            return timeReq;
        }

        /// <summary>
        /// Pairs monthly active consumption with monthly active demand for one feeder, with billing
        /// day 1 and long.MinValue; ParseRawData files these under ConsumptionActiveParameter and
        /// DemandActiveParameter.
        /// </summary>
        public static GetBaseDataRecord BuildBillingDateRequest(Tuple<PQZDateTime, PQZDateTime> timeRange, Tuple<Guid, uint> compAndFeeder)
        {
            var parameters = new List<MeasurementParameterBase>();

            #region Consumption Parameter
            var consumetionParameter = EnergyUtils.CreateConsumptionParameter(new SyncInterval(IntervalSynchronized.IS1MONTH), compAndFeeder.Item2, Group.ENERGYINACT);
            parameters.Add(consumetionParameter);

            var demandParameter = EnergyUtils.CreateDemandParameter(new SyncInterval(IntervalSynchronized.IS1MONTH), compAndFeeder.Item2, Group.DEMANDINACT);
            parameters.Add(demandParameter);
            #endregion Consumption Parameter

            Nullable<uint> timezoneIDstd;
            long actualUTCOffset;// Offset from UTC in seconds
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timezoneIDstd, out actualUTCOffset);
            #region Create request
            var timeReq = new GetBaseDataRecord(
                compAndFeeder.Item1,
                timeRange.Item1.TicksTelroLor,
                timeRange.Item2.TicksTelroLor,
                parameters,
                CalculationTypeEnum.NetworkFeeders,
                1,
                long.MinValue);
            #endregion Create request

            return timeReq;
        }

        /// <summary>
        /// Maps a resolution to a sample interval. Day-long periods and week- to month-scale
        /// periods (plus PreviousYear and WeeksAgo52) use IS1HOUR, year-scale periods use IS1DAY,
        /// and anything else stays IS1MONTH (the billing cycle).
        /// </summary>
        public static SyncInterval GetSyncIntervalByResolution(this Resolution res, PQZDateTime? start, PQZDateTime? end)
        {
            // IS1MONTH is the default, so any resolution not listed below, including ones added to
            // the enum later, gets monthly samples.
            SyncInterval intervalSync = new SyncInterval(IntervalSynchronized.IS1MONTH);
            switch (res)
            {
                case Resolution.Today:
                case Resolution.Yesterday:
                case Resolution.PreviousDay:
                case Resolution.SameDayLastWeek:
                case Resolution.SameDayLastYear:
                case Resolution.SameDayOfWeekLastYear:
                case Resolution.Day:
                    intervalSync = new SyncInterval(IntervalSynchronized.IS1HOUR);
                    break;
                case Resolution.Week:
                case Resolution.Month:
                case Resolution.Last7Days:
                case Resolution.ThisWeek:
                case Resolution.LastWeek:
                case Resolution.Last30Days:
                case Resolution.ThisMonth:
                case Resolution.LastMonth:
                case Resolution.FourWeekAgo:
                case Resolution.PreviousYear:
                case Resolution.WeeksAgo52:
                    intervalSync = new SyncInterval(IntervalSynchronized.IS1HOUR);
                    break;
                case Resolution.Year:
                case Resolution.Last12Month:
                case Resolution.ThisYear:
                case Resolution.LastYear:
                    intervalSync = new SyncInterval(IntervalSynchronized.IS1DAY);
                    break;
                case Resolution.Custom:
                case Resolution.CustomPeriod:
                    // Without both start and end, a custom range keeps the IS1MONTH default.
                    if (start.HasValue && end.HasValue)
                    {
                        PQZTimeSpan diff = new PQZTimeSpan();
                        // Only the whole-day count of end minus start is compared; hours and
                        // minutes beyond the last whole day do not move a range into the next
                        // band.
                        diff = (end.Value - start.Value);
                        // The thresholds are on diff.Days. For example, a span with Days = 1 or
                        // Days = 30 gives IS1HOUR, and Days = 98 or more gives IS1DAY.
                        if (diff.Days < 2)
                            intervalSync = new SyncInterval(IntervalSynchronized.IS1HOUR);
                        else if (diff.Days < 98)
                        {
                            intervalSync = new SyncInterval(IntervalSynchronized.IS1HOUR);
                        }
                        else
                        {
                            intervalSync = new SyncInterval(IntervalSynchronized.IS1DAY);
                        }
                    }
                    break;
                case Resolution.PreviousPeriod:
                    // As with Custom, a missing start or end keeps the IS1MONTH default.
                    if (start.HasValue && end.HasValue)
                    {
                        PQZTimeSpan diff = new PQZTimeSpan();
                        diff = (end.Value - start.Value);
                        // PreviousPeriod leaves its first branch one day earlier than Custom does;
                        // both branches give IS1HOUR.
                        if (diff.Days < 1)
                            intervalSync = new SyncInterval(IntervalSynchronized.IS1HOUR);
                        else if (diff.Days < 98)
                        {
                            intervalSync = new SyncInterval(IntervalSynchronized.IS1HOUR);
                        }
                        else
                        {
                            intervalSync = new SyncInterval(IntervalSynchronized.IS1DAY);
                        }
                    }
                    break;
            }
            return intervalSync;
        }

        /// <summary>
        /// Rebuilds each feeder parameter for feeder.Item2, keeping its phase and group but
        /// replacing the interval with intervalSync, and the calculation base and quantity with the
        /// values GetCalculationBase and GetQuantityType give for that group. For example, a
        /// DEMANDINACT parameter arrives as QMAX at the given interval whatever quantity it had
        /// before. Parameters that are not feeder parameters are dropped, and the request uses
        /// billing day 0 with long.MinValue.
        /// </summary>
        public static GetBaseDataRecord BuildRequestRecord(Tuple<PQZDateTime, PQZDateTime> timeRange, List<MeasurementParameterBase> parameters, Tuple<Guid, uint> feeder, IntervalSynchronized intervalSync)
        {
            var pars = new List<MeasurementParameterBase>();
            foreach (var p in parameters)
            {
                var par = p as NetworkFeederMeasurementParameter;
                if (par != null)
                {
                    var newpar = new NetworkFeederMeasurementParameter(0, 0, feeder.Item2, par.Phase, par.Group, new SyncInterval(intervalSync),
                        GetCalculationBase(par.Group), GetQuantityType(par.Group));
                    pars.Add(newpar);
                }
            }

            Nullable<uint> timezoneIDstd;
            long actualUTCOffset;// Offset from UTC in seconds
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timezoneIDstd, out actualUTCOffset);
            #region Create request
            var timeReq = new GetBaseDataRecord(
                feeder.Item1,
                timeRange.Item1.TicksTelroLor,
                timeRange.Item2.TicksTelroLor,
                pars,
                CalculationTypeEnum.NetworkFeeders,
                0,
                long.MinValue);
            #endregion Create request
            return timeReq;
        }

        /// <summary>
        /// Single-feeder form of BuildPFTotalRequest: one 10-minute average power-factor parameter
        /// for feeder Item2 of component Item1, with billing day 1 and long.MinValue.
        /// </summary>
        public static GetBaseDataRecord BuildPFTotalRequestRecord(Tuple<PQZDateTime, PQZDateTime> timeRange, Tuple<Guid, uint> feeder)
        {
            var parameters = new List<MeasurementParameterBase>();
            var param = new NetworkFeederMeasurementParameter(0, 0, feeder.Item2, PhaseMeasurementEnum.UP123, Group.PF,
                    new SyncInterval(IntervalSynchronized.IS10MIN), CalculationBase.BAUTO, QuantityEnum.QAVG);
            parameters.Add(param);

            Nullable<uint> timezoneIDstd;
            long actualUTCOffset;// Offset from UTC in seconds
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timezoneIDstd, out actualUTCOffset);
            #region Create request
            var timeReq = new GetBaseDataRecord(
                feeder.Item1,
                 timeRange.Item1.TicksTelroLor,
                 timeRange.Item2.TicksTelroLor,
                parameters,
                CalculationTypeEnum.NetworkFeeders,
                1,
                long.MinValue);
            #endregion Create request
            return timeReq;
        }

        /// <summary>
        /// Every group, listed or not, gets the BAUTO base.
        /// </summary>
        private static CalculationBase GetCalculationBase(Group group)
        {
            CalculationBase calcBase = CalculationBase.BAUTO;
            switch (group)
            {
                case Group.PF:
                case Group.PowerFactorAvgSign:
                    calcBase = CalculationBase.BAUTO;
                    break;
                case Group.ENERGYINACT:
                case Group.ENERGYINREA:
                case Group.ENERGYAPP:
                case Group.EnergyRealImportTotalSign:
                case Group.ENERGYOUTACT:
                    calcBase = CalculationBase.BAUTO;
                    break;
                case Group.DEMANDINACT:
                case Group.PowerActiveWattsIECAvg:
                case Group.DEMANDINREA:
                case Group.PowerReactiveWattsIECAvg:
                case Group.DEMANDAPP:
                case Group.PowerApparentWattsIECAvg:
                    calcBase = CalculationBase.BAUTO;
                    break;
            }
            return calcBase;
        }

        /// <summary>
        /// Power factor maps to QAVG and power groups map to QMAX. Energy groups and any unlisted
        /// group get QSUM.
        /// </summary>
        private static QuantityEnum GetQuantityType(Group group)
        {
            QuantityEnum qt = QuantityEnum.QSUM;
            switch (group)
            {
                case Group.PF:
                case Group.PowerFactorAvgSign:
                    qt = QuantityEnum.QAVG;
                    break;
                case Group.ENERGYINACT:
                case Group.ENERGYINREA:
                case Group.ENERGYAPP:
                case Group.EnergyRealImportTotalSign:
                case Group.ENERGYOUTACT:
                    qt = QuantityEnum.QSUM;
                    break;
                case Group.DEMANDINACT:
                case Group.PowerActiveWattsIECAvg:
                case Group.DEMANDINREA:
                case Group.PowerReactiveWattsIECAvg:
                case Group.DEMANDAPP:
                case Group.PowerApparentWattsIECAvg:
                    // The three Power...IECAvg groups fall in this case as well, so they are
                    // requested as maxima, not averages.
                    qt = QuantityEnum.QMAX;
                    break;
            }
            return qt;
        }

        #endregion Chart requests


        /// <summary>
        /// Returns the empty string when the root server URL (Item1) or the component (Item2)
        /// cannot be found.
        /// </summary>
        public static string GetFeederName(IDataService dataService, Tuple<string, Guid, uint> feeder)
        {
            var root = dataService.GetRootServerByURL(feeder.Item1);
            string res = string.Empty;
            if (root == null)
                return res;
            Component comp;
            if (!root.TryGetComponent(feeder.Item2, out comp))
                return res;
            string name;
            var feeders = comp.GetFeedersAndNames();
            // When the component has a feeder map that lacks Item3, TryGetValue leaves name null
            // and string.Format renders it as an empty string. The "Feeder N" fallback applies
            // only when there is no map at all: feeder 3 without a map gives "Feeder 3".
            if (feeders != null)
                feeders.TryGetValue(feeder.Item3, out name);
            else
                name = "Feeder " + feeder.Item3;
            res = string.Format("{0}", name);
            return res;
        }

        /// <summary>
        /// Uses the same lookup as GetFeederName and returns the empty string if the server or
        /// component is missing; otherwise it returns the component's virtual name.
        /// </summary>
        public static string GetComponentName(IDataService dataService, Tuple<string, Guid, uint> feeder)
        {
            var root = dataService.GetRootServerByURL(feeder.Item1);
            string res = string.Empty;
            if (root == null)
                return res;
            Component comp;
            if (!root.TryGetComponent(feeder.Item2, out comp))
                return res;
            res = string.Format("{0}", comp.GetVirtualName());
            return res;
        }

        /// <summary>
        /// Each helper repeats its own server and component lookup. A failed lookup still produces
        /// a FeederIdObject, just with empty names, so callers get an object for every feeder
        /// tuple.
        /// </summary>
        internal static FeederIdObject CreateFeederObj(IDataService dataService, Tuple<string, Guid, uint> feeder)
        {
            var feederName = GetFeederName(dataService, feeder);
            var compName = GetComponentName(dataService, feeder);
            return new FeederIdObject(feeder.Item1, feeder.Item2, feeder.Item3, compName, feederName);
        }
    }
}
