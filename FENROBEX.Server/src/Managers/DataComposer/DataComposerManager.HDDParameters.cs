/*
 * Computes HDD parameters for a data request in the DataComposerManager partial class by pairing
 * each HDD parameter with a source (HRMS) parameter from the mapping. For each pair it fetches a
 * non-fundamental WATT reading for each interval of the requested span through
 * CreateDataForILParameters. The intervals are month-long pieces, clipped at the configured demand
 * average window, and the readings are cached per non-fundamental parameter. It then hands each
 * matching HDD value, its source parameter and those interval readings to CalcHDDSingleParam. In
 * the range and single-harmonic cases it instead queues the source parameter in wantedParameters
 * when the HDD value is missing. A second pass drops helper parameters the client did not ask for,
 * and the modified container and list are returned together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Service;
using TelroLor;

namespace FENROBEX.Server.Managers.DataComposer
{
    public partial class DataComposerManager : FENROBEXService
    {
        /// <summary>
        /// Changes parmatersContainer and wantedParameters in place, and every branch looks up HDD
        /// values in parmatersContainer, so the caller must load them there first.
        /// startTimeILOriginal and endTimeILOriginal bound only the non-fundamental fetch, while
        /// finalStartTimeList is passed unchanged to CalcHDDSingleParam.
        /// </summary>
        private async Task<Tuple<MeasurementParameterAndValuesContainer, List<MeasurementParameterBase>>> HandleVoltageDipGenerateParameters(Dictionary<StandardMeasurementParameter, StandardMeasurementParameter> HDDToHRMSMapping, FENROBEXLocalComponent localComp, long startTimeILOriginal, long endTimeILOriginal, long timeShift, GetBaseDataRecord requestRecord, bool isNeededCycleTypeSync, PQZTimeSpan syncDuration, Dictionary<PhaseMeasurementEnum, double> ILValueFromCompliance, TimeZoneInfo timeZoneInfo, MeasurementParameterAndValuesContainer parmatersContainer, List<long> finalStartTimeList, List<MeasurementParameterBase> wantedParameters)
        {
            // Cache of non-fundamental readings keyed by the non-fundamental parameter. Each value
            // is a list of (interval start, interval end, readings) tuples, built once and reused
            // by later mapping entries whose keys reduce to an equal parameter.
            var TDDToRMSNonFundamentalMapping = new Dictionary<StandardMeasurementParameter, List<Tuple<PQZDateTime, PQZDateTime, List<BaseDataValue<float>>>>>();
            foreach (var HDDToHRMS in HDDToHRMSMapping)
            {
                // The non-fundamental parameter is a clone of the mapping key with group NONFUND
                // and quantity WATT, so it is fetched as its own measurement rather than as the
                // source parameter.
                StandardMeasurementParameter measurmentNonFund = HDDToHRMS.Key.Clone() as StandardMeasurementParameter;
                measurmentNonFund.Group = Group.NONFUND;
                measurmentNonFund.Quantity = QuantityEnum.WATT;

                // Clearing every harmonic field lets different harmonics of one source parameter
                // reduce to the same cache key.
                measurmentNonFund.HarmonicNum = null;
                measurmentNonFund.MinimumHarmonicNum = null;
                measurmentNonFund.MaximumHarmonicNum = null;
                measurmentNonFund.IsHarmonicParameter = false;

                if (!TDDToRMSNonFundamentalMapping.TryGetValue(measurmentNonFund, out var nonFundamentalList))
                {
                    // MaxValue remains when the Demand_Average_Window configuration is absent or
                    // does not hold a PQZDateTime value, so the clipping test below never fires.
                    var averageWindow = PQZDateTime.MaxValue;
                    localComp.TryGetSpecialConfiguration(
                        new StandardConfiguration(StandardConfigurationEnum.Demand_Average_Window,
                            FENROBEXType.PQZTIME), null, out var averageExists, 0, 0);
                    if (averageExists.ConfigurationValue is FENROBEXValue<PQZDateTime> averageWindowValue)
                    {
                        averageWindow = averageWindowValue.Value;
                    }

                    nonFundamentalList = new List<Tuple<PQZDateTime, PQZDateTime, List<BaseDataValue<float>>>>();
                    PQZDateTime end;
                    //Split the time into month intervals
                    for (PQZDateTime start = new PQZDateTime(startTimeILOriginal); start.TicksTelroLor < endTimeILOriginal; start = end)
                    {
                        // Each pass makes one interval from start to one month later, clipped to
                        // endTimeILOriginal, and the next pass starts at this end. For example, a
                        // span of two and a half months gives three intervals: two full months and
                        // a final half month.
                        bool isAverage = false;
                        end = new PQZDateTime(start.TicksTelroLor);
                        end = end.AddMonths(1);
                        if (end.TicksTelroLor > endTimeILOriginal)
                        {
                            end = new PQZDateTime(endTimeILOriginal);
                        }

                        // If the average window lies after the overall start and before this
                        // interval's end, the interval is cut at the window and the loop stops, so
                        // no interval reaches past it. With the window half way into the first
                        // month, only one half-month interval is made.
                        if (averageWindow.TicksTelroLor < end.TicksTelroLor && averageWindow.TicksTelroLor > startTimeILOriginal)
                        {
                            end = averageWindow;
                            isAverage = true;
                        }

                        // Start and end are stored as new PQZDateTime values built from ticks,
                        // with an empty reading list that the next loop fills.
                        nonFundamentalList.Add(new Tuple<PQZDateTime, PQZDateTime, List<BaseDataValue<float>>>(new PQZDateTime(start.TicksTelroLor), new PQZDateTime(end.TicksTelroLor), new List<BaseDataValue<float>>()));

                        if (isAverage)
                        {
                            break;
                        }
                    }

                    // Every interval receives exactly one reading, either a real value or a NaN
                    // placeholder, so Item3 holds one entry per interval when passed to
                    // CalcHDDSingleParam.
                    foreach (var timeData in nonFundamentalList)
                    {

                        // Only the widened start and end are used; they go to
                        // CreateDataForILParameters alongside the exact interval bounds.
                        InitShiftTimeOfRequest(localComp,
                            timeData.Item1.TicksTelroLor, timeData.Item2.TicksTelroLor,
                            true, out long dummy, out var widenStart, out long widenEnd, out long dummy3, out long dummy4);

                        var NonFundamentalmeasurments = new MeasurementParameterAndValuesContainer();

                        // Requests only the non-fundamental parameter for this interval, with
                        // empty time lists and the points, UTC offset and week-start settings of
                        // the original request.
                        NonFundamentalmeasurments = await CreateDataForILParameters(
                            timeData.Item1.TicksTelroLor, timeData.Item2.TicksTelroLor,
                            widenStart, widenEnd,
                            timeShift, new List<StandardMeasurementParameter>() { measurmentNonFund },
                            new List<long>(), new List<long>(), false, requestRecord.WhishedPoints, localComp, requestRecord.UTCOffset, requestRecord.IsMondayStartOfWeek, isNeededCycleTypeSync, syncDuration,
                            NonFundamentalmeasurments, ILValueFromCompliance, timeZoneInfo);
                        var nonFundamentalMeasurement = NonFundamentalmeasurments.GetMeasurementValue(measurmentNonFund);

                        if (nonFundamentalMeasurement.Status == PQZStatus.DataNotAvailable)
                        {
                            // An unavailable reading is recorded as NaN with InsufficientData
                            // status instead of being skipped, which keeps the
                            // one-reading-per-interval count.
                            timeData.Item3.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, DataValueStatus.InsufficientData));
                        }
                        else
                        {
                            // Only the first value of the fetched measurement is kept for the
                            // interval.
                            var ILValues = nonFundamentalMeasurement.MeasurementValues.First() as BaseDataValue<float>;
                            timeData.Item3.Add(ILValues);
                        }
                    }
                    TDDToRMSNonFundamentalMapping[measurmentNonFund] = nonFundamentalList;
                }

                //TDD calc
                if (HDDToHRMS.Value.HarmonicNum == -1)//-1 = Total Harmonic Distortion
                {
                    // Takes a list copy of every parameter now in the container. Only those in the
                    // HDD parameter's group that name a single harmonic are paired with a source
                    // parameter.
                    List<MeasurementParameterBase> HDDMeasurments = parmatersContainer.GetAllMeasurementsParameter().ToList();
                    foreach (StandardMeasurementParameter HDDMeasurement in HDDMeasurments)
                    {
                        if (HDDMeasurement.Group == HDDToHRMS.Value.Group)
                        {
                            if (HDDMeasurement.HarmonicNum != null)//single harmonic
                            {
                                MeasurementParameterAndValues HDDMeasurementVal = parmatersContainer.GetMeasurementValue(HDDMeasurement);
                                // The source parameter is rebuilt with that harmonic number, so
                                // each harmonic's HDD value is calculated against its own source.
                                StandardMeasurementParameter HRMSMeasurement =
                                    HDDToHRMS.Key.CloneWithDiffrentHarmonic(
                                            HDDMeasurement.HarmonicNum.Value) as
                                        StandardMeasurementParameter;

                                CalcHDDSingleParam(HRMSMeasurement, HDDMeasurementVal, finalStartTimeList, nonFundamentalList, parmatersContainer);
                            }
                        }
                    }
                }
                else if (HDDToHRMS.Value.MinimumHarmonicNum != null) //All harmonics between minimum id to maximum id
                {
                    // Walks MinimumHarmonicNum through MaximumHarmonicNum inclusive, so 2 to 5
                    // gives four harmonics. MaximumHarmonicNum must be set whenever
                    // MinimumHarmonicNum is, because reading Value of an empty nullable throws.
                    for (int i = HDDToHRMS.Value.MinimumHarmonicNum.Value;
                        i <= HDDToHRMS.Value.MaximumHarmonicNum.Value; i++)
                    {
                        // Clearing the range fields turns the clone into a single-harmonic
                        // parameter, the form used to look values up in the container.
                        MeasurementParameterBase HDDMeasurement = HDDToHRMS.Value.CloneWithDiffrentHarmonic(i) as MeasurementParameterBase;
                        HDDMeasurement.MinimumHarmonicNum = null;
                        HDDMeasurement.MaximumHarmonicNum = null;

                        MeasurementParameterAndValues HDDMeasurementVal = parmatersContainer.GetMeasurementValue(HDDMeasurement);

                        // The matching source parameter carries harmonic i with the range cleared.
                        // It is what goes into wantedParameters when the HDD value is missing.
                        var HRMSMeasurement =
                            HDDToHRMS.Key.Clone() as StandardMeasurementParameter;
                        HRMSMeasurement.MinimumHarmonicNum = null;
                        HRMSMeasurement.MaximumHarmonicNum = null;
                        HRMSMeasurement.HarmonicNum = i;

                        if (HDDMeasurementVal == null)//if is one of the suspected parameters already
                        {
                            wantedParameters.Add(HRMSMeasurement);
                        }
                        else
                        {
                            CalcHDDSingleParam(HRMSMeasurement, HDDMeasurementVal, finalStartTimeList, nonFundamentalList, parmatersContainer);
                        }
                    }
                }
                else //Single harmonic
                {
                    // A single harmonic uses the mapping pair directly, with no cloning.
                    MeasurementParameterAndValues HDDMeasurementVal =
                        parmatersContainer.GetMeasurementValue(HDDToHRMS.Value);
                    if (HDDMeasurementVal == null)//if is one of the suspected parameters already
                    {
                        wantedParameters.Add(HDDToHRMS.Key);
                    }
                    else
                    {
                        CalcHDDSingleParam(HDDToHRMS.Key, HDDMeasurementVal, finalStartTimeList, nonFundamentalList, parmatersContainer);
                    }
                }
            }


            // This pass removes HDD helper parameters the client did not request from both the
            // container and wantedParameters. It runs after the first loop because the
            // calculations there still look those parameters up in the container.
            foreach (var HDDToHRMS in HDDToHRMSMapping)
            {
                if (HDDToHRMS.Value.HarmonicNum == -1)//-1 = Total Harmonic Distortion
                {
                    // A group counts as requested when any request parameter has the same group
                    // name; only when none does is the whole group dropped.
                    if (!requestRecord.Parameters.Exists(p => p.GetGroupName().Equals(HDDToHRMS.Value.Group.ToString())))//if group parameters is not in
                    {
                        List<MeasurementParameterBase> parameters = parmatersContainer.GetAllMeasurementsParameter().ToList();
                        MeasurementParameterBase finalTotalHighMeasurment = null;

                        // The loop runs over a ToList copy, so removing entries from the container
                        // inside it does not disturb the enumeration.
                        foreach (MeasurementParameterBase normalHighMeasurment in parameters)
                        {
                            if (normalHighMeasurment.GetGroupName().Equals(HDDToHRMS.Value.Group.ToString()))
                            {
                                parmatersContainer.Remove(normalHighMeasurment);
                                wantedParameters.Remove(normalHighMeasurment);
                                finalTotalHighMeasurment = normalHighMeasurment;
                            }
                        }

                        if (finalTotalHighMeasurment != null)
                        {
                            finalTotalHighMeasurment.HarmonicNum = -1;
                            wantedParameters.Remove(finalTotalHighMeasurment); //don't collect TDD_Total_Harmonic_Distortion
                        }
                    }
                }
                else if (HDDToHRMS.Value.MinimumHarmonicNum != null) //All harmonics between minimum id to maximum id
                {
                    if (!requestRecord.Parameters.Exists(p => p.GetGroupName().Equals(HDDToHRMS.Value.Group.ToString())))//if group parameters is not in
                    {
                        // Rebuilds each single-harmonic parameter of the range the same way as the
                        // first pass, so the removals target the same entries that pass looked up.
                        for (int i = HDDToHRMS.Value.MinimumHarmonicNum.Value;
                            i <= HDDToHRMS.Value.MaximumHarmonicNum.Value; i++)
                        {
                            MeasurementParameterBase normalHighMeasurment =
                                HDDToHRMS.Value.CloneWithDiffrentHarmonic(i) as
                                    MeasurementParameterBase;
                            normalHighMeasurment.MinimumHarmonicNum = null;
                            normalHighMeasurment.MaximumHarmonicNum = null;

                            parmatersContainer.Remove(normalHighMeasurment);
                            wantedParameters.Remove(normalHighMeasurment);
                        }
                    }
                }
                else
                {
                    // Unlike the other two cases, a single harmonic is kept only when that exact
                    // parameter, not just its group, was requested.
                    if (!requestRecord.Parameters.Contains(HDDToHRMS.Value))//if parameters were not asked from client
                    {
                        parmatersContainer.Remove(HDDToHRMS.Value);
                        wantedParameters.Remove(HDDToHRMS.Value);
                    }
                }
            }

            // Returns the same container and list instances that were passed in, now modified.
            return new Tuple<MeasurementParameterAndValuesContainer, List<MeasurementParameterBase>>(parmatersContainer, wantedParameters);
        }
    }
}
