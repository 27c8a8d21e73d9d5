/*
 * Collects the measured values that a compliance check needs for a list of measurement parameters
 * over one time range, and packs them into a ParameterDataContainer as value series with start and
 * end time stamps. GetDataAndTimeRange first narrows the requested statistic rules to at most one
 * min/max-type rule and one demand rule. GetSampleFlag sets the interruption and
 * sag/swell/transient flags, and from these choices the method derives avgPrmsNum (1, 2 or 3).
 * Each input parameter is then expanded into the concrete parameters to fetch (QMAX plus QMIN,
 * QAVG, MIN_MAX, or the parameter as defined), all of them are requested in one
 * DataComposerManager call, and the results are read back in the same order they were built.
 * Mismatched min/max data and exceptions raised inside the try block are reported through the
 * ComplianceResultEnum return value.
 */
using System;
using System.Linq;
using System.Collections.Generic;


using Common.Logging;

using TelroLor;

using FENROBEX.Translator;
using FENROBEX.CommonTask;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;


using FENROBEX.Data;
using FENROBEX.Data.Events;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.PowerQuality.Enums;

using FENROBEX.Service.Enums;

using FENROBEX.Server.DataBase;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Components;

using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.DataComposer;

namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        /// <summary>
        /// Returns OK on success, ItemsCountConsistencyError when a min/max pair disagrees, or
        /// UnexpectedErr when the try block throws. parameterDataContainer receives the series, and
        /// updatedMsrPrmList receives the parameters the caller should use afterwards. Both out
        /// values are assigned before anything can fail, so they are valid, though possibly partly
        /// filled, on every return path.
        /// </summary>
        internal static ComplianceResultEnum GetDataAndTimeRange(FENROBEXLocalComponent comp, string complianceCode,
           long startTimeTicks, long endTimeTicks, List<MeasurementParameterBase> msrPrmList, List<StatisticRuleEnum> statisticRuleTypeList,
           SyncInterval syncInterval, bool isMsrPrmExistsInSummary, uint network, uint feeder, uint source, bool isTakePrmAsItDefined,
           List<StatisticRuleAndParams> curSyncRuleList, bool isFromClient, Dictionary<PhaseMeasurementEnum, double> ILValuesForComplianceMap,
           out ParameterDataContainer<float> parameterDataContainer,
           out List<MeasurementParameterBase> updatedMsrPrmList)
        {
            // Two lists are built side by side: measurementParametersForCompliance holds
            // everything to fetch, in the exact order the read loop consumes it, and
            // updatedMsrPrmList holds only the parameter that represents each expansion.
            updatedMsrPrmList = new List<MeasurementParameterBase>();
            List<MeasurementParameterBase> measurementParametersForCompliance = new List<MeasurementParameterBase>();
            parameterDataContainer = new ParameterDataContainer<float>();

            // First() throws on an empty msrPrmList, and this line sits outside the try block, so
            // that exception reaches the caller instead of becoming UnexpectedErr. quantity is
            // overwritten later for each network/feeder parameter.
            QuantityEnum quantity = msrPrmList.First().Quantity;
            CalculationBase calcBase = msrPrmList.First().CalcultionBase;

            MeasurementParameterBase msrPrmMax;
            MeasurementParameterBase msrPrmMin;
            MeasurementParameterBase msrPrmMinMax;
            MeasurementParameterBase msrPrmAvg;

            // isEvent is passed to GetSampleFlag as false; the two flags below are set only by
            // that call, or stay false when isTakePrmAsItDefined is true.
            bool isEvent = false;
            bool isInterruption = false;
            bool isSarfaSagSwellTransEvent = false;
            // Receives at most one min/max-type rule and at most one demand rule, in the order
            // they first appear in statisticRuleTypeList. That order decides the order of fetched
            // parameters for each input parameter.
            List<StatisticRuleEnum> curStatisticRuleTypeList = new List<StatisticRuleEnum>();
            int minMaxExistCount = 0;
            int avgExistCount = 0;
            int avgPrmsNum = 0;
            // When the parameters are taken as defined, rule selection is skipped: one percentile
            // rule stands in, so each parameter is fetched once and emitted as an average series.
            if (false == isTakePrmAsItDefined)
            {
                foreach (StatisticRuleEnum statisticRuleType in statisticRuleTypeList)
                {
                    switch (statisticRuleType)
                    {
                        // Only the first of these min/max-type rules is kept; minMaxExistCount
                        // acts as a once-only latch, so later ones are ignored.
                        case StatisticRuleEnum.EvsPercentileLeTimeII:
                        case StatisticRuleEnum.EvsRetangularOfMaximumDemandLeShortTime:
                        case StatisticRuleEnum.EvsHistogramLeTimeII:
                        case StatisticRuleEnum.EvsPercentileGtTimeII:
                        case StatisticRuleEnum.EvsHistogramGtTimeII:
                            if (minMaxExistCount == 0)
                            {
                                minMaxExistCount++;
                                curStatisticRuleTypeList.Add(statisticRuleType);
                            }
                            break;

                        // Only the first demand-type rule is kept, latched by avgExistCount in the
                        // same way.
                        case StatisticRuleEnum.DemandEnergy1SymPower15Min:
                        case StatisticRuleEnum.EvsDemandEnergy:
                        case StatisticRuleEnum.DemandEnergy1SymPower1Min:
                            if (avgExistCount == 0)
                            {
                                avgExistCount++;
                                curStatisticRuleTypeList.Add(statisticRuleType);
                            }
                            break;
                    }
                }

                // avgPrmsNum is still 0 at this point, because it is computed below from the rule
                // counts.
                GetSampleFlag(syncInterval, calcBase, isEvent, avgPrmsNum, isMsrPrmExistsInSummary, out isInterruption, out isSarfaSagSwellTransEvent);

                // For interruptions and sag/swell/transient events, only the first selected rule
                // is kept. The two counters are not changed by this trim, so avgPrmsNum below
                // still reflects the rules found before it.
                if (isSarfaSagSwellTransEvent || isInterruption)
                {
                    if (1 < curStatisticRuleTypeList.Count)
                    {
                        curStatisticRuleTypeList.RemoveRange(1, curStatisticRuleTypeList.Count - 1);
                    }
                }
                else if (0 == avgExistCount)
                {
                    // If no demand rule was requested but any running sync rule has an aggregate
                    // demand limit, an EvsDemandEnergy rule is added so that demand data is
                    // fetched as well.
                    foreach (var ruleRunningType in curSyncRuleList)
                    {
                        if (ruleRunningType.ComplianceLimitType == ComplianceLimitTypeEnum.AggregateDemandLimit)
                        {
                            avgExistCount++;
                            curStatisticRuleTypeList.Add(StatisticRuleEnum.EvsDemandEnergy);
                            break;
                        }
                    }
                }

                // avgPrmsNum is the number of series emitted per input parameter: 3 for min, max
                // and avg; 2 for min and max; 1 for avg only. With no rule selected it stays 0,
                // the rule list is empty, and nothing is fetched.
                if (1 == avgExistCount && 1 == minMaxExistCount)
                {
                    avgPrmsNum = 3;
                }
                else if (1 == avgExistCount)
                {
                    avgPrmsNum = 1;
                }
                else if (1 == minMaxExistCount)
                {
                    avgPrmsNum = 2;
                }
            }
            else
            {
                // As-defined mode always yields one average series per parameter.
                avgPrmsNum = 1;
                curStatisticRuleTypeList.Add(StatisticRuleEnum.EvsPercentileLeTimeII);
            }

            // Any exception from here on, including one thrown by the blocking data fetch or by
            // reading its results, is turned into UnexpectedErr.
            try
            {
                // Expansion runs parameter by parameter, and rule by rule within each parameter.
                // For example, with avgPrmsNum 2 and two parameters A and B, the fetch list
                // becomes A-QMAX, A-QMIN, B-QMAX, B-QMIN, which the read loop consumes pairwise.
                foreach (var msrPrm in msrPrmList)
                {
                    foreach (StatisticRuleEnum statisticRuleType in curStatisticRuleTypeList)
                    {
                        switch (statisticRuleType)
                        {
                            // Min/max-type rules: a parameter is rebuilt with the sync interval
                            // and a quantity chosen by the mode.
                            case StatisticRuleEnum.EvsPercentileLeTimeII:
                            case StatisticRuleEnum.EvsRetangularOfMaximumDemandLeShortTime:
                            case StatisticRuleEnum.EvsHistogramLeTimeII:
                            case StatisticRuleEnum.EvsPercentileGtTimeII:
                            case StatisticRuleEnum.EvsHistogramGtTimeII:

                                // Network/feeder parameters are constructed anew rather than
                                // cloned, so that resolved network, feeder and source ids can be
                                // substituted.
                                if (msrPrm is NetworkFeederMeasurementParameter)
                                {
                                    NetworkFeederMeasurementParameter msrPrmNF = (NetworkFeederMeasurementParameter)msrPrm;
                                    PhaseMeasurementEnum msrPrmNFPhase = msrPrmNF.Phase;
                                    Group msrPrmNFGroup = msrPrmNF.Group;

                                    // The ids that come out of this call replace the parameter's
                                    // own in every parameter built below for this branch.
                                    GetSourceNetworkFeeder(network, feeder, source, msrPrmNFPhase, msrPrmNFGroup, out uint netWorkId, out uint feederId, out uint sourceId);

                                    CalculationBase msrPrmNFCalcultionBase = msrPrmNF.CalcultionBase;
                                    quantity = msrPrmNF.Quantity;
                                    AvgCalculationType msrPrmNFAvgType = msrPrmNF.AvgType;
                                    int? msrPrmNFHarmonicNum = msrPrmNF.HarmonicNum;

                                    // The harmonic and non-harmonic branches build the same
                                    // parameters; the harmonic number is passed through unchanged
                                    // either way.
                                    if (null == msrPrmNFHarmonicNum)
                                    {

                                        // As-defined mode keeps the parameter's own quantity and
                                        // only applies the ids and the sync interval.
                                        if (true == isTakePrmAsItDefined)
                                        {
                                            msrPrmMinMax = new NetworkFeederMeasurementParameter(netWorkId, feederId, sourceId, msrPrmNFPhase, msrPrmNFGroup,
                                            syncInterval, msrPrmNFCalcultionBase, quantity, msrPrmNFAvgType, msrPrmNF.HarmonicNum);
                                            measurementParametersForCompliance.Add(msrPrmMinMax);
                                            updatedMsrPrmList.Add(msrPrmMinMax);
                                        }
                                        else
                                        {
                                            // In the normal case two parameters are fetched, QMAX
                                            // then QMIN. This order is what the read loop's pair
                                            // handling at i and i+1 relies on.
                                            if (false == isSarfaSagSwellTransEvent)
                                            {
                                                if (false == isInterruption)
                                                {
                                                    // Only the QMAX parameter goes into
                                                    // updatedMsrPrmList; the QMIN one is fetched but not
                                                    // reported back.
                                                    quantity = QuantityEnum.QMAX;
                                                    msrPrmMax = new NetworkFeederMeasurementParameter(netWorkId, feederId, sourceId, msrPrmNFPhase, msrPrmNFGroup,
                                                      syncInterval, msrPrmNFCalcultionBase, quantity, msrPrmNFAvgType, msrPrmNF.HarmonicNum);
                                                    updatedMsrPrmList.Add(msrPrmMax);
                                                    measurementParametersForCompliance.Add(msrPrmMax);

                                                    // QMIN is added right after QMAX so that the two
                                                    // stay adjacent in the fetch list.
                                                    quantity = QuantityEnum.QMIN;
                                                    msrPrmMin = new NetworkFeederMeasurementParameter(netWorkId, feederId, sourceId, msrPrmNFPhase, msrPrmNFGroup,
                                                      syncInterval, msrPrmNFCalcultionBase, quantity, msrPrmNFAvgType, msrPrmNF.HarmonicNum);
                                                    measurementParametersForCompliance.Add(msrPrmMin);
                                                }
                                                else
                                                {
                                                    // Interruptions fetch a single QAVG series, which
                                                    // the read loop treats as one entry.
                                                    quantity = QuantityEnum.QAVG;
                                                    msrPrmMin = new NetworkFeederMeasurementParameter(netWorkId, feederId, sourceId, msrPrmNFPhase, msrPrmNFGroup,
                                                      syncInterval, msrPrmNFCalcultionBase, quantity, msrPrmNFAvgType, msrPrmNF.HarmonicNum);
                                                    updatedMsrPrmList.Add(msrPrmMin);
                                                    measurementParametersForCompliance.Add(msrPrmMin);
                                                }
                                            }
                                            else
                                            {
                                                // Sag/swell/transient events fetch a single MIN_MAX
                                                // series.
                                                quantity = QuantityEnum.MIN_MAX;
                                                msrPrmMinMax = new NetworkFeederMeasurementParameter(netWorkId, feederId, sourceId, msrPrmNFPhase, msrPrmNFGroup,
                                                  syncInterval, msrPrmNFCalcultionBase, quantity, msrPrmNFAvgType, msrPrmNF.HarmonicNum);
                                                measurementParametersForCompliance.Add(msrPrmMinMax);
                                                updatedMsrPrmList.Add(msrPrmMinMax);
                                            }
                                        }
                                    }
                                    else
                                    {

                                        // Same as the non-harmonic branch above, except that here
                                        // updatedMsrPrmList is filled before the fetch list.
                                        if (true == isTakePrmAsItDefined)
                                        {
                                            msrPrmMinMax = new NetworkFeederMeasurementParameter(netWorkId, feederId, sourceId, msrPrmNFPhase, msrPrmNFGroup,
                                            syncInterval, msrPrmNFCalcultionBase, quantity, msrPrmNFAvgType, msrPrmNF.HarmonicNum);
                                            updatedMsrPrmList.Add(msrPrmMinMax);
                                            measurementParametersForCompliance.Add(msrPrmMinMax);
                                        }
                                        else
                                        {
                                            if (false == isSarfaSagSwellTransEvent)
                                            {
                                                if (false == isInterruption)
                                                {
                                                    quantity = QuantityEnum.QMAX;
                                                    msrPrmMax = new NetworkFeederMeasurementParameter(netWorkId, feederId, sourceId, msrPrmNFPhase, msrPrmNFGroup,
                                                      syncInterval, msrPrmNFCalcultionBase, quantity, msrPrmNFAvgType, msrPrmNF.HarmonicNum);
                                                    updatedMsrPrmList.Add(msrPrmMax);
                                                    measurementParametersForCompliance.Add(msrPrmMax);

                                                    quantity = QuantityEnum.QMIN;
                                                    msrPrmMin = new NetworkFeederMeasurementParameter(netWorkId, feederId, sourceId, msrPrmNFPhase, msrPrmNFGroup,
                                                      syncInterval, msrPrmNFCalcultionBase, quantity, msrPrmNFAvgType, msrPrmNF.HarmonicNum);
                                                    measurementParametersForCompliance.Add(msrPrmMin);
                                                }
                                                else
                                                {
                                                    quantity = QuantityEnum.QAVG;
                                                    msrPrmMin = new NetworkFeederMeasurementParameter(netWorkId, feederId, sourceId, msrPrmNFPhase, msrPrmNFGroup,
                                                      syncInterval, msrPrmNFCalcultionBase, quantity, msrPrmNFAvgType, msrPrmNF.HarmonicNum);
                                                    updatedMsrPrmList.Add(msrPrmMin);
                                                    measurementParametersForCompliance.Add(msrPrmMin);
                                                }
                                            }
                                            else
                                            {
                                                quantity = QuantityEnum.MIN_MAX;
                                                msrPrmMinMax = new NetworkFeederMeasurementParameter(netWorkId, feederId, sourceId, msrPrmNFPhase, msrPrmNFGroup,
                                                  syncInterval, msrPrmNFCalcultionBase, quantity, msrPrmNFAvgType, msrPrmNF.HarmonicNum);
                                                updatedMsrPrmList.Add(msrPrmMinMax);
                                                measurementParametersForCompliance.Add(msrPrmMinMax);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Other parameter types are cloned, and the clone's Quantity
                                    // and SyncInterval are set directly.
                                    if (true == isTakePrmAsItDefined)
                                    {
                                        msrPrmMinMax = msrPrm.Clone() as MeasurementParameterBase;
                                        msrPrmMinMax.SyncInterval = syncInterval;
                                        measurementParametersForCompliance.Add(msrPrmMinMax);
                                        updatedMsrPrmList.Add(msrPrmMinMax);
                                    }
                                    else
                                    {
                                        if (false == isSarfaSagSwellTransEvent)
                                        {
                                            if (false == isInterruption)
                                            {
                                                // Same QMAX then QMIN layout as for network/feeder
                                                // parameters; only the QMAX clone is reported back.
                                                msrPrmMax = msrPrm.Clone() as MeasurementParameterBase;
                                                msrPrmMax.Quantity = QuantityEnum.QMAX;
                                                msrPrmMax.SyncInterval = syncInterval;
                                                updatedMsrPrmList.Add(msrPrmMax);
                                                measurementParametersForCompliance.Add(msrPrmMax);

                                                // Must follow the QMAX clone directly to keep the
                                                // pair adjacent.
                                                msrPrmMin = msrPrm.Clone() as MeasurementParameterBase;
                                                msrPrmMin.Quantity = QuantityEnum.QMIN;
                                                msrPrmMin.SyncInterval = syncInterval;
                                                measurementParametersForCompliance.Add(msrPrmMin);

                                            }
                                            else
                                            {
                                                // The interruption clone keeps its own SyncInterval;
                                                // only its Quantity is changed to QAVG.
                                                msrPrmMin = msrPrm.Clone() as MeasurementParameterBase;
                                                msrPrmMin.Quantity = QuantityEnum.QAVG;

                                                measurementParametersForCompliance.Add(msrPrmMin);
                                                updatedMsrPrmList.Add(msrPrmMin);
                                            }
                                        }
                                        else
                                        {
                                            // The sag/swell clone also keeps its own SyncInterval;
                                            // only its Quantity is changed to MIN_MAX.
                                            msrPrmMinMax = msrPrm.Clone() as MeasurementParameterBase;
                                            msrPrmMinMax.Quantity = QuantityEnum.MIN_MAX;

                                            measurementParametersForCompliance.Add(msrPrmMinMax);
                                            updatedMsrPrmList.Add(msrPrmMinMax);
                                        }
                                    }


                                }
                                break;

                            // Demand rules fetch the parameter with its own quantity, or as
                            // MIN_MAX for sag/swell/transient events. Exactly one entry per
                            // parameter is added to each list.
                            case StatisticRuleEnum.DemandEnergy1SymPower15Min:
                            case StatisticRuleEnum.EvsDemandEnergy:
                            case StatisticRuleEnum.DemandEnergy1SymPower1Min:
                                // As in the min/max case, network/feeder parameters are rebuilt
                                // with the resolved ids and the sync interval.
                                if (msrPrm is NetworkFeederMeasurementParameter)
                                {
                                    NetworkFeederMeasurementParameter msrPrmNF = (NetworkFeederMeasurementParameter)msrPrm;
                                    PhaseMeasurementEnum msrPrmNFPhase = msrPrmNF.Phase;
                                    Group msrPrmNFGroup = msrPrmNF.Group;

                                    GetSourceNetworkFeeder(network, feeder, source, msrPrmNFPhase, msrPrmNFGroup, out uint netWorkId, out uint feederId, out uint sourceId);

                                    CalculationBase msrPrmNFCalcultionBase = msrPrmNF.CalcultionBase;
                                    quantity = msrPrmNF.Quantity;
                                    AvgCalculationType msrPrmNFAvgType = msrPrmNF.AvgType;
                                    int? msrPrmNFHarmonicNum = msrPrmNF.HarmonicNum;
                                    NetworkFeederMeasurementParameter clonedMsrPrm;

                                    // Both harmonic branches differ only in whether the quantity
                                    // is the parameter's own or MIN_MAX.
                                    if (null == msrPrmNFHarmonicNum)
                                    {
                                        if (false == isSarfaSagSwellTransEvent)
                                        {

                                            clonedMsrPrm = new NetworkFeederMeasurementParameter(netWorkId, feederId, sourceId, msrPrmNFPhase, msrPrmNFGroup,
                                                syncInterval, msrPrmNFCalcultionBase, quantity, msrPrmNFAvgType, msrPrmNF.HarmonicNum);
                                            measurementParametersForCompliance.Add(clonedMsrPrm);
                                        }
                                        else
                                        {
                                            // This changes the shared quantity local, which is
                                            // re-read from the next network/feeder parameter
                                            // before it is used again.
                                            quantity = QuantityEnum.MIN_MAX;
                                            clonedMsrPrm = new NetworkFeederMeasurementParameter(netWorkId, feederId, sourceId, msrPrmNFPhase, msrPrmNFGroup,
                                               syncInterval, msrPrmNFCalcultionBase, quantity, msrPrmNFAvgType, msrPrmNF.HarmonicNum);

                                            measurementParametersForCompliance.Add(clonedMsrPrm);
                                        }
                                    }
                                    else
                                    {

                                        clonedMsrPrm = null;
                                        // The MIN_MAX quantity is passed inline here, so the
                                        // quantity local is left unchanged.
                                        if (false == isSarfaSagSwellTransEvent)
                                        {
                                            clonedMsrPrm = new NetworkFeederMeasurementParameter(netWorkId, feederId, sourceId, msrPrmNFPhase, msrPrmNFGroup,
                                                syncInterval, msrPrmNFCalcultionBase, quantity, msrPrmNFAvgType, msrPrmNF.HarmonicNum);
                                            measurementParametersForCompliance.Add(clonedMsrPrm);
                                        }
                                        else
                                        {
                                            clonedMsrPrm = new NetworkFeederMeasurementParameter(netWorkId, feederId, sourceId, msrPrmNFPhase, msrPrmNFGroup,
                                                syncInterval, msrPrmNFCalcultionBase, QuantityEnum.MIN_MAX, msrPrmNFAvgType, msrPrmNF.HarmonicNum);

                                            measurementParametersForCompliance.Add(clonedMsrPrm);
                                        }

                                    }

                                    // The rebuilt parameter, not the caller's original, is
                                    // reported back for network/feeder parameters.
                                    updatedMsrPrmList.Add(clonedMsrPrm);

                                }
                                else
                                {
                                    // For other types, the caller's own object is reported back
                                    // unchanged, whatever is fetched.
                                    updatedMsrPrmList.Add(msrPrm);

                                    // Outside sag/swell/transient events, the original object
                                    // itself is fetched, with its own quantity and sync interval.
                                    if (false == isSarfaSagSwellTransEvent)
                                    {
                                        measurementParametersForCompliance.Add(msrPrm);
                                    }
                                    else
                                    {
                                        // The MIN_MAX clone also takes the sync interval, unlike
                                        // the sag/swell clone in the min/max branch.
                                        msrPrmMinMax = msrPrm.Clone() as MeasurementParameterBase;
                                        msrPrmMinMax.Quantity = QuantityEnum.MIN_MAX;
                                        msrPrmMinMax.SyncInterval = syncInterval;

                                        measurementParametersForCompliance.Add(msrPrmMinMax);
                                    }

                                }
                                break;
                        }
                    }
                }

                // The fetch request gets its own copy of the list, while
                // measurementParametersForCompliance keeps the order used for reading back.
                List<MeasurementParameterBase> msrPrmListForParameterContainer = new List<MeasurementParameterBase>();
                msrPrmListForParameterContainer.AddRange(measurementParametersForCompliance);

                // The component's time zone id is passed along with the request.
                uint timezoneOfSiteId = comp.GetComponentTimeZoneID();
                GetBaseDataRecord dataRecord = null;

                // The two requests differ only in the sixth argument, which is 1 for interruptions
                // and 0 otherwise.
                if (false == isInterruption)
                {
                    dataRecord = new GetBaseDataRecord(comp.CompGuid, startTimeTicks, endTimeTicks, msrPrmListForParameterContainer, CalculationTypeEnum.InstantaneousValues, 0, long.MinValue, null, false, timezoneOfSiteId, false, false, FlaggingApproachEnum.NoFlagging, true);
                }
                else
                {
                    dataRecord = new GetBaseDataRecord(comp.CompGuid, startTimeTicks, endTimeTicks, msrPrmListForParameterContainer, CalculationTypeEnum.InstantaneousValues, 1, long.MinValue, null, false, timezoneOfSiteId, false, false, FlaggingApproachEnum.NoFlagging, true);
                }

                // .Result blocks until the async fetch completes, and Item1 is the record that
                // holds the value lists and DataTimeStamps. A failure in the fetch surfaces here
                // and is caught below.
                BaseDataRecord baseDataRecord = DataComposerManager.Instance.GetDataAsync(dataRecord, isFromClient, true, false, false, ILValuesForComplianceMap, syncInterval).Result.Item1;
                double intervalSpanInSec = 0;

                // Each sample is given an end stamp: for a synchronized interval, its start plus
                // the interval length. For ISN, its start plus the whole requested span; for
                // example, a 10-minute range gives 600 seconds.
                if (syncInterval.SyncIntervalEnum != IntervalSynchronized.ISN)
                {
                    intervalSpanInSec = syncInterval.TimeIntervalInSec;
                }
                else
                {
                    intervalSpanInSec = PQZTimeSpan.FromPQZTicks(endTimeTicks - startTimeTicks).TotalSeconds;
                }

                // The min and max lists are declared outside the loop so that, when avgPrmsNum is
                // 3, a pair read on one pass is still available when the average entry completes
                // the group on a later pass.
                List<float> measurementValuesList = null;
                List<float> measurementMinValuesList = null;
                List<float> measurementMaxValuesList = null;
                List<long> dataStampsStartList = null;
                List<long> dataStampsEndList = null;

                // i is advanced inside the body: by 1 for a single entry and by 2 for a min/max
                // pair.
                for (int i = 0; i < measurementParametersForCompliance.Count;)
                {
                    // In these modes every fetched entry is read on its own and emitted at once,
                    // with no pairing.
                    if (true == isInterruption || true == isSarfaSagSwellTransEvent || true == isTakePrmAsItDefined)
                    {
                        // The lookup key is the same parameter object that was sent in the
                        // request.
                        baseDataRecord.MeasurementContainer.TryGetValue(measurementParametersForCompliance[i], out MeasurementParameterAndValues measurementParameterAndValues);

                        var measurementList = measurementParameterAndValues.MeasurementValues;

                        measurementValuesList = new List<float>();
                        dataStampsStartList = new List<long>();
                        dataStampsEndList = new List<long>();

                        // A null value list yields empty series, which are still added to the
                        // container.
                        if (null != measurementList)
                        {
                            for (int itemIndex = 0; itemIndex < measurementList.Count; itemIndex++)
                            {
                                var curValue = measurementList[itemIndex];
                                // A value of any type other than REAL4 or REAL8 is kept as
                                // float.MinValue and still added.
                                float curMesauredValue = float.MinValue;
                                if (FENROBEXType.REAL4 == curValue.Type)
                                {
                                    BaseDataValue<float> baseDataValue = curValue as BaseDataValue<float>;
                                    // NoDataValue and NaN samples are skipped. The time stamps are
                                    // taken by itemIndex, so the kept values stay aligned with
                                    // their original sample times.
                                    if (DataValueStatus.NoDataValue == baseDataValue.Status || float.IsNaN(baseDataValue.Value))
                                    {
                                        continue;
                                    }

                                    curMesauredValue = baseDataValue.Value;
                                }
                                else if (FENROBEXType.REAL8 == curValue.Type)
                                {
                                    BaseDataValue<double> baseDataValue = curValue as BaseDataValue<double>;
                                    if (DataValueStatus.NoDataValue == baseDataValue.Status || double.IsNaN(baseDataValue.Value))
                                    {
                                        continue;
                                    }
                                    curMesauredValue = (float)baseDataValue.Value;
                                }

                                // Every value list is assumed to have no more entries than
                                // DataTimeStamps, since both are indexed by the same itemIndex.
                                dataStampsStartList.Add(baseDataRecord.DataTimeStamps[itemIndex].TicksTelroLor);
                                dataStampsEndList.Add(baseDataRecord.DataTimeStamps[itemIndex].AddSeconds(intervalSpanInSec).TicksTelroLor);

                                measurementValuesList.Add(curMesauredValue);
                            }
                        }

                        // Each single entry counts as one step.
                        ++i;

                        // With one series available per entry, that same series is used for every
                        // role avgPrmsNum calls for: min and max when it is 2, and min, max and
                        // avg when it is 3.
                        if (1 == avgPrmsNum)
                        {
                            ParameterDataAndTimeRange<float> avgParameter = new ParameterDataAndTimeRange<float>(dataStampsStartList, dataStampsEndList, measurementValuesList);
                            parameterDataContainer.AddAvgPrm(avgParameter);
                        }
                        if (2 == avgPrmsNum)
                        {
                            ParameterDataAndTimeRange<float> maxParameter = new ParameterDataAndTimeRange<float>(dataStampsStartList, dataStampsEndList, measurementValuesList);
                            ParameterDataAndTimeRange<float> minParameter = new ParameterDataAndTimeRange<float>(dataStampsStartList, dataStampsEndList, measurementValuesList);

                            parameterDataContainer.AddMinMaxPrm(minParameter, maxParameter);
                        }
                        // These are passed as max, min, avg, while the pairwise path below passes
                        // min, max, avg.
                        if (3 == avgPrmsNum)
                        {
                            ParameterDataAndTimeRange<float> maxParameter = new ParameterDataAndTimeRange<float>(dataStampsStartList, dataStampsEndList, measurementValuesList);
                            ParameterDataAndTimeRange<float> minParameter = new ParameterDataAndTimeRange<float>(dataStampsStartList, dataStampsEndList, measurementValuesList); ;
                            ParameterDataAndTimeRange<float> avgParameter = new ParameterDataAndTimeRange<float>(dataStampsStartList, dataStampsEndList, measurementValuesList);

                            parameterDataContainer.AddMinMaxAvgPrm(maxParameter, minParameter, avgParameter);
                        }

                    }
                    else
                    {
                        // An entry whose Quantity is QAVG is read alone. Any other entry is
                        // treated as the first of a min/max pair.
                        if (QuantityEnum.QAVG == measurementParametersForCompliance[i].Quantity)
                        {
                            baseDataRecord.MeasurementContainer.TryGetValue(measurementParametersForCompliance[i], out MeasurementParameterAndValues minMaxAndDateValuesList);

                            var measurementMinMaxValuesList = minMaxAndDateValuesList.MeasurementValues;
                            measurementValuesList = new List<float>();
                            dataStampsStartList = new List<long>();
                            dataStampsEndList = new List<long>();

                            if (null != measurementMinMaxValuesList)
                            {
                                for (int itemIndex = 0; itemIndex < measurementMinMaxValuesList.Count; itemIndex++)
                                {
                                    var curValue = measurementMinMaxValuesList[itemIndex];
                                    float curMesauredValue = float.MinValue;
                                    if (FENROBEXType.REAL4 == curValue.Type)
                                    {
                                        BaseDataValue<float> baseDataValue = curValue as BaseDataValue<float>;
                                        if (DataValueStatus.NoDataValue == baseDataValue.Status || float.IsNaN(baseDataValue.Value))
                                        {
                                            continue;
                                        }
                                        curMesauredValue = baseDataValue.Value;
                                    }
                                    else if (FENROBEXType.REAL8 == curValue.Type)
                                    {
                                        BaseDataValue<double> baseDataValue = curValue as BaseDataValue<double>;
                                        if (DataValueStatus.NoDataValue == baseDataValue.Status || double.IsNaN(baseDataValue.Value))
                                        {
                                            continue;
                                        }
                                        curMesauredValue = (float)baseDataValue.Value;
                                    }

                                    dataStampsStartList.Add(baseDataRecord.DataTimeStamps[itemIndex].TicksTelroLor);
                                    dataStampsEndList.Add(baseDataRecord.DataTimeStamps[itemIndex].AddSeconds(intervalSpanInSec).TicksTelroLor);
                                    measurementValuesList.Add(curMesauredValue);
                                }
                            }

                            ++i;

                            // A group is emitted only when i reaches a multiple of avgPrmsNum. For
                            // example, with 3, the pair moves i from 0 to 2 and this QAVG entry
                            // moves it to 3, so AddMinMaxAvgPrm runs with the min and max series
                            // kept from the pair step.
                            if (0 == i % avgPrmsNum)
                            {
                                // For avgPrmsNum 3, the min and max lists are the ones filled by
                                // the preceding pair read.
                                if (3 == avgPrmsNum)
                                {
                                    ParameterDataAndTimeRange<float> avgParameter = new ParameterDataAndTimeRange<float>(dataStampsStartList, dataStampsEndList, measurementValuesList);
                                    ParameterDataAndTimeRange<float> maxParameter = new ParameterDataAndTimeRange<float>(dataStampsStartList, dataStampsEndList, measurementMaxValuesList);
                                    ParameterDataAndTimeRange<float> minParameter = new ParameterDataAndTimeRange<float>(dataStampsStartList, dataStampsEndList, measurementMinValuesList);

                                    parameterDataContainer.AddMinMaxAvgPrm(minParameter, maxParameter, avgParameter);
                                }
                                else if (1 == avgPrmsNum)
                                {
                                    ParameterDataAndTimeRange<float> avgParameter = new ParameterDataAndTimeRange<float>(dataStampsStartList, dataStampsEndList, measurementValuesList);
                                    parameterDataContainer.AddAvgPrm(avgParameter);
                                }
                            }
                        }
                        else
                        {
                            // Entries i and i+1 are read as one pair; in the normal layout, the
                            // first is QMAX and the second is QMIN.
                            baseDataRecord.MeasurementContainer.TryGetValue(measurementParametersForCompliance[i], out MeasurementParameterAndValues minMaxAndDateValuesMinList);
                            baseDataRecord.MeasurementContainer.TryGetValue(measurementParametersForCompliance[i + 1], out MeasurementParameterAndValues maxDateValuesMaxList);

                            var measurementMinMaxValuesOfMinList = minMaxAndDateValuesMinList.MeasurementValues;
                            var measurementMinMaxValuesOfMaxList = maxDateValuesMaxList.MeasurementValues;
                            dataStampsStartList = new List<long>();
                            dataStampsEndList = new List<long>();
                            measurementMaxValuesList = new List<float>();
                            measurementMinValuesList = new List<float>();

                            // Exactly one of the two lists being null is an error. Both being null
                            // yields empty series and continues.
                            if (null == measurementMinMaxValuesOfMinList && null != measurementMinMaxValuesOfMaxList || null != measurementMinMaxValuesOfMinList && null == measurementMinMaxValuesOfMaxList)
                            {
                                return ComplianceResultEnum.ItemsCountConsistencyError;
                            }

                            if (null != measurementMinMaxValuesOfMinList && null != measurementMinMaxValuesOfMaxList)
                            {
                                // The two lists must have equal counts, because they are walked
                                // with a single index.
                                if (measurementMinMaxValuesOfMinList.Count != measurementMinMaxValuesOfMaxList.Count)
                                {
                                    return ComplianceResultEnum.ItemsCountConsistencyError;
                                }

                                for (int itemIndex = 0; itemIndex < measurementMinMaxValuesOfMinList.Count; itemIndex++)
                                {
                                    var curValue = measurementMinMaxValuesOfMinList[itemIndex];
                                    var curMaxValue = measurementMinMaxValuesOfMaxList[itemIndex];
                                    float curMesauredValue = float.NaN;
                                    float curMesauredMaxValue = float.NaN;
                                    if (FENROBEXType.REAL4 == curValue.Type)
                                    {
                                        BaseDataValue<float> baseDataValue = curValue as BaseDataValue<float>;
                                        BaseDataValue<float> baseDataMaxValue = curMaxValue as BaseDataValue<float>;
                                        // A sample is skipped only when both sides are NoDataValue
                                        // or both are NaN. One NaN next to a valid value is kept
                                        // as NaN.
                                        if ((DataValueStatus.NoDataValue == baseDataValue.Status && DataValueStatus.NoDataValue == baseDataMaxValue.Status) || ((float.IsNaN(baseDataMaxValue.Value)) && float.IsNaN(baseDataValue.Value)))
                                        {
                                            continue;
                                        }

                                        // A sample with data on one side and no data on the other
                                        // ends the whole method with ItemsCountConsistencyError.
                                        if (DataValueStatus.NoDataValue == baseDataValue.Status || DataValueStatus.NoDataValue == baseDataMaxValue.Status)
                                        {
                                            return ComplianceResultEnum.ItemsCountConsistencyError;
                                        }

                                        curMesauredValue = baseDataValue.Value;
                                        curMesauredMaxValue = baseDataMaxValue.Value;
                                    }
                                    else if (FENROBEXType.REAL8 == curValue.Type)
                                    {
                                        BaseDataValue<double> baseDataValue = curValue as BaseDataValue<double>;
                                        BaseDataValue<double> baseDataMaxValue = curMaxValue as BaseDataValue<double>;
                                        if ((DataValueStatus.NoDataValue == baseDataValue.Status && DataValueStatus.NoDataValue == baseDataMaxValue.Status) || (double.IsNaN(baseDataMaxValue.Value) && double.IsNaN(baseDataValue.Value)))
                                        {
                                            continue;
                                        }

                                        if (DataValueStatus.NoDataValue == baseDataValue.Status || DataValueStatus.NoDataValue == baseDataMaxValue.Status)
                                        {
                                            return ComplianceResultEnum.ItemsCountConsistencyError;
                                        }

                                        curMesauredValue = (float)baseDataValue.Value;
                                        curMesauredMaxValue = (float)baseDataMaxValue.Value;
                                    }

                                    // Both series share one stamp list, so each kept pair produces
                                    // one start and one end time.
                                    dataStampsStartList.Add(baseDataRecord.DataTimeStamps[itemIndex].TicksTelroLor);
                                    dataStampsEndList.Add(baseDataRecord.DataTimeStamps[itemIndex].AddSeconds(intervalSpanInSec).TicksTelroLor);
                                    measurementMaxValuesList.Add(curMesauredValue);
                                    measurementMinValuesList.Add(curMesauredMaxValue);
                                }
                            }
                            // The pair counts as two steps toward the avgPrmsNum group boundary.
                            i = i + 2;

                            // With avgPrmsNum 2, every pair closes a group: i goes 2, 4, 6. With
                            // 3, a pair alone leaves i at 2 or 5, so nothing is emitted until the
                            // average entry follows.
                            if (0 == i % avgPrmsNum)
                            {
                                if (2 == avgPrmsNum)
                                {
                                    ParameterDataAndTimeRange<float> maxParameter = new ParameterDataAndTimeRange<float>(dataStampsStartList, dataStampsEndList, measurementMaxValuesList);
                                    ParameterDataAndTimeRange<float> minParameter = new ParameterDataAndTimeRange<float>(dataStampsStartList, dataStampsEndList, measurementMinValuesList);

                                    parameterDataContainer.AddMinMaxPrm(minParameter, maxParameter);
                                }
                                else if (3 == avgPrmsNum)
                                {
                                    // This path uses whatever average list was read last, when a
                                    // pair happens to close a group of three.
                                    ParameterDataAndTimeRange<float> avgParameter = new ParameterDataAndTimeRange<float>(dataStampsStartList, dataStampsEndList, measurementValuesList);
                                    ParameterDataAndTimeRange<float> maxParameter = new ParameterDataAndTimeRange<float>(dataStampsStartList, dataStampsEndList, measurementMaxValuesList);
                                    ParameterDataAndTimeRange<float> minParameter = new ParameterDataAndTimeRange<float>(dataStampsStartList, dataStampsEndList, measurementMinValuesList);

                                    parameterDataContainer.AddMinMaxAvgPrm(minParameter, maxParameter, avgParameter);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The container and updatedMsrPrmList keep whatever was added before the
                // exception.
                return ComplianceResultEnum.UnexpectedErr;
            }

            // Reached only when every fetched entry has been consumed without an early return.
            return ComplianceResultEnum.OK;
        }
    }
}
