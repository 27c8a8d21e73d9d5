/*
 * Builds the display data for the overview's live readings. UpdateRealTimeValue fills a
 * RealTimeValueViewModel in a set order: name, then units, then value, then status. The two name
 * helpers return the translated parameter name. For network-feeder and channel parameters, they
 * also use the component's configuration, looked up on the given server, to add feeder or channel
 * names.
 */
using System;
using System.Collections.Generic;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview
{
    public static class OverviewUtils
    {
        public static void UpdateRealTimeValue(MeasurementParameterBase param, BaseValue value, FENROBEX.Data.Common.PQZStatus valueStatus, RealTimeValueViewModel rtvv, Infrastructers.Data.Component cmp, string paramName)
        {
            rtvv.ParameterName = paramName;
            if(cmp != null)
                rtvv.Units = param.GetUnits(FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, ref value, cmp.Channels, cmp.ChannelsToUnits);
            else
                rtvv.Units = param.GetUnits(FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode, ref value);
            rtvv.Value = value;
            rtvv.SetValueStatus(valueStatus);
        }

        public static string GetParameterNameIncludingFeeder(MeasurementParameterBase param, Server server, Guid componentID)
        {
            NetworkFeederMeasurementParameter networkFeederParam = param as NetworkFeederMeasurementParameter;
            string parameterName = param.GetParameterTranslatedName();
            if (networkFeederParam != null)
            {
                Component comp;
                string mappingXml;
                // Each lookup must succeed in turn: a server, the component on it, and its
                // electrical mapping XML. If any of them fails, the plain translated name is
                // returned.
                if (server != null && server.TryGetComponent(componentID, out comp) && comp.TryGetConfigurationValue(StandardConfigurationEnum.ELECTRICAL_MAPPING_SETTINGS, out mappingXml))
                {
                    var feedersMapping = new Dictionary<uint, Tuple<string, uint>>();
                    XMLSystemElectricalMappingUtils.ReadFeedersNamesAndNetworks(mappingXml, out feedersMapping);
                    Tuple<string, uint> feederNetworkTuple;
                    // The feeder name is appended only when the mapping holds more than one feeder
                    // and contains this parameter's feeder number; e.g. feeders {1, 2} with
                    // FeederNumber 2 named "B" gives "<name> B", while a single-feeder mapping
                    // leaves the name unchanged.
                    if (feedersMapping.Count > 1 && feedersMapping.TryGetValue(networkFeederParam.FeederNumber, out feederNetworkTuple))
                    {
                        return $"{parameterName} {feederNetworkTuple.Item1}";
                    }
                }
            }
            else
            {
                Component comp;
                if(param is ChannelMeasurementParameter && server != null && server.TryGetComponent(componentID, out comp))
                {
                    // Channel parameters are re-translated with the component's own channel names.
                    parameterName = param.GetParameterTranslatedName(comp.ChannelsToNames);
                }
            }
            return parameterName;
        }

        /// <summary>
        /// Returns the translated name with an " H" suffix for harmonic parameters, e.g. harmonic 5
        /// gives "&lt;name&gt; H5". A thrown exception is logged and whatever was built so far is
        /// returned (empty if translation itself threw).
        /// </summary>
        public static string GetParameterNameOnlyPhase(MeasurementParameterBase param)
        {
            string parameterName = string.Empty;
            try
            {
                parameterName = param.GetParameterTranslatedName();
                if (param.IsHarmonicParameter)
                {
                    parameterName += " H" + param.HarmonicNum.ToString();
                }
            }
            catch(Exception ex)
            {
                ex.LogException();
            }
            return parameterName;
        }
    }
}
