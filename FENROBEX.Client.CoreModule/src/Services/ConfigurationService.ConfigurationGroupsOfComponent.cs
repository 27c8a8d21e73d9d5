/*
 * Builds and reads configuration requests that fetch a component's or unit type's writable
 * configuration groups from a server, then reshapes the replies into dictionaries keyed by group
 * name. Several requests carry many records at once: each helper appends records to one
 * FENROBEXRequest and records, in a map, which record index belongs to which group name. After the
 * request is sent, each response record is read back with GetRecord at that same index. Tags that
 * no group already holds are then gathered into an extra "Tags" entry. The class's data service
 * resolves servers, the communication service sends requests, and the two response callbacks turn
 * status codes into arguments for the caller's delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;

namespace FENROBEX.Client.CoreModule.Services
{
    public partial class ConfigurationService : IConfigurationService
    {
        #region Private Methods

        /// <summary>
        /// 生成Physical Channel Configuration
        /// </summary>
        /// <param name="channels"></param>
        /// <param name="channelID"></param>
        static void CreatePhysicalChannelConfiguration(List<ConfigurationParameterBase> channels, uint channelID)
        {
            //Create Measurement Type configuration item
            ChannelConfiguration meaMentContainer = new ChannelConfiguration(StandardConfigurationEnum.MeasurementType, FENROBEXType.ListByte, channelID);
            // Six items are appended in a fixed order, all bound to the same channelID. The list
            // is only appended to, so a second call for the same channel adds a second set.
            channels.Add(meaMentContainer);

            //Create user nominal supply voltage configuration item
            ChannelConfiguration userNominalSuppVoltContainer = new ChannelConfiguration(StandardConfigurationEnum.NominalVoltage, FENROBEXType.REAL8, channelID);
            channels.Add(userNominalSuppVoltContainer);

            //Create user nominal input voltage configuration item
            ChannelConfiguration nominalInputVoltContainer = new ChannelConfiguration(StandardConfigurationEnum.InputNominalVoltage, FENROBEXType.REAL8, channelID);
            channels.Add(nominalInputVoltContainer);

            //Create nominal frequency configuration item
            ChannelConfiguration nominalFreqContainer = new ChannelConfiguration(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, FENROBEXType.REAL8, channelID);
            channels.Add(nominalFreqContainer);

            //Create user mapping configuration item
            ChannelConfiguration mappingContainer = new ChannelConfiguration(StandardConfigurationEnum.PhysicalChannelMapping, FENROBEXType.REAL8, channelID);
            channels.Add(mappingContainer);

            //Create userInputChannelLabel
            ChannelConfiguration userInputChannelLabel = new ChannelConfiguration(StandardConfigurationEnum.SensorLabel, FENROBEXType.STRING, channelID);
            channels.Add(userInputChannelLabel);
        }

        /// <summary>
        /// 解析Records中的运行事件配置
        /// </summary>
        /// <param name="iRec"></param>
        /// <returns></returns>
        HashSet<int> ParseRunningEventsOnComponent(InstantConfigurationRecord iRec)
        {
            // A set is used so that repeated codes count once: output codes [5, 5, 7] give {5, 7}.
            // If the record has no output event codes, the set is returned empty.
            HashSet<int> eventsCodes = new HashSet<int>();
            ListValuesContainer<uint> outputEventCodes;
            if (iRec.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.OutputEventCodes, out outputEventCodes))
            {
                foreach (var evCode in outputEventCodes)
                {
                    eventsCodes.Add((int)evCode);
                }
            }
            return eventsCodes;
        }

        /// <summary>
        /// 尝试从Record中获取虚拟机支持的事件
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        IEnumerable<Tuple<int, string, EventClass, AggregationEnum, bool>> TryGetEventsSupportedOnServer(FENROBEXRecordBase record)
        {
            List<Tuple<int, string, EventClass, AggregationEnum, bool>> events = new List<Tuple<int, string, EventClass, AggregationEnum, bool>>();
            #region 解析虚拟机支持的事件(ID:349)
            // Any record that is not an InstantConfigurationRecord, or that has no configuration,
            // yields an empty list rather than null.
            InstantConfigurationRecord outEventSupportRec = record as InstantConfigurationRecord;
            if (outEventSupportRec != null && outEventSupportRec.Configuration != null)
            {
                ListValuesContainer<string> eventsCodeNames;
                if (outEventSupportRec.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.OutputEventSupport, out eventsCodeNames))
                {
                    // Each tuple comes from the shared event parser working on the list of code
                    // and name strings held in the output event support value.
                    events.AddRange(EventsDataUtility.ParseEventsCodeAndNames(eventsCodeNames));
                }
            }
            return events;
            #endregion
        }
        /// <summary>
        /// The state must carry an Action&lt;Exception&gt;. That callback gets null on success and
        /// an exception otherwise, with the failing status name as its message.
        /// </summary>
        private void GetAddComponentCallback(FENROBEXResponse resp, Guid requestGuid, object state, PQZStatus status)
        {
            Action<Exception> callback = state as Action<Exception>;
            Exception e = null;
            if (status == PQZStatus.OK)
            {
                // Only the first record of the reply decides the outcome. Any records after it are
                // ignored.
                FENROBEXRecordBase firstRec = resp.GetRecord(0);
                PQZStatus respStatus;
                if (firstRec is OperationResponseRecord)
                {
                    respStatus = (firstRec as OperationResponseRecord).Status;
                }
                else if (firstRec is ErrorRecord)
                {
                    respStatus = (firstRec as ErrorRecord).Status;
                }
                else
                {
                    // A first record that is neither an operation response nor an error record is
                    // treated as a failure with status Unknown.
                    respStatus = PQZStatus.Unknown;
                }
                if (respStatus != PQZStatus.OK)
                {
                    e = new Exception(respStatus.ToString());
                }
            }
            else
            {
                // A transport-level failure is reported before the reply body is looked at.
                e = new Exception(status.ToString());
            }
            callback(e);
        }
        /// <summary>
        /// 处理获取可写配置信息的响应
        /// </summary>
        /// <param name="resp"></param>
        /// <param name="requestGuid"></param>
        /// <param name="state"></param>
        /// <param name="status"></param>
        private void GetMandatorGroupsCallback(FENROBEXResponse resp, Guid requestGuid, object state, PQZStatus status)
        {
            // The state is an object array with the result callback at index 0, the
            // ServerCompositeKey at index 1 (unboxed, so it must be exactly that type) and the
            // unit type string at index 2.
            object[] stateCustomiztionValues = state as object[];
            Action<Dictionary<string, ConfigurationParameterAndValueContainer>, PQZStatus> callback = stateCustomiztionValues[0] as Action<Dictionary<string, ConfigurationParameterAndValueContainer>, PQZStatus>;
            ServerCompositeKey sKey = (ServerCompositeKey)stateCustomiztionValues[1];
            string unitType = stateCustomiztionValues[2] as string;
            // Numbering starts at 0 so that index n in the follow-up request matches record n in
            // its response.
            int recordID = 0;

            try
            {
                Server server = _dataService.GetServer(sKey);
                // The server is resolved before the reply is examined. If it is missing, the
                // caller gets Undefined even when the reply itself succeeded.
                if (server == null)
                {
                    callback(null, PQZStatus.Undefined);
                    _logger.Log("ConfigurationService.GetUnitConfigurationAsync:Server with  " + sKey.ToString(), Category.Debug, Priority.Medium);
                    return;
                }

                if (status == PQZStatus.OK)
                {
                    FENROBEXRecordBase firstRec = resp.GetRecord(0);

                    if (firstRec is ErrorRecord)
                    {
                        ErrorRecord errorRec = firstRec as ErrorRecord;
                        // An error record forwards its own status to the caller, with no
                        // configurations.
                        callback(null, errorRec.Status);
                    }
                    else
                    {
                        OperationResponseRecord opt = resp.GetRecord(0) as OperationResponseRecord;
                        // Only a non-empty configuration result goes on to the per-group request.
                        // A missing or empty result is reported as Undefined.
                        if (opt != null && opt.OperationConfigurationResult != null && opt.OperationConfigurationResult.Count > 0)
                        {
                            // The follow-up request runs synchronously on this thread, so the
                            // caller's callback fires from inside
                            // ProcessGettingConfigurationsPerGrouop before this method returns.
                            ProcessGettingConfigurationsPerGrouop(status, callback, unitType, recordID, server, opt);
                        }
                        else
                        {
                            callback(null, PQZStatus.Undefined);
                        }
                    }
                }
                else
                {
                    callback(null, status);
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown while handling the reply is logged, and the caller receives
                // Undefined.
                UILoggerUtils.LogException(ex);
                callback(null, PQZStatus.Undefined);
            }
        }
        /// <summary>
        /// 处理获取能获取每一组的配置
        /// </summary>
        /// <param name="status"></param>
        /// <param name="callback"></param>
        /// <param name="unitType"></param>
        /// <param name="recordID"></param>
        /// <param name="server"></param>
        /// <param name="opt"></param>
        private void ProcessGettingConfigurationsPerGrouop(PQZStatus status, Action<Dictionary<string, ConfigurationParameterAndValueContainer>, PQZStatus> callback, string unitType, int recordID, Server server, OperationResponseRecord opt)
        {
            try
            {
                ListValuesContainer<string> grouops;

                // The group list is looked up under the standard unit-groups parameter taken from
                // the shared mapping.
                ConfigurationParameterBase WritableGroupsParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_UNIT_GROUPS);
                // If the reply does not list any writable groups, the caller is answered with
                // Undefined.
                if (opt.OperationConfigurationResult.TryGetConfigurationValue(WritableGroupsParam, out grouops))
                {
                    // All per-group records go into one request that uses the root server's
                    // session, so one round trip serves every group.
                    FENROBEXRequest mulReq = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                    // Distinct keeps each group to a single record. For groups ["A", "B", "A"],
                    // record 0 asks for A and record 1 asks for B.
                    IEnumerable<string> grouopsParsed = grouops.Distinct();
                    Dictionary<int, string> groupIDMap = new Dictionary<int, string>();
                    foreach (var gCode in grouopsParsed)
                    {
                        //请求的参数
                        InsertUnitTypeGroupIntoRequestRecord(server, unitType, mulReq, gCode);
                        // The index-to-group map assumes the response lists its records in the
                        // same order as the request.
                        groupIDMap[recordID] = gCode;
                        recordID++;
                    }
                    Dictionary<string, ConfigurationParameterAndValueContainer> configurations = new Dictionary<string, ConfigurationParameterAndValueContainer>();
                    // The request is sent synchronously to the root server's URL. Its status
                    // decides whether any group is converted.
                    FENROBEXResultStatusPair<FENROBEXResponse> result = _communicationService.Request(mulReq, server.RootServer.URL);
                    if (result.ResponseStatus == PQZStatus.OK)
                    {
                        //转换为ConfigurationParameterAndValueContainer
                        foreach (var kvPair in groupIDMap)
                        {
                            OperationResponseRecord configOpt = result.Response.GetRecord(kvPair.Key) as OperationResponseRecord;
                            // Groups whose record is missing, is not an operation response, or
                            // carries an empty result are left out of the dictionary rather than
                            // stored as empty.
                            if (configOpt != null && configOpt.OperationConfigurationResult != null && configOpt.OperationConfigurationResult.Count > 0)
                            {
                                configurations[kvPair.Value] = configOpt.OperationConfigurationResult;
                            }
                        }

                        //对Tag组进行修改
                        ConfigurationParameterAndValueContainer tagConfig = BuildTaskGroupConfigurations(server, configurations);
                        if (tagConfig.Count > 0)
                        {
                            // The "Tags" entry is added only when at least one such tag exists. If
                            // a group is already named "Tags", that entry is replaced.
                            configurations["Tags"] = tagConfig;
                        }


                        // The status passed on is the one from the first reply, which is OK on
                        // this path.
                        callback(configurations, status);
                    }
                    else
                    {
                        callback(null, result.ResponseStatus);
                    }
                }
                else
                {
                    callback(null, PQZStatus.Undefined);
                }
            }
            catch (Exception ex)
            {
                // A failure while building or sending the follow-up request is logged and reported
                // as Undefined, never rethrown.
                UILoggerUtils.LogException(ex);
                callback(null, PQZStatus.Undefined);
            }
        }

        /// <summary>
        /// 给请求追加指令部分
        /// </summary>
        /// <param name="server"></param>
        /// <param name="unitType"></param>
        /// <param name="req"></param>
        /// <param name="groupCode"></param>
        static void InsertUnitTypeGroupIntoRequestRecord(Server server, string unitType, FENROBEXRequest req, string groupCode)
        {

            // Each record asks the server for one group of the unit type's mandatory
            // configuration. It carries the unit indicator and the group code, and is addressed to
            // the server's ID.
            var configParams = new ConfigurationParameterAndValueContainer();
            configParams.AddParamWithValue(StandardConfigurationEnum.UnitIndicator, unitType);
            configParams.AddParamWithValue(StandardConfigurationEnum.STD_UNIT_GROUP, groupCode.ToString());
            OperationRequestRecord opReqConf = new OperationRequestRecord(server.ID, OperationType.GetUnitMandatoryOnConfigurationConfigurationsByGroup, configParams);

            req.AddRecord(opReqConf);
        }

        /// <summary>
        /// 获取组件可变配置组
        /// </summary>
        /// <param name="serverKey"></param>
        /// <param name="componentKey"></param>
        /// <returns></returns>
        private IEnumerable<string> GetConfigurationGroupsOfComponent(ServerCompositeKey serverKey, Guid componentKey)
        {
            // A missing server throws here. GetConfigurationOfComponentByConfigurationGroup
            // returns an empty dictionary in the same case.
            Server server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                throw new ArgumentException("Server is not exist");
            }
            int i = 0;
            // A single record addressed to the component asks which configuration groups are
            // writable. Its parameter container is empty.
            OperationRequestRecord req = new OperationRequestRecord(componentKey, OperationType.GetWritableConfigurationGroups, new ConfigurationParameterAndValueContainer());
            FENROBEXRequest mulReq = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            mulReq.AddRecord(req);
            try
            {
                // This request goes to the server's own URL, while the per-group requests go to
                // the root server's URL.
                FENROBEXResultStatusPair<FENROBEXResponse> result = _communicationService.Request(mulReq, server.URL);
                if (result.ResponseStatus == PQZStatus.OK)
                {
                    // There is one record in the request, so i stays 0 and names the only response
                    // record.
                    OperationResponseRecord configOpt = result.Response.GetRecord(i) as OperationResponseRecord;
                    if (configOpt != null && configOpt.OperationConfigurationResult != null && configOpt.OperationConfigurationResult.Count > 0)
                    {
                        ListValuesContainer<string> groupValues;
                        // The group names are read under the GetWritableConfigurationGroups
                        // parameter, typed as a string list.
                        if (configOpt.OperationConfigurationResult.TryGetConfigurationValue(new StandardConfiguration(StandardConfigurationEnum.GetWritableConfigurationGroups, FENROBEXType.STRING), out groupValues))
                        {
                            // The value container is returned as it is, because it already
                            // enumerates the group names.
                            return groupValues;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            // A failed request, a missing value and a caught exception all end here. For each of
            // them the caller sees an empty list, the same as for a component with no writable
            // groups.
            return new List<string>();
        }

        /// <summary>
        /// 获取组件可变配置组及其配置
        /// </summary>
        /// <param name="serverKey"></param>
        /// <param name="componentKey"></param>
        /// <param name="configurationGroups"></param>
        /// <returns></returns>
        private IDictionary<string, ConfigurationParameterAndValueContainer> GetConfigurationOfComponentByConfigurationGroup(ServerCompositeKey serverKey, Guid componentKey, IEnumerable<string> configurationGroups)
        {

            Server server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                // Without a server, no request is sent and the caller gets an empty dictionary.
                return new Dictionary<string, ConfigurationParameterAndValueContainer>();
            }
            Dictionary<string, ConfigurationParameterAndValueContainer> configurations = new Dictionary<string, ConfigurationParameterAndValueContainer>();
            int i = 0;
            try
            {
                FENROBEXRequest mulReq = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                Dictionary<int, string> groupIDMap = new Dictionary<int, string>();

                // Every group adds one record, which names the component as Target together with
                // the group. With duplicate names, such as ["A", "A"], records 0 and 1 both map to
                // A, and record 1's result wins if it is non-empty.
                foreach (string group in configurationGroups)
                {
                    ConfigurationParameterAndValueContainer param = new ConfigurationParameterAndValueContainer();
                    param.AddParamWithValue(StandardConfigurationEnum.Target, componentKey.ToString());
                    param.AddParamWithValue(StandardConfigurationEnum.ConfigurationGroup, group.ToString());
                    OperationRequestRecord req = new OperationRequestRecord(componentKey, OperationType.GetWritableConfigurationOfComponentByGroup, param);

                    mulReq.AddRecord(req);
                    groupIDMap[i] = group;
                    i++;
                }

                // All group records travel in one request to the root server's URL.
                FENROBEXResultStatusPair<FENROBEXResponse> result = _communicationService.Request(mulReq, server.RootServer.URL);
                if (result.ResponseStatus == PQZStatus.OK)
                {
                    //转换为ConfigurationParameterAndValueContainer
                    foreach (var kvPair in groupIDMap)
                    {
                        OperationResponseRecord configOpt = result.Response.GetRecord(kvPair.Key) as OperationResponseRecord;
                        if (configOpt != null && configOpt.OperationConfigurationResult != null && configOpt.OperationConfigurationResult.Count > 0)
                        {
                            // Only non-empty results are stored, so a group whose reply is empty
                            // is absent from the dictionary.
                            configurations[kvPair.Value] = configOpt.OperationConfigurationResult;
                        }
                    }

                    //对Tag组进行修改
                    ConfigurationParameterAndValueContainer tagConfig = BuildCustomGroupConfigurations(componentKey, server, configurations);
                    // Unlike the per-unit-type path, "Tags" is always set here, even when no
                    // ungrouped tag exists.
                    configurations["Tags"] = tagConfig;
                }
            }
            catch (Exception ex)
            {
                // After an exception, whatever was filled in before it is still returned. The
                // dictionary may therefore be partial rather than empty.
                UILoggerUtils.LogException(ex);
            }
            return configurations;
        }
        private static OperationRequestRecord CreateGeneralConfigurationRequest()
        {
            return null;
        }
        /// <summary>
        /// 根据Tag更新个性化组配置
        /// </summary>
        /// <param name="componentKey"></param>
        /// <param name="server"></param>
        /// <param name="configurationMap"></param>
        /// <returns></returns>
        private static ConfigurationParameterAndValueContainer BuildCustomGroupConfigurations(Guid componentKey, Server server, Dictionary<string, ConfigurationParameterAndValueContainer> configurationMap)
        {
            ConfigurationParameterAndValueContainer toRet = new ConfigurationParameterAndValueContainer();
            // The component's tags and their current values come from the root server's tag store.
            var tagAndValues = server.RootServer.Tags.GetComponentTagsAndValues(componentKey);
            //{ Tag:Value}
            Dictionary<ConfigurationParameterBase, BaseValue> tagValueMap = new Dictionary<ConfigurationParameterBase, BaseValue>();
            foreach (var tv in tagAndValues)
            {
                // If a parameter appears more than once, the last value read is the one kept.
                tagValueMap[tv.ConfigurationParameter] = tv.ConfigurationValue;
            }
            IEnumerable<ConfigurationParameterBase> ungroupTags = new List<ConfigurationParameterBase>(tagValueMap.Keys);
            //剔除已出现在组中的Tag
            foreach (var kv in configurationMap.Values)
            {
                var parms = kv.GetAllConfigurationsParameter();
                // Except is lazy and is chained once per group. It runs only in the loop below,
                // removing every tag any group already lists (compared by the parameter type's
                // default equality) and collapsing duplicates.
                ungroupTags = ungroupTags.Except(parms);
            }

            // For example, with tags {X, Y, Z} and one group that lists Y, only X and Z are added
            // to the result, each with its current value.
            foreach (var ungroupedTag in ungroupTags)
            {
                var val = tagValueMap[ungroupedTag];
                toRet.Add(ungroupedTag, val);
                //在Tag值上追加所有可能的值
                var values = server.RootServer.Tags.GetTagValues(ungroupedTag);
                if (ungroupedTag.Details != null)
                {
                    if (ungroupedTag.Details.Values != null)
                    {
                        // Union merges the existing choices with the known values and drops
                        // repeats. The new list is written back onto the parameter object itself,
                        // so anything holding that same instance sees the change.
                        var mergedValues = ungroupedTag.Details.Values.Union(values).ToList();
                        ungroupedTag.Details.Values = mergedValues;
                    }
                    else
                    {
                        ungroupedTag.Details.Values = new List<BaseValue>(values);
                    }
                }
                else
                {
                    // A tag with no details gets a new details object whose choices are exactly
                    // the known values.
                    ungroupedTag.Details = new ConfigurationParameterDetails();
                    ungroupedTag.Details.Values = new List<BaseValue>(values);
                }
            }
            return toRet;
        }
        /// <summary>
        /// 为获取组件每一组信息的配置创建请求
        /// </summary>
        /// <param name="componetGroupMap"></param>
        /// <param name="req"></param>
        /// <param name="record"></param>
        /// <param name="componentID"></param>
        /// <param name="recordID"></param>
        private static void CreateConfigurationRequest(Dictionary<Guid, Dictionary<int, string>> componetGroupMap, FENROBEXRequest req, OperationResponseRecord record, Guid componentID, ref int recordID)
        {
            //为所有允许修改的Group创建获取配置请求
            ListValuesContainer<string> groups;
            // If the reply lists no writable groups, no record is added and componetGroupMap is
            // left unchanged for this component.
            if (record.OperationConfigurationResult.TryGetConfigurationValue(new StandardConfiguration(StandardConfigurationEnum.GetWritableConfigurationGroups, FENROBEXType.STRING), out groups))
            {
                Dictionary<int, string> groupIDMap = new Dictionary<int, string>();
                // recordID is shared by reference across calls, so indexes keep counting through
                // the whole request. A component with 2 groups uses 0 and 1, then 2 and 3 for the
                // two extra records, leaving recordID at 4 for the next component.
                foreach (string gCode in groups)
                {
                    //请求的参数
                    var parameters = new ConfigurationParameterAndValueContainer();
                    parameters.AddParamWithValue(StandardConfigurationEnum.Target, componentID.ToString());
                    parameters.AddParamWithValue(StandardConfigurationEnum.ConfigurationGroup, gCode.ToString());
                    OperationRequestRecord opReqConf = new OperationRequestRecord(componentID, OperationType.GetWritableConfigurationOfComponentByGroup, parameters);
                    req.AddRecord(opReqConf);

                    groupIDMap[recordID] = gCode;
                    recordID++;
                }

                //额外追加一个PowerQuality组的请求
                List<ConfigurationParameterBase> ungroupedTag = new List<ConfigurationParameterBase>();
                var originalTags = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DeviceUserLabel);
                var configPowerQualitySetting = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PhysicalChannelSetting);
                var outputEventCodes = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OutputEventCodes);
                var channels = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GraphPhysicalChannelSetting);
                var objLstConfgScehe = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.AutomaticRecordingMode);
                ungroupedTag.Add(originalTags);
                ungroupedTag.Add(configPowerQualitySetting);
                ungroupedTag.Add(channels);
                ungroupedTag.Add(outputEventCodes);
                ungroupedTag.Add(objLstConfgScehe);

                // An instant-configuration read for five fixed parameters is appended. It is filed
                // under the group name "PowerQuality".
                var parms = new GetInstantConfigurationRecord(componentID, ungroupedTag);
                req.AddRecord(parms);
                groupIDMap[recordID] = "PowerQuality";
                recordID++;

                #region 增加对Report组的特殊处理
                List<ConfigurationParameterBase> listConfigs = new List<ConfigurationParameterBase>
                {
                    //设置打印机IP
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PrinterIP),
                    //设置打印层数
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PrintNumber),
                    //设置报表
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SetReport),
                    //设置打印机型号
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PrinterModel)
                };

                // A second instant-configuration read, for the four printer and report parameters,
                // is filed under "AdvancedComponentConfiguration".
                var reports = new GetInstantConfigurationRecord(componentID, listConfigs);
                req.AddRecord(reports);
                groupIDMap[recordID] = "AdvancedComponentConfiguration";
                recordID++;
                #endregion

                // The index map is stored per component. A later call for the same component ID
                // replaces the earlier map.
                componetGroupMap[componentID] = groupIDMap;
            }
        }

        /// <summary>
        /// 使用界面的Tag的显示和值
        /// </summary>
        /// <param name="server"></param>
        /// <param name="configurationMap"></param>
        /// <returns></returns>
        private static ConfigurationParameterAndValueContainer BuildTaskGroupConfigurations(Server server, Dictionary<string, ConfigurationParameterAndValueContainer> configurationMap)
        {
            ConfigurationParameterAndValueContainer toRet = new ConfigurationParameterAndValueContainer();
            // A new list is built from the root server's writable tags, so removing entries below
            // leaves the server's tag store untouched.
            var tagAndValues = new List<ConfigurationParameterBase>(server.RootServer.WritableTags.GetTags());

            //在组中删除已出现在组中的Tag
            foreach (var kv in configurationMap.Values)
            {
                var parms = kv.GetAllConfigurationsParameter();
                // ToList runs the removal at once, on each pass, so every group's parameters are
                // taken out before the next group is processed.
                tagAndValues = tagAndValues.Except(parms).ToList();
            }
            //移除自定义组专门的Tag
            tagAndValues = tagAndValues.Except(
                    new List<ConfigurationParameterBase>()
                    {
                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_UNIT_TYPE),
                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CityOfUnit)
                    }).ToList();
            //补充Value为NoValue
            foreach (var finalValue in tagAndValues)
            {
                // The unit type and city parameters have already been excluded above. Each tag
                // still left is added with a NoValue of its own type, so it shows without a
                // current value.
                toRet.Add(finalValue, new NoValue(finalValue.ParameterType));
                if (finalValue.Details != null && finalValue.Details.Values != null)
                {
                    // NoValue is also added to the tag's list of choices, but only when that list
                    // already exists. It is never created here.
                    finalValue.Details.Values.Add(new NoValue(finalValue.ParameterType));
                }
            }
            return toRet;
        }
        #endregion
    }
}
