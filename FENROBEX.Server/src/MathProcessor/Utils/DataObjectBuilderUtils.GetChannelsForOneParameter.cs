/*
 * Works out which stored measurement channels must be read to build one feeder parameter over a
 * time window, choosing by the parameter's Phase. Single-signal phases fetch one tag over the
 * whole window through GetBaseChannelFromLocalComponent, and for five listed groups they hand that
 * list, a fresh list and the feeder topologies to InitReferenceChannel. Power and three-signal
 * phases instead walk the feeder's topology periods, clip each one to the window, and pick voltage
 * and current tags by topology. They merge those tags with GetChannelsWithOverlapTimes and append
 * the result for each period. CALCULATED returns null, while ERROR and any unlisted phase throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.UnionDataByTimeUtil;
using FENROBEX.Server.DataBase.ComponentDAL;

namespace FENROBEX.Server.MathProcessor.Utils
{
    public static partial class DataObjectBuilderUtils
    {
        /// <summary>
        /// Returns the channel spans needed for electricalParamToBuild between startTime and
        /// endTime. topologiesCollection maps a feeder number to that feeder's topology periods. It
        /// is indexed directly by the POWER_R, POWER_S, POWER_T, POWER_N, THREE_VOLTAGE,
        /// THREE_CURRENT and THREE_POWER cases, so for those phases it must hold an entry for the
        /// parameter's FeederNumber or the Dictionary indexer throws KeyNotFoundException. Every
        /// fetch below uses the same localCompDal and compID, so all the tags requested here come
        /// from one component.
        /// </summary>
        public static List<ChannelsWithStartEndTime> GetChannelsForOneParameter(FENROBEXLocalComponentDAL localCompDal,
            Guid compID, NetworkFeederMeasurementParameter electricalParamToBuild,
            long startTime, long endTime, Dictionary<uint, List<TopologyAndStartEndTime>> topologiesCollection)
        {
            // The CALCULATED case breaks without assigning, so for that phase this initial null is
            // what the method returns.
            List<ChannelsWithStartEndTime> channelsNeeded = null;
            // Within this method the tag choice depends only on Phase. Group only decides whether
            // the reference-channel step runs, and FeederNumber is used only as the key into
            // topologiesCollection.
            switch (electricalParamToBuild.Phase)
            {
                // R reads the VoltageNR tag over the full window. Each single-tag case below
                // follows this same shape and changes only the tag.
                case PhaseMeasurementEnum.R:
                    // This empty list matters only on the reference path, where it goes to
                    // InitReferenceChannel by ref. On the other path it is overwritten by the
                    // fetched list and dropped.
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    // The fetch happens before the group test, so the tag is read for every group,
                    // including the five that then give it to InitReferenceChannel instead of
                    // returning it directly.
                    var rChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.VoltageNR, startTime, endTime);
                    // Five groups take the reference path: SV_DIP, SV_SWL, SV_VPH_SEC_AV,
                    // SV_SEC_AV and SV_POST_INT_AV. The same five-way test is copied into every
                    // single-tag case, so a change to the set has to be made in each copy to keep
                    // the cases consistent.
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // Because channelsNeeded is passed by ref, whatever InitReferenceChannel
                        // leaves in it, or assigns to it, is what the method returns for this
                        // case. It also receives the original window, the fetched rChannel list
                        // and the whole topologiesCollection.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, rChannel);
                    }
                    else
                    {
                        // For any group outside the five, the result is exactly the list fetched
                        // for VoltageNR. No topology lookup is made, so the full window is
                        // requested whatever the feeder's configured topology.
                        channelsNeeded = rChannel;
                    }
                    break;
                // S is the R case with VoltageNS as the tag. The reference-group handling and the
                // whole-window fetch are unchanged.
                case PhaseMeasurementEnum.S:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    // This call is made once with the caller's startTime and endTime, not once per
                    // topology period as in the power cases.
                    var sChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.VoltageNS, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // This is the reference path for the five listed groups. The fresh list
                        // from the start of the case and sChannel both go to InitReferenceChannel,
                        // and the by-ref list becomes the result.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, sChannel);
                    }
                    else
                    {
                        // For ordinary groups the VoltageNS list is returned as fetched, without
                        // further merging.
                        channelsNeeded = sChannel;
                    }
                    break;
                // T reads VoltageNT and otherwise behaves like R and S.
                case PhaseMeasurementEnum.T:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var tChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.VoltageNT, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // This has the same inputs as the R and S reference calls, differing only
                        // in the base list, which here is tChannel.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, tChannel);
                    }
                    else
                    {
                        channelsNeeded = tChannel;
                    }
                    break;
                // N reads the VoltageN tag. Unlike POWER_N further down, this case does not
                // consult the feeder topology.
                case PhaseMeasurementEnum.N:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var nChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.VoltageN, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // The topologiesCollection passed here is the only use of the topologies
                        // in this case, and only for the five reference groups.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, nChannel);
                    }
                    else
                    {
                        channelsNeeded = nChannel;
                    }
                    break;
                // R_NG uses VoltageGNR. The three _NG phases form their own family of tags but
                // follow the single-tag pattern.
                case PhaseMeasurementEnum.R_NG:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var r_ngChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.VoltageGNR, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // On the reference path the fetched r_ngChannel list is not returned
                        // directly. The result is whatever InitReferenceChannel leaves in
                        // channelsNeeded.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, r_ngChannel);
                    }
                    else
                    {
                        channelsNeeded = r_ngChannel;
                    }
                    break;
                // S_NG reads VoltageGNS over the whole window.
                case PhaseMeasurementEnum.S_NG:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var s_ngChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.VoltageGNS, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // This is the reference path for S_NG, built the same way as for R_NG.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, s_ngChannel);
                    }
                    else
                    {
                        channelsNeeded = s_ngChannel;
                    }
                    break;
                // T_NG reads VoltageGNT, which completes the _NG voltage family.
                case PhaseMeasurementEnum.T_NG:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var t_ngChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.VoltageGNT, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // InitReferenceChannel is given t_ngChannel and the empty list by ref.
                        // Without the ref, assignments made inside the call would not reach this
                        // method's result.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, t_ngChannel);
                    }
                    else
                    {
                        channelsNeeded = t_ngChannel;
                    }
                    break;
                // R_S reads VoltageNRS. This is the same tag that the power and three-voltage
                // cases use for DELTA_OPEN_CORNER periods, but here it is fetched regardless of
                // topology.
                case PhaseMeasurementEnum.R_S:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var r_sChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.VoltageNRS, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // This is the reference path for R_S, with the same five-group condition
                        // as the phase cases above.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, r_sChannel);
                    }
                    else
                    {
                        channelsNeeded = r_sChannel;
                    }
                    break;
                // S_T reads VoltageNST. The braces around this case body only give s_tChannel a
                // nested scope, and the behaviour matches the neighbouring cases.
                case PhaseMeasurementEnum.S_T:
                    {
                        // The list is created inside the braces but assigned to the outer
                        // channelsNeeded, so it still reaches the return.
                        channelsNeeded = new List<ChannelsWithStartEndTime>();
                        var s_tChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                            electricalParamToBuild, TagConfigEnum.VoltageNST, startTime, endTime);
                        if (electricalParamToBuild.Group == Group.SV_DIP
                            || electricalParamToBuild.Group == Group.SV_SWL
                            || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                            || electricalParamToBuild.Group == Group.SV_SEC_AV
                            || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                        {
                            // This is the reference path for S_T, where channelsNeeded goes by ref
                            // together with s_tChannel.
                            InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, s_tChannel);
                        }
                        else
                        {
                            channelsNeeded = s_tChannel;
                        }
                        break;
                    }
                // T_R reads VoltageNTR, which completes the three line-pair voltage tags.
                case PhaseMeasurementEnum.T_R:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var t_rChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.VoltageNTR, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // This is the reference path for T_R, built the same way as for R_S and
                        // S_T.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, t_rChannel);
                    }
                    else
                    {
                        channelsNeeded = t_rChannel;
                    }
                    break;

                // THREE_FREQ_V_AND_I assigns the FrequencyThreeVplusI list directly. There is no
                // group test, so the five reference groups never reach InitReferenceChannel for
                // this phase.
                case PhaseMeasurementEnum.THREE_FREQ_V_AND_I:
                    channelsNeeded = GetBaseChannelFromLocalComponent(localCompDal, compID,
                            electricalParamToBuild, TagConfigEnum.FrequencyThreeVplusI, startTime, endTime);
                    break;

                // ONE_ANG reads AngleOneVoltage straight into the result. Unlike THREE_ANG below,
                // no reference-group check follows.
                case PhaseMeasurementEnum.ONE_ANG:
                    channelsNeeded = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.AngleOneVoltage, startTime, endTime);
                    break;
                // A reads CurrentA. The current phases A, B and C keep the same reference-group
                // handling as the voltage phases.
                case PhaseMeasurementEnum.A:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var aChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.CurrentA, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // This is the reference path for current A, where the current list
                        // aChannel is passed on with the empty by-ref list.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, aChannel);
                    }
                    else
                    {
                        channelsNeeded = aChannel;
                    }
                    break;
                // B reads CurrentB over the full window.
                case PhaseMeasurementEnum.B:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var bChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.CurrentB, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // This is the reference path for B, the same as for A with bChannel as the
                        // base list.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, bChannel);
                    }
                    else
                    {
                        channelsNeeded = bChannel;
                    }
                    break;
                // C reads CurrentC over the full window.
                case PhaseMeasurementEnum.C:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var cChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.CurrentC, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // This is the reference path for C, built the same way as for A and B.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, cChannel);
                    }
                    else
                    {
                        channelsNeeded = cChannel;
                    }
                    break;
                // I_N reads CurrentN. The POWER_N case below pairs this same tag with VoltageN per
                // topology period.
                case PhaseMeasurementEnum.I_N:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var currentNChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.CurrentN, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // This is the reference path for I_N, with currentNChannel as the base
                        // list.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, currentNChannel);
                    }
                    else
                    {
                        channelsNeeded = currentNChannel;
                    }
                    break;
                // I_G reads CurrentG. No other case in this method requests that tag.
                case PhaseMeasurementEnum.I_G:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var currentGChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.CurrentG, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // This is the reference path for I_G, built the same way as for the other
                        // current cases.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, currentGChannel);
                    }
                    else
                    {
                        channelsNeeded = currentGChannel;
                    }
                    break;
                // THREE_ANG requests the single AngleThreeVoltage tag over the whole window, not
                // once per topology period. It still applies the reference-group test, unlike
                // ONE_ANG.
                case PhaseMeasurementEnum.THREE_ANG:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var threeAngChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.AngleThreeVoltage, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // Here the angle list threeAngChannel is the base list handed to
                        // InitReferenceChannel.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, threeAngChannel);
                    }
                    else
                    {
                        channelsNeeded = threeAngChannel;
                    }
                    break;
                // Fourth reads VoltageFourth with the usual reference-group handling.
                case PhaseMeasurementEnum.Fourth:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var fourthChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.VoltageFourth, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // This is the reference path for Fourth, with fourthChannel as the base
                        // list.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, fourthChannel);
                    }
                    else
                    {
                        channelsNeeded = fourthChannel;
                    }
                    break;
                // A_B reads CurrentAB. This is the same tag that the power and three-current cases
                // use for DELTA_OPEN_CORNER periods.
                case PhaseMeasurementEnum.A_B:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var a_bChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.CurrentAB, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // This is the reference path for A_B, with a_bChannel as the base list.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, a_bChannel);
                    }
                    else
                    {
                        channelsNeeded = a_bChannel;
                    }
                    break;
                // B_C reads CurrentBC over the full window.
                case PhaseMeasurementEnum.B_C:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var b_cChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.CurrentBC, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // This is the reference path for B_C, built the same way as for A_B.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, b_cChannel);
                    }
                    else
                    {
                        channelsNeeded = b_cChannel;
                    }
                    break;
                // C_A reads CurrentCA, which completes the line-pair current tags.
                case PhaseMeasurementEnum.C_A:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    var c_aChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.CurrentCA, startTime, endTime);
                    if (electricalParamToBuild.Group == Group.SV_DIP
                        || electricalParamToBuild.Group == Group.SV_SWL
                        || electricalParamToBuild.Group == Group.SV_VPH_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_SEC_AV
                        || electricalParamToBuild.Group == Group.SV_POST_INT_AV)
                    {
                        // This is the reference path for C_A, with c_aChannel as the base list.
                        InitReferenceChannel(localCompDal, compID, electricalParamToBuild, startTime, endTime, topologiesCollection, ref channelsNeeded, c_aChannel);
                    }
                    else
                    {
                        channelsNeeded = c_aChannel;
                    }
                    break;
                // PosRSNTO assigns the MeanVoltageOneCycle list directly, with no group test and
                // no topology lookup.
                case PhaseMeasurementEnum.PosRSNTO:
                    channelsNeeded = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.MeanVoltageOneCycle, startTime, endTime);
                    break;
                // POWER_R builds one voltage and current pair per topology period that overlaps
                // the window. The pair uses phase tags for WYE, DELTA and SinglePhase, and
                // line-pair tags for DELTA_OPEN_CORNER and WYE_OPEN_PHASE.
                case PhaseMeasurementEnum.POWER_R:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    // Periods are visited in the order the list stores them, and their results are
                    // appended in that order. Nothing here sorts the output or merges it across
                    // periods, so overlapping periods would each add their own channels.
                    foreach (var feederPart in topologiesCollection[electricalParamToBuild.FeederNumber])
                    {
                        // This keeps only periods that share a positive length with the window.
                        // With startTime 100 and endTime 200, a period from 50 to 150 passes,
                        // while periods from 0 to 100 and from 200 to 300 fail because both
                        // comparisons are strict.
                        if (feederPart.EndTime > startTime && endTime > feederPart.StartTime)
                        {
                            // The clamping below works on a new instance built from the period's
                            // values, so the entries in topologiesCollection keep their own times
                            // for later callers.
                            var overlapTopologyAndStartEndTime =
                                new TopologyAndStartEndTime(feederPart.Topology, feederPart.StartTime, feederPart.EndTime);
                            // This clips the start to the window. For example, a period from 50 to
                            // 150 in the window 100 to 200 becomes 100 to 150.
                            if (overlapTopologyAndStartEndTime.StartTime < startTime)
                            {
                                overlapTopologyAndStartEndTime.StartTime = startTime;
                            }
                            // This clips the end to the window. For example, a period from 150 to
                            // 400 becomes 150 to 200, and a period covering the whole window
                            // becomes 100 to 200.
                            if (overlapTopologyAndStartEndTime.EndTime > endTime)
                            {
                                overlapTopologyAndStartEndTime.EndTime = endTime;
                            }
                            // The list starts empty, so a period whose topology matches neither
                            // branch adds nothing and the loop moves on.
                            var dataChannels = new List<ChannelsWithStartEndTime>();
                            // POWER_R is the widest of the power cases: WYE, DELTA and SinglePhase
                            // all use the phase pair VoltageNR with CurrentA.
                            if (overlapTopologyAndStartEndTime.Topology == TopologyEnum.WYE
                                || overlapTopologyAndStartEndTime.Topology == TopologyEnum.DELTA
                                || overlapTopologyAndStartEndTime.Topology == TopologyEnum.SinglePhase)
                            {
                                // Both fetches use the clipped period rather than the caller's
                                // window, so each pair covers only time when this topology
                                // applied.
                                var voltageChannelTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNR,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var currentChannelTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentA,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                // The voltage and current lists are combined by
                                // GetChannelsWithOverlapTimes, and its result is everything this
                                // period contributes.
                                dataChannels = GetChannelsWithOverlapTimes(voltageChannelTmp, currentChannelTmp);
                            }
                            else if (overlapTopologyAndStartEndTime.Topology == TopologyEnum.DELTA_OPEN_CORNER
                                || overlapTopologyAndStartEndTime.Topology == TopologyEnum.WYE_OPEN_PHASE)
                            {
                                // For DELTA_OPEN_CORNER and WYE_OPEN_PHASE, the line-pair tags
                                // VoltageNRS and CurrentAB are paired instead.
                                var voltageChannelTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNRS,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var currentChannelTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentAB,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                dataChannels = GetChannelsWithOverlapTimes(voltageChannelTmp, currentChannelTmp);
                            }
                            // Appending rather than replacing means a window spanning two periods
                            // yields both results. For example, a WYE pair for 100 to 150 is
                            // followed by an open-corner pair for 150 to 200.
                            channelsNeeded.AddRange(dataChannels);
                        }
                    }
                    break;
                // POWER_S uses the same loop as POWER_R. Only WYE and DELTA pair VoltageNS with
                // CurrentB, and only DELTA_OPEN_CORNER pairs VoltageNST with CurrentBC, so
                // SinglePhase and WYE_OPEN_PHASE periods add nothing here.
                case PhaseMeasurementEnum.POWER_S:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    foreach (var feederPart in topologiesCollection[electricalParamToBuild.FeederNumber])
                    {
                        // This is the same strict overlap test as POWER_R with the second
                        // comparison written the other way round. Periods that only touch the
                        // window are still skipped.
                        if (feederPart.EndTime > startTime &&
                            feederPart.StartTime < endTime)
                        {
                            // The new instance is clipped below and fed to the fetches, while
                            // feederPart itself is left as stored.
                            var overlapTopologyAndStartEndTime =
                                new TopologyAndStartEndTime(feederPart.Topology, feederPart.StartTime, feederPart.EndTime);
                            if (overlapTopologyAndStartEndTime.StartTime < startTime)
                            {
                                overlapTopologyAndStartEndTime.StartTime = startTime;
                            }
                            if (overlapTopologyAndStartEndTime.EndTime > endTime)
                            {
                                overlapTopologyAndStartEndTime.EndTime = endTime;
                            }
                            // The list stays empty for any topology other than WYE, DELTA or
                            // DELTA_OPEN_CORNER.
                            var dataChannels = new List<ChannelsWithStartEndTime>();
                            if (overlapTopologyAndStartEndTime.Topology == TopologyEnum.WYE ||
                                overlapTopologyAndStartEndTime.Topology == TopologyEnum.DELTA)
                            {
                                // The voltage and current fetches both use the clipped bounds, so
                                // the pair has the same requested span.
                                var voltageChannelTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNS,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var currentChannelTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentB,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                dataChannels = GetChannelsWithOverlapTimes(voltageChannelTmp, currentChannelTmp);
                            }
                            else if (overlapTopologyAndStartEndTime.Topology == TopologyEnum.DELTA_OPEN_CORNER)
                            {
                                // The open-corner branch pairs the line-pair voltage VoltageNST
                                // with CurrentBC.
                                var voltageChannelTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNST,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var currentChannelTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentBC,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                dataChannels = GetChannelsWithOverlapTimes(voltageChannelTmp, currentChannelTmp);
                            }
                            // The period's merged pair, or an empty list, is added to the running
                            // result.
                            channelsNeeded.AddRange(dataChannels);
                        }
                    }
                    break;
                // POWER_T is the narrowest three-phase power case. WYE pairs VoltageNT with
                // CurrentC, DELTA_OPEN_CORNER pairs VoltageNTR with CurrentCA, and DELTA,
                // SinglePhase and WYE_OPEN_PHASE periods contribute nothing.
                case PhaseMeasurementEnum.POWER_T:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    foreach (var feederPart in topologiesCollection[electricalParamToBuild.FeederNumber])
                    {
                        // This repeats the strict overlap test, so a zero-length overlap never
                        // triggers a fetch.
                        if (feederPart.EndTime > startTime &&
                            feederPart.StartTime < endTime)
                        {
                            // The period is copied and then clipped, exactly as in POWER_R and
                            // POWER_S.
                            var overlapTopologyAndStartEndTime =
                                new TopologyAndStartEndTime(feederPart.Topology, feederPart.StartTime, feederPart.EndTime);
                            if (overlapTopologyAndStartEndTime.StartTime < startTime)
                            {
                                overlapTopologyAndStartEndTime.StartTime = startTime;
                            }
                            if (overlapTopologyAndStartEndTime.EndTime > endTime)
                            {
                                overlapTopologyAndStartEndTime.EndTime = endTime;
                            }
                            var dataChannels = new List<ChannelsWithStartEndTime>();
                            // WYE is the only topology given phase tags in this case.
                            if (overlapTopologyAndStartEndTime.Topology == TopologyEnum.WYE)
                            {
                                var voltageChannelTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNT,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var currentChannelTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentC,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                dataChannels = GetChannelsWithOverlapTimes(voltageChannelTmp, currentChannelTmp);
                            }
                            else if (overlapTopologyAndStartEndTime.Topology == TopologyEnum.DELTA_OPEN_CORNER)
                            {
                                // The open-corner branch for T reads VoltageNTR and CurrentCA over
                                // the clipped period.
                                var voltageChannelTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNTR,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var currentChannelTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentCA,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                dataChannels = GetChannelsWithOverlapTimes(voltageChannelTmp, currentChannelTmp);
                            }
                            // For example, with the window 100 to 200 and periods of DELTA from
                            // 100 to 150 then WYE from 150 to 200, only the WYE pair is added.
                            channelsNeeded.AddRange(dataChannels);
                        }
                    }
                    break;
                // POWER_N pairs VoltageN with CurrentN for WYE and SinglePhase periods. It has no
                // line-pair branch, so every other topology contributes nothing.
                case PhaseMeasurementEnum.POWER_N:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    // This is the same feeder lookup as the other power cases, and it throws
                    // KeyNotFoundException when FeederNumber has no entry.
                    foreach (var feederPart in topologiesCollection[electricalParamToBuild.FeederNumber])
                    {
                        if (feederPart.EndTime > startTime &&
                            feederPart.StartTime < endTime)
                        {
                            var overlapTopologyAndStartEndTime =
                                new TopologyAndStartEndTime(feederPart.Topology, feederPart.StartTime, feederPart.EndTime);
                            if (overlapTopologyAndStartEndTime.StartTime < startTime)
                            {
                                overlapTopologyAndStartEndTime.StartTime = startTime;
                            }
                            if (overlapTopologyAndStartEndTime.EndTime > endTime)
                            {
                                overlapTopologyAndStartEndTime.EndTime = endTime;
                            }
                            var dataChannels = new List<ChannelsWithStartEndTime>();
                            // SinglePhase is accepted here and in POWER_R but not in POWER_S or
                            // POWER_T.
                            if (overlapTopologyAndStartEndTime.Topology == TopologyEnum.WYE
                                || overlapTopologyAndStartEndTime.Topology == TopologyEnum.SinglePhase)
                            {
                                var voltageChannelTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageN,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var currentChannelTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentN,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                // The VoltageN and CurrentN lists are merged for this period only.
                                dataChannels = GetChannelsWithOverlapTimes(voltageChannelTmp, currentChannelTmp);
                            }
                            channelsNeeded.AddRange(dataChannels);
                        }
                    }
                    break;
                // ONE_AND_THREE_ANG creates no list first. The result is the merge of the
                // AngleOneVoltage and AngleThreeVoltage lists over the whole window, with no
                // topology split and no group test.
                case PhaseMeasurementEnum.ONE_AND_THREE_ANG:
                    var oneAngChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.AngleOneVoltage, startTime, endTime);
                    var threeAngOverlapChannel = GetBaseChannelFromLocalComponent(localCompDal, compID,
                        electricalParamToBuild, TagConfigEnum.AngleThreeVoltage, startTime, endTime);
                    // Both angle lists come from the caller's full window, so the merge is limited
                    // only by what the two fetches return.
                    channelsNeeded = GetChannelsWithOverlapTimes(oneAngChannel, threeAngOverlapChannel);
                    break;
                // THREE_VOLTAGE gathers three voltage tags per overlapping period: VoltageNR,
                // VoltageNS and VoltageNT for WYE, or VoltageNRS, VoltageNST and VoltageNTR for
                // DELTA_OPEN_CORNER. Any other topology adds nothing.
                case PhaseMeasurementEnum.THREE_VOLTAGE:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    // This is the same feeder lookup and ordered walk over topology periods as the
                    // power cases.
                    foreach (var feederPart in topologiesCollection[electricalParamToBuild.FeederNumber])
                    {
                        if (feederPart.EndTime > startTime &&
                            feederPart.StartTime < endTime)
                        {
                            var overlapTopologyAndStartEndTime =
                                new TopologyAndStartEndTime(feederPart.Topology, feederPart.StartTime, feederPart.EndTime);
                            if (overlapTopologyAndStartEndTime.StartTime < startTime)
                            {
                                overlapTopologyAndStartEndTime.StartTime = startTime;
                            }
                            if (overlapTopologyAndStartEndTime.EndTime > endTime)
                            {
                                overlapTopologyAndStartEndTime.EndTime = endTime;
                            }
                            var dataChannels = new List<ChannelsWithStartEndTime>();
                            // Only WYE and DELTA_OPEN_CORNER are handled, and DELTA and
                            // SinglePhase periods leave dataChannels empty.
                            if (overlapTopologyAndStartEndTime.Topology == TopologyEnum.WYE)
                            {
                                var channelTmp1 = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNR,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var channelTmp2 = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNS,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var channelTmp3 = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNT,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                // GetChannelsWithOverlapTimes takes two lists, so the three are
                                // combined pairwise. R and S are merged first, then that result is
                                // merged with T.
                                dataChannels = GetChannelsWithOverlapTimes(GetChannelsWithOverlapTimes(channelTmp1, channelTmp2), channelTmp3);
                            }
                            else if (overlapTopologyAndStartEndTime.Topology == TopologyEnum.DELTA_OPEN_CORNER)
                            {
                                // The open-corner branch uses the three line-pair voltage tags
                                // over the clipped period.
                                var channelTmp1 = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNRS,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var channelTmp2 = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNST,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var channelTmp3 = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNTR,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                // This is the same nesting as the WYE branch, with the RS and ST
                                // lists merged first and then merged with TR.
                                dataChannels = GetChannelsWithOverlapTimes(GetChannelsWithOverlapTimes(channelTmp1, channelTmp2), channelTmp3);
                            }
                            // Each period's three-way merge is appended after the results of
                            // earlier periods.
                            channelsNeeded.AddRange(dataChannels);
                        }
                    }
                    break;
                // THREE_CURRENT mirrors THREE_VOLTAGE with current tags: CurrentA, CurrentB and
                // CurrentC for WYE, or CurrentAB, CurrentBC and CurrentCA for DELTA_OPEN_CORNER.
                case PhaseMeasurementEnum.THREE_CURRENT:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    foreach (var feederPart in topologiesCollection[electricalParamToBuild.FeederNumber])
                    {
                        // A period must overlap the window by more than zero length before any
                        // current tag is requested.
                        if (feederPart.EndTime > startTime &&
                            feederPart.StartTime < endTime)
                        {
                            var overlapTopologyAndStartEndTime =
                                new TopologyAndStartEndTime(feederPart.Topology, feederPart.StartTime, feederPart.EndTime);
                            if (overlapTopologyAndStartEndTime.StartTime < startTime)
                            {
                                overlapTopologyAndStartEndTime.StartTime = startTime;
                            }
                            if (overlapTopologyAndStartEndTime.EndTime > endTime)
                            {
                                overlapTopologyAndStartEndTime.EndTime = endTime;
                            }
                            var dataChannels = new List<ChannelsWithStartEndTime>();
                            // As in THREE_VOLTAGE, only WYE and DELTA_OPEN_CORNER produce
                            // channels, and every other topology leaves this period's list empty.
                            if (overlapTopologyAndStartEndTime.Topology == TopologyEnum.WYE)
                            {
                                var channelTmp1 = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentA,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var channelTmp2 = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentB,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var channelTmp3 = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentC,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                // A and B are merged first, then the result is merged with C.
                                dataChannels = GetChannelsWithOverlapTimes(GetChannelsWithOverlapTimes(channelTmp1, channelTmp2), channelTmp3);
                            }
                            else if (overlapTopologyAndStartEndTime.Topology == TopologyEnum.DELTA_OPEN_CORNER)
                            {
                                var channelTmp1 = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentAB,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var channelTmp2 = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentBC,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var channelTmp3 = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentCA,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                // AB and BC are merged first, then the result is merged with CA.
                                dataChannels = GetChannelsWithOverlapTimes(GetChannelsWithOverlapTimes(channelTmp1, channelTmp2), channelTmp3);
                            }
                            channelsNeeded.AddRange(dataChannels);
                        }
                    }
                    break;
                // THREE_POWER builds one voltage and current pair per phase and then merges the
                // three pairs. This gives six fetches per matching period, using phase tags for
                // WYE and line-pair tags for DELTA_OPEN_CORNER.
                case PhaseMeasurementEnum.THREE_POWER:
                    channelsNeeded = new List<ChannelsWithStartEndTime>();
                    foreach (var feederPart in topologiesCollection[electricalParamToBuild.FeederNumber])
                    {
                        if (feederPart.EndTime > startTime &&
                            feederPart.StartTime < endTime)
                        {
                            var overlapTopologyAndStartEndTime =
                                new TopologyAndStartEndTime(feederPart.Topology, feederPart.StartTime, feederPart.EndTime);
                            if (overlapTopologyAndStartEndTime.StartTime < startTime)
                            {
                                overlapTopologyAndStartEndTime.StartTime = startTime;
                            }
                            if (overlapTopologyAndStartEndTime.EndTime > endTime)
                            {
                                overlapTopologyAndStartEndTime.EndTime = endTime;
                            }
                            var dataChannels = new List<ChannelsWithStartEndTime>();
                            // Other topologies, including DELTA and SinglePhase, skip all six
                            // fetches and add nothing.
                            if (overlapTopologyAndStartEndTime.Topology == TopologyEnum.WYE)
                            {
                                var voltageRTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNR,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var currentATmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentA,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                // The first phase pairs VoltageNR with CurrentA. Each pair is
                                // merged before the next phase's tags are read.
                                var firstPhaseChannels = GetChannelsWithOverlapTimes(voltageRTmp, currentATmp);
                                var voltageSTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNS,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var currentBTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentB,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                // The second phase pairs VoltageNS with CurrentB over the same
                                // clipped period.
                                var secondPhaseChannels = GetChannelsWithOverlapTimes(voltageSTmp, currentBTmp);
                                var voltageTTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNT,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var currentCTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentC,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                // The third phase pairs VoltageNT with CurrentC.
                                var thirdPhaseChannels = GetChannelsWithOverlapTimes(voltageTTmp, currentCTmp);
                                // The three merged pairs are combined in phase order: first with
                                // second, then that result with third.
                                dataChannels = GetChannelsWithOverlapTimes(GetChannelsWithOverlapTimes(firstPhaseChannels, secondPhaseChannels), thirdPhaseChannels);
                            }
                            else if (overlapTopologyAndStartEndTime.Topology == TopologyEnum.DELTA_OPEN_CORNER)
                            {
                                var voltageRSTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNRS,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var currentABTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentAB,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                // In the open-corner branch, the first pair is VoltageNRS with
                                // CurrentAB.
                                var firstPhaseChannels = GetChannelsWithOverlapTimes(voltageRSTmp, currentABTmp);
                                var voltageSTTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNST,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var currentBCTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentBC,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                // The second pair is VoltageNST with CurrentBC.
                                var secondPhaseChannels = GetChannelsWithOverlapTimes(voltageSTTmp, currentBCTmp);
                                var voltageTRTmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.VoltageNTR,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                var currentCATmp = GetBaseChannelFromLocalComponent(localCompDal, compID,
                                    electricalParamToBuild, TagConfigEnum.CurrentCA,
                                    overlapTopologyAndStartEndTime.StartTime, overlapTopologyAndStartEndTime.EndTime);
                                // The third pair is VoltageNTR with CurrentCA.
                                var thirdPhaseChannels = GetChannelsWithOverlapTimes(voltageTRTmp, currentCATmp);
                                // This is the same pairwise nesting as the WYE branch, so the
                                // result covers what all three line-pair merges share.
                                dataChannels = GetChannelsWithOverlapTimes(GetChannelsWithOverlapTimes(firstPhaseChannels, secondPhaseChannels), thirdPhaseChannels);
                            }
                            // The period's result, or an empty list for an unhandled topology,
                            // joins the running list.
                            channelsNeeded.AddRange(dataChannels);
                        }
                    }
                    break;
                // ERROR is rejected with the phase name as the exception message, the same as the
                // default branch.
                case PhaseMeasurementEnum.ERROR:
                    throw new NotSupportedException(electricalParamToBuild.Phase.ToString());
                // CALCULATED requests no channel reads here. It breaks with channelsNeeded still
                // null, so callers receive null for this phase.
                case PhaseMeasurementEnum.CALCULATED:
                    break;
                // Any enum value without its own case above throws NotSupportedException carrying
                // the phase name.
                default:
                    throw new NotSupportedException(electricalParamToBuild.Phase.ToString());
            }
            // For the looping phases the result is an empty list, not null, when no period
            // overlaps the window or none has a handled topology.
            return channelsNeeded;
        }
    }
}
