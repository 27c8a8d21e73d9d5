/*
 * Fetches aggregate-statistics history for a list of measurement parameters over one time range
 * and splits it into per-parameter lists of interval start times, end times and float values. Each
 * input parameter is first rewritten into one or two request parameters, depending on whether the
 * sample flags from GetSampleFlag report a phase or segment subset, or whether parameters are
 * taken as defined. The rewritten list goes to DataComposerManager in a single request. The reply
 * is then walked in the same order as the request list. One entry is added to each output list per
 * input parameter, and the result enum reports success or the first failure.
 */
using PowerQuality = FENROBEX.Data.PowerQuality;
using XmlSeri = System.Xml.Serialization;
using Common = FENROBEX.Data.Common;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Xml;
using FENROBEX.Security;
using FENROBEX.Service;
using FENROBEX.Server.Properties;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.PowerQuality;
using FENROBEX.Server;
using FENROBEX.Server.Common;
using FENROBEX.Server.Managers.DataComposer;
using FENROBEX.Server.Components;
using FENROBEX.CommonUI;
using FENROBEX.Logging;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Common.PowerQuality;
using MathNet.Numerics.LinearAlgebra.Double;
using FENROBEX.Server.Common.Data;

namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        /// <summary>
        /// Returns SUCCESS with the out lists index-aligned to updatedMsrPrmList, or
        /// CALCULATION_FAILED or UNEXPECTED_EXCEPTION with the out lists possibly partly filled.
        /// The network, feeder and source arguments are only used to resolve IDs for
        /// NetworkFeederMeasurementParameter entries.
        /// </summary>
        private static ComplianceResultEnum GetDataAndTimeRange(FENROBEXLocalComponent comp, long startTimeTicks, long endTimeTicks, List<MeasurementParameterBase> msrPrmList, SyncInterval syncInterval, bool isMsrPrmExistsInSummary, ComplianceLimitTypeEnum complianceLimitTypeEnum, uint network, uint feeder, uint source, bool isTakePrmAsItDefined, bool isFromClient, out List<List<long>> startTimeListOfList, out List<List<long>> endTimeListOfList, out List<List<float>> historicalDataMinListOfList, out List<List<float>> historicalDataMaxListOfList, out List<MeasurementParameterBase> updatedMsrPrmList)
        {
            // Every out parameter is assigned before any early return, so callers always receive
            // non-null lists, even on failure.
            startTimeListOfList = new List<List<long>>();
            endTimeListOfList = new List<List<long>>();
            updatedMsrPrmList = new List<MeasurementParameterBase>();
            // Holds every parameter actually requested. In the paired branch it holds two entries
            // per input (QAVG then QMIN), while updatedMsrPrmList holds only the QAVG one.
            List<MeasurementParameterBase> lstMsrPrm = new List<MeasurementParameterBase>();
            historicalDataMaxListOfList = new List<List<float>>();
            historicalDataMinListOfList = new List<List<float>>();

            bool isVVSubset = false;

            // Only the FIC limit type sets the VV subset flag passed to GetSampleFlag.
            if (complianceLimitTypeEnum == ComplianceLimitTypeEnum.FIC)
            {
                isVVSubset = true;
            }

            bool isSubsetPhase;
            bool isSubsetSegment;
            // The flags are derived from the first parameter's calculation base alone, and this
            // call sits outside the try. An empty msrPrmList therefore throws here instead of
            // returning UNEXPECTED_EXCEPTION.
            GetSampleFlag(syncInterval, msrPrmList[0].CalcultionBase, isVVSubset, 0, isMsrPrmExistsInSummary, out isSubsetPhase, out isSubsetSegment);

            List<MeasurementParameterBase> requestMsrPrmList = new List<MeasurementParameterBase>();

            try
            {
                MeasurementParameterBase updatedMeasurementZeroQuantity;
                MeasurementParameterBase measurementOneQuantity;
                MeasurementParameterBase MeasurementZeroQuantity;

                // Builds the request list. The branch chosen per parameter must match the
                // read-back loop below, which relies on one entry per input in the subset or
                // as-defined case, and on adjacent QAVG/QMIN pairs otherwise.
                for (int i = 0; i < msrPrmList.Count; i++)
                {
                    MeasurementParameterBase tempMsrPrm = msrPrmList[i];

                    if (tempMsrPrm is NetworkFeederMeasurementParameter)
                    {
                        NetworkFeederMeasurementParameter networkFeederMsrPrm = (NetworkFeederMeasurementParameter)(tempMsrPrm);
                        PhaseMeasurementEnum phase = networkFeederMsrPrm.Phase;
                        Group group = networkFeederMsrPrm.Group;
                        uint source_ID;
                        uint network_ID;
                        uint feeder_ID;
                        // Resolves the effective source, network and feeder IDs from the call
                        // arguments combined with this parameter's phase and group. Only these
                        // resolved IDs go into the rebuilt parameter.
                        GetSourceNetworkFeeder(network, feeder, source, phase, group, out source_ID, out network_ID, out feeder_ID);
                        CalculationBase calculationBase = networkFeederMsrPrm.CalcultionBase;
                        QuantityEnum quantity = QuantityEnum.QMAX;
                        AvgCalculationType avgCalculationType = networkFeederMsrPrm.AvgType;

                        // In subset mode the parameter is rebuilt with QMAX as its quantity,
                        // keeping the harmonic number, so one series is fetched per input.
                        if ((isSubsetSegment || isSubsetPhase) && networkFeederMsrPrm.HarmonicNum == null)
                        {
                            updatedMeasurementZeroQuantity = new NetworkFeederMeasurementParameter(source_ID, network_ID, feeder_ID, phase, group, syncInterval, calculationBase, quantity, avgCalculationType, null);
                            updatedMsrPrmList.Add(updatedMeasurementZeroQuantity);
                            lstMsrPrm.Add(updatedMeasurementZeroQuantity);

                        }
                        else if (isSubsetSegment || isSubsetPhase)
                        {
                            updatedMeasurementZeroQuantity = new NetworkFeederMeasurementParameter(source_ID, network_ID, feeder_ID, phase, group, syncInterval, calculationBase, quantity, avgCalculationType, networkFeederMsrPrm.HarmonicNum);
                            updatedMsrPrmList.Add(updatedMeasurementZeroQuantity);
                            lstMsrPrm.Add(updatedMeasurementZeroQuantity);
                        }
                        else if (isTakePrmAsItDefined)
                        {
                            // Keeps the parameter's own quantity but swaps in the resolved IDs and
                            // the requested sync interval.
                            updatedMeasurementZeroQuantity = new NetworkFeederMeasurementParameter(source_ID, network_ID, feeder_ID, phase, group, syncInterval, calculationBase, networkFeederMsrPrm.Quantity, avgCalculationType, networkFeederMsrPrm.HarmonicNum);
                            updatedMsrPrmList.Add(updatedMeasurementZeroQuantity);
                            lstMsrPrm.Add(updatedMeasurementZeroQuantity);
                        }
                        else
                        {
                            // The order matters: QAVG is added before QMIN, because the read loop
                            // takes index i as the first series and i + 1 as the second.
                            measurementOneQuantity = new NetworkFeederMeasurementParameter(source_ID, network_ID, feeder_ID, phase, group, syncInterval, calculationBase, QuantityEnum.QAVG, avgCalculationType, networkFeederMsrPrm.HarmonicNum);
                            updatedMsrPrmList.Add(measurementOneQuantity);
                            lstMsrPrm.Add(measurementOneQuantity);
                            MeasurementZeroQuantity = new NetworkFeederMeasurementParameter(source_ID, network_ID, feeder_ID, phase, group, syncInterval, calculationBase, QuantityEnum.QMIN, avgCalculationType, networkFeederMsrPrm.HarmonicNum);
                            lstMsrPrm.Add(MeasurementZeroQuantity);
                        }
                    }
                    else if (isSubsetSegment || isSubsetPhase)
                    {
                        // Parameters that are not network/feeder ones are cloned unchanged,
                        // without ID resolution or a new sync interval.
                        updatedMeasurementZeroQuantity = (MeasurementParameterBase)(tempMsrPrm.Clone());
                        updatedMsrPrmList.Add(updatedMeasurementZeroQuantity);
                        lstMsrPrm.Add(updatedMeasurementZeroQuantity);
                    }
                    else if (isTakePrmAsItDefined)
                    {
                        updatedMeasurementZeroQuantity = (MeasurementParameterBase)(tempMsrPrm.Clone());
                        updatedMsrPrmList.Add(updatedMeasurementZeroQuantity);
                        lstMsrPrm.Add(updatedMeasurementZeroQuantity);
                    }
                    else
                    {
                        // Same QAVG-then-QMIN pairing as the network/feeder branch, done by
                        // cloning and overwriting Quantity on each copy.
                        measurementOneQuantity = (MeasurementParameterBase)tempMsrPrm.Clone();
                        measurementOneQuantity.Quantity = QuantityEnum.QAVG;
                        updatedMsrPrmList.Add(measurementOneQuantity);
                        lstMsrPrm.Add(measurementOneQuantity);
                        MeasurementZeroQuantity = (MeasurementParameterBase)tempMsrPrm.Clone();
                        MeasurementZeroQuantity.Quantity = QuantityEnum.QMIN;
                        lstMsrPrm.Add(MeasurementZeroQuantity);
                    }
                }

                // The request receives a copy of lstMsrPrm, while lstMsrPrm itself is kept as the
                // key list for looking up results.
                requestMsrPrmList = new List<MeasurementParameterBase>();
                requestMsrPrmList.AddRange(lstMsrPrm);

                uint timeZoneID = comp.GetComponentTimeZoneID();

                // Get the start and time. Get the values associated with start and end time.

                GetBaseDataRecord record = null;

                // By default, each value's end time is its timestamp plus one sync interval.
                double syncIntervalInTicksSec = syncInterval.TimeIntervalInSec;

                // The integer argument differs between the two requests: 0 without a phase subset,
                // 1 with one.
                if (!isSubsetPhase)
                {
                    record = new GetBaseDataRecord(comp.CompGuid, startTimeTicks, endTimeTicks,
                                            requestMsrPrmList, CalculationTypeEnum.AggregateStatistics, 0, Int64.MinValue, null,
                                            false, timeZoneID, false, false, FlaggingApproachEnum.NEW, true);
                }
                else
                {
                    // With a phase subset, each value is treated as covering the whole requested
                    // span. For example, a one-hour range gives 3600 seconds, so every end time is
                    // its timestamp plus one hour.
                    syncIntervalInTicksSec = new PQZTimeSpan(endTimeTicks - startTimeTicks).TotalSeconds;
                    record = new GetBaseDataRecord(comp.CompGuid, startTimeTicks, endTimeTicks,
                                            requestMsrPrmList, CalculationTypeEnum.AggregateStatistics, 1, Int64.MinValue, null,
                                            false, timeZoneID, false, false, FlaggingApproachEnum.NEW, true);
                }

                // Blocks on the async call via Result and keeps only the first tuple item. Any
                // exception thrown here lands in the catch below.
                BaseDataRecord summaryRec = DataComposerManager.Instance.GetDataAsync(record, isFromClient, true).Result.Item1;

                // The single-series read applies whenever the request was built with one entry per
                // input parameter.
                if (isSubsetSegment || isSubsetPhase || isTakePrmAsItDefined)
                {
                    for (int lstIndex = 0; lstIndex < lstMsrPrm.Count; lstIndex++)
                    {
                        MeasurementParameterAndValues pqMeasurementContainer;
                        // If a key is missing, the container stays null and the next line throws.
                        // The catch then turns that into UNEXPECTED_EXCEPTION.
                        summaryRec.MeasurementContainer.TryGetValue(lstMsrPrm[lstIndex], out pqMeasurementContainer);

                        List<BaseValue> valsHistMax = pqMeasurementContainer.MeasurementValues;
                        List<long> startTimeList = new List<long>();
                        List<long> endTimeList = new List<long>();
                        List<float> pqValuesListHistMax = new List<float>();

                        // A null value list still adds empty lists for this parameter, keeping the
                        // outer lists aligned with updatedMsrPrmList.
                        if (valsHistMax != null)
                        {
                            for (int valIndex = 0; valIndex < valsHistMax.Count; valIndex++)
                            {
                                BaseValue valMax = valsHistMax[valIndex];

                                float dataMax = float.NaN;

                                // Only REAL4 values are checked and unpacked. Values of any other
                                // type are kept with a NaN value and a normal time entry.
                                if (valMax.Type == FENROBEXType.REAL4)
                                {
                                    BaseDataValue<float> baseValMax = valMax as BaseDataValue<float>;

                                    // Skipping no-data and NaN entries drops the timestamp too, so
                                    // the start, end and value lists stay the same length.
                                    if (baseValMax.Status == DataValueStatus.ValueNoDataFlag || float.IsNaN(baseValMax.Value))
                                    {
                                        continue;
                                    }

                                    dataMax = baseValMax.Value;
                                }

                                // Timestamps are read by the same index as the values, so
                                // DataTimeStamps is expected to run parallel to each parameter's
                                // value list.
                                startTimeList.Add(summaryRec.DataTimeStamps[valIndex].TicksTelroLor);
                                endTimeList.Add(summaryRec.DataTimeStamps[valIndex].AddSeconds(syncIntervalInTicksSec).TicksTelroLor);
                                pqValuesListHistMax.Add(dataMax);
                            }
                        }

                        startTimeListOfList.Add(startTimeList);
                        endTimeListOfList.Add(endTimeList);
                        historicalDataMaxListOfList.Add(pqValuesListHistMax);
                        // The same list instance is stored as both the minimum and the maximum
                        // series, so changing one changes the other.
                        historicalDataMinListOfList.Add(pqValuesListHistMax);
                    }
                }
                else
                {
                    MeasurementParameterAndValues pqMeasurementContainer;

                    // Steps two at a time over the QAVG/QMIN pairs. The first (QAVG) series fills
                    // the max lists and the second (QMIN) fills the min lists.
                    for (int i = 0; i < lstMsrPrm.Count; i += 2)
                    {
                        summaryRec.MeasurementContainer.TryGetValue(lstMsrPrm[i], out pqMeasurementContainer);

                        MeasurementParameterAndValues pqMeasurementContainerMin = null;
                        summaryRec.MeasurementContainer.TryGetValue(lstMsrPrm[i + 1], out pqMeasurementContainerMin);

                        List<BaseValue> valsHistMax = pqMeasurementContainer.MeasurementValues;
                        List<BaseValue> valsHistMin = pqMeasurementContainerMin.MeasurementValues;
                        List<long> startTimeList = new List<long>();
                        List<long> endTimeList = new List<long>();
                        List<float> pqValuesListHistMax = new List<float>();
                        List<float> pqValuesListHistMin = new List<float>();

                        // Exactly one of the pair being null fails the whole call. When both are
                        // null, empty lists are added for this pair.
                        if (valsHistMax == null && valsHistMin != null || valsHistMax != null && valsHistMin == null)
                        {
                            // Data should be there for both of these quantities. If data is not present for one quantity the calculation fails.

                            return ComplianceResultEnum.CALCULATION_FAILED;
                        }
                        if (valsHistMax != null && valsHistMin != null)
                        {
                            // The two series are compared position by position, so their lengths
                            // must match.
                            if (valsHistMax.Count != valsHistMin.Count)
                            {
                                return ComplianceResultEnum.CALCULATION_FAILED;
                            }
                            else
                            {
                                for (int valIndex = 0; valIndex < valsHistMax.Count; valIndex++)
                                {
                                    BaseValue valMax = valsHistMax[valIndex];
                                    BaseValue valMin = valsHistMin[valIndex];

                                    float dataMax = float.NaN;
                                    float dataMin = float.NaN;

                                    // The type is taken from the first series only, and the second
                                    // is cast to match. Types other than REAL4 and REAL8 are added
                                    // as NaN pairs.
                                    if (valMax.Type == FENROBEXType.REAL4)
                                    {
                                        BaseDataValue<float> baseValMax = valMax as BaseDataValue<float>;
                                        BaseDataValue<float> baseValMin = valMin as BaseDataValue<float>;

                                        // A gap in both series is skipped together. A gap in only
                                        // one series means the pair cannot be matched, so the call
                                        // fails.
                                        if (baseValMax.Status == DataValueStatus.ValueNoDataFlag && baseValMin.Status == DataValueStatus.ValueNoDataFlag)
                                        {
                                            continue;
                                        }
                                        else if (baseValMax.Status == DataValueStatus.ValueNoDataFlag || baseValMin.Status == DataValueStatus.ValueNoDataFlag)
                                        {
                                            return ComplianceResultEnum.CALCULATION_FAILED;
                                        }

                                        dataMax = baseValMax.Value;
                                        dataMin = baseValMin.Value;
                                    }
                                    else if (valMax.Type == FENROBEXType.REAL8)
                                    {
                                        // REAL8 pairs follow the same gap rules and are narrowed
                                        // to float for the output.
                                        BaseDataValue<double> baseValMax = valMax as BaseDataValue<double>;
                                        BaseDataValue<double> baseValMin = valMin as BaseDataValue<double>;

                                        if (baseValMax.Status == DataValueStatus.ValueNoDataFlag && baseValMin.Status == DataValueStatus.ValueNoDataFlag)
                                        {
                                            continue;
                                        }
                                        else if (baseValMax.Status == DataValueStatus.ValueNoDataFlag || baseValMin.Status == DataValueStatus.ValueNoDataFlag)
                                        {
                                            return ComplianceResultEnum.CALCULATION_FAILED;
                                        }


                                        dataMax = (float)baseValMax.Value;
                                        dataMin = (float)baseValMin.Value;
                                    }

                                    // Each kept pair adds one start time, one end time and one
                                    // value to each list, so all four stay the same length.
                                    startTimeList.Add(summaryRec.DataTimeStamps[valIndex].TicksTelroLor);
                                    endTimeList.Add(summaryRec.DataTimeStamps[valIndex].AddSeconds(syncIntervalInTicksSec).TicksTelroLor);
                                    pqValuesListHistMax.Add(dataMax);
                                    pqValuesListHistMin.Add(dataMin);
                                }
                            }
                        }

                        // One entry per pair, which lines up with the single QAVG entry that this
                        // pair added to updatedMsrPrmList.
                        startTimeListOfList.Add(startTimeList);
                        endTimeListOfList.Add(endTimeList);
                        historicalDataMaxListOfList.Add(pqValuesListHistMax);
                        historicalDataMinListOfList.Add(pqValuesListHistMin);
                    }
                }
            }
            catch
            {
                // Any exception, including a missing result container, becomes
                // UNEXPECTED_EXCEPTION. The out lists may then hold only the entries added so far.
                return ComplianceResultEnum.UNEXPECTED_EXCEPTION;
            }

            // Reached only after every parameter or pair has been read without an early failure.
            return ComplianceResultEnum.SUCCESS;
        }

   }
}
