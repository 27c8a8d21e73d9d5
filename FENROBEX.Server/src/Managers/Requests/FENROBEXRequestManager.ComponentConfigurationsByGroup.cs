/*
 * Answers requests for a component's configuration parameters grouped by tab header, and returns
 * each answer as an OperationResponseRecord whose status is OK, an unknown component Guid, or a
 * failure. Each handler finds the component through SolsaVelsManager and builds the parameter list
 * for its '$'-separated device types from FENROBEXConfigurationManager. Most handlers then read
 * values back from the component, and every handler keeps the Disabled flags that were set on the
 * template. Visibility conditions on conditional configurations are evaluated recursively to drop
 * parameters that should stay hidden.
 * GetComponentConfigurationsAndConditionalConfigurationsByGroup stores condition values per
 * component, and GetComponentConfigurationsParametersByGroupAndHeader later filters against that
 * stored copy, so the former must run first for a component.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FENROBEX.Service;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Configurations.ConfigurationGroups;

namespace FENROBEX.Server.Managers.Requests
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    /// <summary>
    /// Management the Requests coming from UserListener
    /// </summary>
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        #region Functions

        #region Private
        /// <summary>
        /// Guards componentConditionalVals. Every access to the dictionary in this class happens
        /// inside a lock on this object, because a Dictionary does not support a concurrent writer
        /// and reader.
        /// </summary>
        private readonly object componentConditionalValsLock = new object();
        /// <summary>
        /// Holds condition-parameter values for each component Guid.
        /// GetComponentConfigurationsAndConditionalConfigurationsByGroup writes the entries, and
        /// each call replaces the previous entry for that Guid.
        /// GetComponentConfigurationsParametersByGroupAndHeader reads them. No code in this class
        /// removes an entry.
        /// </summary>
        private readonly Dictionary<Guid, ConfigurationParameterAndValueContainer> componentConditionalVals = new Dictionary<Guid, ConfigurationParameterAndValueContainer>();

        /// <summary>
        /// Returns the component's parameters for the main tab header across all of its device-type
        /// groups, with current values read from the component. The status is OK with values,
        /// UnknowComponentGuid when the Guid is not found, the ErrorException's own status, or
        /// Unknow for any other exception. Failures carry a null payload and are logged.
        /// </summary>
        private FENROBEXRecordBase GetComponentConfigurationsByGroup(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? componentGuid)
        {
            FENROBEXRecordBase getComponentConfigurationMessageResponse;
            SolsaVel solsaVel;
            // componentGuid must have a value. Calling .Value on a null Guid? throws
            // InvalidOperationException here, before the try, so the exception reaches the caller
            // instead of becoming an error response.
            if (SolsaVelsManager.Instance.TryGetComponent(componentGuid.Value, true, true, out solsaVel))
            {
                try
                {
                    // The unit type serves as the only group when the component reports no device
                    // type list.
                    string unitType = solsaVel.GetLastConfiguration<string>(StandardConfigurationEnum.STD_UNIT_TYPE);
                    //Prepare the configurations
                    string mainTabHeader = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.DefaultConfigurationHeader);
                    // DeviceTypeList holds one or more group names separated by '$', for example
                    // "A$B".
                    string deviceType = solsaVel.GetLastConfiguration<string>(StandardConfigurationEnum.DeviceTypeList);

                    ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
                    // The null test is also covered by IsNullOrEmpty. A missing or empty list
                    // sends control to the unit-type branch below.
                    if (deviceType != null && !string.IsNullOrEmpty(deviceType))
                    {
                        // Example: "A$B" splits into "A" and "B", and the parameters of both
                        // groups are appended in that order. An empty segment, as in "A$$B", is
                        // passed on as the group name "".
                        string[] allConditionalConfGroups = deviceType.Split('$');
                        if (allConditionalConfGroups.Count() > 0)
                        {
                            foreach (string ccGroup in allConditionalConfGroups)
                            {
                                configurations.AddRange(FENROBEXConfigurationManager.Instance.GetUnitConfigurationsByGroup(ccGroup, mainTabHeader));
                            }
                        }
                    }
                    else
                    {
                        configurations.AddRange(FENROBEXConfigurationManager.Instance.GetUnitConfigurationsByGroup(unitType, mainTabHeader));
                    }

                    ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer(configurations);

                    //Get the values from device
                    HashSet<ConfigurationParameterBase> configs = new HashSet<ConfigurationParameterBase>();
                    // configs is a HashSet, so a parameter contributed by more than one group is
                    // requested only once. disabledConfigurations records which template entries
                    // were marked Disabled before the values are read.
                    List<ConfigurationParameterBase> disabledConfigurations = new List<ConfigurationParameterBase>();

                    foreach (var val in configurationParameterAndValueContainer)
                    {
                        configs.Add(val.ConfigurationParameter);

                        if (val.Status == PQZStatus.Disabled)
                            disabledConfigurations.Add(val.ConfigurationParameter);
                    }

                    // Reads the component's last values for exactly the collected parameters. No
                    // device type is passed here.
                    ConfigurationParameterAndValueContainer configsAndDefaultValues = solsaVel.GetLastConfiguration(configs, null, null);

                    // Copies the Disabled status from the template onto the values read back, so
                    // those parameters still reach the client as disabled. The indexer requires
                    // each disabled parameter to be present in the returned container.
                    foreach (var confParam in disabledConfigurations)
                    {
                        configsAndDefaultValues[confParam].Status = PQZStatus.Disabled;
                    }

                    // IsWirteParameterDetailes is set on every OK response in this class and on
                    // none of the error responses.
                    getComponentConfigurationMessageResponse = new OperationResponseRecord(componentGuid, operationType, PQZStatus.OK, configsAndDefaultValues);
                    ((OperationResponseRecord)getComponentConfigurationMessageResponse).IsWirteParameterDetailes = true;
                }
                catch (ErrorException ex)
                {
                    // An ErrorException carries its own status, which is returned to the client in
                    // place of OK.
                    getComponentConfigurationMessageResponse = new OperationResponseRecord(componentGuid, operationType, ex.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Stats : " + ex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    // Any other exception is reported as Unknow, and the full exception text goes
                    // to the log.
                    getComponentConfigurationMessageResponse = new OperationResponseRecord(componentGuid, operationType, PQZStatus.Unknow, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // TryGetComponent found no component for the Guid, so nothing is read.
                getComponentConfigurationMessageResponse = new OperationResponseRecord(
                    componentGuid,
                    operationType,
                    PQZStatus.UnknowComponentGuid,
                    null);
            }

            return getComponentConfigurationMessageResponse;
        }

        /// <summary>
        /// Does the same work as GetComponentConfigurationsByGroup. In a second phase it reads the
        /// values of every parameter that the visibility conditions of the device types'
        /// conditional configurations refer to. It stores those values on
        /// FENROBEXConfigurationManager and in componentConditionalVals for later header requests.
        /// </summary>
        private FENROBEXRecordBase GetComponentConfigurationsAndConditionalConfigurationsByGroup(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? componentGuid)
        {
            FENROBEXRecordBase getComponentConfigurationMessageResponse;
            SolsaVel solsaVel;
            if (SolsaVelsManager.Instance.TryGetComponent(componentGuid.Value, true, true, out solsaVel))
            {
                try
                {
                    //Get Basic Configurations
                    string unitType = solsaVel.GetLastConfiguration<string>(StandardConfigurationEnum.STD_UNIT_TYPE);
                    //Prepare the configurations
                    string mainTabHeader = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.DefaultConfigurationHeader);
                    string deviceType = solsaVel.GetLastConfiguration<string>(StandardConfigurationEnum.DeviceTypeList);

                    ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
                    // Conditional configurations are keyed by file name, as "<deviceType>.xml".
                    // Each device type looked up below must have an entry, otherwise the indexer
                    // throws KeyNotFoundException and the request ends with status Unknow.
                    Dictionary<string, List<ConfigurationOfUnit>> allConditionConfTypes = FENROBEXConfigurationManager.Instance.GetAllConditionConfigurations();
                    // Collects condition parameters across all device types. The HashSet drops
                    // repeats.
                    HashSet<ConfigurationParameterBase> getAllconfigs = new HashSet<ConfigurationParameterBase>();
                    if (deviceType != null && !string.IsNullOrEmpty(deviceType))
                    {
                        string[] allConditionalConfGroups = deviceType.Split('$');
                        if (allConditionalConfGroups.Count() > 0)
                        {
                            foreach (string ccGroup in allConditionalConfGroups)
                            {
                                configurations.AddRange(FENROBEXConfigurationManager.Instance.GetUnitConfigurationsByGroup(ccGroup, mainTabHeader));
                            }
                        }
                    }
                    else
                    {
                        configurations.AddRange(FENROBEXConfigurationManager.Instance.GetUnitConfigurationsByGroup(unitType, mainTabHeader));
                    }

                    ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer(configurations);

                    //Get the values from device
                    HashSet<ConfigurationParameterBase> configs = new HashSet<ConfigurationParameterBase>();
                    List<ConfigurationParameterBase> disabledConfigurations = new List<ConfigurationParameterBase>();

                    foreach (var val in configurationParameterAndValueContainer)
                    {
                        configs.Add(val.ConfigurationParameter);

                        if (val.Status == PQZStatus.Disabled)
                            disabledConfigurations.Add(val.ConfigurationParameter);
                    }
                    ConfigurationParameterAndValueContainer configsAndDefaultValues = solsaVel.GetLastConfiguration(configs, null, null);

                    foreach (var confParam in disabledConfigurations)
                    {
                        configsAndDefaultValues[confParam].Status = PQZStatus.Disabled;
                    }

                    // The OK response is built before the conditional phase. If that phase throws,
                    // a catch block replaces the response with an error response, so the client
                    // receives none of the values read above.
                    getComponentConfigurationMessageResponse = new OperationResponseRecord(componentGuid, operationType, PQZStatus.OK, configsAndDefaultValues);
                    ((OperationResponseRecord)getComponentConfigurationMessageResponse).IsWirteParameterDetailes = true;

                    //Get Conditional Configurations

                    if (deviceType == null || string.IsNullOrEmpty(deviceType))
                    {
                        // With no device type list, conditions are looked up under the unit type.
                        // For example, unit type "U" becomes the single key "U.xml".
                        deviceType = unitType;
                    }
                    string[] allDeviceTypes = deviceType.Split('$');

                    if (allDeviceTypes.Count() > 0)
                    {
                        foreach (string devType in allDeviceTypes)
                        {
                            foreach (var conf in allConditionConfTypes[devType + ".xml"])
                            {
                                // Yields every parameter named anywhere in the condition tree,
                                // including parameters inside nested closures.
                                foreach (var condParam in GetAllRequiredParametersFromVisibilityCondition(conf.VisibilityConditions))
                                {
                                    // A parameter with no Details that the manager recognises as a
                                    // device parameter for this type gets a new Details object
                                    // marked IsDeviceParameter. This changes the parameter object
                                    // taken from the condition tree, so the mark stays on it for
                                    // later calls. Parameters that already have Details are left
                                    // as they are.
                                    if (condParam.Details == null && FENROBEXConfigurationManager.Instance.IsConfigurationDevice(condParam, devType))
                                    {
                                        ConfigurationParameterDetails cpd = new ConfigurationParameterDetails();
                                        cpd.IsDeviceParameter = true;
                                        condParam.Details = cpd;
                                    }
                                    getAllconfigs.Add(condParam);
                                }
                            }
                        }
                      
                        // Values are read and stored only when at least one condition parameter
                        // was found. Otherwise any earlier stored entry for this component stays
                        // in place.
                        if (getAllconfigs.Count > 0)
                        {
                            // This is shared state on the singleton, and it holds the values of
                            // whichever component stored them last.
                            // GetComponentConfigurationsParametersByGroupAndHeader reads the copy
                            // kept for each component.
                            ConfigurationParameterAndValueContainer conditionalVals = solsaVel.GetLastConfiguration(getAllconfigs, null, deviceType);
                            FENROBEXConfigurationManager.Instance.DeviceConditionalConfigurationsAndVals = conditionalVals;
                            lock (componentConditionalValsLock)
                            {
                                // Replaces any earlier entry for this Guid. The lock pairs with
                                // the read in
                                // GetComponentConfigurationsParametersByGroupAndHeader.
                                componentConditionalVals[componentGuid.Value] = conditionalVals;
                            }
                        }
                    }

                }
                catch (ErrorException ex)
                {
                    getComponentConfigurationMessageResponse = new OperationResponseRecord(componentGuid, operationType, ex.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Stats : " + ex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    // Besides other runtime errors, a missing "<type>.xml" key ends up here as
                    // Unknow.
                    getComponentConfigurationMessageResponse = new OperationResponseRecord(componentGuid, operationType, PQZStatus.Unknow, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                getComponentConfigurationMessageResponse = new OperationResponseRecord(
                    componentGuid,
                    operationType,
                    PQZStatus.UnknowComponentGuid,
                    null);
            }

            return getComponentConfigurationMessageResponse;
        }

        /// <summary>
        /// Returns the parameters under a main tab header and a secondary header, without any
        /// conditional configuration whose visibility conditions the component's current values do
        /// not meet. Values are read using the device type list. The secondary header
        /// COMMON_CONFIGURATIONS selects the group's common parameters instead of a header-specific
        /// set.
        /// </summary>
        private FENROBEXRecordBase GetComponentConfigurationsByGroupAndHeader(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? componentGuid)
        {
            FENROBEXRecordBase getComponentConfigurationMessageResponse;
            SolsaVel solsaVel;
            if (SolsaVelsManager.Instance.TryGetComponent(componentGuid.Value, true, true, out solsaVel))
            {
                try
                {
                    Dictionary<string, List<ConfigurationOfUnit>> allConditionalConfigurations = FENROBEXConfigurationManager.Instance.GetAllConditionConfigurations();
                    HashSet<ConfigurationParameterBase> conditionalConfigs = new HashSet<ConfigurationParameterBase>();
                    string unitType = solsaVel.GetLastConfiguration<string>(StandardConfigurationEnum.STD_UNIT_TYPE);
                    //Prepare the configurations
                    string mainTabHeader = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.DefaultConfigurationHeader);
                    string secondaryHeader = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.ConfigurationHeader);
                    string deviceType = solsaVel.GetLastConfiguration<string>(StandardConfigurationEnum.DeviceTypeList);
                    // The fallback to the unit type happens up front here, so the parameter lookup
                    // and the condition lookup use the same key list.
                    if (deviceType == null || string.IsNullOrEmpty(deviceType))
                    {
                        deviceType = unitType;
                    }

                    ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
                    // deviceType is passed whole here, '$' separators included.
                    // GetComponentConfigurationsByGroup instead calls once per split group.
                    if (secondaryHeader == ConfigurationParametersUtils.COMMON_CONFIGURATIONS)
                        configurations.AddRange(FENROBEXConfigurationManager.Instance.GetCommonUnitConfigurationsByGroup(deviceType, mainTabHeader));
                    else
                        configurations.AddRange(FENROBEXConfigurationManager.Instance.GetUnitConfigurationsByGroupAndHeader(deviceType, mainTabHeader, secondaryHeader));

                    ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer(configurations);
                    
                    HashSet<ConfigurationParameterBase> configs = new HashSet<ConfigurationParameterBase>();
                    List<ConfigurationParameterBase> disabledConfigurations = new List<ConfigurationParameterBase>();
                    // Stays empty unless the condition check below runs.
                    List<ConfigurationParameterBase> toBeRemovedConfigurations = new List<ConfigurationParameterBase>();

                    foreach (var val in configurationParameterAndValueContainer)
                    {
                        configs.Add(val.ConfigurationParameter);

                        if (val.Status == PQZStatus.Disabled)
                            disabledConfigurations.Add(val.ConfigurationParameter);
                    }

                    string[] allDeviceTypes = deviceType.Split('$');
                    if (allDeviceTypes.Count() > 0)
                    {
                        foreach (string devType in allDeviceTypes)
                        {
                            foreach (var conf in allConditionalConfigurations[devType + ".xml"])
                            {
                                // Only conditional configurations under the requested secondary
                                // header contribute. For each one, its own parameter and every
                                // parameter its conditions refer to are added to the read set.
                                if (conf.Header.Equals(secondaryHeader))
                                {
                                    conditionalConfigs.Add(conf.configurationAndValue.ConfigurationParameter);
                                    foreach (var condParam in GetAllRequiredParametersFromVisibilityCondition(conf.VisibilityConditions))
                                    {
                                        // Marks device parameters that lack Details, just as the
                                        // conditional-phase loop in
                                        // GetComponentConfigurationsAndConditionalConfigurationsByGroup
                                        // does.
                                        if (condParam.Details == null && FENROBEXConfigurationManager.Instance.IsConfigurationDevice(condParam, devType))
                                        {
                                            ConfigurationParameterDetails cpd = new ConfigurationParameterDetails();
                                            cpd.IsDeviceParameter = true;
                                            condParam.Details = cpd;
                                        }
                                        conditionalConfigs.Add(condParam);
                                    }
                                }
                            }
                        }

                        ConfigurationParameterAndValueContainer vals;
                        // With nothing to read, an empty container is used instead, so every
                        // ParameterCondition evaluates false in the check that follows.
                        if (conditionalConfigs.Count > 0)
                            vals = solsaVel.GetLastConfiguration(conditionalConfigs, null, deviceType);
                        else vals = new ConfigurationParameterAndValueContainer();
                        // The check covers the conditional configurations of every header, not
                        // just secondaryHeader. Values for other headers' condition parameters are
                        // present only if they were also read here. Removing a parameter that is
                        // not in configs has no effect.
                        toBeRemovedConfigurations = CheckConfigurationsToRemove(allConditionalConfigurations, vals, allDeviceTypes);
                    }
                    if (toBeRemovedConfigurations != null)
                    {
                        foreach (var toBeRemoved in toBeRemovedConfigurations)
                        {
                            // A hidden parameter is dropped from both the request set and the
                            // disabled list, so the Disabled copy below never indexes a value that
                            // was never requested.
                            configs.Remove(toBeRemoved);
                            disabledConfigurations.Remove(toBeRemoved);
                        }
                    }


                    // Values are read with the device type list, whereas
                    // GetComponentConfigurationsByGroup passes null in this position.
                    ConfigurationParameterAndValueContainer configsAndDefaultValues = solsaVel.GetLastConfiguration(configs, null, deviceType);
                    foreach (var confParam in disabledConfigurations)
                    {
                        configsAndDefaultValues[confParam].Status = PQZStatus.Disabled;
                    }

                    getComponentConfigurationMessageResponse = new OperationResponseRecord(componentGuid, operationType, PQZStatus.OK, configsAndDefaultValues);
                    ((OperationResponseRecord)getComponentConfigurationMessageResponse).IsWirteParameterDetailes = true;
                }
                catch (ErrorException ex)
                {
                    getComponentConfigurationMessageResponse = new OperationResponseRecord(componentGuid, operationType, ex.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Stats : " + ex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    getComponentConfigurationMessageResponse = new OperationResponseRecord(componentGuid, operationType, PQZStatus.Unknow, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                getComponentConfigurationMessageResponse = new OperationResponseRecord(
                    componentGuid,
                    operationType,
                    PQZStatus.UnknowComponentGuid,
                    null);
            }

            return getComponentConfigurationMessageResponse;
        }
    
        /// <summary>
        /// Returns the same filtered parameter list as GetComponentConfigurationsByGroupAndHeader
        /// but reads no values from the component. Each parameter carries a NoValue of its
        /// ParameterType. Visibility is judged against the condition values last stored for this
        /// component by GetComponentConfigurationsAndConditionalConfigurationsByGroup.
        /// </summary>
        private FENROBEXRecordBase GetComponentConfigurationsParametersByGroupAndHeader(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? componentGuid)
        {
            FENROBEXRecordBase getComponentConfigurationMessageResponse;
            SolsaVel solsaVel;
            if (SolsaVelsManager.Instance.TryGetComponent(componentGuid.Value, true, true, out solsaVel))
            {
                try
                {

                    Dictionary<string, List<ConfigurationOfUnit>> allConditionalConfigurations = FENROBEXConfigurationManager.Instance.GetAllConditionConfigurations();

                    string unitType = solsaVel.GetLastConfiguration<string>(StandardConfigurationEnum.STD_UNIT_TYPE);
                    //Prepare the configurations
                    string mainTabHeader = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.DefaultConfigurationHeader);
                    string secondaryHeader = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.ConfigurationHeader);
                    string deviceType = solsaVel.GetLastConfiguration<string>(StandardConfigurationEnum.DeviceTypeList);
                    // The fallback and header choice match
                    // GetComponentConfigurationsByGroupAndHeader, so both handlers build the same
                    // parameter list before filtering.
                    if (deviceType == null || string.IsNullOrEmpty(deviceType))
                    {
                        deviceType = unitType;
                    }

                    ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
                    if (secondaryHeader == ConfigurationParametersUtils.COMMON_CONFIGURATIONS)
                        configurations.AddRange(FENROBEXConfigurationManager.Instance.GetCommonUnitConfigurationsByGroup(deviceType, mainTabHeader));
                    else
                        configurations.AddRange(FENROBEXConfigurationManager.Instance.GetUnitConfigurationsByGroupAndHeader(deviceType, mainTabHeader, secondaryHeader));

                    ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer(configurations);

                    HashSet<ConfigurationParameterBase> configs = new HashSet<ConfigurationParameterBase>();
                    List<ConfigurationParameterBase> disabledConfigurations = new List<ConfigurationParameterBase>();
                    List<ConfigurationParameterBase> toBeRemovedConfigurations = new List<ConfigurationParameterBase>();

                    foreach (var val in configurationParameterAndValueContainer)
                    {
                        configs.Add(val.ConfigurationParameter);

                        if (val.Status == PQZStatus.Disabled)
                            disabledConfigurations.Add(val.ConfigurationParameter);
                    }

                    string[] allDeviceTypes = deviceType.Split('$');
                    // If nothing has been stored for this component yet, an empty container is
                    // passed on, and any ParameterCondition then counts as false.
                    ConfigurationParameterAndValueContainer storedVals;
                    // The stored container is fetched under the lock but evaluated after the lock
                    // is released.
                    lock (componentConditionalValsLock)
                    {
                        if (!componentConditionalVals.TryGetValue(componentGuid.Value, out storedVals))
                            storedVals = new ConfigurationParameterAndValueContainer();
                    }
                    // No header filter applies to these values. The stored container was gathered
                    // from the conditions of all conditional configurations, whatever their
                    // header.
                    toBeRemovedConfigurations = CheckConfigurationsToRemove(allConditionalConfigurations, storedVals, allDeviceTypes);
                    if (toBeRemovedConfigurations != null)
                    {
                        foreach (var toBeRemoved in toBeRemovedConfigurations)
                        {
                            configs.Remove(toBeRemoved);
                            disabledConfigurations.Remove(toBeRemoved);
                        }
                    }

                    // Each remaining parameter gets a typed NoValue placeholder instead of a value
                    // read from the component. The HashSet has already removed duplicates.
                    ConfigurationParameterAndValueContainer configsAndDefaultValues = new ConfigurationParameterAndValueContainer();
                    foreach (var config in configs)
                    {
                        configsAndDefaultValues.Add(config, new NoValue(config.ParameterType));
                    }
                    // Removals were applied to both lists, so the disabled entries still match
                    // keys added just above.
                    foreach (var confParam in disabledConfigurations)
                    {
                        configsAndDefaultValues[confParam].Status = PQZStatus.Disabled;
                    }

                    getComponentConfigurationMessageResponse = new OperationResponseRecord(componentGuid, operationType, PQZStatus.OK, configsAndDefaultValues);
                    ((OperationResponseRecord)getComponentConfigurationMessageResponse).IsWirteParameterDetailes = true;
                }
                catch (ErrorException ex)
                {
                    getComponentConfigurationMessageResponse = new OperationResponseRecord(componentGuid, operationType, ex.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex + ". Error Stats : " + ex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    getComponentConfigurationMessageResponse = new OperationResponseRecord(componentGuid, operationType, PQZStatus.Unknow, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                getComponentConfigurationMessageResponse = new OperationResponseRecord(
                    componentGuid,
                    operationType,
                    PQZStatus.UnknowComponentGuid,
                    null);
            }

            return getComponentConfigurationMessageResponse;
        }

        /// <summary>
        /// Collects the parameter of each conditional configuration, across all given device types,
        /// whose visibility conditions fail against the supplied values. Example: with device types
        /// ["A"], where A.xml holds parameter X visible when P equals 1, values {P: 2} return [X]
        /// and values {P: 1} return an empty list. A device type with no "&lt;type&gt;.xml" entry
        /// makes the indexer throw KeyNotFoundException.
        /// </summary>
        private List<ConfigurationParameterBase> CheckConfigurationsToRemove(Dictionary<string, List<ConfigurationOfUnit>> conditionalConfs, ConfigurationParameterAndValueContainer conditionalConfAndValue, string[] deviceTypes)
        {
            List<ConfigurationParameterBase> toBeRemovedConfigs = new List<ConfigurationParameterBase>();
            if (deviceTypes.Count() > 0)
            {
                foreach (string devType in deviceTypes)
                {
                    foreach (var conf in conditionalConfs[devType + ".xml"])
                    {
                        if (!IsValidConf(conf, conditionalConfAndValue))
                        {
                            toBeRemovedConfigs.Add(conf.configurationAndValue.ConfigurationParameter);
                        }
                    }
                }
            }
            
            return toBeRemovedConfigs;
        }

        /// <summary>
        /// Decides whether a conditional configuration stays visible. A null configuration, or one
        /// without conditions, is visible. The operator is compared case-insensitively: "and" needs
        /// every condition true, "or" needs at least one, "not" needs none, and any other operator
        /// counts as visible.
        /// </summary>
        private bool IsValidConf(ConfigurationOfUnit conf, ConfigurationParameterAndValueContainer conditionalParamAndValues)
        {
            if (conf != null && conf.VisibilityConditions != null)
            {
                // With an empty condition list, "and" and "not" give true and "or" gives false.
                switch (conf.VisibilityConditions.Operator.ToLower())
                {
                    case "and":
                        foreach (var condition in conf.VisibilityConditions.conditionsList)
                        {
                            if (!CheckIfValidCondition(condition, conditionalParamAndValues))
                                return false;
                        }
                        // Every condition held, so control falls through to the final return true.
                        break;
                    case "or":
                        foreach (var condition in conf.VisibilityConditions.conditionsList)
                        {
                            if (CheckIfValidCondition(condition, conditionalParamAndValues))
                                return true;
                        }
                        return false;
                    // "not" acts as NOR over the list. With conditions A and B it returns true
                    // only when both are false.
                    case "not":
                        foreach (var condition in conf.VisibilityConditions.conditionsList)
                        {
                            if (CheckIfValidCondition(condition, conditionalParamAndValues))
                                return false;
                        }

                        return true;
                    default:
                        return true;
                }
                return true;
            }
            return true;

        }
        /// <summary>
        /// Evaluates one condition node. A ParameterCondition is true only when the parameter has a
        /// value in the container and the expected value Equals it. A VisibilityClosure is
        /// evaluated recursively through IsValidClosure. Any other condition type counts as true.
        /// </summary>
        private bool CheckIfValidCondition(ConditionBase cond, ConfigurationParameterAndValueContainer conditionalParamAndValues)
        {
            if (cond is ParameterCondition)
            {
                ParameterCondition paramCond = (cond as ParameterCondition);
                BaseValue valueRes;
                // The bool result is not used. The check below relies on valueRes being null when
                // nothing was found.
                conditionalParamAndValues.TryGetConfigurationValue(paramCond.Parameter, out valueRes);
                // The expected value's Equals is applied to the stored value. For example,
                // expected 1 with stored 1 gives true, while stored 2 or no stored value gives
                // false.
                if (valueRes != null && paramCond.Value.Equals(valueRes))
                {
                    return true;
                }
                return false;
            }
            else if (cond as VisibilityClosure != null)
            {
                VisibilityClosure closure = (cond as VisibilityClosure);
                if (!IsValidClosure(closure, conditionalParamAndValues))
                {
                    return false;
                }
                return true;
            }

            return true;
        }
        /// <summary>
        /// Applies the same operator rules as IsValidConf to a nested closure. Mutual recursion
        /// with CheckIfValidCondition follows the tree to any depth. Example: "OR" over [P1 equals
        /// x, P2 equals y] with values {P1: z, P2: y} returns true at the second condition.
        /// </summary>
        private bool IsValidClosure(VisibilityClosure vc, ConfigurationParameterAndValueContainer conditionalParamAndValues)
        {
            if (vc != null && vc.conditionsList != null)
            {
                switch (vc.Operator.ToLower())
                {
                    case "and":
                        foreach (var condition in vc.conditionsList)
                        {
                            if (!CheckIfValidCondition(condition, conditionalParamAndValues))
                                return false;
                        }
                        // Every condition held, so control falls through to return true.
                        break;
                    case "or":
                        foreach (var condition in vc.conditionsList)
                        {
                            if (CheckIfValidCondition(condition, conditionalParamAndValues))
                                return true;
                        }
                        return false;
                    case "not":
                        foreach (var condition in vc.conditionsList)
                        {
                            if (CheckIfValidCondition(condition, conditionalParamAndValues))
                                return false;
                        }
                        return true;
                    default:
                        return true;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Walks the condition tree depth-first and lists each parameter named by a
        /// ParameterCondition, including those in nested closures, in the order met. Example:
        /// AND[P1, OR[P2, P1]] gives [P1, P2, P1]. Duplicates stay, and callers drop them by adding
        /// the results to HashSets. A null closure or null condition list gives an empty list, and
        /// other condition types add nothing.
        /// </summary>
        private List<ConfigurationParameterBase> GetAllRequiredParametersFromVisibilityCondition(VisibilityClosure visibilityClosure)
        {
            List<ConfigurationParameterBase> reqParams = new List<ConfigurationParameterBase>();
            if (visibilityClosure != null && visibilityClosure.conditionsList != null)
            {
                foreach (var condition in visibilityClosure.conditionsList)
                {
                    if (condition is VisibilityClosure)
                    {
                        VisibilityClosure conditionLocal = condition as VisibilityClosure;
                        if (conditionLocal != null)
                        {
                            reqParams.AddRange(GetAllRequiredParametersFromVisibilityCondition(conditionLocal));
                        }
                    }
                    else if (condition is ParameterCondition)
                    {
                        ParameterCondition param = condition as ParameterCondition;
                        reqParams.Add(param.Parameter);
                    }
                }
            }
            return reqParams;
        }
        #endregion
        #endregion
    }
}
