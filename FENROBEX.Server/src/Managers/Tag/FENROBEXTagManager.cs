/*
 * Keeps an in-memory map from tag configuration parameters to the values each component currently
 * holds for them, and answers queries over that map. The lazily built singleton loads the stored
 * tag list in BeforeStart. OnStart runs a refresh at once; the constructor also registers that
 * refresh with a one-minute period. The refresh replaces the whole map with values read from
 * components. Adding or removing a tag writes to the server data layer first and then edits the
 * map, and changed tag parameters are handled by removing and then re-adding them. Subscribed
 * event handlers add components to the map or drop them from it, and most changes raise a
 * notification event that is not stored to the database.
 */
namespace FENROBEX.Server.Managers.Tag
{
    using FENROBEX.Data.Events;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Server.Components;
    using TelroLor;
    using System;
    using System.Collections.Generic;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Events.Enums;
    using FENROBEX.Service;
    using FENROBEX.Server.Managers.Components;
    using FENROBEX.Data;
    using FENROBEX.Server.Managers.Events;
    using FENROBEX.Data.Configurations.Tag;
    using FENROBEX.Server.Common.GlobalConfigurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Server.Managers.Security;
    using FENROBEX.Server.Managers.Configurations;
    using System.Linq;
    using FENROBEX.Data.Configurations.ConfigurationValues;
    using FENROBEX.Server.Common;

    /// <summary>
    /// _tagsMap is the only per-instance state: BeforeStart and the refresh operation assign a new
    /// TagMap, while the public methods and event handlers edit the current one in place.
    /// </summary>
    public class FENROBEXTagManager : FENROBEXService
    {
        /// <summary>
        /// volatile so that the unlocked first check in Instance sees a fully constructed object
        /// once another thread has assigned it.
        /// </summary>
        private static volatile FENROBEXTagManager _Instance = null;
        private static readonly object _Lock = new object();
        /// <summary>
        /// Reassigned as a whole rather than cleared, so a reader sees either the old map or the
        /// new one, never a half-built one.
        /// </summary>
        private TagMap _tagsMap;

        /// <summary>
        /// Period handed to AddOperation for the refresh operation registered in the constructor.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_REFRESH_TAG_MAP = PQZTimeSpan.FromMinutes(1);

        private enum FENROBEXTagManagerOperation
        {
            RefreshTagsValuesAndComponents
        }
        
        /// <summary>
        /// Private, so instances come only through Instance; the refresh operation is keyed by the
        /// enum value cast to int, and OnStart passes the same key to RunOperation.
        /// </summary>
        private FENROBEXTagManager()
            : base(FENROBEXServiceType.TagManager.ToString())
        {
            this.AddOperation((int)FENROBEXTagManagerOperation.RefreshTagsValuesAndComponents, this.RefreshTagValuesAndComponent, PERIODIC_TIME_FOR_REFRESH_TAG_MAP, true);
            _tagsMap = new TagMap();
        }

        /// <summary>
        /// Singleton
        /// </summary>
        public static FENROBEXTagManager Instance
        {
            get
            {
                if(_Instance == null)//don't do lock if we don't need to create instance, we do this check before and after lock to avoid creating more than one instance.
                {
                    lock (_Lock)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new FENROBEXTagManager();
                        }
                    }
                }

