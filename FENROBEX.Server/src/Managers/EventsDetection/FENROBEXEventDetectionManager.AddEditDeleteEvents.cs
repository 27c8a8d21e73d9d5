/*
 * Adds, edits, deletes and looks up event configurations, keeping the in-memory maps of this
 * partial class in step with XML files in the event configuration folder. Each change follows the
 * same order: resolve or allocate a configuration ID, build the typed configuration object from a
 * parameter container, update the shared dictionaries under the write side of
 * _eventConfigurationLock, then write or delete the XML file after the lock is released. The
 * shared state is _eventsConfigurations for plain events, _eventsAggregationConfigurations for
 * aggregation events, _eventFileNameToEventConfigID, _configIDToDescription,
 * _eventAggregationConfLevels, and the CLCT_ACTIVE_EV_CONFIG_IDS list on each physical component.
 * Failures while building a configuration object are rethrown as ErrorException with a status code
 * and an empty message.
 */
namespace FENROBEX.Server.Managers.EventsDetection
{
    using System;
    using System.Collections.Generic;
    using FENROBEX.Data.Common.Mapping;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Events;
    using FENROBEX.Data.Events.Enums;
    using FENROBEX.Data.Exceptions;
    using FENROBEX.PQZxml;
    using FENROBEX.Server.Common;
    using FENROBEX.Server.Common.EventDetectionModule.EventAggregationData;
    using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
    using FENROBEX.Server.Common.GlobalConfigurations;
    using FENROBEX.Server.Components;
    using FENROBEX.Server.Managers.Components;
    using FENROBEX.Server.Managers.Configurations;
    using FENROBEX.Server.Managers.Events;
    using FENROBEX.Service;
    using System.Linq;
    using System.IO;
    using System.Xml;
    using FENROBEX.Data.Events.Utility;

    public partial class FENROBEXEventDetectionManager : FENROBEXService
    {
        #region Public Methods

        /// <summary>
        /// Creates a plain event from the given container and returns its new ID. When
        /// EV_AGG_EVENT_CREATED is set, it also creates a companion aggregation event with the next
        /// ID and its own XML file. The container passed in is changed in place: the ID is added
        /// and, for wave event types, the file path parameters are rewritten before it is saved.
        /// </summary>
        public uint AddNewEvent(string eventConfigurationFileName, ConfigurationParameterAndValueContainer eventConfigurations)
        {
            uint newEventConfId;
            bool isAggEvent = false;
            // isAggEvent stays false when the container has no EV_AGG_EVENT_CREATED parameter, so
            // no companion aggregation event is made.
            ConfigurationParameterBase aggParamBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EV_AGG_EVENT_CREATED);
            eventConfigurations.TryGetConfigurationValue(aggParamBase, out isAggEvent);

            string eventFolderPath = FENROBEXConfigurationManager.Instance.GetEventConfFolderPath();

            string eventConfFileName = Path.Combine(eventFolderPath, eventConfigurationFileName);
            eventConfFileName += EVENT_FILE_TYPE;
            // The path is checked against the folder before any file is touched, so a name such as
            // "..\x" throws EVENT_CONFIGURATION_ERROR here.
            EnsurePathInEventFolder(eventFolderPath, eventConfFileName);

            // The aggregation event's file name is built from the name as requested, before any
            // "(n)" suffix is added to the main event's name below. It also serves as that event's
            // key in _eventFileNameToEventConfigID.
            string aggEventFilePath = AGG_EVENT_DESCRIPTION_PREFIX + eventConfigurationFileName;
            // in case the event name already exist adding a new number in the end of the event name
            HandleConflictsInFileName(ref eventConfigurationFileName, eventFolderPath, ref eventConfFileName);

            // The companion aggregation event always takes the ID right after the plain event's.
            // For example, if FindNewEventID returns N, the aggregation event gets N+1.
            uint aggEventConfId = 0;


            // A read lock is enough here because FindNewEventID only reads _configIDToDescription.
            this._eventConfigurationLock.EnterReadLock();
            try
            {
                newEventConfId = FindNewEventID();
                aggEventConfId = newEventConfId + 1;
            }
            finally
            {
                this._eventConfigurationLock.ExitReadLock();
            }

            //Add the event config ID to the event configurations
            ConfigurationParameterBase eventConfidParamBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_EV_CONFIGURATION_ID);
            // The allocated ID is written into the container under STD_EV_CONFIGURATION_ID,
            // replacing any value the caller supplied, so the saved XML carries the same ID as the
            // in-memory entry.
            eventConfigurations[eventConfidParamBase] = new ConfigurationParameterAndValue(eventConfidParamBase,
                    new FENROBEX.Data.Common.Values.FENROBEXValue<uint>(newEventConfId, FENROBEXType.UINT4), FENROBEX.Data.Common.PQZStatus.OK, null);

