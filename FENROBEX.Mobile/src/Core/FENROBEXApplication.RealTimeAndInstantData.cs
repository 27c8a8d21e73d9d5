/*
 * Maps device event classes to a severity label and color, and fetches real-time values,
 * historical base data, configuration values and operation results for a component.
 * LoadRealTimePrmsAndData reads the component's parameter list and channel mapping, rebuilds the
 * shared MsrPrmCollectionRealTime list under RealDataLock, and then calls LoadInstantData.
 * LoadInstantData gets current values through GetInstantData and appends one rounded float per
 * matched parameter to MsrPrmValCollectionRealTime. GetInstantData, GetBaseData and
 * OperationRequest each wrap one record in a FENROBEXRequest, send it through
 * GeneralConnectionGateway and turn the first response record into a result plus a PQZStatus,
 * passing through an ErrorRecord's status and reporting other record types as Fail_WrongType.
 * GetCompGeographicPosition and GetFeederTopology read the first record of GetInstantConfiguration
 * in the same way, and BuildFilterBaseDataRecord thins a base data record by keeping every Nth
 * sample.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Drawing;

using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Mobile.Core.Communication;

using TelroLor;

namespace FENROBEX.Mobile.Core
{
    public partial class FENROBEXApplication
    {
        /// <summary>
        /// Gets the image according to event type
        /// </summary>
        /// <param name="systemEvent">system event</param>
        /// <param name="eventType">the event type name</param>
        /// <param name="color">the color of the event type</param>
        public static void GetEventTypeImage(MobileSystemEvent systemEvent, out string eventType, out System.Drawing.Color color)
        {
            // The class is compared as a number against half-open bands, checked in order, and the
            // first band that matches decides both the label and the color. For example, class
            // 21500 lies in [21000, 22000) and yields "Warning".
            ushort eventClass = (ushort)systemEvent.Class;

            // The bands come in families: inside each family, a thousand offset of 0, 1 or 2 from
            // the family start gives Info, Warning or Error. The family starts are 0, 20000, 10000
            // and 25000.
            if (eventClass >= 0 && eventClass < 1000 ||
                eventClass >= 20000 && eventClass < 21000)
            {
                eventType = "Information";
                color = EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.Info];
                return;
            }

            // Besides its two bands, the single class 30990 is also labelled a warning; it is the
            // only exact-value case in the chain.
            if (eventClass >= 1000 && eventClass < 2000 ||
                eventClass >= 21000 && eventClass < 22000 ||
                eventClass == 30990)
            {
                eventType = "Warning";
                color = EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.Warning];
                return;
            }

            if (eventClass >= 2000 && eventClass < 3000 ||
                eventClass >= 22000 && eventClass < 23000)
            {
                eventType = "Error";
                color = EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.Error];
                return;
            }

            // This is the second pair of families, starting at 10000 and 25000, and it follows the
            // same 0/1/2 thousand offsets as the checks above.
            if (eventClass >= 10000 && eventClass < 10999 ||
                eventClass >= 25000 && eventClass < 26000)
            {
                eventType = "Information";
                color = EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.Info];
                return;
            }

            if (eventClass >= 11000 && eventClass < 12000 ||
                eventClass >= 26000 && eventClass < 27000)
            {
                eventType = "Warning";
                color = EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.Warning];
                return;
            }

            if (eventClass >= 12000 && eventClass < 13000 ||
                eventClass >= 27000 && eventClass < 28000)
            {
                eventType = "Error";
                color = EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.Error];
                return;
            }

            // A class outside every band, such as 5000 or 30000, is labelled "None" and gets the
            // Debug color from the same map.
            eventType = "None";
            color = EVENT_LOG_SEVERITY_TO_COLOR_MAP[EventLogSeverity.Debug];
            return;
        }


        /// <summary>
        /// Loads the parameters to be shown in real time and the channel mapping for compGuid, then
        /// fetches their current values. When the parameter list is non-empty, the method returns
        /// the status from LoadInstantData. When the response has no records, the method returns
        /// OK.
        /// </summary>
        public async Task<PQZStatus> LoadRealTimePrmsAndData(Guid compGuid)
        {
            // Both values are requested in a single instant-configuration call: the parameter list
            // is typed as a string and the channel mapping as a blob.
            StandardConfiguration visio_prms_list = new StandardConfiguration(StandardConfigurationEnum.Mā_visio_prms_list, FENROBEXType.STRING);
            StandardConfiguration channel_mapping = new StandardConfiguration(StandardConfigurationEnum.Mā_channel_mapping, FENROBEXType.Blob);
            HashSet<ConfigurationParameterBase> confSet = new HashSet<ConfigurationParameterBase>() { visio_prms_list, channel_mapping };

          
            // The list is cleared before the session check. Without a service session, the method
            // leaves the real-time parameter list empty and still returns OK.
            MsrPrmCollectionRealTime.Clear();

            if (ServiceSessionID.HasValue)
            {
                Guid sessionId = ServiceSessionID.Value;
                // Task.Run given an async lambda unwraps the inner task, so this await yields the
                // response tuple itself. GetInstantConfiguration starts on a thread-pool thread.
                Tuple<FENROBEXResponse, PQZStatus> responseAndStatus = await Task.Run(() => { return GetInstantConfiguration(compGuid, confSet); });

                if (responseAndStatus.Item1 != null && responseAndStatus.Item2 == PQZStatus.OK)
                {
                    FENROBEXResponse response = responseAndStatus.Item1;
                    // Records are read in order. Every branch returns, except an
                    // InstantConfigurationRecord whose parameter list is missing or empty; that
                    // case moves on to the next record.
                    foreach (FENROBEXRecordBase prb in response.GetRecords())
                    {
                        if(prb is InstantConfigurationRecord)
                        {
                            InstantConfigurationRecord instantConfRec = prb as InstantConfigurationRecord;
                            ListValuesContainer<string> msrPrmStrList;
                            // The boolean from the try call is not used; msrPrmStrList is tested
                            // for null and count instead.
                            instantConfRec.Configuration.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Mā_visio_prms_list), out msrPrmStrList);
                            // A HashSet keeps only one of any parameters that compare equal, even
                            // when several list entries produce them.
                            HashSet<MeasurementParameterBase> ret = new HashSet<MeasurementParameterBase>();
                            if (msrPrmStrList != null && 0 < msrPrmStrList.Count)
                            {
                                for (int i = 0; i < msrPrmStrList.Count; i++)
                                {
                                    // One string entry can expand into several parameters, because
                                    // the factory splits it. UnionWith merges them into the set.
                                    List<MeasurementParameterBase> prmList = MeasurementParameterFactory.GenerateNewMesurmentParameterWithSplit(msrPrmStrList[i]);
                                    ret.UnionWith(prmList);
                                }                   
                                // The rebuild of the parameter list, the mapping update and the
                                // clearing of the value list happen in one locked block. Code that
                                // also takes RealDataLock therefore sees either the old list, or
                                // the new list together with an empty value list.
                                lock(RealDataLock)
                                {
                                   
                                    MsrPrmCollectionRealTime.Clear();
                                    // The list takes the set's enumeration order. LoadInstantData
                                    // walks this list by index and appends values in the same
                                    // order.
                                    MsrPrmCollectionRealTime.AddRange(ret.ToList());
                                    int msrPrmCnt = MsrPrmCollectionRealTime.Count;

                                    string channel_mapping_xml;
                                    // CompChannelTypeMapping is replaced only when the mapping
                                    // value is present; otherwise it keeps whatever it held
                                    // before.
                                    if (instantConfRec.Configuration.TryGetConfigurationValue<string>(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Mā_channel_mapping), out channel_mapping_xml))
                                    {
                                        FENROBEX.Data.Configurations.SystemElectricalMapping.SystemElectricalMappingByTime compElecMapping = XMLSystemElectricalMappingUtils.ReadElectricalMappingMessage(channel_mapping_xml);
                                        CompChannelTypeMapping = compElecMapping.ChannelTypeMapping;

                                    }

                                    // The values are emptied here because LoadInstantData only
                                    // appends; without this, the new values would follow values
                                    // for the previous parameter list.
                                    MsrPrmValCollectionRealTime.Clear();
                                }


                                // This call sits outside the lock because C# does not allow await
                                // inside a lock block. It receives the set, not the list.
                                PQZStatus insStatus = await LoadInstantData(compGuid, ret);
                                return insStatus;
                            }
                            continue;
                        }
                        if(prb is ErrorRecord)
                        {
                            // An error record ends the load with the status the device reported.
                            ErrorRecord error = response.GetRecord(0) as ErrorRecord;
                            return error.Status;
                        }
                        
                        // Any record that is neither configuration nor error ends the load with
                        // Fail_WrongType.
                        return PQZStatus.Fail_WrongType;
                    }
                }
                else
                {
                    // A failed request passes its own status through; a null response with an OK
                    // status becomes Fail_WrongType.
                    if (responseAndStatus.Item2 != PQZStatus.OK)
                        return responseAndStatus.Item2;

                    return PQZStatus.Fail_WrongType;
                }
            }
            return PQZStatus.OK;
        }

        /// <summary>
        /// Fetches current values for msrPrmSet and appends them to MsrPrmValCollectionRealTime
        /// without clearing it first, so the caller must clear the list beforehand. Any non-OK
        /// status from GetInstantData, including Success_UnavailableOption, is returned unchanged
        /// and leaves the list untouched.
        /// </summary>
        public async Task<PQZStatus> LoadInstantData(Guid compGuid, HashSet<MeasurementParameterBase> msrPrmSet)
        {
            Tuple<MeasurementParameterAndValueContainer, PQZStatus> measurementAndStatus = await GetInstantData(compGuid, msrPrmSet);
    
            if (measurementAndStatus.Item2 == PQZStatus.OK)
            {
                // The lock is taken only after the await, so no lock is held while waiting for the
                // network.
                lock (RealDataLock)
                {
                    try
                    {
                        if (MsrPrmCollectionRealTime != null)
                        {
                            MeasurementParameterAndValueContainer measurementContainer = measurementAndStatus.Item1;
                            MeasurementParameterAndValue prmAndValToSet;
                            // The shared parameter list, not msrPrmSet, drives the order in which
                            // values are appended.
                            for (int i = 0; i < MsrPrmCollectionRealTime.Count; i++)
                            {
                                // A parameter that is absent from the returned container appends
                                // nothing.
                                if (measurementContainer.TryGetValue(MsrPrmCollectionRealTime[i], out prmAndValToSet))
                                {
                                    BaseValue basevalue = prmAndValToSet.MeasurementValue;
                                    if (basevalue != null)
                                    {
                                        // REAL4 values are read as float and every other type as
                                        // double. A value whose cast fails is stored as NaN, as is
                                        // a NaN reading.
                                        if (basevalue.Type == FENROBEXType.REAL4)
                                        {
                                            FENROBEXValue<float> PQSvalueFloat = basevalue as FENROBEXValue<float>;
                                            if (PQSvalueFloat != null && !float.IsNaN(PQSvalueFloat.Value))
                                            {
                                                // The value is rounded to four decimals in double
                                                // and then narrowed to float. For example,
                                                // 230.123456 becomes 230.1235, stored as the nearest
                                                // float.
                                                double newVal = Math.Round((double)PQSvalueFloat.Value, 4);
                                                MsrPrmValCollectionRealTime.Add((float)newVal);
                                            }
                                            else
                                                MsrPrmValCollectionRealTime.Add(float.NaN);
                                        }
                                        else
                                        {
                                            FENROBEXValue<double> PQSvalueDouble = basevalue as FENROBEXValue<double>;
                                            if (PQSvalueDouble != null && !double.IsNaN(PQSvalueDouble.Value))
                                            {
                                                double newVal = Math.Round(PQSvalueDouble.Value, 4);
                                                MsrPrmValCollectionRealTime.Add((float)newVal);
                                            }
                                            else
                                                MsrPrmValCollectionRealTime.Add(float.NaN);
                                        }
                                    }
                                    else
                                    {
                                        // A parameter found with a null value still gets an entry,
                                        // stored as NaN.
                                        MsrPrmValCollectionRealTime.Add(float.NaN);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // OK is returned once the lock is released, whatever number of values was
                // appended.
                return PQZStatus.OK;
            }
            else
            {
                return measurementAndStatus.Item2;
            }
        }

        /// <summary>
        /// Sends one GetInstantDataRecord and reads only the first record of the reply. An empty
        /// reply or an empty container gives Success_UnavailableOption, values give the container
        /// with OK, an ErrorRecord gives its status, another record type gives Fail_WrongType, and
        /// a failed send gives its own status. The container is null in every non-OK case.
        /// </summary>
        public async Task<Tuple<MeasurementParameterAndValueContainer, PQZStatus>>
                GetInstantData(Guid componentPhysicalName, IEnumerable<MeasurementParameterBase> msrPrmCollection, GatewayConnectionTypeEnum gatewayConnectionTypeEnum = GatewayConnectionTypeEnum.Binary)
        {
            GetInstantDataRecord getInstantDataRecord = new GetInstantDataRecord(componentPhysicalName, msrPrmCollection);
            // A fresh Guid stands in whenever the gateway has no session, so every request carries
            // some session id.
            Guid sessionId = Guid.NewGuid();
            if (GeneralConnectionGateway.SessionID.HasValue)
            {
                sessionId = GeneralConnectionGateway.SessionID.Value;
            }

            FENROBEXRequest instantDataReq = new FENROBEXRequest(Guid.Empty, sessionId);
            instantDataReq.AddRecord(getInstantDataRecord);

            // The connection type defaults to Binary unless the caller picks another, and the
            // request uses REGULAR_REQUEST_TIMEOUT.
            Tuple<FENROBEXResponse, PQZStatus> responseAndStatus = await GeneralConnectionGateway.SendResponseAsync(instantDataReq, REGULAR_REQUEST_TIMEOUT, false, gatewayConnectionTypeEnum);
            if (responseAndStatus.Item1 != null && responseAndStatus.Item2 == PQZStatus.OK)
            {
                if (responseAndStatus.Item1.RecordsCount == 0)
                {
                    return new Tuple<MeasurementParameterAndValueContainer, PQZStatus>(null, PQZStatus.Success_UnavailableOption);
                }

                FENROBEXResponse response = responseAndStatus.Item1;

                InstantDataRecord instantDataRecord = response.GetRecord(0) as InstantDataRecord;


                if (instantDataRecord != null)
                {
                    if (0 < (instantDataRecord).MeasurementContainer.Count)
                    {
                        return new Tuple<MeasurementParameterAndValueContainer, PQZStatus>(instantDataRecord.MeasurementContainer, PQZStatus.OK);
                    }
                    else
                    {
                        return new Tuple<MeasurementParameterAndValueContainer, PQZStatus>(null, PQZStatus.Success_UnavailableOption);
                    }
                }
                else
                {
                    ErrorRecord errorRecord = response.GetRecord(0) as ErrorRecord;
                    if (errorRecord != null)
                    {
                        return new Tuple<MeasurementParameterAndValueContainer, PQZStatus>(null, errorRecord.Status);
                    }
                    return new Tuple<MeasurementParameterAndValueContainer, PQZStatus>(null, PQZStatus.Fail_WrongType);
                }
            }
            if (responseAndStatus.Item2 != PQZStatus.OK)
            {
                return new Tuple<MeasurementParameterAndValueContainer, PQZStatus>(null, responseAndStatus.Item2);
            }

            // This line is reached only when the send reported OK but returned a null response.
            return new Tuple<MeasurementParameterAndValueContainer, PQZStatus>(null, PQZStatus.Fail_WrongType);
        }

        /// <summary>
        /// Requests stored data for a time range with automatic calculation and returns the whole
        /// BaseDataRecord, so the caller also gets timestamps and range times. Status mapping is
        /// the same as in GetInstantData.
        /// </summary>
        public async Task<Tuple<BaseDataRecord, PQZStatus>>
            GetBaseData(Guid componentPhysicalName, long startTimeInTicks, long endTimeInTicks, List<MeasurementParameterBase> msrPrmList, GatewayConnectionTypeEnum gatewayConnectionTypeEnum = GatewayConnectionTypeEnum.Binary)
        {
            // The range bounds are passed as ticks, exactly as the caller gave them.
            GetBaseDataRecord getDataRecord = new GetBaseDataRecord(componentPhysicalName, startTimeInTicks, endTimeInTicks, msrPrmList, CalculationTypeEnum.AUTOMATIC);
            Guid sessionId = Guid.NewGuid();
            if (GeneralConnectionGateway.SessionID.HasValue)
            {
                sessionId = GeneralConnectionGateway.SessionID.Value;
            }

            FENROBEXRequest dataReq = new FENROBEXRequest(Guid.Empty, sessionId);
            dataReq.AddRecord(getDataRecord);

            Tuple<FENROBEXResponse, PQZStatus> responseAndStatus = await GeneralConnectionGateway.SendResponseAsync(dataReq, REGULAR_REQUEST_TIMEOUT, false, gatewayConnectionTypeEnum);
            if (responseAndStatus.Item1 != null && responseAndStatus.Item2 == PQZStatus.OK)
            {
                if (responseAndStatus.Item1.RecordsCount == 0)
                {
                    return new Tuple<BaseDataRecord, PQZStatus>(null, PQZStatus.Success_UnavailableOption);
                }

                FENROBEXResponse response = responseAndStatus.Item1;

                BaseDataRecord dataRecord = response.GetRecord(0) as BaseDataRecord;


                if (dataRecord != null)
                {
                    // A record with no measurement parameters counts as unavailable, not as a
                    // success.
                    if (0 < (dataRecord).MeasurementContainer.Count)
                    {
                        return new Tuple<BaseDataRecord, PQZStatus>(dataRecord, PQZStatus.OK);
                    }
                    else
                    {
                        return new Tuple<BaseDataRecord, PQZStatus>(null, PQZStatus.Success_UnavailableOption);
                    }
                }
                else
                {
                    ErrorRecord errorRecord = response.GetRecord(0) as ErrorRecord;
                    if (errorRecord != null)
                    {
                        return new Tuple<BaseDataRecord, PQZStatus>(null, errorRecord.Status);
                    }
                    return new Tuple<BaseDataRecord, PQZStatus>(null, PQZStatus.Fail_WrongType);
                }
            }
            if (responseAndStatus.Item2 != PQZStatus.OK)
            {
                return new Tuple<BaseDataRecord, PQZStatus>(null, responseAndStatus.Item2);
            }

            return new Tuple<BaseDataRecord, PQZStatus>(null, PQZStatus.Fail_WrongType);
        }


        /// <summary>
        /// Build filter BaseDataRecord from given dataAndStatus
        /// </summary>
        /// <param name="dataAndStatus">Data And Status</param>
        /// <param name="dataDivisionFactor">Data Division Factor</param>
        public BaseDataRecord BuildFilterBaseDataRecord(Tuple<BaseDataRecord, PQZStatus> dataAndStatus, byte dataDivisionFactor)
        {
            // Only Item1 is used and the status is not read. dataDivisionFactor must be at least
            // 1: 0 makes the integer modulo throw DivideByZeroException, and 1 copies every
            // sample. The input record itself is not changed here.
            BaseDataRecord dataBaseDataRecord = dataAndStatus.Item1;
            List<PQZDateTime> newDataTimeStamps = new List<PQZDateTime>();
            Dictionary<MeasurementParameterBase, MeasurementParameterAndValues> newMsrPrmAndVals = new Dictionary<MeasurementParameterBase, MeasurementParameterAndValues>();

            MeasurementParameterAndValuesContainer newMeasurementContainer = null;

            foreach (MeasurementParameterBase msrPrmBase in dataBaseDataRecord.MeasurementContainer.GetAllMeasurementsParameter())
            {
                List<BaseValue> newVals = new List<BaseValue>();
                MeasurementParameterAndValues oldmsrPrmAndVals = dataBaseDataRecord.MeasurementContainer[msrPrmBase];

                for (int i = 0; i < oldmsrPrmAndVals.MeasurementValues.Count; i++)
                {
                    // Keeps indices 0, f, 2f and so on. For example, with f = 3 and 10 samples,
                    // indices 0, 3, 6 and 9 remain, which is 4 samples.
                    if ((i % dataDivisionFactor) == 0)
                    {
                        newVals.Add(oldmsrPrmAndVals.MeasurementValues[i]);
                    }
                }

                // Each thinned series is marked OK, whatever status the source series had.
                MeasurementParameterAndValues newmsrPrmAndVals = new MeasurementParameterAndValues(msrPrmBase, newVals, PQZStatus.OK);
                newMsrPrmAndVals.Add(msrPrmBase, newmsrPrmAndVals);
            }
            newMeasurementContainer = new MeasurementParameterAndValuesContainer(newMsrPrmAndVals);

            // Timestamps are thinned by the same index rule, so timestamp j stays paired with
            // value j when each series is as long as the timestamp list.
            for (int i = 0; i < dataBaseDataRecord.DataTimeStamps.Count; i++)
            {
                if ((i % dataDivisionFactor) == 0)
                {
                    newDataTimeStamps.Add(dataBaseDataRecord.DataTimeStamps[i]);
                }
            }

            // A new record copies the id, status, requested times and DB times unchanged; only the
            // timestamps and measurements are thinned.
            dataBaseDataRecord = new BaseDataRecord(dataBaseDataRecord.ObjectID, dataBaseDataRecord.Status, dataBaseDataRecord.StartTime, dataBaseDataRecord.EndTime, dataBaseDataRecord.DBStartTime, dataBaseDataRecord.DBEndTime, newDataTimeStamps, newMeasurementContainer);

            return dataBaseDataRecord;
        }

        /// <summary>
        /// Creates a formatted measurement parameter string
        /// </summary>
        /// <param name="prmUnits">measurement parameter units</param>
        /// <param name="realPrmVal">measurement value</param>
        /// <returns>a formatted string</returns>
        public string GetFormatedPrmValue(string prmUnits, float realPrmVal)
        {
            string ret;
            // There are three paths. Empty units get the scaled number with the prefix key alone.
            // "%" and "°" get a plain number without a prefix. Other units get the prefix key
            // joined directly to the units.
            if (string.IsNullOrEmpty(prmUnits))
            {
                // GetValuePower gives the power that selects both the prefix key and the rounding
                // passed to RoundValue.
                int prmVaPower = NumericFormatUtils.GetValuePower(realPrmVal);
                string prefixKey = NumericFormatUtils.GetPrefixKey(prmVaPower);
                ret = NumericFormatUtils.RoundValue((double)realPrmVal, prmVaPower).ToString() + " " + prefixKey;
            }
            else if (prmUnits.Equals("%") || prmUnits.Equals("°"))
            {
                // The value is rounded to three decimals with no scaling. For example, 12.34567
                // with "%" gives "12.346 %". ToString follows the current culture, including its
                // decimal separator.
                ret = Math.Round(realPrmVal, 3).ToString() + " " + prmUnits;
            }

            else
            {
                int prmVaPower = NumericFormatUtils.GetValuePower(realPrmVal);
                string prefixKey = NumericFormatUtils.GetPrefixKey(prmVaPower);
                ret = NumericFormatUtils.RoundValue((double)realPrmVal, prmVaPower).ToString() + " " + prefixKey + prmUnits;
            }
            return ret;
        }

        /// <summary>
        /// Returns a tuple of latitude and longitude for the given component
        /// </summary>
        /// <param name="compGuid">selected component</param>
        /// <returns>the latitude and longitude and the response status</returns>
        public async Task<Tuple<List<double>, PQZStatus>> GetCompGeographicPosition(Guid compGuid)
        {
            // The position is requested as a Location-typed configuration value.
            StandardConfiguration compGeographicPositionConf = new StandardConfiguration(StandardConfigurationEnum.Mā_geographic_position, FENROBEXType.Location);
            HashSet<ConfigurationParameterBase> compGeographicPositionConfSet = new HashSet<ConfigurationParameterBase>() { compGeographicPositionConf };


            // Unlike the call in LoadRealTimePrmsAndData, this one is awaited directly instead of
            // being wrapped in Task.Run.
            Tuple<FENROBEXResponse, PQZStatus> responseAndStatus = await GetInstantConfiguration(compGuid, compGeographicPositionConfSet);
            // A non-OK status is returned with a null list, without reading the response.
            PQZStatus ret = responseAndStatus.Item2;
            if (ret == PQZStatus.OK)
            {
                FENROBEXResponse response = responseAndStatus.Item1;
                InstantConfigurationRecord instantConfRec = response.GetRecord(0) as InstantConfigurationRecord;
                if (instantConfRec != null)
                {
                    ListValuesContainer<double> geographicPos;
                    // If the position is missing, Fail_WrongType is returned with no list.
                    if (!instantConfRec.Configuration.TryGetConfigurationValue(compGeographicPositionConf, out geographicPos) || geographicPos == null)
                    {
                        return new Tuple<List<double>, PQZStatus>(null, PQZStatus.Fail_WrongType);
                    }
                    // The values are copied into a new List<double>, keeping their stored count
                    // and order.
                    List<double> geographicList = new List<double>(geographicPos);
                    return new Tuple<List<double>, PQZStatus>(geographicList, PQZStatus.OK);
                }
                else
                {
                    // When the first record is not configuration, an ErrorRecord's status is
                    // passed on, and any other record type becomes Fail_WrongType.
                    ErrorRecord errorRecord = response.GetRecord(0) as ErrorRecord;
                    if (errorRecord != null)
                    {
                        return new Tuple<List<double>, PQZStatus>(null, errorRecord.Status);
                    }
                    return new Tuple<List<double>, PQZStatus>(null, PQZStatus.Fail_WrongType);
                }
            }
            else
                return new Tuple<List<double>, PQZStatus>(null, ret);
        }

        /// <summary>
        /// Get the topology of the given component
        /// </summary>
        /// <param name="compGuid">component guid</param>
        /// <param name="feederID">feeder id</param>
        /// <returns>tuple of componentTopology and status</returns>
        public async Task<Tuple<TopologyEnum, PQZStatus>> GetFeederTopology(Guid compGuid, uint feederID)
        {
            // The phases-from-feeder mapping is requested as a blob and read below as an XML
            // string.
            StandardConfiguration standardConfiguration = new StandardConfiguration(StandardConfigurationEnum.Mā_phases_from_feeder_mapping, FENROBEXType.Blob);
            HashSet<ConfigurationParameterBase> confSet = new HashSet<ConfigurationParameterBase>() { standardConfiguration };


            Tuple<FENROBEXResponse, PQZStatus> responseAndStatus = await GetInstantConfiguration(compGuid, confSet);
            if (responseAndStatus.Item1 != null && responseAndStatus.Item2 == PQZStatus.OK)
            {
                FENROBEXResponse response = responseAndStatus.Item1;

                InstantConfigurationRecord instantConfRec = response.GetRecord(0) as InstantConfigurationRecord;

                if (instantConfRec != null)
                {
                    string phasesFromFeederMapping;

                    bool ret = instantConfRec.Configuration.TryGetConfigurationValue(standardConfiguration, out phasesFromFeederMapping);
                    if (ret && phasesFromFeederMapping != null)
                    {
                        // The topology comes from the parsed mapping.
                        PhasesFromFeederMapping paranoia = XMLPhasesFromFeederMappingUtils.ReadPhasesFromFeederMappingMessage(phasesFromFeederMapping);
                        return new Tuple<TopologyEnum, PQZStatus>(paranoia.Topology, PQZStatus.OK);
                    }

                    // Unknown comes back with every failure status, so only the status separates a
                    // failure from a reported Unknown topology.
                    return new Tuple<TopologyEnum, PQZStatus>(TopologyEnum.Unknown, PQZStatus.Fail_WrongType);
                }
                else
                {
                    ErrorRecord errorRecord = response.GetRecord(0) as ErrorRecord;
                    if (errorRecord != null)
                    {
                        return new Tuple<TopologyEnum, PQZStatus>(TopologyEnum.Unknown, errorRecord.Status);
                    }
                    return new Tuple<TopologyEnum, PQZStatus>(TopologyEnum.Unknown, PQZStatus.Fail_WrongType);
                }
            }
            // A failed request passes its own status through; a null response with OK becomes
            // Fail_WrongType below.
            if (responseAndStatus.Item2 != PQZStatus.OK)
            {
                return new Tuple<TopologyEnum, PQZStatus>(TopologyEnum.Unknown, responseAndStatus.Item2);
            }
            return new Tuple<TopologyEnum, PQZStatus>(TopologyEnum.Unknown, PQZStatus.Fail_WrongType);
        }


        /// <summary>
        /// Creates a get component electrical mapping request record
        /// </summary>
        /// <param name="compID">component  guid</param>
        /// <returns>the request record</returns>
        public FENROBEXRecordBase GetCompeElectricalMapRecord(Guid compID)
        {
            // The filter list holds only the electrical mapping parameter.
            List<ConfigurationParameterBase> paranoiaMapping = new List<ConfigurationParameterBase>() { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Mā_electrical_mapping) };
            // The record is only built here, not sent; the caller adds it to a request.
            ObjectsRequestRecord getObjRecord = new ObjectsRequestRecord(compID, ObjectType.SpecificComponent, ObjectFilterType.UseFilter, null, paranoiaMapping);

            return getObjRecord;
        }

        /// <summary>
        /// Sets the given DeviceXMLDocument to the given configuration, or add it if not set
        /// </summary>
        /// <param name="componentPhysicalName">the component's id</param>
        /// <param name="operationType">Add/Set/Remove</param>
        /// <param name="confs">container of the configuration value to set</param>
        public async Task<Tuple<FENROBEXResponse, PQZStatus>> OperationRequest(Guid componentPhysicalName, OperationType operationType, ConfigurationParameterAndValueContainer confs)
        {

            // Sends one OperationRequestRecord carrying the given configuration values and
            // operation type. No connection type is passed to SendResponseAsync, unlike the data
            // requests above.
            OperationRequestRecord operationRequestRecord = new OperationRequestRecord(componentPhysicalName, operationType, confs);
            Guid sessionId = Guid.NewGuid();
            if (GeneralConnectionGateway.SessionID.HasValue)
            {
                sessionId = GeneralConnectionGateway.SessionID.Value;
            }
            FENROBEXRequest operationReq = new FENROBEXRequest(Guid.Empty, sessionId);
            operationReq.AddRecord(operationRequestRecord);

            Tuple<FENROBEXResponse, PQZStatus> responseAndStatus = await GeneralConnectionGateway.SendResponseAsync(operationReq, REGULAR_REQUEST_TIMEOUT);
            if (responseAndStatus.Item1 != null && responseAndStatus.Item2 == PQZStatus.OK)
            {
                if (responseAndStatus.Item1.RecordsCount == 0)
                {
                    return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.Success_UnavailableOption);
                }
                FENROBEXResponse response = responseAndStatus.Item1;

                // When an operation response comes back, the whole response is returned with that
                // record's status, so a non-OK operation status still comes with the response. An
                // error or another record type returns a null response.
                OperationResponseRecord operationResponseRecord = response.GetRecord(0) as OperationResponseRecord;
                if (operationResponseRecord != null)
                {
                    return new Tuple<FENROBEXResponse, PQZStatus>(responseAndStatus.Item1, operationResponseRecord.Status);
                }
                else
                {
                    ErrorRecord errorRecord = response.GetRecord(0) as ErrorRecord;
                    if (errorRecord != null)
                    {
                        return new Tuple<FENROBEXResponse, PQZStatus>(null, errorRecord.Status);
                    }
                    return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.Fail_WrongType);
                }
            }
            if (responseAndStatus.Item2 != PQZStatus.OK)
            {
                return new Tuple<FENROBEXResponse, PQZStatus>(null, responseAndStatus.Item2);
            }
            return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.Fail_WrongType);
        }

    }
}