                return _Instance;
            }
        }

        /// <summary>
        /// This manager reports that it cannot run without a license.
        /// </summary>
        public override bool IsManagerCanRunWithoutLicense { get { return false; } }

        /// <summary>
        /// Result is the parameter's own defined values in their stored order, followed by whatever
        /// GetTagValues yields from a scan of all components; nothing is de-duplicated here, and
        /// the map itself is not changed.
        /// </summary>
        public List<BaseValue> GetConfigurationValues(ConfigurationParameterBase configurationParameter)
        {
            var configVals = FENROBEXConfigurationManager.Instance.GetConfigurationWithDetails(configurationParameter);

            List<SolsaVel> components = SolsaVelsManager.Instance.GetAllComponents();

            // The tag configuration is stored again only for a parameter that is already a tag.
            if (_tagsMap.IsTagExist(configurationParameter))
            {
                SolsaVelsManager.Instance.ServerDAL.AddTagConfiguration(configVals);
            }
            var tagValueAndComponents = GetConfigurationFromAllComponents(components, configVals);

            List<BaseValue> OrderdBaseValues;
            // Details.Values may be null, in which case the result holds only the values found on
            // components.
            if (configVals.Details.Values != null)
            {
                OrderdBaseValues = new List<BaseValue>(configVals.Details.Values);
            }
            else
            {
                OrderdBaseValues = new List<BaseValue>();
            }

            foreach (BaseValue v in tagValueAndComponents.GetTagValues())
            {
                OrderdBaseValues.Add(v);
            }

            return OrderdBaseValues;
        }

        /// <summary>
        /// Scans a Clone whose value list is emptied, so the scan is seeded with no defined values
        /// and only what components report (or the NoValue default) comes back.
        /// </summary>
        public List<BaseValue> GetConfigurationValuesOfComponents(ConfigurationParameterBase configurationParameter)
        {
            var config = configurationParameter.Clone();
            config.Details.Values = new List<BaseValue>();

            List<SolsaVel> components = SolsaVelsManager.Instance.GetAllComponents();
            var tagValueAndComponents = GetConfigurationFromAllComponents(components, config);

            List<BaseValue> result = new List<BaseValue>();

            foreach (BaseValue v in tagValueAndComponents.GetTagValues())
            {
                // NoValue marks components whose value could not be read, so they are left out and
                // only real component values are returned.
                if (!(v is NoValue))
                {
                    result.Add(v);
                }
            }

            return result;
        }

        public IEnumerable<ConfigurationParameterBase> GetTags()
        {
            return _tagsMap.GetTags();
        }

        /// <summary>
        /// Does nothing if the parameter is already a tag; otherwise it fetches details, persists
        /// them, scans all components and only then inserts into the map, so the map never holds a
        /// tag the data layer lacks.
        /// </summary>
        public void AddTag(ConfigurationParameterBase configurationParameter, string userName, bool doRaiseEvent)
        {
            if (!_tagsMap.IsTagExist(configurationParameter))
            {
                var configVal = FENROBEXConfigurationManager.Instance.GetConfigurationWithDetails(configurationParameter);


                List<SolsaVel> components = SolsaVelsManager.Instance.GetAllComponents();
                SolsaVelsManager.Instance.ServerDAL.AddTagConfiguration(configVal);

                var valuesAndComps = GetConfigurationFromAllComponents(components, configVal);
                _tagsMap.AddTagConfiguration(configVal, valuesAndComps);                   
                
                if (doRaiseEvent)
                {
                    SystemEvent ev = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, FENROBEX.Data.Events.Enums.EventClass.FENROBEXMessageEvents + 601, PQZDateTime.UtcNowTelroLor, new List<string>() { configurationParameter.ParameterCode });
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(ev);                
                }
                //Log action(s)
                SystemEvent actionLogEvent = new SystemEvent(Guid.Empty, EventClass.FENROBEXMessageEvents + 301, PQZDateTime.UtcNowTelroLor, 30, string.Empty, userName);
                // The action-log event is raised whether or not doRaiseEvent is set, but is kept
                // out of the database.
                actionLogEvent.StoreEventToDB = false;
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(actionLogEvent);
            }
        }

        /// <summary>
        /// Does nothing if the parameter is not a tag; removes it from the data layer before the
        /// map, and unlike AddTag raises no separate action-log event.
        /// </summary>
        public void RemoveTag(ConfigurationParameterBase configurationParameter, string userName, bool doRaiseEvent)
        {
            if (_tagsMap.IsTagExist(configurationParameter))
            {
                SolsaVelsManager.Instance.ServerDAL.RemoveTagConfiguration(configurationParameter);
                _tagsMap.RemoveTag(configurationParameter);

                if (doRaiseEvent)
                {
                    SystemEvent ev = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, FENROBEX.Data.Events.Enums.EventClass.FENROBEXMessageEvents + 602, PQZDateTime.UtcNowTelroLor, new List<string>() { configurationParameter.ParameterCode }, 30, string.Empty, userName);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(ev);
                }
            }
        }
        
        public ConfigurationParametersAndValuesContainer GetTagsValues()
        {
            return _tagsMap.GetTagsValues();
        }

        public IEnumerable<Guid> GetComponentsByTags(ConfigurationParametersAndValuesContainer tagsAndValues)
        {
            return _tagsMap.GetComponentsWithTags(tagsAndValues);
        }

        public bool IsComponentHasTagValues(IEnumerable<ConfigurationParameterAndValue> tagAndValues, Guid compID)
        {
            return _tagsMap.IsComponentHasTagValues(tagAndValues, compID);
        }

        public bool IsConfigurationIsTag(ConfigurationParameterBase configurationParameter)
        {
            return _tagsMap.IsTagExist(configurationParameter);
        }

        /// <summary>
        /// Entries are matched by index, so tags[i] changes from oldValues[i] to newValues[i] for
        /// the one component; a single notification follows all replacements rather than one per
        /// tag.
        /// </summary>
        public void ReplaceComponentValue(Guid componentGuid, List<ConfigurationParameterBase> tags, List<BaseValue> oldValues, List<BaseValue> newValues)
        {

            
            if (tags.Count != oldValues.Count && oldValues.Count != newValues.Count)
            {
                throw new ArgumentException("lists must be in the same size");
            }

            for (int i = 0; i < tags.Count; i++)
            {
                _tagsMap.ReplaceComponentValue(tags[i], componentGuid, oldValues[i], newValues[i]);
            }

            SystemEvent ev = new SystemEvent(componentGuid, EventClass.FENROBEXMessageEvents + 301, PQZDateTime.UtcNowTelroLor);
            ev.StoreEventToDB = false;
            FENROBEXEventManager.Instance.RaiseAndStoreEvent(ev);
        }

        /// <summary>
        /// Single-tag form of the list overload above, with the same unstored notification event.
        /// </summary>
        public void ReplaceComponentValue(Guid componentGuid, ConfigurationParameterBase tag, BaseValue oldValue, BaseValue newValue)
        {

            _tagsMap.ReplaceComponentValue(tag, componentGuid, oldValue, newValue);

            SystemEvent ev = new SystemEvent(componentGuid, EventClass.FENROBEXMessageEvents + 301, PQZDateTime.UtcNowTelroLor);
            ev.StoreEventToDB = false;
            FENROBEXEventManager.Instance.RaiseAndStoreEvent(ev);
        }

        /// <summary>
        /// Returns early for a component already in the map, so a repeated add does not duplicate
        /// its entries; otherwise each current tag gets the component's last value, or NoValue if
        /// it cannot be read. Unlike the scan in GetConfigurationFromAllComponents, the component's
        /// status is not checked.
        /// </summary>
        public void AddComponentToTagMap(Guid compGuid, bool raiseEvent)
        {
            if (_tagsMap.IsComponentExists(compGuid))
            {
                return;
            }
            SolsaVel comp = SolsaVelsManager.Instance.GetComponent(compGuid);
            foreach (ConfigurationParameterBase tag in _tagsMap.GetTags())
            {
                BaseValue compVal = GetComponentConfigurationValue(tag, comp);
                _tagsMap.AddTagValueComponent(tag, compVal, compGuid);
            }

            if (raiseEvent)
            {
                SystemEvent ev = new SystemEvent(compGuid, EventClass.FENROBEXMessageEvents + 301, PQZDateTime.UtcNowTelroLor);
                ev.StoreEventToDB = false;
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(ev);
            }
        }


        /// <summary>
        /// Admin sessions get the full map. Otherwise monitoring and control rules are merged per
        /// parameter, and only the permitted values with their components are kept. For example,
        /// monitoring {P:[a]} and control {P:[a,b], Q:[c]} merge to {P:[a,b], Q:[c]}.
        /// </summary>
        public string GetTagMapXML(Guid Session)
        {
            if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(Session))
            {
                return _tagsMap.GetXMLString();
            }
            else
            {
                Dictionary<ConfigurationParameterBase, List<BaseValue>> monitoringRulles = FENROBEXSecurityManager.Instance.GetRulsOfPermission(Session, FENROBEX.Data.Permissions.PermissionLevel.Monitoring);
                Dictionary<ConfigurationParameterBase, List<BaseValue>> ControlRulles = FENROBEXSecurityManager.Instance.GetRulsOfPermission(Session, FENROBEX.Data.Permissions.PermissionLevel.Control);
                
                foreach (var c in ControlRulles)
                {
                    List<BaseValue> control;
                    // A parameter present in both rule sets gets the union of their values; one
                    // only under control is added as it stands.
                    if (monitoringRulles.TryGetValue(c.Key, out control))
                    {
                        foreach (var v in c.Value)
                        {
                            if (!control.Contains(v))
                            {
                                control.Add(v);
                            }
                        }
                    }
                    else
                    {
                        monitoringRulles.Add(c.Key, c.Value);
                    }
                }
                
                TagMap result = new TagMap();
                foreach (var param in monitoringRulles)
                {
                    // The filtered entry is seeded with just the permitted values as its defined
                    // values and a NoValue default of the parameter's type.
                    ConfigurationValuesAndComponents ConfigAndComps = new ConfigurationValuesAndComponents(param.Value, new NoValue(param.Key.ParameterType));
                    ConfigurationValuesAndComponents paramValues = _tagsMap.GetValuesAndComponents(param.Key);

                    foreach (var v in param.Value)
                    {
                        // Components that currently hold value v in the full map; only these are
                        // copied into the filtered entry.
                        IEnumerable<Guid> c = paramValues.GetComponents(v);
                        ConfigAndComps.AddTagValueComponents(new ComponentsWithSameConfigurationValue(v, c));
                    }

                    result.AddTagConfiguration(param.Key, ConfigAndComps);
                }
                // Tags that this session has no monitoring or control rule for are copied
                // unfiltered, with all their values and components.
                foreach (ConfigurationParameterBase parameter in _tagsMap.GetTags())
                {
                    if (!monitoringRulles.ContainsKey(parameter) && !ControlRulles.ContainsKey(parameter))
                    {
                        ConfigurationValuesAndComponents paramValues = _tagsMap.GetValuesAndComponents(parameter);
                        result.AddTagConfiguration(parameter, paramValues);
                    }
                    

                }
                return result.GetXMLString();
            }
            
        }

        /// <summary>
        /// Handlers are bound to three event classes offset from FENROBEXMessageEvents: 0 to
        /// ComponentAddedEventHandler, 1 to ComponentDelete, 3 to TagParameterChaned.
        /// </summary>
        public override void Init()
        {
            //subscribe events
            FENROBEXEventManager.Instance.SubscribeEventClassHandler(EventClass.FENROBEXMessageEvents, this.ComponentAddedEventHandler);
            FENROBEXEventManager.Instance.SubscribeEventClassHandler(EventClass.FENROBEXMessageEvents + 1, this.ComponentDelete);
            FENROBEXEventManager.Instance.SubscribeEventClassHandler(EventClass.FENROBEXMessageEvents + 3, this.TagParameterChaned);
        }

        protected override void BeforeStart()
        {
            //get all custom params and init the map
            if (SolsaVelsManager.Instance.ServerDAL != null)
            {
                // Stored tags are resolved to their full details before building the map;
                // OnStart's refresh then rebuilds it from current component values.
                var tags = SolsaVelsManager.Instance.ServerDAL.GetTagConfiguration();
                var tagsWithDeatails = GetConfigurationsWithDetails(tags);
                _tagsMap = new TagMap(tagsWithDeatails);

            }
            else //useful only for unitTests
            {
                _tagsMap = new TagMap();
            }

        }

        /// <summary>
        /// Runs the refresh at once instead of waiting for the first period to pass.
        /// </summary>
        protected override void OnStart()
        {
            //refresh values
            this.RunOperation((int)FENROBEXTagManagerOperation.RefreshTagsValuesAndComponents);
        }

        private IEnumerable<ConfigurationParameterBase> GetConfigurationsWithDetails(IEnumerable<ConfigurationParameterBase> tags)
        {
            // The set drops duplicate parameters by the parameter's equality, and tags whose
            // details come back null are skipped, so they vanish from the map after a restart.
            HashSet<ConfigurationParameterBase> confWithDetails = new HashSet<ConfigurationParameterBase>();
            foreach (var t in tags)
            {
                var config = FENROBEXConfigurationManager.Instance.GetConfigurationWithDetails(t);
                if(config != null)
                {
                    confWithDetails.Add(config);
                }
            }
            return confWithDetails;
        }

        /// <summary>
        /// Builds a complete new mapping for the current tags and swaps it in with one assignment,
        /// then raises one unstored notification event.
        /// </summary>
        private void RefreshTagValuesAndComponent()
        {
            //get updated components
            List<SolsaVel> components = SolsaVelsManager.Instance.GetAllComponents();
            
            //get tags list
            IEnumerable<ConfigurationParameterBase> tags = _tagsMap.GetTags();
            
            //get current value of each tag configuration from all components
            
            Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents> newMapping = new Dictionary<ConfigurationParameterBase, ConfigurationValuesAndComponents>();
            foreach (ConfigurationParameterBase tag in tags)
            {
                // The tag objects taken from the map carry their own Details.Values, which seed
                // each entry's defined values.
                ConfigurationValuesAndComponents newValuesAndComps = GetConfigurationFromAllComponents(components, tag);
                newMapping.Add(tag, newValuesAndComps);
            }

            //reset the map
            _tagsMap = new TagMap(newMapping);
            //Raise event for update view.

            SystemEvent ev = new SystemEvent(Guid.Empty, EventClass.FENROBEXMessageEvents + 301, PQZDateTime.UtcNowTelroLor);
            ev.StoreEventToDB = false;
            FENROBEXEventManager.Instance.RaiseAndStoreEvent(ev);
        }

        /// <summary>
        /// Seeds the result with the tag's defined values and a NoValue default of its type, then
        /// records a value for each eligible component. With a started physical component, a
        /// stopped physical component and a non-physical one, entries are added for the first and
        /// third only.
        /// </summary>
        private ConfigurationValuesAndComponents GetConfigurationFromAllComponents(List<SolsaVel> components, ConfigurationParameterBase tag)
        {
            ConfigurationValuesAndComponents result = new ConfigurationValuesAndComponents(tag.Details.Values, new NoValue(tag.ParameterType));
            foreach (SolsaVel c in components)
            {
                // && binds tighter than ||, so this reads as (physical and Started) or not
                // physical at all.
                if (c is FENROBEXPhysicalComponent && ((FENROBEXPhysicalComponent)c).CompStatus == ComponentStatus.Started || !(c is FENROBEXPhysicalComponent))
                {
                    BaseValue compConfigVal = GetComponentConfigurationValue(tag, c);
                    result.AddTagValueAndComponent(compConfigVal, c.CompGuid);
                }
            }
            return result;
        }

        /// <summary>
        /// Never returns null: any exception from GetLastConfiguration, including a null result
        /// being dereferenced, is swallowed, and a missing value becomes NoValue of the tag's type.
        /// </summary>
        private static BaseValue GetComponentConfigurationValue(ConfigurationParameterBase tag, SolsaVel Comp)
        {
            BaseValue val = null;
            try
            {
                val = Comp.GetLastConfiguration(tag).ConfigurationValue;
            }
            catch{}

            if (val == null)
            {
                val = new NoValue(tag.ParameterType);
            }
            return val;
        }

        /// <summary>
        /// Events that are not SystemEvent are ignored; the component GUID arrives as a string in
        /// the event's configuration arguments and is parsed with new Guid, which throws on a
        /// malformed string.
        /// </summary>
        public void ComponentAddedEventHandler(EventBase ev)
        {
            SystemEvent systemEvent = ev as SystemEvent;

            if (systemEvent != null)
            {
                string compGuidStr = systemEvent.ConfigurationArgs.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.CompGUID]);
                Guid compGuid = new Guid(compGuidStr);
                // raiseEvent is true here, so each added component also raises the unstored
                // notification event.
                this.AddComponentToTagMap(compGuid, true);
            }
        }

        /// <summary>
        /// Only the first GUID in CompGUIDList is taken, so only one component is removed from the
        /// map per event.
        /// </summary>
        public void ComponentDelete(EventBase ev)
        {
            SystemEvent systemEvent = ev as SystemEvent;
            if (systemEvent != null)
            {
                ListValuesContainer<string> compsID;
                systemEvent.ConfigurationArgs.TryGetConfigurationValue(StandardConfigurationEnum.CompGUIDList, out compsID);
                string compGuidStr = compsID.First();
                Guid compGuid = new Guid(compGuidStr);
                _tagsMap.RemoveComponentFromMap(compGuid); 
            }
        }

        /// <summary>
        /// Only parameters that are already tags are refreshed, by remove then re-add, which
        /// fetches their details again and persists them again; one notification is raised even
        /// when none matched.
        /// </summary>
        public void UpdateCustomParameter(IEnumerable<ConfigurationParameterBase> customParameters)
        {
            // Matches are collected before any remove or re-add starts.
            List<ConfigurationParameterBase> toRefresh = new List<ConfigurationParameterBase>();
            foreach(var tag in customParameters)
            {
                if(_tagsMap.IsTagExist(tag))
                {
                    toRefresh.Add(tag);
                }
            }

            foreach(var param in toRefresh)
            {
                RemoveTag(param, string.Empty, false);
                AddTag(param, string.Empty, false);
            }

            SystemEvent ev = new SystemEvent(Guid.Empty, EventClass.FENROBEXMessageEvents + 301, PQZDateTime.UtcNowTelroLor);
            ev.StoreEventToDB = false;
            FENROBEXEventManager.Instance.RaiseAndStoreEvent(ev);
        }

        /// <summary>
        /// Unlike UpdateCustomParameter there is no tag check: RemoveTag ignores a non-tag, but
        /// AddTag then makes every parameter in the event arguments a tag.
        /// </summary>
        public void TagParameterChaned(EventBase ev)
        {
            SystemEvent systemEvent = ev as SystemEvent;

            if (systemEvent != null)
            {
                foreach (ConfigurationParameterAndValue paramAndValue in systemEvent.ConfigurationArgs)
                {
                    RemoveTag(paramAndValue.ConfigurationParameter, string.Empty, false);
                    AddTag(paramAndValue.ConfigurationParameter, string.Empty, false);
                }

                // The remove and re-add calls pass false, so this one notification covers all of
                // them, besides the action-log events AddTag raises itself.
                SystemEvent executedEvent = new SystemEvent(Guid.Empty, EventClass.FENROBEXMessageEvents + 301, PQZDateTime.UtcNowTelroLor);
                executedEvent.StoreEventToDB = false;
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(executedEvent);
            }
        }

        #region " Exceptions "
        /// <summary>
        /// Thrown when trying to use configuration as tag, where it not supported exists in current server tag map
        /// </summary>
        public class NotTaggbleException : Exception
        {
            public ConfigurationParameterBase Configuration { get; private set; }

            /// <summary>
            /// The offending parameter is kept in Configuration; the base Exception is given no
            /// message.
            /// </summary>
            public NotTaggbleException(ConfigurationParameterBase config)
            {
                this.Configuration = config;
            }

        }
        #endregion

    }
}