            string aggEventFileName = null;
            ExploreAggregationConfiguration aggEvent = null;
            ConfigurationParameterAndValueContainer aggEventConfAndValContainer = null;
            // The aggregation file name gets the same folder check and "(n)" conflict handling as
            // the main file name.
            if (isAggEvent)
            {
                aggEventFileName = Path.Combine(eventFolderPath, aggEventFilePath);
                aggEventFileName += EVENT_FILE_TYPE;
                EnsurePathInEventFolder(eventFolderPath, aggEventFileName);
                HandleConflictsInFileName(ref aggEventFilePath, eventFolderPath, ref aggEventFileName);
                ushort eventClass;
                eventConfigurations.TryGetConfigurationValue<ushort>(StandardConfigurationEnum.STD_EV_CLASS, out eventClass);
                string aggEventDesc;
                eventConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.EV_DESC, out aggEventDesc);
                // adding the prefix Agg_ to the description of the new aggregated event
                string aggregatedEventDescription = AGG_EVENT_DESCRIPTION_PREFIX + aggEventDesc;
                try
                {
                    // The first argument becomes the aggregation event's own
                    // STD_EV_CONFIGURATION_ID, and the second, the plain event's ID, is stored as
                    // EV_AGG_CONFIGURATION_ID, which links the two events.
                    aggEvent = GetDefaultAggEvent(aggEventConfId, newEventConfId, eventClass, aggregatedEventDescription, out aggEventConfAndValContainer);
                }
                catch
                {
                    throw new ErrorException(FENROBEX.Data.Common.PQZStatus.ADDING_A_NEW_EVENT_SHOULD_END_WITH_EDITING_COMMAND_TO_COMPLETE_IT, "");
                }
            }

            string eventType;
            eventConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.EV_BASE_FILE_PATH, out eventType);
            // Wave event types have their file path parameters rewritten to the "_B64SPC" form.
            // "_BHCYC" does not contain "_BCYC", so the two branches cannot both match one path.
            if (eventType.Contains("_WAVE"))
            {
                string templateStr = "_B64SPC";

                if (eventType.Contains("_BCYC"))
                {
                    // For a "_BCYC" wave type, only the base, file and optional z file paths are
                    // changed. The S file path is left as it is.
                    ReplacePrmBase(eventConfigurations, "_BCYC", templateStr);
                }
                else if (eventType.Contains("_BHCYC"))
                {
                    // For a "_BHCYC" wave type, the S file path is rewritten to the "_BCYC" form,
                    // while the base, file and z paths go to "_B64SPC". For example, an S path
                    // "X_BHCYC" becomes "X_BCYC", and a base path "X_WAVE_BHCYC" becomes
                    // "X_WAVE_B64SPC".
                    ConfigurationParameterBase eventTypePrmBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EV_S_FILE_PATH);
                    string eventSFilePath;
                    eventConfigurations.TryGetConfigurationValue<string>(eventTypePrmBase, out eventSFilePath);
                    string newEventSFilePath = eventSFilePath.Replace("_BHCYC", "_BCYC");
                    eventConfigurations[eventTypePrmBase] = new ConfigurationParameterAndValue(eventTypePrmBase, new FENROBEX.Data.Common.Values.FENROBEXValue<string>(newEventSFilePath, FENROBEXType.STRING), FENROBEX.Data.Common.PQZStatus.OK, null);

                    ReplacePrmBase(eventConfigurations, "_BHCYC", templateStr);
                }
            }

            //Create the event
            ExploreEventConfiguration eventConf;
            try
            {
                // The constructor reads the final container, so the ID and path rewrites above
                // must happen before this call. Any construction failure becomes the
                // ADDING_A_NEW_EVENT_SHOULD_END_WITH_EDITING_COMMAND_TO_COMPLETE_IT status.
                eventConf = new ExploreEventConfiguration(eventConfigurations);
            }
            catch
            {
                throw new ErrorException(FENROBEX.Data.Common.PQZStatus.ADDING_A_NEW_EVENT_SHOULD_END_WITH_EDITING_COMMAND_TO_COMPLETE_IT, "");
            }

            eventConf.ConfigID = newEventConfId;

            // The component list is fetched before the write lock is taken, so that call runs
            // outside the lock.
            List<FENROBEXPhysicalComponent> physicalComponents = SolsaVelsManager.Instance.GetPhysicalComponents(false);

            this._eventConfigurationLock.EnterWriteLock();
            try
            {
                // Dictionary.Add throws on a duplicate key. The write lock is still released by
                // the finally block, but then no file is written.
                this._eventsConfigurations.Add(newEventConfId, eventConf);
                this._eventFileNameToEventConfigID.Add(eventConfigurationFileName, newEventConfId);
                this._configIDToDescription[newEventConfId] = eventConf.EventDesc;
                if (isAggEvent)
                {
                    this._eventsAggregationConfigurations.Add(aggEventConfId, aggEvent);
                    // The aggregation event is keyed by its prefixed name without the folder or
                    // the extension constant, in the same way as the plain event's key.
                    this._eventFileNameToEventConfigID.Add(aggEventFilePath, aggEventConfId);
                    this._configIDToDescription[aggEventConfId] = aggEvent.EventDesc;
                    List<uint> eventsConfigIds = this._eventsConfigurations.Keys.ToList<uint>();
                    List<HashSet<uint>> eventAggregationConfLevels = this._eventAggregationConfLevels;
                    // AddEventToLevel is always given a list with at least one level set, so an
                    // empty level list is seeded with one empty set first.
                    if (eventAggregationConfLevels.Count == 0)
                    {
                        eventAggregationConfLevels.Add(new HashSet<uint> { });
                    }
                    bool test;
                    // The out flag from AddEventToLevel is not used here.
                    this.AddEventToLevel(aggEvent, eventAggregationConfLevels, eventsConfigIds, out test);
                }
                // Only components that already have an active-event-ID list are updated.
                // Components without that configuration do not get the new event.
                foreach (var component in physicalComponents)
                {
                    ListValuesContainer<uint> eventsConf;
                    if (component.TryGetLastConfiguration<ListValuesContainer<uint>>(StandardConfigurationEnum.CLCT_ACTIVE_EV_CONFIG_IDS, out eventsConf))
                    {
                        // The active-event-ID list is copied into a set. Add returns false if the
                        // ID is already present, and in that case SetConfiguration is skipped, so
                        // the list does not grow.
                        HashSet<uint> newEventsConf = new HashSet<uint>(eventsConf);

                        //add to the component parameter list to update
                        if (newEventsConf.Add(newEventConfId))
                        {
                            ConfigurationParameterAndValue configValue = new ConfigurationParameterAndValue(StandardConfigurationEnum.CLCT_ACTIVE_EV_CONFIG_IDS,
                            new FENROBEX.Data.Common.Values.FENROBEXValue<ListValuesContainer<uint>>(new ListValuesContainer<uint>(newEventsConf), FENROBEXType.VUINT4), null);
                            component.SetConfiguration(configValue, TelroLor.PQZDateTime.UtcNowTelroLor, "");
                        }
                    }
                }
            }
            finally
            {
                this._eventConfigurationLock.ExitWriteLock();
            }

            //Write the event.xml
            string xmlTxt = PQZxmlWriter.WriteParameterAndValueContainer(eventConfigurations, false, false, null);
            File.WriteAllText(eventConfFileName, xmlTxt);
            if (isAggEvent)
            {
                string aggXmlText = PQZxmlWriter.WriteParameterAndValueContainer(aggEventConfAndValContainer, false, false, null);
                File.WriteAllText(aggEventFileName, aggXmlText);
            }

            return newEventConfId;
        }

        /// <summary>
        /// Replaces every occurrence of baseToBeReplaced with newValue in the EV_BASE_FILE_PATH and
        /// EV_FILE_PATH values, and in EV_Z_FILE_PATH only when that parameter is present. Each
        /// rewritten value is stored back as a STRING value with OK status.
        /// </summary>
        private void ReplacePrmBase(ConfigurationParameterAndValueContainer eventConfigurations, string baseToBeReplaced, string newValue)
        {
            string prmBaseFilePath;
            ConfigurationParameterBase eventFilePathPrmBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EV_BASE_FILE_PATH);
            eventConfigurations.TryGetConfigurationValue<string>(eventFilePathPrmBase, out prmBaseFilePath);
            string newBasefile = prmBaseFilePath.Replace(baseToBeReplaced, newValue);
            eventConfigurations[eventFilePathPrmBase] = new ConfigurationParameterAndValue(eventFilePathPrmBase,
                                new FENROBEX.Data.Common.Values.FENROBEXValue<string>(newBasefile, FENROBEXType.STRING), FENROBEX.Data.Common.PQZStatus.OK, null);

            string prmFilePath;
            ConfigurationParameterBase FilePathPrmBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EV_FILE_PATH);
            eventConfigurations.TryGetConfigurationValue<string>(FilePathPrmBase, out prmFilePath);
            string newfile = prmFilePath.Replace(baseToBeReplaced, newValue);
            eventConfigurations[FilePathPrmBase] = new ConfigurationParameterAndValue(FilePathPrmBase,
                                new FENROBEX.Data.Common.Values.FENROBEXValue<string>(newfile, FENROBEXType.STRING), FENROBEX.Data.Common.PQZStatus.OK, null);

            string zfilePath;
            ConfigurationParameterBase zFilePathPrmBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EV_Z_FILE_PATH);
            // The z file path is optional. If it is missing, the container gets no z path entry at
            // all.
            if (eventConfigurations.TryGetConfigurationValue<string>(zFilePathPrmBase, out zfilePath))
            {
                string newzfile = zfilePath.Replace(baseToBeReplaced, newValue);
                eventConfigurations[zFilePathPrmBase] = new ConfigurationParameterAndValue(zFilePathPrmBase,
                                    new FENROBEX.Data.Common.Values.FENROBEXValue<string>(newzfile, FENROBEXType.STRING), FENROBEX.Data.Common.PQZStatus.OK, null);
            }
        }

        /// <summary>
        /// Throws EVENT_CONFIGURATION_ERROR unless filePath resolves to a location inside
        /// eventFolderPath. Both paths are made absolute first, so relative parts such as "..\" are
        /// resolved before the comparison.
        /// </summary>
        private static void EnsurePathInEventFolder(string eventFolderPath, string filePath)
        {
            // A null or empty folder is treated as the current directory.
            string baseFullPath = Path.GetFullPath(String.IsNullOrEmpty(eventFolderPath) ? "." : eventFolderPath);
            // A trailing separator is added so that a sibling folder with a longer name does not
            // pass the prefix test. For example, with base "C:\Ev\", the path "C:\Events2\a" is
            // rejected, while "C:\Ev\a" passes.
            if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFullPath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(filePath);
            // The comparison ignores case, so "c:\ev\A" is accepted for the base "C:\EV\".
            if (!fullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ErrorException(FENROBEX.Data.Common.PQZStatus.EVENT_CONFIGURATION_ERROR, "");
            }
        }

        /// <summary>
        /// Returns one more than the largest known configuration ID, raised to
        /// EventsDataUtility.CustomEventConfigStartRange when it would be lower. For example, if
        /// the largest ID is 7 and the start of the range is S with S &gt; 8, the result is S. The
        /// caller must hold at least the read lock.
        /// </summary>
        private uint FindNewEventID()
        {
            uint newEventConfId = this._configIDToDescription.Keys.Max() + 1;
            newEventConfId = newEventConfId > EventsDataUtility.CustomEventConfigStartRange ? newEventConfId : EventsDataUtility.CustomEventConfigStartRange;
            return newEventConfId;
        }

        /// <summary>
        /// Creates a stand-alone aggregation event from the caller's container and returns its new
        /// ID. It follows the same steps as AddNewEvent without the wave-path rewriting or the
        /// component updates, and it registers the event in the aggregation levels.
        /// </summary>
        public uint AddNewAggEvent(string eventConfigurationFileName, ConfigurationParameterAndValueContainer eventConfigurations)
        {
            uint newEventConfId;

            string eventFolderPath = FENROBEXConfigurationManager.Instance.GetEventConfFolderPath();

            string eventConfFileName = Path.Combine(eventFolderPath, eventConfigurationFileName);
            eventConfFileName += EVENT_FILE_TYPE;
            EnsurePathInEventFolder(eventFolderPath, eventConfFileName);
            // The conflict check may change both the registered name and the full path to a "(n)"
            // variant before anything is stored.
            HandleConflictsInFileName(ref eventConfigurationFileName, eventFolderPath, ref eventConfFileName);

            this._eventConfigurationLock.EnterReadLock();
            try
            {
                newEventConfId = FindNewEventID();
            }
            finally
            {
                this._eventConfigurationLock.ExitReadLock();
            }

            //Add the event config ID to the event configurations
            ConfigurationParameterBase eventConfidParamBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_EV_CONFIGURATION_ID);
            // The container is changed in place, so the caller's container also receives the
            // allocated STD_EV_CONFIGURATION_ID.
            eventConfigurations[eventConfidParamBase] = new ConfigurationParameterAndValue(eventConfidParamBase,
                    new FENROBEX.Data.Common.Values.FENROBEXValue<uint>(newEventConfId, FENROBEXType.UINT4), FENROBEX.Data.Common.PQZStatus.OK, null);

            //Create the event
            ExploreAggregationConfiguration eventConf;
            try
            {
                eventConf = new ExploreAggregationConfiguration(eventConfigurations);
            }
            catch
            {
                // if ended with command other than editing(save) command, the event should not be completed
                throw new ErrorException(FENROBEX.Data.Common.PQZStatus.ADDING_A_NEW_EVENT_SHOULD_END_WITH_EDITING_COMMAND_TO_COMPLETE_IT, "");
            }

            this._eventConfigurationLock.EnterWriteLock();
            try
            {
                // The new ID goes into _eventsAggregationConfigurations only, never into
                // _eventsConfigurations.
                this._eventsAggregationConfigurations.Add(newEventConfId, eventConf);
                this._eventFileNameToEventConfigID.Add(eventConfigurationFileName, newEventConfId);
                this._configIDToDescription[newEventConfId] = eventConf.EventDesc;
                // The current plain-event IDs are passed to AddEventToLevel together with the
                // level list, which is seeded with an empty set when it has no levels yet.
                List<uint> eventsConfigIds = this._eventsConfigurations.Keys.ToList<uint>();
                List<HashSet<uint>> eventAggregationConfLevels = this._eventAggregationConfLevels;
                if (eventAggregationConfLevels.Count == 0)
                {
                    eventAggregationConfLevels.Add(new HashSet<uint> { });
                }
                bool test;
                this.AddEventToLevel(eventConf, eventAggregationConfLevels, eventsConfigIds, out test);
            }
            finally
            {
                this._eventConfigurationLock.ExitWriteLock();
            }

            //Write the event.xml
            string xmlTxt = PQZxmlWriter.WriteParameterAndValueContainer(eventConfigurations, false, false, null);
            File.WriteAllText(eventConfFileName, xmlTxt);

            return newEventConfId;
        }

        /// <summary>
        /// Makes the name unique on disk by appending "(1)", "(2)" and so on until no file with the
        /// extension constant exists, and updates both ref arguments. For example, if "Sag" and
        /// "Sag(1)" both exist, the first check moves to "Sag(1)" with cnt 2, and the loop then
        /// tries "Sag(2)". If no file exists, both arguments are left unchanged.
        /// </summary>
        private void HandleConflictsInFileName(ref string eventConfigurationFileName, string eventFolderPath, ref string eventConfFileFullPath)
        {
            int cnt = 1;
            // Suffixes are always added to the original base name, so the result is "Sag(2)" and
            // not "Sag(1)(2)".
            string baseFileName = eventConfigurationFileName;

            // checking conflict for the file name
            if (File.Exists(eventConfFileFullPath))
            {
                eventConfigurationFileName = baseFileName + "(" + cnt.ToString() + ")";
                eventConfFileFullPath = Path.Combine(eventFolderPath, eventConfigurationFileName);
                eventConfFileFullPath = eventConfFileFullPath + EVENT_FILE_TYPE;
                cnt++;
            }
            // checking conflict again for the file name
            if (File.Exists(eventConfFileFullPath))
            {
                do
                {
                    eventConfigurationFileName = baseFileName + "(" + cnt.ToString() + ")";
                    eventConfFileFullPath = Path.Combine(eventFolderPath, eventConfigurationFileName);
                    eventConfFileFullPath = eventConfFileFullPath + EVENT_FILE_TYPE;
                    cnt++;
                } while (File.Exists(eventConfFileFullPath));
            }
        }

        /// <summary>
        /// Stores an event configuration received as XML text under the given file name, either as
        /// a new event or by replacing the event already saved in that file, and then raises a
        /// system event naming the file. Unlike the other add methods, no extension is appended to
        /// eventConfigurationFileName, so it must already include one.
        /// </summary>
        public void AddEventConfigurationFromFile(string eventConfigurationFileName, string eventConfiguration, string userName)
        {
            uint newEventConfId;

            string eventFolderPath = FENROBEXConfigurationManager.Instance.GetEventConfFolderPath();
            string eventConfiguratonFileName = Path.Combine(eventFolderPath, eventConfigurationFileName);
            EnsurePathInEventFolder(eventFolderPath, eventConfiguratonFileName);

            bool isNewEventConfigurationReplacingExisting = false;
            // In case file with that name already exists, store the event with this event id
            if (File.Exists(eventConfiguratonFileName))
            {
                isNewEventConfigurationReplacingExisting = true;
                // read event conf id
                string eventConfig = File.ReadAllText(eventConfiguratonFileName);
                try
                {
                    newEventConfId = PQZxmlReader.ReadConfigurationAndValueContainer(eventConfig, null).GetConfigurationValue<uint>(StandardConfigurationEnum.STD_EV_CONFIGURATION_ID);
                }
                catch
                {
                    throw new ErrorException(FENROBEX.Data.Common.PQZStatus.ADDING_A_NEW_EVENT_SHOULD_END_WITH_EDITING_COMMAND_TO_COMPLETE_IT, "");
                }
            }
            else
            {
                this._eventConfigurationLock.EnterReadLock();
                try
                {
                    newEventConfId = FindNewEventID();
                }
                finally
                {
                    this._eventConfigurationLock.ExitReadLock();
                }
            }

            // This is a plain text search. If the XML does not mention the ID parameter, an ID
            // item is added right after the closing NumOfParameters tag. Otherwise the XML is
            // parsed, the ID is overwritten and the text is regenerated.
            int foundCmdTag = eventConfiguration.IndexOf("STD_EV_CONFIGURATION_ID");
            if (foundCmdTag == -1) // adding the parameter sent to save the event ID
            {
                int foundPos = eventConfiguration.IndexOf("</NumOfParameters>");
                // The inserted item holds the resolved ID. For example, for ID 42 its Values
                // element is "42".
                eventConfiguration = eventConfiguration.Insert(foundPos + "</NumOfParameters>".Length, "<Item> <Name>STD_EV_CONFIGURATION_ID</Name> <Status>OK</Status> <NumOfValues>1</NumOfValues> <Values>" + newEventConfId.ToString() + "</Values> </Item>");
            }
            else // in case the command contains the event ID parameter, it must be overwritten with the same event id fetched from the actual event file if exists, so that it could be updated
            {
                ConfigurationParameterBase eventConfidParamBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_EV_CONFIGURATION_ID);
                ConfigurationParameterAndValueContainer evConfValuesContainer = PQZxmlReader.ReadConfigurationAndValueContainer(eventConfiguration, null);
                evConfValuesContainer[eventConfidParamBase] = new ConfigurationParameterAndValue(eventConfidParamBase,
                        new FENROBEX.Data.Common.Values.FENROBEXValue<uint>(newEventConfId, FENROBEXType.UINT4), FENROBEX.Data.Common.PQZStatus.OK, null);

                // When the ID is overwritten, the text comes from PQZxmlWriter, so it is not run
                // through the indented reformatting further down.
                eventConfiguration = PQZxmlWriter.WriteParameterAndValueContainer(evConfValuesContainer, false, false, null);
            }

            //Create the event
            ExploreEventConfiguration eventConf = null;
            ExploreAggregationConfiguration aggEventConf = null;
            try
            {
                ConfigurationParameterAndValueContainer paramAndValueContainer = PQZxmlReader.ReadConfigurationAndValueContainer(eventConfiguration, null);
                // Whether the configuration is an aggregation event is decided only by the
                // presence of EV_AGG_EVENT_CLASS. The same resolved ID is then set on whichever
                // object is built.
                if (paramAndValueContainer.Contains(StandardConfigurationEnum.EV_AGG_EVENT_CLASS))
                {
                    aggEventConf = new ExploreAggregationConfiguration(paramAndValueContainer);
                    aggEventConf.ConfigurationID = newEventConfId;
                }
                else
                {
                    eventConf = new ExploreEventConfiguration(paramAndValueContainer);
                    eventConf.ConfigID = newEventConfId;
                }
            }
            catch
            {
                throw new ErrorException(FENROBEX.Data.Common.PQZStatus.ADDING_A_NEW_EVENT_SHOULD_END_WITH_EDITING_COMMAND_TO_COMPLETE_IT, "");
            }

            this._eventConfigurationLock.EnterWriteLock();
            try
            {
                if (eventConf != null)
                {
                    // A replacement uses the indexer so that the existing key does not make Add
                    // throw. A new ID uses Add.
                    if (isNewEventConfigurationReplacingExisting)
                    {
                        this._eventsConfigurations[newEventConfId] = eventConf;
                    }
                    else
                    {
                        this._eventsConfigurations.Add(newEventConfId, eventConf);
                    }
                    this._configIDToDescription[newEventConfId] = eventConf.EventDesc;
                }
                else
                {
                    if (isNewEventConfigurationReplacingExisting)
                    {
                        this._eventsAggregationConfigurations[newEventConfId] = aggEventConf;
                    }
                    else
                    {
                        this._eventsAggregationConfigurations.Add(newEventConfId, aggEventConf);
                    }
                    this._configIDToDescription[newEventConfId] = aggEventConf.EventDesc;
                }

                // The indexer is used so that a name that is already present is overwritten and
                // does not throw.
                this._eventFileNameToEventConfigID[eventConfigurationFileName] = newEventConfId;
            }
            finally
            {
                this._eventConfigurationLock.ExitWriteLock();
            }

            // Only XML that had the ID item inserted by text is reformatted. It is loaded into an
            // XmlDocument and written out indented through a UTF-16 writer, which places the
            // inserted item on its own lines.
            if (foundCmdTag == -1) // adding the parameter sent to save the event ID, adding "\r\n" for output format
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.Unicode);
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(eventConfiguration);
                xmlTextWriter.Formatting = Formatting.Indented;
                xmlDoc.WriteContentTo(xmlTextWriter);
                xmlTextWriter.Flush();
                memoryStream.Flush();
                memoryStream.Position = 0;
                // The stream is rewound to position 0 after flushing. Without this, ReadToEnd
                // would start at the end of the written data and return an empty string.
                eventConfiguration = new StreamReader(memoryStream).ReadToEnd();
            }

            // The file is written after the maps are updated. For a replacement it overwrites the
            // existing file with the same name.
            File.WriteAllText(eventConfiguratonFileName, eventConfiguration);

            //Log an event ...
            SystemEvent systemEvent = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.USR_FENROBEX_COM_0002, TelroLor.PQZDateTime.UtcNowTelroLor, new List<string>() { eventConfigurationFileName }, 0x1E, string.Empty, userName, String.Empty, String.Empty, EventStatusEnum.UNACCEPTED_EVENT_OBJECT);
            FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
        }

        /// <summary>
        /// Updates an event by eventID, the event is updated based on eventnewConfigurations, the old configurations are updated to the new configurations.
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="eventnewConfigurations"></param>
        public void EditEvent(uint eventID, ConfigurationParameterAndValueContainer eventnewConfigurations)
        {
            // An empty result after the scan below means the ID has no registered file, and the
            // method then throws EVENT_CONFIGURATION_ERROR.
            string eventFileName = String.Empty;
            bool isFileOfAggEvents;
            this._eventConfigurationLock.EnterReadLock();
            try
            {
                // find event file name based on its id
                foreach (KeyValuePair<string, uint> eventFileNameToEventConfigIDPair in this._eventFileNameToEventConfigID)
                {
                    // The whole map is scanned without stopping early, so if several names map to
                    // the ID, the last one enumerated is used.
                    if (eventFileNameToEventConfigIDPair.Value == eventID)
                    {
                        eventFileName = eventFileNameToEventConfigIDPair.Key;
                    }
                }
                ExploreAggregationConfiguration existingAggEventConf;
                // The kind of event, plain or aggregation, is decided here under the read lock. It
                // picks which constructor is used later.
                isFileOfAggEvents = this._eventsAggregationConfigurations.TryGetValue(eventID, out existingAggEventConf);
            }
            finally
            {
                this._eventConfigurationLock.ExitReadLock();
            }

            if (String.IsNullOrEmpty(eventFileName))
            {
                throw new ErrorException(FENROBEX.Data.Common.PQZStatus.EVENT_CONFIGURATION_ERROR, "");
            }

            // Any folder part is stripped and the extension constant is removed and then appended
            // once, so names stored with or without the extension resolve to the same file. For
            // example, "Sag" and "Sag" plus the extension both become "Sag" plus the extension.
            eventFileName = Path.GetFileName(eventFileName).Replace(EVENT_FILE_TYPE, "") + EVENT_FILE_TYPE;

            string eventConfiguratonFileName = Path.Combine(FENROBEXConfigurationManager.Instance.GetEventConfFolderPath(), eventFileName);

            // read event conf. file based on event id
            string eventConfig;
            // The existing file is read from disk and not taken from memory, so it must still
            // exist. A missing file makes StreamReader throw.
            using (StreamReader streamReader = new StreamReader(eventConfiguratonFileName))
            {
                eventConfig = streamReader.ReadToEnd();
            }

            ConfigurationParameterAndValueContainer eventConfigurations = PQZxmlReader.ReadConfigurationAndValueContainer(eventConfig, null);

            // updating old event conf. data with new event conf. data 
            foreach (ConfigurationParameterAndValue paramAndVal in eventnewConfigurations.GetAllConfigurationsParameterAndValues())
            {
                // New values replace old ones parameter by parameter. Parameters that are absent
                // from eventnewConfigurations keep their values from the file.
                eventConfigurations[paramAndVal.ConfigurationParameter] = paramAndVal;
            }

            ExploreEventConfiguration eventConf = null;
            ExploreAggregationConfiguration aggEventConf = null;

            // construct event class with updated data
            if (!isFileOfAggEvents)
            {
                try
                {
                    eventConf = new ExploreEventConfiguration(eventConfigurations);
                }
                catch
                {
                    throw new ErrorException(FENROBEX.Data.Common.PQZStatus.ADDING_A_NEW_EVENT_SHOULD_END_WITH_EDITING_COMMAND_TO_COMPLETE_IT, "");
                }
                // The ID is set from the argument, so a STD_EV_CONFIGURATION_ID in the new values
                // does not change which in-memory entry is replaced.
                eventConf.ConfigID = eventID;
            }
            else
            {
                try
                {
                    aggEventConf = new ExploreAggregationConfiguration(eventConfigurations);
                }
                catch
                {
                    throw new ErrorException(FENROBEX.Data.Common.PQZStatus.ADDING_A_NEW_EVENT_SHOULD_END_WITH_EDITING_COMMAND_TO_COMPLETE_IT, "");
                }
                aggEventConf.ConfigurationID = eventID;
            }

            this._eventConfigurationLock.EnterWriteLock();
            try
            {
                // change event on Dictionary
                if (eventConf != null)
                {
                    // The entry is replaced through the indexer, so the ID keeps its place in the
                    // same dictionary it was found in.
                    this._eventsConfigurations[eventID] = eventConf;
                    this._configIDToDescription[eventID] = eventConf.EventDesc;
                }
                else
                {
                    this._eventsAggregationConfigurations[eventID] = aggEventConf;
                    this._configIDToDescription[eventID] = aggEventConf.EventDesc;
                }
            }
            finally
            {
                this._eventConfigurationLock.ExitWriteLock();
            }

            // update XML file
            string xmlTxt = PQZxmlWriter.WriteParameterAndValueContainer(eventConfigurations, false, false, null);
            File.WriteAllText(eventConfiguratonFileName, xmlTxt);
        }

        /// <summary>
        /// Deletes an event by eventID
        /// </summary>
        /// <param name="eventID"></param>
        public void DeleteEvent(uint eventID)
        {
            string eventFileName = String.Empty;
            this._eventConfigurationLock.EnterReadLock();
            try
            {
                // find the event File Name based on its id
                foreach (KeyValuePair<string, uint> eventFileNameToEventConfigIDPair in this._eventFileNameToEventConfigID)
                {
                    // As in EditEvent, the last name enumerated for the ID is the one that is
                    // removed.
                    if (eventFileNameToEventConfigIDPair.Value == eventID)
                    {
                        eventFileName = eventFileNameToEventConfigIDPair.Key;
                    }
                }
            }
            finally
            {
                this._eventConfigurationLock.ExitReadLock();
            }

            if (String.IsNullOrEmpty(eventFileName))
            {
                throw new ErrorException(FENROBEX.Data.Common.PQZStatus.EVENT_CONFIGURATION_ERROR, "");
            }

            List<FENROBEXPhysicalComponent> physicalComponents = SolsaVelsManager.Instance.GetPhysicalComponents(false);
            this._eventConfigurationLock.EnterWriteLock();
            try
            {
                ExploreAggregationConfiguration aggEvent;
                // The ID is removed from the aggregation dictionary if it is there, and otherwise
                // from the plain-event dictionary.
                if (this._eventsAggregationConfigurations.TryGetValue(eventID, out aggEvent))
                {
                    this._eventsAggregationConfigurations.Remove(eventID);
                }
                else
                {
                    this._eventsConfigurations.Remove(eventID);
                }
                // Removal is by the file name found in the scan, so any other name mapped to the
                // same ID stays in the map.
                this._eventFileNameToEventConfigID.Remove(eventFileName);
                this._configIDToDescription.Remove(eventID);

                foreach (var component in physicalComponents)
                {
                    // remove the event from the IDToCalculationDataInMsrPointMap in case the component had it as an active event
                    component.IDToCalculationDataInMsrPointMap.Remove(eventID);

                    // remove the event from the active events list
                    ListValuesContainer<uint> eventsConf;
                    if (component.TryGetLastConfiguration(StandardConfigurationEnum.CLCT_ACTIVE_EV_CONFIG_IDS, out eventsConf))
                    {
                        // SetConfiguration and the cancel call happen only for components whose
                        // active list actually held the ID.
                        if (eventsConf.Remove(eventID))
                        {
                            //add to the component parameter list to update
                            ConfigurationParameterAndValue configValue = new ConfigurationParameterAndValue(StandardConfigurationEnum.CLCT_ACTIVE_EV_CONFIG_IDS,
                            new FENROBEX.Data.Common.Values.FENROBEXValue<ListValuesContainer<uint>>(new ListValuesContainer<uint>(eventsConf), FENROBEXType.VUINT4), null);
                            component.SetConfiguration(configValue, TelroLor.PQZDateTime.UtcNowTelroLor, "");

                            //need to cancel events at AggEventManager
                            component.UpdateToCancelPQEvent(new List<uint>() { eventID });
                        }
                    }
                }

                // The ID is removed from every level set. The levels are not rebuilt here; the
                // flag below marks them for rebuilding.
                foreach (HashSet<uint> eventAggregationConfLevel in this._eventAggregationConfLevels)
                {
                    eventAggregationConfLevel.Remove(eventID);
                }

                this._isNeedToRebuildEventLevels = true;
            }
            finally
            {
                this._eventConfigurationLock.ExitWriteLock();
            }

            // delete the event file from the folder
            string eventConfiguratonFileName = Path.Combine(FENROBEXConfigurationManager.Instance.GetEventConfFolderPath(), eventFileName);
            // The extension constant is appended only when it is missing, so stored names in
            // either form reach the same file.
            if (!eventConfiguratonFileName.EndsWith(EVENT_FILE_TYPE))
            {
                eventConfiguratonFileName += EVENT_FILE_TYPE;
            }

            // An absent file is not an error here. The in-memory removal above has already taken
            // place.
            if (File.Exists(eventConfiguratonFileName))
            {
                File.Delete(eventConfiguratonFileName);
            }
        }

        /// <summary>
        /// Builds the default companion aggregation event: confID becomes its own
        /// STD_EV_CONFIGURATION_ID and aggEventAConfID its EV_AGG_CONFIGURATION_ID. The class flag,
        /// recording flag and system-event flag take fixed values. The filled container is returned
        /// through the out argument so that the caller can save exactly what was used to build the
        /// object.
        /// </summary>
        private ExploreAggregationConfiguration GetDefaultAggEvent(uint confID, uint aggEventAConfID, ushort eventClass,
                                                                    string description, out ConfigurationParameterAndValueContainer aggEventConfAndValContainer)
        {
            // create the parameters and values container and adding the parameters and its value
            aggEventConfAndValContainer = new ConfigurationParameterAndValueContainer();
            aggEventConfAndValContainer.AddParamWithValue<uint>(StandardConfigurationEnum.STD_EV_CONFIGURATION_ID, confID);
            aggEventConfAndValContainer.AddParamWithValue<uint>(StandardConfigurationEnum.EV_AGG_CONFIGURATION_ID, aggEventAConfID);
            aggEventConfAndValContainer.AddParamWithValue<byte>(StandardConfigurationEnum.EV_AGG_EVENT_CLASS, 1);
            aggEventConfAndValContainer.AddParamWithValue<byte>(StandardConfigurationEnum.EV_AGG_RECORDING_EVENT, 0);
            aggEventConfAndValContainer.AddParamWithValue<ushort>(StandardConfigurationEnum.STD_EV_CLASS, eventClass);
            aggEventConfAndValContainer.AddParamWithValue<byte>(StandardConfigurationEnum.EV_AGG_IS_SYSTEM_EVENT, 1);
            aggEventConfAndValContainer.AddParamWithValue<string>(StandardConfigurationEnum.EV_DESC, description);

            return new ExploreAggregationConfiguration(aggEventConfAndValContainer);
        }

        /// <summary>
        /// Gets event conf. by eventID
        /// </summary>
        /// <param name="eventID"></param>
        /// <returns></returns>
        public ConfigurationParameterAndValueContainer GetEventConfigurations(uint eventID)
        {
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();

            this._eventConfigurationLock.EnterReadLock();
            try
            {
                ExploreEventConfiguration eventConf;
                // Plain events are checked first, so if an ID were in both dictionaries the plain
                // event's configurations would be returned.
                if (this._eventsConfigurations.TryGetValue(eventID, out eventConf))
                {
                    container = eventConf.Configurations;
                    // breaking if condition, Return event conf. parameters 
                    return container;
                }
                ExploreAggregationConfiguration aggEvent;
                if (this._eventsAggregationConfigurations.TryGetValue(eventID, out aggEvent))
                {
                    container = aggEvent.Configurations;
                }
            }
            finally
            {
                this._eventConfigurationLock.ExitReadLock();
            }

            // return an empty container when the event is not found
            return container;
        }

        /// <summary>
        /// Reports whether a file with exactly this name exists in the event folder. The name is
        /// used as given, with no extension appended and no "(n)" variants checked, and a path
        /// outside the folder throws EVENT_CONFIGURATION_ERROR.
        /// </summary>
        public void IsEventFileNameAlreadyExist(string eventConfigurationFileName, out bool isExactEventFileNameAlreadyExist)
        {
            isExactEventFileNameAlreadyExist = false;

            string eventFolderPath = FENROBEXConfigurationManager.Instance.GetEventConfFolderPath();
            string eventConfiguratonFileName = Path.Combine(eventFolderPath, eventConfigurationFileName);
            EnsurePathInEventFolder(eventFolderPath, eventConfiguratonFileName);

            // In case file with that name already exists
            if (File.Exists(eventConfiguratonFileName))
            {
                isExactEventFileNameAlreadyExist = true;
            }
            else
            {
                isExactEventFileNameAlreadyExist = false;
            }
        }

        #endregion
    }
}
