/*
 * Gathers the configuration groups of one or more components on a server and keeps track of the
 * user's pending edits to them for a setup screen. UpdateProperties merges each component's
 * containers into one MultipleComponentConfigurationGroup per group name and records the component
 * IDs. RemoveComponent takes a component back out. UpdateConfigurationProperty stores an edit in
 * either the advanced map or the updated-values map, pushes it into the group and registers a
 * change token with SaveModuleDataContainer. Readers such as IsDataSourceChanged,
 * GetUpdatedConfigurationProperties and GetAdvancedConfigurations expose what is pending, and
 * ClearUpdateValues resets it. DataSourceChanged is raised after edits, server updates, component
 * removal and changes to the invalid set, while recalculation selections for events, compliances
 * and measurement parameters are kept in their own collections.
 */
namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FENROBEX.CommonUI.Data;
    using FENROBEX.Client.Infrastructers.Data.Configurations.MultipleComponentConfiguration;
    using FENROBEX.CommonUI.Utils;
    using FENROBEX.Data.Common.Mapping;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Events;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.Enums;
    using FENROBEX.Data.Measurements.ParameterOfUnit;
    using FENROBEX.PQZxml;
    using FENROBEX.Translator;
    using TelroLor;
    using System.Text;
    using FENROBEX.Data.Common;

    /// <summary>
    /// Containts all neccessary informations to show and edit the component configurations
    /// </summary>
    public class ComponentConfigurationsDataSource : IConfigurationDataSource
    {
        /// <summary>
        /// Section names returned by AvailableSectionConfigurationGroups and matched in
        /// IsGroupInSection.
        /// </summary>
        public const string SECTION_SYSTEM = "System";
        public const string SECTION_PQ = "PQ";

        /// <summary>
        /// Maps a group name to the group that merges that group's values across all loaded
        /// components; UpdateProperties fills it, while RemoveComponent and
        /// CleanAllConfigurationExceptOne trim it.
        /// </summary>
        private Dictionary<string, MultipleComponentConfigurationGroup> _multipleComponentConfigurations;
        /// <summary>
        /// Measurement parameter containers whose fetching method changed, keyed by calculation and
        /// group; the FetchingMethodChanged handler fills it, and any entry here makes
        /// IsDataSourceChanged true.
        /// </summary>
        private Dictionary<CalculationAndGroupKey, ParametersOfUnitGroupedByCalculationAndParameterGroup> _changedMeasuremetnsParams;
        /// <summary>
        /// IDs of the loaded components; its count drives HasMoreOneComponent, IsEmpty and the
        /// caption chosen by UpdateComponentsName.
        /// </summary>
        private HashSet<System.Guid> _components;
        /// <summary>
        /// Pending edits to every group except "AdvancedComponentConfiguration", one entry per
        /// parameter, where a later edit replaces an earlier one.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, BaseValue> _updatedValues;
        /// <summary>
        /// Compliance code mapped to the settings group built by ParsePQ from each component's
        /// compliance container.
        /// </summary>
        private Dictionary<string, MultipleComponentConfigurationGroup> _complianceSettings;
        /// <summary>
        /// Tag set handed to every group created here; ReloadTags clears and refills this same
        /// instance instead of replacing it.
        /// </summary>
        private HashSet<ConfigurationParameterBase> _tagsMap;
        /// <summary>
        /// Event code mapped to event name, copied only while empty, so the first parsed component
        /// supplies it.
        /// </summary>
        private Dictionary<int, string> _eventsSupportedByServer;
        /// <summary>
        /// Stays null until ParseSupportedEvents runs; after that it holds only the events
        /// supported by every parsed component.
        /// </summary>
        private HashSet<uint> _eventsSupportedByDevice;
        /// <summary>
        /// Compliance code mapped to the parameters parsed from that compliance's XML
        /// value-providers string.
        /// </summary>
        private Dictionary<string, MultipleComponentConfigurationGroup> _complianceConfigurationParameters;
        /// <summary>
        /// Pending edits to the "AdvancedComponentConfiguration" group, returned by
        /// GetAdvancedConfigurations and counted by HasAdvancedConfigurations.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, BaseValue> _advanceConfigurationValues;
        /// <summary>
        /// Measurement parameters keyed by calculation and group, read by GetCalculationBaseList,
        /// GetGroupCodes and GetParameterOfUnit.
        /// </summary>
        private Dictionary<CalculationAndGroupKey, ParametersOfUnitGroupedByCalculationAndParameterGroup> _componentMeasurementsParametersMap;
        /// <summary>
        /// Optional validity range for the advanced values; null means from the current UTC time up
        /// to PQZDateTime.MaxValue.
        /// </summary>
        private PQZDateTimeRange _datimeRaqnge;
        /// <summary>
        /// Token registered with SaveModuleDataContainer while edits are pending; the first edit of
        /// a loaded group creates it and ClearUpdateValues removes it.
        /// </summary>
        private Guid? _changeToken;
        /// <summary>
        /// Extra parameters read through TryGetAdditionalConfiguration.
        /// </summary>
        private ConfigurationParameterAndValueContainer _additionalParameters;

        /// <summary>
        /// Every collection starts empty so the counts and lookups work before any server data
        /// arrives; _eventsSupportedByDevice and _datimeRaqnge are left null.
        /// </summary>
        public ComponentConfigurationsDataSource()
        {
          
            _updatedValues = new Dictionary<ConfigurationParameterBase, BaseValue>();
            _components = new HashSet<System.Guid>();
            _tagsMap = new HashSet<ConfigurationParameterBase>();
            _multipleComponentConfigurations = new Dictionary<string, MultipleComponentConfigurationGroup>();
            this.InvalidParameterMap = new HashSet<ConfigurationParameterBase>();
            _complianceSettings = new Dictionary<string, MultipleComponentConfigurationGroup>();
            _eventsSupportedByServer = new Dictionary<int, string>();
            _complianceConfigurationParameters = new Dictionary<string, MultipleComponentConfigurationGroup>();
            _componentMeasurementsParametersMap = new Dictionary<CalculationAndGroupKey, ParametersOfUnitGroupedByCalculationAndParameterGroup>();
            this.CurrentlyRunningEvents = new HashSet<int>();
            _changedMeasuremetnsParams = new Dictionary<CalculationAndGroupKey, ParametersOfUnitGroupedByCalculationAndParameterGroup>();
            _advanceConfigurationValues = new Dictionary<ConfigurationParameterBase, BaseValue>();
            this.MeasuremewntParametersRequieredByEvent = new Dictionary<uint, HashSet<MeasurementParameterBase>>();
            this.EventsToRecalc = new HashSet<uint>();
            this.ParametersToRecalc = new Dictionary<MeasurementParameterBase, FetchingMethodEnum>();
            this.CompliancesToRecalc = new HashSet<string>();
            _additionalParameters = new ConfigurationParameterAndValueContainer();
        }

        /// <summary>
        /// Guards _components while Components copies it and while RemoveComponent and
        /// UpdateProperties change it; the other reads, such as ContainsComponent, GetComponents
        /// and the Count checks, do not take it.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Set only by UpdateComponentsName and stays null until a caption or a device name is
        /// found.
        /// </summary>
        public string ComponentName { get; private set; }

        /// <summary>
        /// Flag if user reqiered to recalculate the component configurations (the component is running and the user change the paramerets
        /// that require recalculation)
        /// </summary>
        public bool ProvideRecalc { get; set; }

       
        /// <summary>
        /// UpdateProperties compares this key with the incoming key and ignores data from any other
        /// server, so it must be set before UpdateProperties is called.
        /// </summary>
        public ServerCompositeKey ServerKey { get; set; }

        /// <summary>
        /// Gets the avaible configuration groups
        /// </summary>
        public IEnumerable<string> AvailableConfigurationGroups
        {
            get
            {
                // Returns the dictionary's live key collection, so it reflects later additions and
                // removals, and enumerating it while the dictionary changes throws.
                return _multipleComponentConfigurations.Keys;
            }
        }

        /// <summary>
        /// Gets a flag if we have more one component is selected
        /// </summary>
        public bool HasMoreOneComponent
        {
            get { return _components.Count > 1; }
        }

        /// <summary>
        /// Check if we have any advanced config
        /// </summary>
        /// <returns></returns>
        public bool HasAdvancedConfigurations()
        {
            return _advanceConfigurationValues.Count > 0;
        }

        /// <summary>
        /// Gets the measurement parameters required by each event
        /// </summary>
        public Dictionary<uint, HashSet<MeasurementParameterBase>> MeasuremewntParametersRequieredByEvent { get; set; }

        /// <summary>
        /// Wraps each pending advanced edit with status OK. It returns null when there is none, and
        /// otherwise returns the container together with the start and end of the stored range, or
        /// of a range from the current UTC time to PQZDateTime.MaxValue when no range is stored.
        /// </summary>
        public Tuple<ConfigurationParameterAndValueContainer, PQZDateTime, PQZDateTime> GetAdvancedConfigurations()
        {
            ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
            if (_advanceConfigurationValues.Count > 0)
            {
                foreach (KeyValuePair<ConfigurationParameterBase, BaseValue> pair in _advanceConfigurationValues)
                {
                    configurationParameterAndValueContainer.Add(new ConfigurationParameterAndValue(pair.Key, pair.Value, PQZStatus.OK));
                }
            }
            if (configurationParameterAndValueContainer.Count == 0)
            {
                return null;
            }
            else
            {
                PQZDateTimeRange range = null;
                if (_datimeRaqnge == null)
                {
                    range = new PQZDateTimeRange(PQZDateTime.UtcNowTelroLor, PQZDateTime.MaxValue);
                }
                else
                {
                    range = _datimeRaqnge;
                }
                return new Tuple<ConfigurationParameterAndValueContainer, PQZDateTime, PQZDateTime>(configurationParameterAndValueContainer, range.Start, range.End);
            }
        }

        /// <summary>
        /// Replaced by the list of enabled transient types whenever UpdateConfigurationProperty
        /// receives an edit of EventDetection_EnabledTransientTypes.
        /// </summary>
        public HashSet<int> CurrentlyRunningEvents { get; set; }

        public IEnumerable<int> GetServerEventsConfigurations()
        {
            // Always returns a new empty list.
            return new List<int>();
        }

        /// <summary>
        /// Reads the running-detector channel list from the compliance's settings group and
        /// converts each uint to int; it returns an empty list when the code is unknown, the value
        /// is missing, is not a uint list or holds a null list.
        /// </summary>
        public IEnumerable<int> GetEventsConfigurationsPerComplice(string complianceCode)
        {
            MultipleComponentConfigurationGroup multipleComponentConfigurationGroup;
            if (_complianceSettings.TryGetValue(complianceCode, out multipleComponentConfigurationGroup))
            {
                StandardConfigurationEnum paramEnum = StandardConfigurationEnum.EventDetection_ChannelsOfRunningDetectors_Compliance;
                BaseValue val;
                if (multipleComponentConfigurationGroup.TryGetConfiguration(paramEnum, out val))
                {
                    FENROBEXValue<ListValuesContainer<uint>> fenroBexVal = val as FENROBEXValue<ListValuesContainer<uint>>;
                    if (fenroBexVal != null && fenroBexVal.Value != null)
                    {
                        List<int> events = new List<int>();
                        foreach (uint item in fenroBexVal.Value)
                        {
                            events.Add((int)item);
                        }
                        return events;
                    }
                }
            }
            return new List<int>();
        }

        public IEnumerable<Tuple<int, string>> GetEventsSupportedByServer()
        {
            // Copies the server events as (code, name) pairs, so callers cannot change the
            // internal map.
            List<Tuple<int, string>> retList = new List<Tuple<int, string>>();
            foreach (KeyValuePair<int, string> item in _eventsSupportedByServer)
            {
                retList.Add(new Tuple<int, string>(item.Key, item.Value));
            }
            return retList;
        }

        /// <summary>
        /// Gets all configurations by code
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public IEnumerable<IClientConfigurationParameterAndValue> GetComplianceConfigurations(string code)
        {
            MultipleComponentConfigurationGroup container;
            List<IClientConfigurationParameterAndValue> retList = new List<IClientConfigurationParameterAndValue>();
            // Returns the parsed value-provider parameters for the code; the empty list is
            // returned only when ParsePQ never stored parameters for that code.
            if (_complianceConfigurationParameters.TryGetValue(code, out container))
            {
                return container.GetConfigurations();
            }
            return retList;
        }

        public IEnumerable<MeasurementParameterBase> GetMeasurementParametersRequredBuyCompliance(string code)
        {
            List<MeasurementParameterBase> retList = new List<MeasurementParameterBase>();
            MultipleComponentConfigurationGroup container;
            BaseValue val;
            // Both lookups must succeed: the code must have settings, and those settings must hold
            // the compliance's measurement parameter codes.
            if (_complianceSettings.TryGetValue(code, out container) && container.TryGetConfiguration(StandardConfigurationEnum.CompliancesDefinition_MeasurementParameterCodes_Compliance, out val))
            {
                FENROBEXValue<ListValuesContainer<string>> parameterCodesAsstring = val as FENROBEXValue<ListValuesContainer<string>>;
                if (parameterCodesAsstring != null)
                {
                    // Each code is cast to string and built into a REAL8 measurement parameter by
                    // the factory, so the result has one entry per listed code, duplicates
                    // included.
                    foreach (object valObj in parameterCodesAsstring.Value)
                    {
                        MeasurementParameterBase paramBase = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit((string)valObj, FENROBEXType.REAL8, null, true);
                        retList.Add(paramBase);
                    }
                    return retList;
                }
            }
            return retList;
        }

        public IEnumerable<string> AvailableSectionConfigurationGroups
        {
            get
            {
                // A new list on each call, with PQ before System.
                return new List<string> { ComponentConfigurationsDataSource.SECTION_PQ, ComponentConfigurationsDataSource.SECTION_SYSTEM };
            }
        }

        public bool IsEmpty
        {
            // Depends only on the component IDs, not on whether any group is loaded.
            get { return _components.Count == 0; }
        }

        /// <summary>
        /// Parameters the screen flagged as invalid; HasInvalidValues and GetInvalidMessage read
        /// it, and ClearUpdateValues empties it.
        /// </summary>
        protected HashSet<ConfigurationParameterBase> InvalidParameterMap { get; set; }

        /// <summary>
        /// Gets the event that will be recalc
        /// </summary>
        public HashSet<uint> EventsToRecalc { get; set; }

        /// <summary>
        /// Get the parameter and the related fetching mehotd that should be recalc
        /// </summary>
        public Dictionary<MeasurementParameterBase, FetchingMethodEnum> ParametersToRecalc { get; set; }

        /// <summary>
        /// Gets the compliance that will be recalc
        /// </summary>
        public HashSet<string> CompliancesToRecalc { get; set; }

        /// <summary>
        /// Check if the configuration has parameters that should be recalc
        /// </summary>
        /// <returns></returns>
        public bool HasRecalcParameters()
        {
            // True if any event, parameter or compliance is selected for recalculation;
            // IsDataSourceChanged includes this check.
            return this.EventsToRecalc.Count > 0 || this.ParametersToRecalc.Count > 0 || this.CompliancesToRecalc.Count > 0;
        }
     
        /// <summary>
        /// Gets the  components selected in the datasource
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Guid> GetComponents()
        {
            // Returns a copy, taken without the lock that Components uses.
            return new List<Guid>(_components);
        }

        /// <summary>
        /// Gets the measurement parameters that should be deleted (Delete fetching mode)
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MeasurementParameterBase> GetParametersForNoneAndDelete()
        {
            // Only entries marked Delete; entries marked RecalcOldStored are returned by
            // GetParametersForRecalc.
            return ParametersToRecalc.Where(p => p.Value == FetchingMethodEnum.Delete).Select(p => p.Key).ToList();
        }

        /// <summary>
        /// Remove all configuration except the one defined in the parameter
        /// </summary>
        /// <param name="configurationToLeave"></param>
        public void CleanAllConfigurationExceptOne(string configurationToLeave)
        {
            // The keys are copied first because removing entries from a dictionary while
            // enumerating its keys throws.
            foreach (string group in new List<string>(_multipleComponentConfigurations.Keys))
            {
                if (group != configurationToLeave)
                {
                    _multipleComponentConfigurations.Remove(group);
                }
            }
        }

        public bool TryGetAdditionalConfiguration<T>(StandardConfigurationEnum paramEnum, out T val)
        {
            return _additionalParameters.TryGetConfigurationValue<T>(paramEnum, out val);
        }

        /// <summary>
        /// For one component and one compliance code, merges the compliance container into
        /// _complianceSettings. If that container also holds an XML value-providers string, it
        /// parses the string with PQZxmlReader and merges the result into
        /// _complianceConfigurationParameters. In both maps the first component creates the group
        /// and later components are added to it.
        /// </summary>
        private void ParsePQ(ComponentConfigurationContainer configurationContainer, string complianceCode)
        {
            ConfigurationParameterAndValueContainer configurationParameterAndValueContainer;
            if (configurationContainer.ComplianceConfigurations.TryGetValue(complianceCode, out configurationParameterAndValueContainer))
            {
                ConfigurationParameterAndValueContainer complianceConfigParamContianer = null;
                string xMLConf;
                // The parse runs only when the string value exists, so compliances without one get
                // settings but no entry in _complianceConfigurationParameters.
                if (configurationParameterAndValueContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.EventDetection_ValueProviders_Compliance, out xMLConf))
                {
                    complianceConfigParamContianer = PQZxmlReader.ReadConfigurationAndValueContainer(xMLConf, null);
                }

                MultipleComponentConfigurationGroup container;
                if (_complianceSettings.TryGetValue(complianceCode, out container))
                {
                    container.AddComponent(configurationContainer.ID, configurationParameterAndValueContainer, _tagsMap);
                }
                else
                {
                    container = new MultipleComponentConfigurationGroup(configurationContainer.ID, configurationParameterAndValueContainer, _tagsMap, complianceCode);
                    _complianceSettings[complianceCode] = container;
                }

                if (complianceConfigParamContianer != null)
                {
                    MultipleComponentConfigurationGroup existingContainer;
                    if (_complianceConfigurationParameters.TryGetValue(complianceCode, out existingContainer))
                    {
                        // Later components join the existing group through the overload without
                        // the tag set, while a new group receives _tagsMap.
                        existingContainer.AddComponent(configurationContainer.ID, complianceConfigParamContianer);
                    }
                    else
                    {
                        container = new MultipleComponentConfigurationGroup(configurationContainer.ID, complianceConfigParamContianer, _tagsMap, complianceCode);
                        _complianceConfigurationParameters[complianceCode] = container;
                    }
                }
            }
        }

        private void ParseEventsConfuguration(ComponentConfigurationContainer configurationContainer)
        {
            // Fills the map only while it is empty, so the first component that has event
            // configurations decides which parameters each event requires; if an event ID appears
            // twice, the later entry replaces the earlier one.
            if (this.MeasuremewntParametersRequieredByEvent.Count == 0 && configurationContainer.EventConfigurations != null)
            {
                foreach (EventConfigurationStruct eventsStructure in configurationContainer.EventConfigurations)
                {
                    this.MeasuremewntParametersRequieredByEvent[eventsStructure.ID] = new HashSet<MeasurementParameterBase>(eventsStructure.RequiredParameters);

                }
            }
        }

        /// <summary>
        /// Builds the translated header, then appends " name ;" for each invalid parameter and
        /// drops the last character. With invalid parameters A and B it returns the header followed
        /// by "  A ; B ", and with none it returns the header without its trailing space.
        /// </summary>
        public string GetInvalidMessage()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(TranslationManager.Instance.TranslateOrSetDefault("Setup_ComponentWorkspace_ErrorMessageInvalidConfigurationsMessage", "There are configurations with invalid values:"));
            builder.Append(" ");
               
                
            foreach (var item in this.InvalidParameterMap)
            {
                builder.Append(" ");
                builder.Append(CommonUI.Utils.Common.Translate(item));
                builder.Append(" ");
                builder.Append(";");
            }
            if (builder.Length > 0)
            {
                builder.Remove(builder.Length - 1, 1);
            }
            return builder.ToString();
        }

        /// <summary>
        /// The first call seeds the device set, and each later call keeps only the events present
        /// in both sets; for example {1,2,3} and then {2,3,4} leaves {2,3}. If the first component
        /// lacks the value, the set starts empty and stays empty. Exceptions while building the set
        /// are caught and ignored, leaving the set as it was.
        /// </summary>
        private void ParseSupportedEvents(ComponentConfigurationContainer item, KeyValuePair<string, ConfigurationParameterAndValueContainer> pair)
        {
            
            ListValuesContainer<uint> events;
            if (pair.Value.TryGetConfigurationValue<ListValuesContainer<uint>>(StandardConfigurationEnum.Registration_SupportedEvents, out  events))
            {
                try
                {
                    if (_eventsSupportedByDevice == null)
                    {
                        _eventsSupportedByDevice = new HashSet<uint>(events);
                    }
                    else
                    {
                        IEnumerable<uint> supportedByDevice = this._eventsSupportedByDevice.Intersect(events);
                        _eventsSupportedByDevice = new HashSet<uint>(supportedByDevice);
                    }
                }
                catch (Exception)
                { 
                }     
            }
            else
            {
                if (_eventsSupportedByDevice == null)
                {
                    _eventsSupportedByDevice = new HashSet<uint>();
                }
            }

            // The server event list is copied only while the map is empty, so only the first
            // parsed item contributes to it.
            if (_eventsSupportedByServer.Count == 0)
            {
                foreach (var eventsSupportedByCurentServer in item.EventsCodesRunningOnServer)
                {
                    _eventsSupportedByServer[eventsSupportedByCurentServer.Key] = eventsSupportedByCurentServer.Value;

                }
            }
        }
        
        /// <summary>
        /// Records the container that raised the event under its key; repeated changes to the same
        /// container keep a single entry, and RemoveComponent unsubscribes the handler when it
        /// drops the container.
        /// </summary>
        private void ComponentConfigurationsDataSource_FetchingMethodChanged(object sender, EventArgs e)
        {
            ParametersOfUnitGroupedByCalculationAndParameterGroup container = sender as ParametersOfUnitGroupedByCalculationAndParameterGroup;
            if (container != null)
            {
                _changedMeasuremetnsParams[container.Key] = container;
            }
        }

        private List<string> GetComplianceCodes(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer)
        {
            List<string> retList = new List<string>();
            ListValuesContainer<string> complianceCodes;
            // Copies the device's event compliance codes in order, and returns an empty list when
            // the value is missing.
            if (configurationParameterAndValueContainer.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.OverAllDevice_EventComplianceCodeList, out complianceCodes))
            {
                foreach (string compCode in complianceCodes)
                {
                    retList.Add(compCode);
                }

            }
            return retList;
        }

        /// <summary>
        /// With more than one component the translated multi-component caption is used. Otherwise
        /// the name is taken from the first group, in dictionary order, that holds a non-empty
        /// string for OverAllDevice_Name. If no group has one, ComponentName keeps its previous
        /// value, which also happens once every component has been removed.
        /// </summary>
        private void UpdateComponentsName()
        {
            //if we have more than one component show the "Multicomponents" keyword 
            if (_components.Count > 1)
            {
                this.ComponentName = TranslationManager.Instance.TranslateOrSetDefault("Setup_ComponentWorkspace_MulticomponentsCaption", "Components");
                return;
            }
               

            foreach (var group in _multipleComponentConfigurations.Values)
            {
                ConfigurationParameterBase parameterBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OverAllDevice_Name);
                MultipleConfigurationParameterAndValue value;

                if (group.Configurations.TryGetValue(parameterBase, out value))
                {
               
                    if (!value.IsEmplty)
                    {
                        var val = value.ConfigurationValue as FENROBEXValue<string>;
                        if(val != null)
                        {
                            this.ComponentName = val.Value;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Joins the names with ';' and removes the final separator, so ["a","b"] gives "a;b" and
        /// an empty sequence gives "".
        /// </summary>
        private string BuildDisplayName(IEnumerable<string> names)
        {
            StringBuilder builder = new StringBuilder();
            foreach (var name in names)
            {
                builder.Append(name);
                builder.Append(";");
            }
            if (builder.Length > 0)
            {
                builder.Remove(builder.Length - 1, 1);
            }
            return builder.ToString();
        }

        public void SetTags(IEnumerable<ConfigurationParameterBase> tags)
        {
            ReloadTags(tags);
        }

        private void ReloadTags(IEnumerable<ConfigurationParameterBase> tags)
        {
            // Cleared in place so the instance already passed to existing groups stays the same
            // object.
            _tagsMap.Clear();
            foreach (ConfigurationParameterBase parameter in tags)
            {
              
                _tagsMap.Add(parameter);
            }
        }

        /// <summary>
        /// Filters the group names through IsGroupInSection and sorts them with GroupsComparer;
        /// "System" returns every group, while "PQ" and any other name return none.
        /// </summary>
        public IEnumerable<string> GetConfigurationGroupsBySection(string sectionName)
        {
            List<string> list = new List<string>(_multipleComponentConfigurations.Keys);
            List<string> retList = list.FindAll(p =>
                {
                    return IsGroupInSection(sectionName, p);
                }).ToList();
            retList.Sort(new GroupsComparer());
            return retList;
        }

        private bool IsGroupInSection(string sectionName, string groupName)
        {
            // The group name is not examined; the result depends only on the section name.
            switch (sectionName)
            {
                case ComponentConfigurationsDataSource.SECTION_SYSTEM:
                    return true;
                case ComponentConfigurationsDataSource.SECTION_PQ:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets all properties added in the configuration control by the specified group
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public IEnumerable<IClientConfigurationParameterAndValue> GetConfigurationPropertiesByGroup(string group)
        {
            // An unknown group yields an empty list rather than null.
            MultipleComponentConfigurationGroup multipleComponentGroup;
            if (_multipleComponentConfigurations.TryGetValue(group, out multipleComponentGroup))
            {
                return multipleComponentGroup.GetConfigurations();
            }
            return new List<IClientConfigurationParameterAndValue>();
        }

        /// <summary>
        /// Update a given property + value in the container
        /// </summary>
        /// <param name="group"></param> group that is updated
        /// <param name="value"></param> new vaslue
        public void UpdateConfigurationProperty(string group, BaseValue value, ConfigurationParameterBase parametr)
        {
            // Edits to "AdvancedComponentConfiguration" go to _advanceConfigurationValues and all
            // others go to _updatedValues. After that, an edit of the enabled transient types
            // refreshes CurrentlyRunningEvents. The value is then pushed into the group, the
            // change token is passed to SaveModuleDataContainer, and DataSourceChanged is raised.
            MultipleComponentConfigurationGroup multipleContainer;
            if (group == "AdvancedComponentConfiguration")
            {
                // A parameter that already has a pending advanced edit is overwritten without
                // further checks.
                if (_advanceConfigurationValues.ContainsKey(parametr))
                {
                    _advanceConfigurationValues[parametr] = value;
                }
                else
                {
                    // The indexer is used here, so the advanced group must already be loaded
                    // through UpdateProperties before its first edit.
                    MultipleComponentConfigurationGroup container = _multipleComponentConfigurations[group];
                    try
                    {
                        // Primary and secondary channel values are recorded only when the group
                        // already has an entry for them; if the group lacks the entry, no pending
                        // edit is stored.
                        if (this.IsPrimarySecondaryConfiguration(parametr))
                        {
                            BaseValue previousValue;
                            if (container.TryGetConfiguration(parametr, out previousValue))
                            {
                                // A null stored value or a NoValue of the parameter's type counts
                                // as unset, so any new value is recorded. A real stored value is
                                // recorded only when it differs: stored 100 and new 100 records
                                // nothing, while new 200 records 200.
                                if (previousValue != null && !previousValue.Equals(new NoValue(parametr.ParameterType)))
                                {
                                    //change previous
                                    if (!previousValue.Equals(value))
                                    {
                                        _advanceConfigurationValues[parametr] = value;
                                    }
                                }
                                else
                                {
                                    _advanceConfigurationValues[parametr] = value;
                                }
                            }
                        }
                        else
                        {
                            _advanceConfigurationValues[parametr] = value;
                        }
                    }
                    catch(Exception)
                    {
                    }
                    
                }
            }
            else
            {
                this._updatedValues[parametr] = value;
            }
            // The transient list replaces CurrentlyRunningEvents, with each uint cast to int; a
            // list value of null leaves the running events unchanged.
            if (parametr.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EventDetection_EnabledTransientTypes)))
            {
                FENROBEXValue<ListValuesContainer<uint>> valueOfTransients = value as FENROBEXValue<ListValuesContainer<uint>>;
                if (valueOfTransients.Value != null)
                {
                    this.CurrentlyRunningEvents.Clear();
                    foreach (uint transient in valueOfTransients.Value)
                    {
                        this.CurrentlyRunningEvents.Add((int)transient);

                    }
                }
            }
            // The token is created only on the first edit of a loaded group, and later edits pass
            // the same token to AddNotification until ClearUpdateValues removes it.
            if (_multipleComponentConfigurations.TryGetValue(group, out multipleContainer) && !_changeToken.HasValue)
            {
                _changeToken = Guid.NewGuid();
            }

            multipleContainer.UpdateValue(value, parametr);
            SaveModuleDataContainer.Instance.AddNotification(_changeToken.Value);

            this.NotifyDataSourceChanged();
        }

        /// <summary>
        /// True only for a ChannelConfiguration whose enum is Components_Primary or
        /// Components_Secondary.
        /// </summary>
        private bool IsPrimarySecondaryConfiguration(ConfigurationParameterBase parametr)
        {
            ChannelConfiguration channelConf = parametr as ChannelConfiguration;
            if (channelConf != null)
            {
                if (channelConf.ParameterEnum == StandardConfigurationEnum.Components_Primary || channelConf.ParameterEnum == StandardConfigurationEnum.Components_Secondary)
                { 
                    return true;
                }
            }

             return false;
        }

        /// <summary>
        /// Gets all configuration properties that has a different value than the originally shown
        /// </summary>
        /// <returns></returns>
        public ConfigurationParameterAndValueContainer GetUpdatedConfigurationProperties()
        {
            // Built fresh from _updatedValues, so pending advanced edits are not included and
            // callers get a separate container.
            ConfigurationParameterAndValueContainer properties = new ConfigurationParameterAndValueContainer();
            foreach (KeyValuePair<ConfigurationParameterBase, BaseValue> item in _updatedValues)
            {
                properties.Add(item.Key, item.Value);
            }
            return properties;
        }

     

     /// <summary>
     /// Check if data has any changed properties
     /// </summary>
     /// <returns></returns>
        public bool IsDataSourceChanged
        {
            get
            {
                // Any pending value edit, changed fetching method, advanced edit or recalculation
                // selection counts as a change.
                return
                    _updatedValues.Count > 0 ||
                    _changedMeasuremetnsParams.Count > 0 ||
                    _advanceConfigurationValues.Count > 0 ||
                    HasRecalcParameters();
            }
        }

        public bool HasInvalidValues
        {
            get
            {
                return this.InvalidParameterMap.Count > 0;
            }
        }

        /// <summary>
        /// Clears all updated configurations and parameters of unit. The new states will be the oiginal state of the configurations
        /// </summary>
        public void ClearUpdateValues()
        {
            // Drops every pending edit, the invalid set, the stored range and the changed fetching
            // methods, and withdraws the change token from SaveModuleDataContainer.
            // DataSourceChanged is raised before the three recalculation collections are cleared,
            // so handlers running during the event still see the old recalculation selections. The
            // SelectAll flags and ProvideRecalc are not reset.
            _updatedValues.Clear();
            _advanceConfigurationValues.Clear();
            InvalidParameterMap.Clear();
            if (_changeToken.HasValue)
            {
                SaveModuleDataContainer.Instance.RemoveNotification(_changeToken.Value);
                _changeToken = null;
            }
            _datimeRaqnge = null;
            _changedMeasuremetnsParams.Clear();
            this.NotifyDataSourceChanged();
            this.EventsToRecalc.Clear();
            this.ParametersToRecalc.Clear();
            this.CompliancesToRecalc.Clear();
        }

        /// <summary>
        /// Removes the given componet from the container, all configuration that are not related to other components are removed
        /// </summary>
        /// <param name="componentID"></param>
        public void RemoveComponent(Guid componentID)
        {
            // The groups are copied before the loop because empty groups are removed from the
            // dictionary during it.
            List<MultipleComponentConfigurationGroup> groupsToClean = new List<MultipleComponentConfigurationGroup>(_multipleComponentConfigurations.Values);
            lock (_lock)
            {
                _components.Remove(componentID);
            }
            foreach (MultipleComponentConfigurationGroup activeGroup in groupsToClean)
            {
                // Each group drops the component, given the set of components that remain; a group
                // left with no data is removed under its Group name.
                activeGroup.RemoveComponent(componentID, _components);
                if (activeGroup.IsEmpty)
                {
                    _multipleComponentConfigurations.Remove(activeGroup.Group);
                }
            }

            //remove from fetching
            foreach (var item in new List<ParametersOfUnitGroupedByCalculationAndParameterGroup>(_changedMeasuremetnsParams.Values))
            {
                item.RemoveComponentsParameters(componentID);
                if (item.IsEmpty)
                {
                    _changedMeasuremetnsParams.Remove(item.Key);
                    item.FetchingMethodChanged -= ComponentConfigurationsDataSource_FetchingMethodChanged; ;
                }
            }
            this.UpdateComponentsName();
            this.NotifyDataSourceChanged();
        }

        /// <summary>
        /// Checks if the component is already contained in the container
        /// </summary>
        /// <param name="componentID"></param>
        /// <returns></returns>
        public bool ContainsComponent(Guid componentID)
        {
            return _components.Contains(componentID);
        }

        /// <summary>
        /// Changes the name of the component in the first group that contains it and holds an
        /// OverAllDevice_Name entry. The search stops at that group even when the entry is empty
        /// and nothing is written, and groups without the entry are skipped. ComponentName is
        /// recomputed afterwards either way.
        /// </summary>
        public void UpdateVirtualName(Guid component, string componetName)
        {
            foreach (MultipleComponentConfigurationGroup groupCandidate in _multipleComponentConfigurations.Values)
            {
                if (groupCandidate.Components.Contains(component))
                {

                    ConfigurationParameterBase parameterBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OverAllDevice_Name);
                    MultipleConfigurationParameterAndValue value;
                    if (groupCandidate.Configurations.TryGetValue(parameterBase, out value))
                    {
                        if (value.IsEmplty)
                        {
                            break;
                        }
                        // The new name is stored as a STRING value for this component only; the
                        // other components in the group keep their names.
                        value.UpdateValue(component, new FENROBEXValue<string>(componetName, FENROBEXType.STRING));
                        break;
                    }
                }
            }

            this.UpdateComponentsName();
        }


        /// <summary>
        /// Gets alll componeknts contained in the datasource
        /// </summary>
        public IEnumerable<Guid> Components
        {
            get
            {
                // The copy is taken under the lock, so callers can enumerate it while components
                // are added or removed.
                List<Guid> ret = new List<Guid>();
                lock (_lock)
                {
                    ret.AddRange(_components);
                }
                return ret;
            }
        }

        public void AddInvalidParameter(ConfigurationParameterBase configurationParameterBase)
        {
            // The event is raised only when the parameter is newly added; marking the same
            // parameter twice raises nothing.
            if (!this.InvalidParameterMap.Contains(configurationParameterBase))
            {
                this.InvalidParameterMap.Add(configurationParameterBase);
                if (DataSourceChanged != null)
                {
                    DataSourceChanged(this, EventArgs.Empty);

                }

            }
        }

        public void RemoveInvalidParameter(ConfigurationParameterBase configurationParameterBase)
        {
            this.InvalidParameterMap.Remove(configurationParameterBase);
            // The event is raised only once the set becomes empty, including when the parameter
            // removed was not in the set; a removal that leaves other invalid parameters raises
            // nothing.
            if (this.InvalidParameterMap.Count == 0)
            {
                this.NotifyDataSourceChanged();
            }
        }

        private void NotifyDataSourceChanged()
        {
            if (DataSourceChanged != null)
            {
                DataSourceChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler DataSourceChanged;

        public PQZDateTimeRange RecalculateDateTimeRange { get; set; }

        /// <summary>
        /// Returns this component's values in the named group, or an empty container for an unknown
        /// group.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetGroupConfiguration(System.Guid componentID, string group)
        {
            MultipleComponentConfigurationGroup container;
            if (_multipleComponentConfigurations.TryGetValue(group, out container))
            {

                return container.GetConfigurationsOfComponent(componentID);

            }

            return new ConfigurationParameterAndValueContainer();
        }

        /// <summary>
        /// Update the properties with the server values
        /// </summary>
        /// <param name="key"></param>
        /// <param name="configurations"></param>
        public void UpdateProperties(ServerCompositeKey key, IEnumerable<ComponentConfigurationContainer> configurations)
        {
            // Runs only for data from the server this source belongs to. Containers whose status
            // is not OK are skipped entirely. For each group entry, an existing group is updated,
            // skipping null values, while an unknown group name creates a new group even from a
            // null value. DataSourceChanged is raised whenever the key matches, even if nothing
            // changed.
            if (this.ServerKey.Equals(key))
            {

                List<Guid> newComponents = new List<Guid>();
                foreach (ComponentConfigurationContainer configurationContainer in configurations)
                {
                    if (configurationContainer.Status == PQZStatus.OK)
                    {
                        foreach (KeyValuePair<string, ConfigurationParameterAndValueContainer> item in configurationContainer.Configurations)
                        {
                            // A component ID is collected only when its container has at least one
                            // group entry, and it may be collected once per entry; the Contains
                            // check under the lock below stores it only once.
                            if (!this._components.Contains(configurationContainer.ID))
                            {
                                newComponents.Add(configurationContainer.ID);
                            }

                               
                            MultipleComponentConfigurationGroup container;
                            if (_multipleComponentConfigurations.TryGetValue(item.Key, out container))
                            {
                                if (item.Value != null)
                                {
                                    container.UpdateConfigurations(configurationContainer.ID, item.Value);
                                }
                            }
                            else
                            {
                                container = new MultipleComponentConfigurationGroup(configurationContainer.ID, item.Value, _tagsMap, item.Key);
                                _multipleComponentConfigurations[item.Key] = container;

                            }
                        }
                    }
               
                }
                if (newComponents.Count > 0)
                {
                    lock (_lock)
                    {
                        foreach (var newComponent in newComponents)
                        {
                            if (!this._components.Contains(newComponent))
                            {
                                this._components.Add(newComponent);
                            }
                        }
                    }
                }
                this.NotifyDataSourceChanged();
            }
        }
        /// <summary>
        /// Gets the avaible groups
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetConfigurationGroups()
        {
            // Returns a sorted copy, so later changes to the dictionary do not affect it.
            List<string> list = new List<string>(_multipleComponentConfigurations.Keys);
            list.Sort(new GroupsComparer());
            return list;
        }


        /// <summary>
        /// Gets the GUIDS of the selected components
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Guid> GetSelectedComponents()
        {
            // Returns the same locked copy as Components.
            return this.Components;
        }

        /// <summary>
        /// Extract the configuration parameter that define the device type
        /// </summary>
        /// <returns></returns>
        public virtual string GetDeviceType()
        {
            // Returns the first string DeviceType value found across the groups, in dictionary
            // order, or an empty string when none holds one; it is virtual so derived sources can
            // supply the type differently.
            ConfigurationParameterBase param = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OverAllDevice_DeviceType);
            foreach (MultipleComponentConfigurationGroup item in _multipleComponentConfigurations.Values)
            {
                foreach (var conf in item.GetConfigurations()) 
                {
                    if (conf.ConfigurationParameter.Equals(param))
                    {
                        FENROBEXValue<string> val = conf.ConfigurationValue as FENROBEXValue<string>;
                        if (val != null)
                        {
                            return val.Value;
                        }
                    }
                }
           }
            return string.Empty;
        }
 
        /// <summary>
        /// Gets or sets if all compliances are selected to recalc
        /// </summary>
        public bool SelectAllCompliancesRecalc { get; set; }
          
        /// <summary>
        /// Gets or sets if all events are selected to recalc
        /// /// </summary>
        public bool SelectAllEventsRecalc { get; set; }

        /// <summary>
        /// Gets or sets if all parameters are secelted to recalc
        /// </summary>
        public bool SelectAllParametersRecalc { get; set; }
       
        /// <summary>
        /// Removes the configuration from the updated list
        /// </summary>
        /// <param name="configurationParameterBase"></param>
        public void RemoveUpdatedConfigurations(ConfigurationParameterBase configurationParameterBase)
        {
            // Only the non-advanced pending map is affected, and no DataSourceChanged event is
            // raised.
            _updatedValues.Remove(configurationParameterBase);
        }

        /// <summary>
        /// Gets all calculation types
        /// </summary>
        /// <returns></returns>
        public IEnumerable<CalculationBase> GetCalculationBaseList()
        {
            // Collects the distinct calculations among the parameter keys, then returns them in
            // the fixed order below. For example, keys with PQIEEE1 and PQZ2 give [PQZ2, PQIEEE1],
            // and any calculation not in that list is left out.
            List<CalculationBase> calcBase = new List<CalculationBase>();
            HashSet<CalculationBase> containedCalcBase = new HashSet<CalculationBase>();
            foreach (var key in _componentMeasurementsParametersMap.Keys)
            {
                containedCalcBase.Add(key.Calc);
            }
      

            List<CalculationBase> sortedBase = new List<CalculationBase>();
            sortedBase.Add(CalculationBase.PQZ1);
            sortedBase.Add(CalculationBase.PQZ2);
            sortedBase.Add(CalculationBase.PQZ3);
            sortedBase.Add(CalculationBase.PQIEEE1);
            sortedBase.Add(CalculationBase.PQIEEE2);
            sortedBase.Add(CalculationBase.PQIEEE3);
            sortedBase.Add(CalculationBase.Userdefined);
            
            foreach(var calcType in sortedBase)
            {
                if(containedCalcBase.Contains(calcType))
                {
                    calcBase.Add(calcType);
                }
            }
            return calcBase;
        }

        public IEnumerable<string> GetGroupCodes()
        {
            // The query is deferred, so it reads the keys at the time it is enumerated.
            return this._componentMeasurementsParametersMap.Keys.Select(g => g.Group).Distinct();
        }
        public ParametersOfUnitGroupedByCalculationAndParameterGroup GetParameterOfUnit(CalculationBase cb, string group)
        {
            // Returns null when there is no entry for that calculation and group.
            ParametersOfUnitGroupedByCalculationAndParameterGroup ret = null;
           this._componentMeasurementsParametersMap.TryGetValue(new CalculationAndGroupKey(cb,group),out ret);

            return ret;
        }


        public bool TryGetUpdatedMeasurementParametersSettings(Guid componentID, out string value)
        {
            // Gathers this component's parameters from every changed fetching-method container and
            // serializes them with ParameterOfUnitUtils. It returns false, with the value left
            // null, when no container holds any parameters for the component.
            value = null;
            List<ParameterOfUnit> updatedValues = new List<ParameterOfUnit>();
            foreach (ParametersOfUnitGroupedByCalculationAndParameterGroup group in _changedMeasuremetnsParams.Values)
            {
                IEnumerable<ParameterOfUnit> parameters = group.GetParameters(componentID);
                if (parameters != null && parameters.Count() > 0)
                {
                    updatedValues.AddRange(parameters);
                }
            }

            if (updatedValues.Count > 0)
            {
                value = ParameterOfUnitUtils.WriteParammeterOfUnits(updatedValues);
                return true;
            }
            return false;
        }

        internal void UpdateComplianceParameter(ConfigurationParameterBase cpb, BaseValue value)
        {
            // The same value is applied to the parameter groups of every compliance, not just one.
            foreach (MultipleComponentConfigurationGroup group in this._complianceConfigurationParameters.Values)
            {
                group.UpdateValue(value, cpb);
            }
        }

        internal bool IsEventGeneratedByDevice(uint eventID)
        {
            // ParseSupportedEvents must have run first, because until then the set is null.
            return _eventsSupportedByDevice.Contains(eventID);
        }
        public void AdvancedConfigurationDateTime(PQZDateTimeRange datimeRaqnge)
        {
            // The range is used by GetAdvancedConfigurations and reset to null by
            // ClearUpdateValues.
            _datimeRaqnge = datimeRaqnge;
        }

        public bool IsComponetSynchronized()
        {
            FENROBEXValue<bool> value;
            bool ret = true;
            MultipleComponentConfigurationGroup groupFound;
            BaseValue val;
            // GetUpdatedConfigurationProperties holds only the non-advanced edits.
            ConfigurationParameterAndValueContainer container = GetUpdatedConfigurationProperties();

            // A pending edit of IgnoreTransportTimeAtSync takes precedence. Otherwise the value
            // stored in the advanced group is used, and the default is true when neither exists.
            // The edit lookup writes to its own variable, so a failed lookup keeps the default.
            bool edited;
            if (container.TryGetConfigurationValue<bool>(StandardConfigurationEnum.IgnoreTransportTimeAtSync, out edited))
            {
                ret = edited;
            }
            else if (_multipleComponentConfigurations.TryGetValue("AdvancedComponentConfiguration", out groupFound)
                && groupFound.TryGetConfiguration(StandardConfigurationEnum.IgnoreTransportTimeAtSync, out val))
            {
                // A stored value that is not a bool leaves the default of true.
                value = val as FENROBEXValue<bool>;
                if (value != null)
                {
                    ret = value.Value;
                }
            }
            return ret;
        }

        internal void AddRemoveEventsToRecalc(uint eventType, bool recalcRequired)
        {
            // Backed by a set, so adding the same event twice or removing an absent one has no
            // effect.
            if (!recalcRequired)
            {
                this.EventsToRecalc.Remove(eventType);
            }
            else
            {
                this.EventsToRecalc.Add(eventType);
            }
        }

        internal void AddRemoveCompliancesToRecalc(string complianceCode, bool recalcRequired)
        {
            // Works the same way as AddRemoveEventsToRecalc, but for compliance codes.
            if (!recalcRequired)
            {
                this.CompliancesToRecalc.Remove(complianceCode);
            }
            else
            {
                this.CompliancesToRecalc.Add(complianceCode);
            }
        }

        internal void AddRemoveMeasurmentsToRecalc(IEnumerable<MeasurementParameterBase> parameters, bool recalcRequired, FetchingMethodEnum method)
        {
            // When recalcRequired is true, each parameter is set to the given method, replacing
            // any earlier method; when it is false, each parameter is removed whatever its method
            // was.
            if (recalcRequired)
            {
                foreach (var param in parameters)
                {
                    this.ParametersToRecalc[param] = method;
                }
            }
            else
            {
                foreach (var param in parameters)
                {
                    this.ParametersToRecalc.Remove(param);
                }
            }
        }

        /// <summary>
        /// Gets or sets a bool value indicating if we should claen olde records when recalculating event or compliancy
        /// </summary>
        public bool ClearOLdRecordsOnRecalc { get; set; }

        /// <summary>
        /// Gets a value that indicate if there are any measuremetns params that has changed method
        /// </summary>
        /// <returns></returns>
        public bool HasMeasurmentParamsChanged()
        {
            // True after any container has reported a changed fetching method for a component that
            // is still loaded.
            return _changedMeasuremetnsParams.Count > 0;
        }


        public IEnumerable<MeasurementParameterBase> GetParametersForRecalc()
        {
            // Counterpart of GetParametersForNoneAndDelete, returning only the parameters marked
            // RecalcOldStored.
            return ParametersToRecalc.Where( m => m.Value == FetchingMethodEnum.RecalcOldStored ).Select( m => m.Key).ToList();
        }
    }
}
