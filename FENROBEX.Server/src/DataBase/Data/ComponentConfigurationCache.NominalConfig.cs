/*
 * Finds nominal (reference) values for measurement parameters over a time window, mostly by
 * reading the per-channel configuration item VALUE_COMPONENT_CURRENT_NOMINAL_271 and scaling it.
 * The float overload of TryGetNominalConfig returns one value: custom parameters and parameters
 * whose unit is not an electrical quantity get 1, gap groups read a global gap nominal, channel
 * parameters read their channel's latest nominal, and network-feeder parameters either resolve a
 * base phase directly or multiply and sum base-phase nominals picked by the feeder's topology. The
 * double overload finds the feeder's channels itself, falling back from one tag to another when
 * the first has no channels. TryGetNominalConfigList returns three parallel lists of start times,
 * end times and values, built per channel, per configuration entry or per topology interval.
 * Lookups wrapped in try blocks turn exceptions into a false return.
 */
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.UnionDataByTimeUtil;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;

namespace FENROBEX.Server.DataBase.Data
{
    public abstract partial class ComponentConfigurationCache : ConfigurationCacheBase, IDisposable
    {
             #region nominal
        /// <summary>
        ///If nominalValue is NaN means the paramter has no nominal
        /// </summary>
        public virtual bool TryGetNominalConfig(MeasurementParameterBase parameter, long startTime, long endTime, out float value)
        {
            // NaN is the starting value, so any branch that returns without assigning leaves the
            // caller with NaN.
            value = (float)double.NaN;
            // A custom parameter never reaches the unit, topology or channel lookups; its nominal
            // is fixed at 1 and the call succeeds.
            if (parameter as CustomMeasurementParameter != null)
            {
                //For custom parameter, always available
                value = 1f;
                return true;
            }

            var parameterItem = parameter as StandardMeasurementParameter;
            //For some group like 1f12 2f34 nominal is 1
            var unitEnum = UnitsUtility.GetUnitsFromGroupAndPhase(parameterItem.Group, parameter.CalcultionBase);
            // The unit comes from the parameter's group and calculation base. Only the listed
            // electrical units, plus Null, go on to a real lookup.
            switch (unitEnum)
            {
                case UnitsEnum.STD_VOLT:
                case UnitsEnum.Ampere:
                case UnitsEnum.Watt:
                case UnitsEnum.VoltAmpere:
                case UnitsEnum.Var:
                case UnitsEnum.STD_HERTZ:
                case UnitsEnum.Null:
                    break;
                // Every other unit, such as a ratio or percentage unit, gets a nominal of 1 with
                // no configuration read.
                default:
                    value = 1;
                    return true;
            }

            // Gap groups are matched two ways: by the GroupCode string and by the Group enum.
            // Either match reads the single NOMINAL_GAP_281 value, with no time window applied.
            if (parameter.GroupCode == Group.groupGAP_31.ToString() || parameterItem.Group == Group.groupGAPMONITOR_32)
            {
                value = (float)base.GetConfiguration<double>(StandardConfigurationEnum.NOMINAL_GAP_281);
                return true;
            }
            var channelParam = parameter as ChannelMeasurementParameter;
            if (channelParam != null)
            {
                // The nominal is stored per channel under configuration 271, keyed by the
                // parameter's channel number.
                var componentNominalItem = new ChannelConfiguration(StandardConfigurationEnum.VALUE_COMPONENT_CURRENT_NOMINAL_271, FENROBEXType.UINT1, channelParam.ChannelNumber);
                try
                {
                    // Of all configuration entries overlapping [startTime, endTime], only the most
                    // recently updated one is used, so earlier nominals in the window are ignored.
                    ConfigurationValueAndTimes<BaseValue> nominalValue = GetConfiguration(componentNominalItem, startTime, endTime, true
                        ).GetMostUpdatedValue();
                    // If the stored value is not a FENROBEXValue<double>, the as-cast gives null
                    // and reading .Value throws, which lands in the catch below.
                    value = (float)((nominalValue.Value as FENROBEXValue<double>).Value);
                    //Add for adapting rms of pt ct
                    if (channelParam.Group == Group.groupEM_33 || channelParam.Group == Group.groupEM_37 || channelParam.Group == Group.groupEM_38)
                    {
                        // For EM groups 33, 37 and 38 the stored value is scaled by the square
                        // root of 2, so a stored 100 becomes about 141.42.
                        value *= (float)Math.Sqrt(2);
                    }
                    return true;
                }
                catch
                {
                    // Any failure in the lookup or the cast is reported as false; value may
                    // already hold a partly computed number or NaN.
                    return false;
                }
            }
            else
            {
                // Anything that is neither a custom nor a channel parameter is handled as a
                // network-feeder parameter here.
                var electricalParam = parameter as NetworkFeederMeasurementParameter;

                var tag = TagPhaseUtils.ConvertPhaseToTag(electricalParam.Phase);
                // A phase that maps to a real tag is a base phase, and its nominal is looked up
                // directly. Null and NONE mean a composite phase built from other phases below.
                if (tag != TagConfigEnum.Null && tag != TagConfigEnum.NONE)
                {
                    var success = FindNominalForBasePhases(startTime, endTime, electricalParam, electricalParam.Phase, out value);
                    if (electricalParam.Group == Group.groupEM_33 ||
                        electricalParam.Group == Group.groupEM_37||
                        electricalParam.Group == Group.groupEM_38)
                    {
                        // The same square-root-of-2 scaling for EM groups 33, 37 and 38 is applied
                        // here. It runs whether or not the lookup succeeded, and the lookup result
                        // is returned unchanged.
                        value *= (float)Math.Sqrt(2);
                    }
                    return success;
                }

                // The window starts as the request and is narrowed to the last topology interval
                // when one is found.
                var topologyStart = startTime;
                var topologyEnd = endTime;
                // If no topology is found for the feeder, the three-wire delta case is assumed and
                // the full request window is used.
                var topologyResult = TopologyEnum._3_E3WDelta;
                List<TopologyAndStartEndTime> topologies = null;
                if (TryGetTopologiesAccordingToFeederIDByTime(electricalParam.FeederNumber, startTime, endTime, out topologies))
                {
                    // Only the last topology in the window decides which base phases are combined;
                    // earlier topologies in the window are not used here.
                    var lastTopology = topologies.Last();
                    topologyResult = lastTopology.Topology;
                    // The window is clamped to the last topology's range. For example, a request
                    // of 0..1000 with a last topology of 600..1200 gives a window of 600..1000.
                    if (topologyStart < lastTopology.StartTime)
                    {
                        topologyStart = lastTopology.StartTime;
                    }
                    if (topologyEnd > lastTopology.EndTime)
                    {
                        topologyEnd = lastTopology.EndTime;
                    }
                }
                var needTublesPhaseMeasurements = new List<PhaseMeasurementEnum>();
                PhaseMeasurementEnum phaseParam = electricalParam.Phase;
                // Each composite phase is a product or a sum of products of base-phase nominals.
                // Any missing base value makes the whole call return false.
                switch (phaseParam)
                {
                    case PhaseMeasurementEnum.CurrentAnglePhase1:
                    case PhaseMeasurementEnum.VoltagePhase1:
                        // None of the inner topology switches has a default. A topology not listed
                        // leaves value at NaN, and the method still returns true at the end.
                        switch (topologyResult)
                        {
                            case TopologyEnum._1_E4WWye:
                            case TopologyEnum._2_E4WDelta:
                            case TopologyEnum._3_E3WDelta:
                                float nominal1;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.Current1, out nominal1))
                                {
                                    return false;
                                }
                                float angle1;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentAngle1, out angle1))
                                {
                                    return false;
                                }
                                // For wye and delta topologies, phase 1 is the Current1 nominal
                                // times the CurrentAngle1 nominal.
                                value = nominal1 * angle1;
                                break;
                            // Split-phase topologies use the lettered phases A, B and C in place
                            // of the numbered phases 1, 2 and 3.
                            case TopologyEnum._4_E4BC250WireSplit:
                            case TopologyEnum._5_E3BC250WireSplit:
                                float curValue;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentA, out curValue))
                                {
                                    return false;
                                }
                                float curAngle;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentAngleA, out curAngle))
                                {
                                    return false;
                                }
                                // For example, a CurrentA nominal of 5 and a CurrentAngleA nominal
                                // of 2 give 10.
                                value = curValue * curAngle;
                                break;
                        }
                        break;
                    // Phase 2 follows the same pattern as phase 1, using Current2 and
                    // CurrentAngle2, or CurrentB and CurrentAngleB for split-phase topologies.
                    case PhaseMeasurementEnum.CurrentAnglePhase2:
                    case PhaseMeasurementEnum.VoltagePhase2:
                        switch (topologyResult)
                        {
                            case TopologyEnum._1_E4WWye:
                            case TopologyEnum._2_E4WDelta:
                            case TopologyEnum._3_E3WDelta:
                                float nominal2;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.Current2, out nominal2))
                                {
                                    return false;
                                }
                                float angle2;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentAngle2, out angle2))
                                {
                                    return false;
                                }
                                value = nominal2 * angle2;
                                break;
                            case TopologyEnum._4_E4BC250WireSplit:
                            case TopologyEnum._5_E3BC250WireSplit:
                                float curValue;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentB, out curValue))
                                {
                                    return false;
                                }
                                float curAngle;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentAngleB, out curAngle))
                                {
                                    return false;
                                }
                                value = curValue * curAngle;
                                break;
                        }
                        break;
                    // Phase 3 uses Current3 and CurrentAngle3, or CurrentC and CurrentAngleC for
                    // split-phase topologies.
                    case PhaseMeasurementEnum.CurrentAnglePhase3:
                    case PhaseMeasurementEnum.VoltagePhase3:
                        switch (topologyResult)
                        {
                            case TopologyEnum._1_E4WWye:
                            case TopologyEnum._2_E4WDelta:
                            case TopologyEnum._3_E3WDelta:
                                float nominal3;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.Current3, out nominal3))
                                {
                                    return false;
                                }
                                float angle3;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentAngle3, out angle3))
                                {
                                    return false;
                                }
                                value = nominal3 * angle3;
                                break;
                            case TopologyEnum._4_E4BC250WireSplit:
                            case TopologyEnum._5_E3BC250WireSplit:
                                float curValue;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentC, out curValue))
                                {
                                    return false;
                                }
                                float curAngle;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentAngleC, out curAngle))
                                {
                                    return false;
                                }
                                value = curValue * curAngle;
                                break;
                        }
                        break;
                    // PowerSolving does not depend on topology: it is the Voltage1Solving nominal
                    // times the Current1Solving nominal.
                    case PhaseMeasurementEnum.PowerSolving:
                        float voltage1SolvingValue;
                        if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.Voltage1Solving, out voltage1SolvingValue))
                        {
                            return false;
                        }
                        float current1SolvingValue;
                        if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.Current1Solving, out current1SolvingValue))
                        {
                            return false;
                        }
                        value = voltage1SolvingValue * current1SolvingValue;
                        break;
                    // The fundamental average power nominal is the sum of the three per-phase
                    // products. For example, products of 10, 10 and 10 give 30.
                    case PhaseMeasurementEnum.PowerFundamentalAveragePhase1:
                        switch (topologyResult)
                        {
                            case TopologyEnum._1_E4WWye:
                            case TopologyEnum._2_E4WDelta:
                            case TopologyEnum._3_E3WDelta:
                                // The variables below are named f1Voltage and f1Current, but they
                                // hold the Current and CurrentAngle base-phase nominals.
                                float phaseSum = 0;

                                float f1Voltage1;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.Current1, out f1Voltage1))
                                {
                                    return false;
                                }
                                float f1Current1;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentAngle1, out f1Current1))
                                {
                                    return false;
                                }
                                phaseSum += (f1Voltage1 * f1Current1);

                                float f1Voltage2;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.Current2, out f1Voltage2))
                                {
                                    return false;
                                }
                                float f1Current2;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentAngle2, out f1Current2))
                                {
                                    return false;
                                }
                                phaseSum += (f1Voltage2 * f1Current2);

                                float f1Voltage3;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.Current3, out f1Voltage3))
                                {
                                    return false;
                                }
                                float f1Current3;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentAngle3, out f1Current3))
                                {
                                    return false;
                                }
                                phaseSum += (f1Voltage3 * f1Current3);
                                value = phaseSum;
                                break;
                            // For split-phase topologies, the same three-term sum is built from
                            // phases A, B and C.
                            case TopologyEnum._4_E4BC250WireSplit:
                            case TopologyEnum._5_E3BC250WireSplit:
                                float splitSum = 0;

                                float f1VoltageA;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentA, out f1VoltageA))
                                {
                                    return false;
                                }
                                float f1CurrentA;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentAngleA, out f1CurrentA))
                                {
                                    return false;
                                }
                                splitSum += (f1VoltageA * f1CurrentA);

                                float f1VoltageB;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentB, out f1VoltageB))
                                {
                                    return false;
                                }
                                float f1CurrentB;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentAngleB, out f1CurrentB))
                                {
                                    return false;
                                }
                                splitSum += (f1VoltageB * f1CurrentB);

                                float f1VoltageC;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentC, out f1VoltageC))
                                {
                                    return false;
                                }
                                float f1CurrentC;
                                if (!FindNominalForBasePhases(topologyStart, topologyEnd, electricalParam, PhaseMeasurementEnum.CurrentAngleC, out f1CurrentC))
                                {
                                    return false;
                                }
                                splitSum += (f1VoltageC * f1CurrentC);
                                value = splitSum;
                                break;
                        }
                        break;
                    // Composite phases not listed here have no nominal, so the method returns
                    // false with value still NaN.
                    default:
                        return false;
                }
                // Reached only after a composite case has run, so value holds the computed product
                // or sum, or NaN for an unlisted topology.
                return true;
            }
        }

        /// <summary>
        /// Returns one nominal for a standard parameter as a double. Feeder parameters are resolved
        /// through their tag's channel list rather than through topology, and gap or unit-based
        /// shortcuts are not applied.
        /// </summary>
        public virtual bool TryGetNominalConfig(StandardMeasurementParameter parameter, long startTime, long endTime, out double value)
        {
            value = (double)double.NaN;

            // For a channel parameter, this path matches the float overload's channel path except
            // for the EM-group scaling, which is not applied here.
            var channelParam = parameter as ChannelMeasurementParameter;
            if (channelParam != null)
            {
                var componentNominalItem = new ChannelConfiguration(StandardConfigurationEnum.VALUE_COMPONENT_CURRENT_NOMINAL_271, FENROBEXType.UINT1, channelParam.ChannelNumber);
                try
                {
                    ConfigurationValueAndTimes<BaseValue> nominalValue = GetConfiguration(componentNominalItem, startTime, endTime, true).GetMostUpdatedValue();
                    value = (double)((nominalValue.Value as FENROBEXValue<double>).Value);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                // coef starts at 1 and changes only when a fallback tag that needs line-to-line
                // scaling is used.
                var electricalParam = parameter as NetworkFeederMeasurementParameter;
                double coef = 1;
                var tag = TagPhaseUtils.ConvertPhaseToTag(electricalParam.Phase);
                List<IDAndStartEndTimes> channels = null;
                // A Null or NONE tag, meaning a composite phase, has no channel list, so the
                // method returns false at the else branch below.
                if (tag != TagConfigEnum.Null
                    && tag != TagConfigEnum.NONE)
                {
                    // When the tag itself has channels, no fallback runs and coef stays 1.
                    if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber, electricalParam.FeederNumber, tag, startTime, endTime, out channels, true))
                    {

                        try
                        {
                            // The fallbacks map a voltage tag to the matching current tag, or a
                            // line-to-line tag to a single-phase tag on the same feeder.
                            switch (tag)
                            {
                                // Va, Vb and Vc fall back to the channels of Ia, Ib and Ic, with
                                // no scaling.
                                case TagConfigEnum.Va:
                                    if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber, electricalParam.FeederNumber, TagConfigEnum.Ia, startTime, endTime, out channels, true))
                                    {
                                        return false;
                                    }
                                    break;
                                case TagConfigEnum.Vb:
                                    if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber, electricalParam.FeederNumber, TagConfigEnum.Ib, startTime, endTime, out channels, true))
                                    {
                                        return false;
                                    }
                                    break;
                                case TagConfigEnum.Vc:
                                    if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber, electricalParam.FeederNumber, TagConfigEnum.Ic, startTime, endTime, out channels, true))
                                    {
                                        return false;
                                    }
                                    break;
                                // VLN tries Va first, then Ia. Whichever supplies the channels,
                                // the result is scaled by the square root of 3.
                                case TagConfigEnum.VLN:
                                    if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber, electricalParam.FeederNumber, TagConfigEnum.Va, startTime, endTime, out channels, true))
                                    {
                                        if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber, electricalParam.FeederNumber, TagConfigEnum.Ia, startTime, endTime, out channels, true))
                                        {
                                            return false;
                                        }
                                    }
                                    // For example, a Va channel nominal of 230 gives a VLN nominal
                                    // of about 398.4.
                                    coef = Math.Sqrt(3);
                                    break;
                                // The fundamental variants have a single fallback tag each and no
                                // current-tag second try.
                                case TagConfigEnum.VLNFund:
                                    if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber, electricalParam.FeederNumber, TagConfigEnum.VAFund, startTime, endTime, out channels, true))
                                    {
                                        return false;
                                    }
                                    coef = Math.Sqrt(3);
                                    break;
                                // VLL falls back to Vb and then Ib; VLLAvg, further down, falls
                                // back to Vc and then Ic. Both are scaled by the square root of 3.
                                case TagConfigEnum.VLL:
                                    if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber, electricalParam.FeederNumber, TagConfigEnum.Vb, startTime, endTime, out channels, true))
                                    {
                                        if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber, electricalParam.FeederNumber, TagConfigEnum.Ib, startTime, endTime, out channels, true))
                                        {
                                            return false;
                                        }
                                    }
                                    coef = Math.Sqrt(3);
                                    break;
                                case TagConfigEnum.VLLFund:
                                    if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber, electricalParam.FeederNumber, TagConfigEnum.VBFund, startTime, endTime, out channels, true))
                                    {
                                        return false;
                                    }
                                    coef = Math.Sqrt(3);
                                    break;
                                case TagConfigEnum.VLLAvg:
                                    if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber, electricalParam.FeederNumber, TagConfigEnum.Vc, startTime, endTime, out channels, true))
                                    {
                                        if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber, electricalParam.FeederNumber, TagConfigEnum.Ic, startTime, endTime, out channels, true))
                                        {
                                            return false;
                                        }
                                    }
                                    coef = Math.Sqrt(3);
                                    break;
                                case TagConfigEnum.VLLAvgFund:
                                    if (!GetChannelsAccordingToElectricalConfiguration(electricalParam.NetworkNumber, electricalParam.FeederNumber, TagConfigEnum.VCFund, startTime, endTime, out channels, true))
                                    {
                                        return false;
                                    }
                                    coef = Math.Sqrt(3);
                                    break;
                                // Any other tag without its own channels has no fallback, so the
                                // call fails.
                                default:
                                    return false;
                            }
                        }
                        catch
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }

                // Only the last channel in the list is used, on the assumption that the list is
                // ordered by time so the last entry is the current one.
                var lastChannel = channels[channels.Count - 1];
                uint channel = lastChannel.ID;
                long firstChannelStartTime = lastChannel.StartTime;
                // The last channel's active range is clamped to the request, so the configuration
                // lookup never reaches outside [startTime, endTime].
                if (firstChannelStartTime < startTime)
                {
                    firstChannelStartTime = startTime;
                }
                long lastChannelEndTime = lastChannel.EndTime;
                if (lastChannelEndTime > endTime)
                {
                    lastChannelEndTime = endTime;
                }

                try
                {
                    // The channel's nominal is read the same way as for a channel parameter: the
                    // most recently updated value of configuration 271 in the clamped range.
                    var componentNominalItem = new ChannelConfiguration(StandardConfigurationEnum.VALUE_COMPONENT_CURRENT_NOMINAL_271, FENROBEXType.UINT1, channel);
                    var nominalValue = GetConfiguration(componentNominalItem, firstChannelStartTime, lastChannelEndTime, true).GetMostUpdatedValue();
                    var v = (double)((nominalValue.Value as FENROBEXValue<double>).Value);
                    // coef is applied before the narrowing to float, so the returned double
                    // carries float precision.
                    v *= coef;
                    value = (float)v;
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the nominal as parallel lists of start time, end time and value, one entry per
        /// interval. Callers pair entries by index.
        /// </summary>
        public virtual bool TryGetNominalConfigList(StandardMeasurementParameter parameter, long startTime, long endTime, out List<long> startTimeList, out List<long> endTimeList, out List<float> nominalValueList)
        {
            nominalValueList = null;
            startTimeList = null;
            endTimeList = null;
            // The three lists stay null if the parameter is not a channel parameter and the code
            // does not reach a list-building branch.
            var channelParam = parameter as ChannelMeasurementParameter;
            if (channelParam != null)
            {
                nominalValueList = new List<float>();
                startTimeList = new List<long>();
                endTimeList = new List<long>();

                var componentNominalItem = new ChannelConfiguration(StandardConfigurationEnum.VALUE_COMPONENT_CURRENT_NOMINAL_271, FENROBEXType.UINT1, channelParam.ChannelNumber);
                try
                {
                    ConfigurationValueAndTimes<BaseValue> nominalValue;
                    // Unlike the single-value path, every configuration entry overlapping the
                    // window is kept, not only the most recent.
                    IDConfigurationsSortedByTime<BaseValue> idConfigurationSortedByTime = GetConfiguration(componentNominalItem, startTime, endTime, true);
                    // No stored entry in the window counts as failure, and the empty lists are
                    // still returned.
                    if (idConfigurationSortedByTime == null || idConfigurationSortedByTime.ConfigurationsList == null || idConfigurationSortedByTime.ConfigurationsList.Count == 0)
                    {
                        return false;
                    }

                    //1609408001:17020202:17020203:98.38624
                    //1609408001:17020203:17020203:198.38858
                    //1609510801:17020203:17020304:98.38624
                    //1609574401:17020203:17020304:198.38858
                    int lenCfg = idConfigurationSortedByTime.ConfigurationsList.Count;
                    // Entries keep their own start and end times; they are not clamped to the
                    // requested window here.
                    for (int itemIndex = 0; itemIndex < lenCfg; itemIndex++)
                    {
                        nominalValue = idConfigurationSortedByTime.ConfigurationsList[itemIndex];
                        nominalValueList.Add((float)((nominalValue.Value as FENROBEXValue<double>).Value));
                        startTimeList.Add(nominalValue.StartTime);
                        endTimeList.Add(nominalValue.EndTime);
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                // As in the single-value overload, a non-channel parameter is treated as a
                // network-feeder parameter.
                var electricalParam = parameter as NetworkFeederMeasurementParameter;
                var tag = TagPhaseUtils.ConvertPhaseToTag(electricalParam.Phase);

                if (tag != TagConfigEnum.Null
                     && tag != TagConfigEnum.NONE)
                {
                    // Base phases go through the channel-by-channel walk, which handles channels
                    // that change during the window.
                    return FindNominalForBasePhasesByTime(startTime, endTime, electricalParam, out startTimeList, out endTimeList, out nominalValueList);
                }
                else
                {
                    long topologyStart;
                    long topologyEnd;
                    TopologyEnum topology = TopologyEnum._3_E3WDelta;
                    uint feederNumber = electricalParam.FeederNumber;
                    List<TopologyAndStartEndTime> topologies = null;
                    // Composite phases walk every topology interval in the window, unlike the
                    // single-value overload, which uses only the last one.
                    if (TryGetTopologiesAccordingToFeederIDByTime(feederNumber, startTime, endTime, out topologies))
                    {
                        //Here coding consider the last one has bigger start time, and not exceed to the endtime, several tests shows the behaviors
                        //时标优先
                        int count = topologies.Count - 1;
                        nominalValueList = new List<float>();
                        startTimeList = new List<long>();
                        endTimeList = new List<long>();
                        for (int topologyIdx = 0; topologyIdx < topologies.Count; topologyIdx++)
                        {
                            topologyStart = topologies[topologyIdx].StartTime;
                            topologyEnd = topologies[topologyIdx].EndTime;
                            // Only the first interval's start and the last interval's end are
                            // clamped to the request; inner boundaries are kept as stored.
                            if (topologyIdx == 0 && topologyStart < startTime)
                            {
                                topologyStart = startTime;
                            }

                            // For example, a request of 100..900 with topologies 50..400 and
                            // 400..1000 gives intervals 100..400 and 400..900.
                            if (topologyIdx == count && topologyEnd > endTime)
                            {
                                topologyEnd = endTime;
                            }

                            // The topology passed here is the one in force for each
                            // interval. A topology whose lookup fails is skipped rather than
                            // failing the whole call.
                            topology = topologies[topologyIdx].Topology;
                            if (FindPowerNominalByTime(topologyStart, topologyEnd, electricalParam, topology, out List<long> unitStartTimeList, out List<long> unitEndTimeList, out List<float> unitValueList))
                            {
                                nominalValueList.AddRange(unitValueList);
                                startTimeList.AddRange(unitStartTimeList);
                                endTimeList.AddRange(unitEndTimeList);
                            }
                        }
                        // Success needs at least one entry from any topology interval; if every
                        // interval fails or gives nothing, the call returns false.
                        if (nominalValueList.Count == 0)
                        {
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        // With no topology for the feeder, there is no default topology here,
                        // unlike the single-value overload, so the call fails.
                        return false;
                    }

                }
            }
        }

        /// <summary>
        /// Builds the time-sliced nominal for a base phase by walking the channels mapped to it in
        /// order. Each channel is queried only over the part of the window it covered, and values
        /// are scaled by the factor FindNominalAndFactor returns.
        /// </summary>
        private bool FindNominalForBasePhasesByTime(long startTime, long endTime, NetworkFeederMeasurementParameter electricalParam, out List<long> startTimeList, out List<long> endTimeList, out List<float> nominalValueList)
        {
            startTimeList = new List<long>();
            endTimeList = new List<long>();
            nominalValueList = new List<float>();

            double coef;
            List<IDAndStartEndTimes> channels = null;
            // FindNominalAndFactor supplies both the time-ordered channel list and the scale
            // factor applied to every value.
            if (!FindNominalAndFactor(startTime, endTime, electricalParam, out coef, out channels))
            {
                return false;
            }
            // The query start for the first channel is clamped to the request; later channels
            // start at their own StartTime.
            long firstStartTime = channels.First().StartTime;
            if (firstStartTime < startTime)
            {
                firstStartTime = startTime;
            }
            long endTimeItem;
            // len excludes the last channel, which is handled separately after the loop so that
            // its end can be clamped to endTime.
            int len = channels.Count - 1;
            try
            {
                long componentStartTime;
                long componentEndTime;
                ChannelConfiguration componentNominalItem = null;
                IDConfigurationsSortedByTime<BaseValue> idConfigurationSortedByTime = null;

                for (int channelIndex = 0; channelIndex < len; channelIndex++)
                {
                    // For channels before the last, the query ends at the channel's own EndTime,
                    // which is not clamped to endTime.
                    endTimeItem = channels[channelIndex].EndTime;
                    componentNominalItem = new ChannelConfiguration(StandardConfigurationEnum.VALUE_COMPONENT_CURRENT_NOMINAL_271, FENROBEXType.UINT1, channels[channelIndex].ID);
                    // For example, with a request of 100..500 and channels A 50..200 and B
                    // 200..600, channel A is queried over 100..200 and channel B over 200..500.
                    idConfigurationSortedByTime = GetConfiguration(componentNominalItem, firstStartTime, endTimeItem, true);
                    // A channel with no stored nominal in its span is skipped, leaving a gap in
                    // the output rather than failing.
                    if (idConfigurationSortedByTime == null || idConfigurationSortedByTime.ConfigurationsList == null || idConfigurationSortedByTime.ConfigurationsList.Count == 0)
                    {
                        continue;
                    }

                    int lenCfg = idConfigurationSortedByTime.ConfigurationsList.Count;
                    //1609408001:17020202:17020203:98.38624
                    //1609408001:17020203:17020203:198.38858
                    //1609510801:17020203:17020304:98.38624
                    //1609574401:17020203:17020304:198.38858
                    for (int itemIndex = 0; itemIndex < lenCfg; itemIndex++)
                    {
                        ConfigurationValueAndTimes<BaseValue> nominalValue = idConfigurationSortedByTime.ConfigurationsList[itemIndex];
                        componentStartTime = nominalValue.StartTime;
                        componentEndTime = nominalValue.EndTime;
                        // Stored entries may begin before the channel's span, so the first is
                        // trimmed to the query start and the last to the query end.
                        if (itemIndex == 0 && componentStartTime < firstStartTime)
                        {
                            componentStartTime = firstStartTime;
                        }
                        // For example, entries 80..150 = 10 and 150..300 = 20, queried over
                        // 100..200 with coef 1, give (100, 150, 10) and (150, 200, 20).
                        if (itemIndex == lenCfg - 1 && endTimeItem < componentEndTime)
                        {
                            componentEndTime = endTimeItem;
                        }
                        var v = (float)((nominalValue.Value as FENROBEXValue<double>).Value * coef);
                        nominalValueList.Add(v);
                        startTimeList.Add(componentStartTime);
                        endTimeList.Add(componentEndTime);
                    }

                    // The next channel's query starts where that channel became active, so
                    // consecutive channels do not overlap in the output.
                    firstStartTime = channels[channelIndex + 1].StartTime;
                }

                // The last channel's end is clamped to the request, which closes the final
                // interval at endTime.
                var LastChannel = channels.Last();
                endTimeItem = LastChannel.EndTime;
                if (endTimeItem > endTime)
                {
                    endTimeItem = endTime;
                }
                {
                    componentNominalItem = new ChannelConfiguration(StandardConfigurationEnum.VALUE_COMPONENT_CURRENT_NOMINAL_271, FENROBEXType.UINT1, LastChannel.ID);
                    idConfigurationSortedByTime = GetConfiguration(componentNominalItem, firstStartTime, endTimeItem, true);
                    if (idConfigurationSortedByTime == null || idConfigurationSortedByTime.ConfigurationsList == null || idConfigurationSortedByTime.ConfigurationsList.Count == 0)
                    {
                        // Returns true even when the last channel has nothing, so success can come
                        // with partial or empty lists.
                        return true;
                    }

                    int lenCfg = idConfigurationSortedByTime.ConfigurationsList.Count;
                    //1609408001:17020202:17020203:98.38624
                    //1609408001:17020203:17020203:198.38858
                    //1609510801:17020203:17020304:98.38624
                    //1609574401:17020203:17020304:198.38858
                    for (int itemIndex = 0; itemIndex < lenCfg; itemIndex++)
                    {
                        ConfigurationValueAndTimes<BaseValue> nominalValue = idConfigurationSortedByTime.ConfigurationsList[itemIndex];
                        componentStartTime = nominalValue.StartTime;
                        componentEndTime = nominalValue.EndTime;
                        if (itemIndex == 0 && componentStartTime < firstStartTime)
                        {
                            componentStartTime = firstStartTime;
                        }
                        if (itemIndex == lenCfg - 1 && endTimeItem < componentEndTime)
                        {
                            componentEndTime = endTimeItem;
                        }
                        var v = (float)((nominalValue.Value as FENROBEXValue<double>).Value * coef);
                        nominalValueList.Add(v);
                        startTimeList.Add(componentStartTime);
                        endTimeList.Add(componentEndTime);
                    }
                    return true;
                }

            }
            catch
            {
                // On an exception the method returns false, but the output lists keep whatever
                // entries were added before it.
                return false;
            }
        }
        #endregion        
    }
}
