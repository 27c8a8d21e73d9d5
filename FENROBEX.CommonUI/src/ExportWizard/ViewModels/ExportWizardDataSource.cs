using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.SelectedEvents;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.Triggers;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Translator;
using TelroLor;
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels
{
    /// <summary>
    /// Export Wizard Data Source abstract class. 
    /// The ExportWizard uses this data source to hold all task properties and get it's data from the inherited class.
    /// It allows to separate export wizard logic from the context - for example new task wizard, edit session wizard etc.
    /// </summary>
    public abstract class ExportWizardDataSource
    {
        #region *    Abstract Methods    *

        /// <summary>
        /// Returns true if no parameters were selected.
        /// </summary>
        public abstract bool IsNoParametersSelected();

        /// <summary>
        /// Creates the list of parameters descriptions for the summary.
        /// </summary>
        public abstract IEnumerable<string> CreateSummaryParametersList();

        #endregion

        #region *    Public Properties    *

        /// <summary>
        /// The Task Unique ID.
        /// </summary>
        public Guid TaskID { get; set; }
        /// <summary>
        /// The task name.
        /// </summary>
        public string TaskName { get; set; }
        /// <summary>
        /// True if all components are to be in one output file.
        /// </summary>
        public bool IsCombineOutputFile { get; set; }
        /// <summary>
        /// True if the send mode it multiple emails, might be false if notification email mode
        /// doest allow it, like in Edit Config.
        /// </summary>
        public bool SendMultipleEmails { get; set; }
        /// <summary>
        /// True if sending multiple emails is enabled.
        /// </summary>
        public bool IsEnabledMultipleEmails { get; set; }
        /// <summary>
        /// False if the output parameter values should be converted according to their different measurement units.
        /// </summary>
        public bool IsScaleUnits { get; set; }

        /// <summary>
        /// The task (session) working interval (How often in minutes).
        /// </summary>
        public string RunEvery { get; set; }

        /// <summary>
        /// The task output location (i.e.: PQ Server or FTP).
        /// </summary>
        public TaskOutputPathTypeEnum TaskOutputPathType { get; set; }

        /// <summary>
        /// The custom server output path.
        /// </summary>
        public string ServerCustomPath { get; set; }

        /// <summary>
        /// The FTP (only if TaskOutputPathType = FTP).
        /// </summary>
        public string FTPCustomPath { get; set; }

        /// <summary>
        /// The FTP username (only if the TaskOutputPathType = FTP).
        /// </summary>
        public string FTPUsername { get; set; }

        /// <summary>
        /// The FTP password (only if the TaskOutputPathType = FTP).
        /// </summary>
        public string FTPPassword { get; set; }

        /// <summary>
        /// True if Passive FTP is being used (only if the TaskOutputPathType = FTP).
        /// </summary>
        public bool IsUsingPassiveFTP { get; set; }

        /// <summary>
        /// True if an error was occured in the middle of the wizard.
        /// </summary>
        public bool IsGeneralErrorOccured { get; set; }

        /// <summary>
        /// The ordered selected tags map.
        /// </summary>
        public SortedTagMap SelectedTagsOrder { get; set; }

        /// <summary>
        /// Set to true by AddSelectedTagsFromDataSource once a saved task's tag selection has been
        /// restored into the tree.
        /// </summary>
        public bool DoWorkingInTagsSelectionMode { get; set; }

        /// <summary>
        /// The components that are to be affected by this Task.
        /// </summary>
        public HashSet<SelectedComponent> SelectedComponents { get; set; }

        /// <summary>
        /// Tags options.
        /// </summary>
        public HashSet<SelectedTag> SelectedTags { get; set; }

        /// <summary>
        /// True if the tags should be displayed.
        /// </summary>
        public bool DisplayTags { get; set; }

        /// <summary>
        /// The snapshot of the import wizard selection tree.
        /// </summary>
        public TaskSelectedComponentsAndTags RequestedSelectedComponentsAndTags { get; set; }

        /// <summary>
        /// Users's selected parameters from an existing task.
        /// An old task config does not hold them per component, so a task with multi selection
        /// of components will get a single set only.
        /// </summary>
        public HashSet<MeasurementParameterBase> TaskSelectedParametersFromExistingTask { get; set; }

        /// <summary>
        /// The specific provider definitions for each component.
        /// </summary>
        public Dictionary<Guid, SystemElectricalMappingByTime> SelectedComponentsElecricalMapping { get; set; }

        /// <summary>
        /// The selected components in the components tree.
        /// </summary>
        public HashSet<ComponentTreeItemViewModelCUI> SelectedTreeComponents { get; set; }

        /// <summary>
        /// The components tree.
        /// </summary>
        public TreeViewModelCUI ComponentsTree { get; set; }

        /// <summary>
        /// The root server from the new import ui. if no root servers, then null.
        /// It is checked before creating the export wizard.
        /// </summary>
        public ServerCUI RootServer { get; set; }

        /// <summary>
        /// The mediator between select comps and the export wizard select items containers.
        /// </summary>
        public SelectComponentsSelectedItemsDataSource SelectComponentsSelectedItemsDataSource { get; set; }

        /// <summary>
        /// The task trigger.
        /// </summary>
        public IPQSTrigger TaskTrigger { get; set; }

        /// <summary>
        /// Task start (running) time. (from the Wizard Trigger Page).
        /// </summary>
        public PQZDateTime RunningTime { get; set; }

        /// <summary>
        /// trigger type options - used for the wizard pages selection
        /// </summary>        
        public IEnumerable<TriggerType> TriggerTypeOptions { get; set; }

        /// <summary>
        /// Input events selection.
        /// </summary>
        public SelectedEventsWithMargins EventBaseSelectedEvents { get; set; }
        /// <summary>
        /// Output records selection.
        /// </summary>
        public SelectedEventsWithMargins EventRecordsSelectedEvents { get; set; }
        /// <summary>
        /// Output arrived event report selection.
        /// </summary>
        public SelectedEventsWithMargins EventLogSelectedEvents { get; set; }

        /// <summary>
        /// relevant custom events
        /// </summary>
        public List<Tuple<UInt32, string, EventClass, bool>> CustomEventConfigIdNameAndClass { get; set; }


        /// <summary>
        /// Records output type
        /// </summary>
        public ExportDataRecordsType ExportDataOutputRecordsType { get; set; }

        /// <summary>
        /// The export data start time this time is component time, calculated in the DateTime offset of the component related timezone
        /// (unlike the original UTC offset in whichn the start and end time were for the Download).
        /// </summary>
        public PQZDateTime DataStartTime { get; set; }
        /// <summary>
        /// The export data end time.
        /// This time is component time, calculated in the DateTime offset of the component related timezone
        /// (unlike the original UTC offset in whichn the start and end time were for the Download).
        /// </summary>
        public PQZDateTime DataEndTime { get; set; }
        /// <summary>
        /// The export data start time UTC
        /// </summary>
        public PQZDateTime DataStartTimeUTC { get; set; }
        /// <summary>
        /// The export data end time UTC
        /// </summary>
        public PQZDateTime DataEndTimeUTC { get; set; }

        /// <summary>
        /// if message recipients should get times and dates
        /// </summary>
        public bool IsIncludeDataTimesInSummary { get; set; }
        /// <summary>
        /// does the user set running time (if it is a single event system.
        /// </summary>
        public bool IsSpecificRunningTime { get; set; }

        /// <summary>
        /// should set the fields - especially for select events
        /// </summary>
        public bool IsConfFromInvestigation { get; set; }

        public FENROBEX.CommonUI.Enums.PowerFactorDisplayModeEnum PowerFactorDisplayMode { get; set; }

        public bool IsNeedOfEndTime { get; set; }

        public DateTime EndDateOfExeTime { get; set; }

        public bool IsExeTimeAndEndTimeError { get; set; }

        public TriggerType TriggerType { get; set; }

        public DateTime NextExecutionTime { get; set; }

        public bool IsSelectedTimeValid { get; set; }

        public TimeSpan TimeToChangeToGetValid { get; set; }

        public double WaitForDataInHours { get; set; }

        public bool IsSingleComponentSelection { get; set; }

        public bool IsLocalServer { get; set; }

        #endregion

        #region *    Notifications    *

        public bool NotificationRequiered { get; set; }

        public bool IsEnablePopups { get; set; }

        public bool IsEnableEmails { get; set; }

        public bool IsEnableSMSText { get; set; }

        public IEnumerable<string> Emails { get; set; }

        public IEnumerable<string> Phones { get; set; }

        #endregion

        #region *    Compliance and Output Settings    *

        public string ComplianceCode { get; set; }

        public Dictionary<ComplianceChapterEnum, bool> CompliancePrmToClientReqMap { get; set; }

        public Dictionary<string, bool> CompliancePrmCodeToClientGenericReqMap { get; set; }

        public bool PowerFreq { get; set; }

        public bool SupplyVoltVariation { get; set; }

        public bool FlickerSeverity { get; set; }

        public bool SupplyVoltUnbalance { get; set; }

        public bool HarmonicVoltage { get; set; }

        public bool THD { get; set; }

        public bool IsInitialStartTimeGiven { get; set; }

        public UTCOffsetType UTCOffsetTypeTask { get; set; }

        public string TimeZoneID { get; set; }

        public double ManualUTCOffset { get; set; }

        public DateTimeFormatMode DateTimeFormatMode { get; internal set; }

        public bool CreateComplianceSummary { get; set; }

        public bool CreateComplianceSummaryInLandscape { get; set; }

        public TimeFormats TimeFormat { get; set; }

        public object AdditionalData { get; set; }

        public bool RunOnlyOnTriggeredComponent { get; set; } = true;

        #endregion

        #region *    Compliance specific    *

        /// <summary>
        /// What to do in case that there are multiple PrimaryStart or PrimaryEnd events from multiple components.
        /// </summary>
        public StartEventTriggerType StartEventSelectedValue { get; set; } = StartEventTriggerType.UseFirstEvent;
        /// <summary>
        /// Indicating if Export to single file for each component.
        /// </summary>
        public FilePerComponentSettingEnum ComplianceSummaryFilePerComponent { get; set; } = FilePerComponentSettingEnum.FileForAllComponents;

        #endregion

        #region *    Constructor    *

        public ExportWizardDataSource()
        {
            // Collections are created here so a derived data source can add to them without null
            // checks; the property initializers above have already run by now.
            InitData();
        }

        #endregion

        #region *    Public Methods    *
        /// <summary>
        /// empties the selected trigger events collection.
        /// </summary>
        public void ClearUserEvents()
        {
        }

        /// <summary>
        /// set the initial start time, if no startTime is given. the wizard will set it to component current time.
        /// the sessionTimer will decide on next session time.
        /// </summary>
        /// <param name="startTimeTicks"></param>
        public void SetInitialStartTime(long startTimeTicks)
        {
            // Both flags are set together, so a given start time always counts as a user-chosen
            // running time.
            IsInitialStartTimeGiven = true;
            IsSpecificRunningTime = true;

            // The ticks are read as a PQZDateTime first, then shifted by the offset that applies
            // on that date. Applying the offset later would pick it for the wrong instant around a
            // daylight saving change.
            RunningTime = new PQZDateTime(startTimeTicks);

            PQZTimeSpan utcOffset = LocalizationSettings.Instance.UtcOffset.GetUtcOffset(new DateTime(RunningTime.TicksDateTimeFormat));
            // The offset is added, not subtracted, so the ticks are taken to be UTC and
            // RunningTime ends up in local time.
            RunningTime = RunningTime.AddPQZDateTimeTicks(utcOffset.TicksTelroLor);
        }

        /// <summary>
        /// Limits the component selection to only one. Usually in cases of per component setting selection - for change setting for example.
        /// </summary>
        /// <param name="setter">True sets,false clears the limit</param>
        public void LimitComponentSelection(bool setter)
        {
            // Even when the limit is cleared, the maximum is still reset to 1. A later call that
            // sets the limit without a count will then allow a single component.
            SelectComponentsSelectedItemsDataSource.IsSelectionLimited = setter;
            SelectComponentsSelectedItemsDataSource.MaximumComponentsInSelection = 1;
        }

        /// <summary>
        /// Limits the component selection to user defined number of possible components.
        /// </summary>
        /// <param name="setter">True sets,false clears the limit</param>
        /// <param name="maximumNumberOfComponents">The amount of agvailable components to select</param>
        public void LimitComponentSelection(bool setter, int maximumNumberOfComponents)
        {
            SelectComponentsSelectedItemsDataSource.IsSelectionLimited = setter;
            SelectComponentsSelectedItemsDataSource.MaximumComponentsInSelection = maximumNumberOfComponents;
        }
        #endregion

        #region *    Private Methods    *
        private void InitData()
        {
            // These defaults mean a new task uses single triggering, exports all records, includes
            // data times in the summary and starts with no error flags.
            WaitForDataInHours = 0.0;
            EventBaseSelectedEvents = new SelectedEventsWithMargins();
            EventRecordsSelectedEvents = new SelectedEventsWithMargins();
            EventLogSelectedEvents = new SelectedEventsWithMargins();
            SelectedComponents = new HashSet<SelectedComponent>();
            SelectedComponentsElecricalMapping = new Dictionary<Guid, SystemElectricalMappingByTime>();
            SelectedTags = new HashSet<SelectedTag>();
            // The mediator starts with null arguments. AddSelected*FromDataSource later fill it
            // through SetData and SetTagsData.
            SelectComponentsSelectedItemsDataSource = new SelectComponentsSelectedItemsDataSource(null, null);
            TaskSelectedParametersFromExistingTask = new HashSet<MeasurementParameterBase>();
            SelectedTreeComponents = new HashSet<ComponentTreeItemViewModelCUI>();
            Emails = new List<string>();
            Phones = new List<string>();
            IsSelectedTimeValid = true;
            TimeToChangeToGetValid = new TimeSpan(0);
            IsExeTimeAndEndTimeError = false;
            IsGeneralErrorOccured = false;
            IsInitialStartTimeGiven = false;
            IsIncludeDataTimesInSummary = true;
            TriggerType = TriggerType.None;
            // Only Single is offered until a derived source replaces the options list.
            TriggerTypeOptions = new List<TriggerType>() { TriggerType.Single };
            ExportDataOutputRecordsType = ExportDataRecordsType.PeriodicAndEvents;
        }

        /// <summary>
        /// Gets the translated parameter description.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <returns></returns>
        public string GetParameterDescription(MeasurementParameterBase param)
        {
            var item1 = param as CustomMeasurementParameter;
            if (item1 != null)
            {
                // Custom parameters carry a group key that goes through translation. Standard ones
                // carry an enum with its own Description. Any other type falls back to its raw
                // GroupCode.
                return TranslationManager.Instance.TranslateOrSetDefault(item1.Group, item1.Group);
            }

            var item2 = param as StandardMeasurementParameter;
            if (item2 != null)
            {
                return item2.Group.Description();
            }

            return param.GroupCode;
        }

        /// <summary>
        /// summary creation function for params lists
        /// </summary>
        /// <param name="paramsList"></param>
        /// <returns></returns>
        public IEnumerable<string> CreateParametersSet(HashSet<MeasurementParameterBase> paramsList)
        {
            // A HashSet drops duplicate group descriptions. For example, ten parameters in two
            // groups give two lines plus the empty one.
            var uniqueParams = new HashSet<string>();

            foreach (var param in paramsList)
            {
                uniqueParams.Add(GetParameterDescription(param));
            }
            //for the formatting
            uniqueParams.Add("");
            return uniqueParams;
        }

        /// <summary>
        /// summary creation function for events set
        /// </summary>
        /// <param name="eventsList"></param>
        /// <returns></returns>
        public IEnumerable<string> CreateEventsSet(List<EventClass> eventsList)
        {
            var uniqueEvents = new HashSet<string>();

            foreach (var eve in eventsList)
            {
                uniqueEvents.Add(eve.Description());
            }
            //for the formatting
            uniqueEvents.Add("");
            return uniqueEvents;

        }

        /// <summary>
        /// RequestedSelectedComponentsAndTags and its TagsTreeHierarchy must be set before this
        /// call. The first loop reads them with no null check, even though GetTagsMap allows null.
        /// </summary>
        public void AddSelectedTagsFromDataSource()
        {
            var tagsMap = this.ComponentsTree.SelectedServer.GetServerAvailableTags();
            var sortedTagsMap = new SortedTagMap();

            // select all tags selected by the snapshot taken by the export wizard
            foreach (var configParameter in RequestedSelectedComponentsAndTags.TagsTreeHierarchy.SelectedTagsOrder)
            {
                // Tag values and components come from the current server, not from the snapshot.
                // Only the order and the parameters come from the saved task.
                var valuesAndComponents = tagsMap.GetValuesAndComponents(configParameter);
                sortedTagsMap.AddTagConfiguration(configParameter, valuesAndComponents);
            }
            // The tree selection is applied before SelectedTagsOrder is stored, so the server
            // already reflects the restored tags.
            this.ComponentsTree.SelectedServer.SetSelection(sortedTagsMap, true);

            this.SelectedTagsOrder = sortedTagsMap;
            this.DoWorkingInTagsSelectionMode = true;

            var tagsTreeValues = GetTagsMap(RequestedSelectedComponentsAndTags);

            // the tags hierarchy, each tag with its first value
            var tagsHierarchy = new List<ConfigurationParameterAndValue>();
            foreach (var tagParameter in tagsTreeValues.SelectedTagsOrder)
            {
                // Each level of the hierarchy keeps only its first value, or null if the tag has
                // no values.
                tagsHierarchy.Add(new ConfigurationParameterAndValue(tagParameter, tagParameter.Details.Values.FirstOrDefault(), default(PQZStatus), null));
            }

            // rebuild the selected tags from the task tags
            SelectedTags.Clear();
            foreach (var tagsContainer in RequestedSelectedComponentsAndTags.Tags)
            {
                foreach (var tagParameter in tagsContainer.GetConfigurationParameters())
                {
                    // Only the first value of each tag parameter in a container is kept in the
                    // selected tag.
                    var tagValue = new ConfigurationParameterAndValue(tagParameter, tagsContainer.GetConfigurationParameterValues(tagParameter).FirstOrDefault(), default(PQZStatus), null);
                    SelectedTags.Add(new SelectedTag(tagValue, tagsHierarchy));
                }
            }

            // visualy select tag in tags tree.
            foreach (var item in ComponentsTree.RootServers)
            {
                var rootServer = item as ServerTreeItemViewModelCUI;
                if (rootServer != null && tagsTreeValues != null)
                {
                    // Every root server gets the same tag list, replacing whatever was shown there
                    // before.
                    rootServer.SelectedTags.Clear();
                    rootServer.SelectedTags.AddRange(tagsTreeValues.SelectedTagsOrder);
                    rootServer.DisplayTags = true;
                }
            }

            // force the global selection controller to jump to the new tags selection
            SelectComponentsSelectedItemsDataSource.SetTagsData(SelectedTags);
        }

        private SortedTagsAndValuesList GetTagsMap(TaskSelectedComponentsAndTags RequestedSelectedComponentsAndTags)
        {
            if (RequestedSelectedComponentsAndTags != null && RequestedSelectedComponentsAndTags.TagsTreeHierarchy != null)
            {
                return RequestedSelectedComponentsAndTags.TagsTreeHierarchy;
            }
            return null;
        }

        public void AddSelectedComponentsFromDataSource()
        {
            var editSelectedComponentMeasurementPoints = GetEditSelectedComponentsAndTagsFromDataSource(RequestedSelectedComponentsAndTags);
            // If there is no snapshot, or SelectedComponents is not a List, the helper returns
            // null and Count() throws here.
            if (editSelectedComponentMeasurementPoints.Count() > 0)
            {
                // select the active tags within the tag panel
                var groupForReturnComponentSelection = new List<SelectedComponent>();
                foreach (var item in ComponentsTree.RootServers)
                {
                    var rootServer = item as ServerTreeItemViewModelCUI;
                    if (rootServer != null)
                    {
                        foreach (var cmp in editSelectedComponentMeasurementPoints)
                        {
                            //get feeder component
                            var clientComponentTreeObj = rootServer.FindComponent(rootServer.ServerKey, cmp.SelectedCompID);
                            if (clientComponentTreeObj != null)
                            {
                                var singleComponentTreeObj = clientComponentTreeObj as SelectComponentsSingleFeederComponentTreeItemViewModelCUI;
                                if (singleComponentTreeObj != null)
                                {
                                    var element = new SelectedComponent(singleComponentTreeObj.ParentServerKey,
                                        singleComponentTreeObj.RootServerKey, singleComponentTreeObj.ComponentKey, singleComponentTreeObj.DisplayName, singleComponentTreeObj.FeederID, singleComponentTreeObj.UnitType);
                                    groupForReturnComponentSelection.Add(element);
                                }

                                var multiFeederComponentTreeObj = clientComponentTreeObj as SelectComponentsMultiFeedersComponentTreeItemViewModelCUI;
                                if (multiFeederComponentTreeObj != null)
                                {
                                    foreach (var children in multiFeederComponentTreeObj.Children)
                                    {
                                        var feederComponentTreeObj = children as SelectComponentsComponentFeederTreeItemViewModelCUI;
                                        if (feederComponentTreeObj != null)
                                        {
                                            // In a multi-feeder component, only the feeder whose
                                            // ID matches the saved FeederID is selected. Its name
                                            // is built as "component feeder".
                                            if (feederComponentTreeObj.FeederID == cmp.FeederID)
                                            {
                                                var element = new SelectedComponent(multiFeederComponentTreeObj.ParentServerKey,
                                                    multiFeederComponentTreeObj.RootServerKey, multiFeederComponentTreeObj.ComponentKey, multiFeederComponentTreeObj.DisplayName + " " + feederComponentTreeObj.DisplayName,
                                                    feederComponentTreeObj.FeederID, feederComponentTreeObj.UnitType);
                                                groupForReturnComponentSelection.Add(element);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The matches of every root server are handed over at once, since each call
                // replaces the mediator's data.
                SelectComponentsSelectedItemsDataSource.SetData(groupForReturnComponentSelection);


            }
        }

        private List<ComponentMeasurementPoint> GetEditSelectedComponentsAndTagsFromDataSource(TaskSelectedComponentsAndTags taskComponentsAndTags)
        {
            var collection = new List<ComponentMeasurementPoint>();
            var collectionTasksWizard = taskComponentsAndTags;
            if (collectionTasksWizard != null)
            {
                // The "as" cast gives null if the snapshot holds any other collection type. In
                // that case the empty default list is replaced by null.
                collection = collectionTasksWizard.SelectedComponents as List<ComponentMeasurementPoint>;
            }

            return collection;
        }
        #endregion
    }
}
