/*
 * Reads and writes a component's instant configuration on the server, and reads feeder and angle
 * settings from the records that come back. Each request carries one record in a FENROBEXRequest,
 * which is sent through GeneralConnectionGateway with REGULAR_REQUEST_TIMEOUT. The reply's first
 * record is then turned into a (response, status) pair, and the response is kept only on success.
 * IsAngleInDegree builds on GetInstantConfiguration through Instance. GetFeederChannelMap works on
 * an InstantConfigurationRecord that the caller has already fetched.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Core
{
    public partial class FENROBEXApplication
    {
        /// <summary>
        /// Gets an instant configuration result.
        /// </summary>
        /// <param name="componentPhysicalName">Component's physical name.</param>
        /// <param name="confSet">Container to be loaded with instant configuration.</param>
        /// <returns></returns>
        public async Task<Tuple<FENROBEXResponse, PQZStatus>> GetInstantConfiguration(Guid componentPhysicalName, HashSet<ConfigurationParameterBase> confSet)
        {
            // This overload always sends over the Binary connection. A List argument, as in
            // IsAngleInDegree, cannot bind to HashSet, so such calls go to the IEnumerable
            // overload below.
            GetInstantConfigurationRecord rec = new GetInstantConfigurationRecord(componentPhysicalName, confSet);
            // The gateway's session ID is used when it has one. Otherwise a freshly generated Guid
            // fills the slot for this request only.
            Guid sid = Guid.NewGuid();
            if (GeneralConnectionGateway.SessionID != null)
            {
                sid = GeneralConnectionGateway.SessionID.Value;
            }
            FENROBEXRequest request = new FENROBEXRequest(Guid.Empty, sid);
            request.AddRecord(rec);

            // The gateway returns the response together with a status, and both are checked before
            // anything is unpacked.
            Tuple<FENROBEXResponse, PQZStatus> temp = await GeneralConnectionGateway.SendResponseAsync(request, REGULAR_REQUEST_TIMEOUT, false, GatewayConnectionTypeEnum.Binary);
            // Only an OK status with a non-null response is examined further. Other outcomes fall
            // to the branches below.
            if (temp != null && temp.Item1 != null && temp.Item2 == PQZStatus.OK)
            {
                // An empty response is reported as ERR_RESPONSE_NO_VALUE before GetRecord(0) is
                // ever called.
                if (temp.Item1.RecordsCount == 0)
                {
                    return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.ERR_RESPONSE_NO_VALUE);
                }
                FENROBEXResponse response = temp.Item1;
                // Only the first record decides the outcome. On success the whole response is
                // returned, so callers cast GetRecord(0) themselves, as IsAngleInDegree does.
                InstantConfigurationRecord getRec = response.GetRecord(0) as InstantConfigurationRecord;
                if (getRec != null)
                {
                    return new Tuple<FENROBEXResponse, PQZStatus>(temp.Item1, PQZStatus.OK);
                }
                else
                {
                    // When the first record is an ErrorRecord, its own status is passed to the
                    // caller. Any other record type is reported as ERR_COMMUNICATION.
                    ErrorRecord err = response.GetRecord(0) as ErrorRecord;
                    if (err != null)
                    {
                        return new Tuple<FENROBEXResponse, PQZStatus>(null, err.Status);
                    }
                    return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.ERR_COMMUNICATION);
                }
            }
            else if (temp != null && temp.Item2 != PQZStatus.OK)
            {
                // A non-OK status from the gateway is passed on unchanged, whether or not a
                // response object came with it.
                return new Tuple<FENROBEXResponse, PQZStatus>(null, temp.Item2);
            }
            // Reached when the gateway returned null, or when it reported OK but with a null
            // response.
            return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.ERR_COMMUNICATION);
        }

        /// <summary>
        /// Gets an instant configuration result.
        /// </summary>
        /// <param name="componentPhysicalName">Component's physical name.</param>
        /// <param name="confSet">Container to be loaded with instant configuration.</param>
        /// <param name="gatewayConnectionTypeEnum">Gateway connection type.</param>
        /// <returns></returns>
        public async Task<Tuple<FENROBEXResponse, PQZStatus>> GetInstantConfiguration(Guid componentPhysicalName, IEnumerable<ConfigurationParameterBase> confSet, GatewayConnectionTypeEnum gatewayConnectionTypeEnum = GatewayConnectionTypeEnum.Binary)
        {
            // Follows the same steps and results as the HashSet overload, but the caller picks the
            // connection type, which defaults to Binary.
            GetInstantConfigurationRecord rec = new GetInstantConfigurationRecord(componentPhysicalName, confSet);
            Guid sid = Guid.NewGuid();
            if (GeneralConnectionGateway.SessionID != null)
            {
                sid = GeneralConnectionGateway.SessionID.Value;
            }
            FENROBEXRequest request = new FENROBEXRequest(Guid.Empty, sid);
            request.AddRecord(rec);

            Tuple<FENROBEXResponse, PQZStatus> temp = await GeneralConnectionGateway.SendResponseAsync(request, REGULAR_REQUEST_TIMEOUT, false, gatewayConnectionTypeEnum);
            if (temp != null && temp.Item1 != null && temp.Item2 == PQZStatus.OK)
            {
                if (temp.Item1.RecordsCount == 0)
                {
                    return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.ERR_RESPONSE_NO_VALUE);
                }
                FENROBEXResponse response = temp.Item1;
                InstantConfigurationRecord getRec = response.GetRecord(0) as InstantConfigurationRecord;
                if (getRec != null)
                {
                    return new Tuple<FENROBEXResponse, PQZStatus>(temp.Item1, PQZStatus.OK);
                }
                else
                {
                    ErrorRecord err = response.GetRecord(0) as ErrorRecord;
                    if (err != null)
                    {
                        return new Tuple<FENROBEXResponse, PQZStatus>(null, err.Status);
                    }
                    return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.ERR_COMMUNICATION);
                }
            }
            else if (temp != null && temp.Item2 != PQZStatus.OK)
            {
                return new Tuple<FENROBEXResponse, PQZStatus>(null, temp.Item2);
            }
            return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.ERR_COMMUNICATION);
        }

        /// <summary>
        /// Sets an instant configuration on the server.
        /// </summary>
        /// <param name="componentPhysicalName">Component's physical name.</param>
        /// <param name="confPrmsVal">Configuration and their values to be set.</param>
        /// <param name="gatewayConnectionTypeEnum">Gateway connection type.</param>
        /// <returns></returns>
        public async Task<Tuple<FENROBEXResponse, PQZStatus>> SetInstantConfiguration(Guid componentPhysicalName, ConfigurationParameterAndValueContainer confPrmsVal, GatewayConnectionTypeEnum gatewayConnectionTypeEnum = GatewayConnectionTypeEnum.Binary)
        {
            // Success here also means the first reply record is an InstantConfigurationRecord, and
            // the rest of the handling matches the get overloads. Unlike them, this method does
            // not check RecordsCount before reading record 0.
            SetInstantConfigurationRecord rec = new SetInstantConfigurationRecord(componentPhysicalName, confPrmsVal);
            Guid sid = Guid.NewGuid();
            if (GeneralConnectionGateway.SessionID != null)
            {
                sid = GeneralConnectionGateway.SessionID.Value;
            }
            FENROBEXRequest request = new FENROBEXRequest(Guid.Empty, sid);
            request.AddRecord(rec);

            Tuple<FENROBEXResponse, PQZStatus> temp = await GeneralConnectionGateway.SendResponseAsync(request, REGULAR_REQUEST_TIMEOUT, false, gatewayConnectionTypeEnum);
            if (temp != null && temp.Item1 != null && temp.Item2 == PQZStatus.OK)
            {
                FENROBEXResponse response = temp.Item1;
                InstantConfigurationRecord getRec = response.GetRecord(0) as InstantConfigurationRecord;
                if (getRec != null)
                {
                    return new Tuple<FENROBEXResponse, PQZStatus>(temp.Item1, PQZStatus.OK);
                }
                else
                {
                    ErrorRecord err = response.GetRecord(0) as ErrorRecord;
                    if (err != null)
                    {
                        return new Tuple<FENROBEXResponse, PQZStatus>(null, err.Status);
                    }
                    return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.ERR_COMMUNICATION);
                }
            }
            else if (temp != null && temp.Item2 != PQZStatus.OK)
            {
                return new Tuple<FENROBEXResponse, PQZStatus>(null, temp.Item2);
            }
            return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.ERR_COMMUNICATION);
        }

        /// <summary>
        /// Gets configured feeder ID and split point ID maps to physical channels.
        /// Example:
        /// ID01
        ///     Phy01
        ///     Phy04
        ///     Phy07
        /// ID02
        ///     Phy02
        /// ID03
        ///     Phy03
        ///     Phy04
        /// </summary>
        /// <param name="compGuid">Component's physical name.</param>
        /// <param name="rec">Instant configuration record holding the configured values.</param>
        /// <param name="chnCollection">Physical channels to map.</param>
        /// <returns>Returns the status, the feeder ID map and the split point ID map, each keyed with ID and holding the physical channels associated to it.</returns>
        public static async Task<Tuple<PQZStatus, Dictionary<uint, List<uint>>, Dictionary<uint, List<uint>>>> GetFeederChannelMap(Guid compGuid, InstantConfigurationRecord rec, List<uint> chnCollection)
        {
            Dictionary<uint, List<uint>> feederMapping = null;
            Dictionary<uint, List<uint>> splitPointMapping = null;
            // Both maps start empty, so an empty chnCollection gives two empty maps with status
            // OK.
            feederMapping = new Dictionary<uint, List<uint>>();
            splitPointMapping = new Dictionary<uint, List<uint>>();
            List<ChannelConfiguration> parList = new List<ChannelConfiguration>();

            // parList is built in two halves, feeder ID parameters first and then split point
            // parameters, both in chnCollection order. For channels {1, 4, 7}, indexes 0 to 2 hold
            // the feeder parameters for 1, 4 and 7, and indexes 3 to 5 hold the split point
            // parameters for the same channels.
            foreach (var chn in chnCollection)
            {
                ChannelConfiguration confIDPar = new ChannelConfiguration(StandardConfigurationEnum.MPQFeederID, FENROBEXType.FundamentalAmplitude, chn);
                parList.Add(confIDPar);
            }
            foreach (var chn in chnCollection)
            {
                ChannelConfiguration confSPPar = new ChannelConfiguration(StandardConfigurationEnum.MPQSplitPointID, FENROBEXType.FundamentalAmplitude, chn);
                parList.Add(confSPPar);
            }

            // Half the list is the channel count, because each loop above adds exactly one entry
            // per channel. The first loop below reads indexes 0 to sCount-1, and the second reads
            // from intCount to the end.
            int sCount = parList.Count / 2;
            int intCount = sCount;
            for (int i = 0; i < sCount; i++)
            {
                uint idVal;
                // A channel whose feeder ID is not found in rec is left out of the map. If
                // channels 1 and 4 both hold ID 5, feederMapping[5] ends up as [1, 4] in input
                // order.
                if (rec.Configuration.TryGetConfigurationValue(parList[i], out idVal))
                {
                    List<uint> physChannels;
                    // The first channel seen with a given ID creates that ID's list, and later
                    // channels with the same ID are appended to it. A channel listed twice in
                    // chnCollection appears twice.
                    if (feederMapping.TryGetValue(idVal, out physChannels) == false)
                    {
                        physChannels = new List<uint>();
                        feederMapping.Add(idVal, physChannels);
                    }
                    physChannels.Add(parList[i].Channel);
                }
            }
            for (int i = intCount; i < parList.Count; i++)
            {
                uint idVal;
                // Split point IDs are grouped the same way into their own map, so one channel can
                // appear under a feeder ID and under a split point ID.
                if (rec.Configuration.TryGetConfigurationValue(parList[i], out idVal))
                {
                    List<uint> physChannels;
                    if (splitPointMapping.TryGetValue(idVal, out physChannels) == false)
                    {
                        physChannels = new List<uint>();
                        splitPointMapping.Add(idVal, physChannels);
                    }
                    physChannels.Add(parList[i].Channel);
                }
            }
            // The status is OK in every case, even when no values were found.
            return new Tuple<PQZStatus, Dictionary<uint, List<uint>>, Dictionary<uint, List<uint>>>(PQZStatus.OK, feederMapping, splitPointMapping);
        }

        /// <summary>
        /// Checks if angle units are deg
        /// </summary>
        /// <param name="compGuid">Guid of component to query</param>
        /// <returns>Returns the response</returns>
        public static async Task<Tuple<PQZStatus, bool>> IsAngleInDegree(Guid compGuid)
        {
            //get the phase angle units currently set
            ConfigurationParameterBase confAngleUnits = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PhaseAngleUnit);
            List<ConfigurationParameterBase> confList = new List<ConfigurationParameterBase> { confAngleUnits };
            // confList is a List, so this call binds to the IEnumerable overload and uses its
            // default Binary connection.
            var task = await Task.Run(() => Instance.GetInstantConfiguration(compGuid, confList));
            // Degrees is the default. It is returned when the request fails or when the value is
            // missing, and the returned status tells the caller which of these happened.
            bool isDefDeg = true;
            if (task.Item2 == PQZStatus.OK)
            {
                FENROBEXResponse pqzResp = task.Item1;
                // The direct cast relies on GetInstantConfiguration returning OK only when record
                // 0 is an InstantConfigurationRecord.
                InstantConfigurationRecord rec = (InstantConfigurationRecord)pqzResp.GetRecord(0);
                if (rec.Configuration.TryGetConfigurationValue(confAngleUnits, out isDefDeg) == false)
                {
                    // A failed lookup may have overwritten isDefDeg through the out parameter, so
                    // it is set back to the degree default.
                    isDefDeg = true;
                }
            }
            return new Tuple<PQZStatus, bool>(task.Item2, isDefDeg);
        }
    }
}
