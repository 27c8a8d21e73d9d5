/*
 * Presents and edits the group setup of a G3 controller. Each group is bound to one selectable
 * component/feeder pair, a set of digital-output channels and a reactive-power warning percentage.
 * The constructor collects the selectable pairs from the server. LoadConfigurationImpl reads the
 * installed group count and the stored G3_GroupConfigurations string list, creates one group view
 * model per group and preselects the stored pair. LoadDOChannelsAsync fills a group's channel list
 * from the electrical map of its selected component, and GetUpdatedValues writes the groups back
 * in the same "group#compID_feeder#channels#percent" form. Server calls run on background tasks,
 * and the bound collections are changed through the dispatcher captured in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.CommonUI.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    /// <summary>
    /// Overrides the list-configuration base to load, detect changes in and serialize the G3 group
    /// list instead of a plain parameter list.
    /// </summary>
    public class G3OverviewConfigurationViewModel : ListConfigurationViewModel
    {
        #region Members

        private bool _isNeedToRefresh;   
        private bool _isInRefresh; 
        /// <summary>
        /// Dispatcher of the thread that ran the constructor; background tasks in this class use
        /// Invoke on it before touching collections or properties that the view binds to.
        /// </summary>
        private Dispatcher _dispatcher;
        private ObservableCollection<ComponentWithFeederViewModel> _componentWithFeeders;  
        private ObservableCollection<G3GroupsComponentWithFeederViewModel> _groupsWithComponentAndFeeders;
        /// <summary>
        /// Server resolved from Configuration.ServerKey; its composite key addresses every
        /// configuration and electrical-map request made here.
        /// </summary>
        private Server _s;
        /// <summary>
        /// Component whose G3_GroupsInstalled and G3_GroupConfigurations values are read; it stays
        /// Guid.Empty when the configuration holds no component.
        /// </summary>
        private Guid _g3CompID;
        /// <summary>
        /// Set inside the dispatcher callback of LoadConfigurationImpl and read after that callback
        /// finishes, to choose between the Error and Normal visual states.
        /// </summary>
        private bool _connectionError;
        private string _warningMessage = string.Empty;
        /// <summary>
        /// Raised by OnSelectionChanged and cleared by GetUpdatedValues, so IsConfigurationChanged
        /// reports a pending edit even when no group flag is set.
        /// </summary>
        private bool _selectionHasChanged; 
        private string _modelCodeGroup1 = string.Empty;
        private string _modelCodeGroup2 = string.Empty;
        #endregion 
        #region Constructors
        public G3OverviewConfigurationViewModel(BaseDataSourceConfiguration configuration, string groupName, Dispatcher dispatcher) : base(configuration, groupName, dispatcher)
        {
            ShowExport = false;
            _selectionHasChanged = false;
            GroupsWithComponentAndFeeders = new ObservableCollection<G3GroupsComponentWithFeederViewModel>();
            AvailableComponentWithFeeders = new ObservableCollection<ComponentWithFeederViewModel>();
            WarningMessage = string.Empty;
            // Captures the current dispatcher instead of the dispatcher argument, which is only
            // passed to the base class.
            _dispatcher = Dispatcher.CurrentDispatcher;
            Server s = ConfigurationService.GetServer(Configuration.ServerKey);
            _connectionError = false;
            _s = s;
            _g3CompID = Guid.Empty;
            // Builds the shared list of choices that every group offers in its selector.
            var allComps = s.GetAllComponents();
            foreach (var curComponent in allComps)
            {
                ComponentUnitTypeEnum unitType;
                // Takes a component when TryGetUnitType succeeds with IPS_EQUIPMENT, or when
                // unitType holds IPS_UNIT, FSC_Unit or FSC_Equipment.
                if (curComponent.TryGetUnitType(out unitType) == true && unitType == ComponentUnitTypeEnum.IPS_EQUIPMENT || (unitType == ComponentUnitTypeEnum.IPS_UNIT || unitType == ComponentUnitTypeEnum.FSC_Unit || unitType == ComponentUnitTypeEnum.FSC_Equipment))
                {
                    // FSC units and equipment get a single entry with feeder number 1 and the
                    // plain virtual name.
                    if (unitType == ComponentUnitTypeEnum.FSC_Unit || unitType == ComponentUnitTypeEnum.FSC_Equipment)
                    {
                        string curCompName = curComponent.GetVirtualName();
                        AvailableComponentWithFeeders.Add(new ComponentWithFeederViewModel(new ServerCompositeKeyCUI(s.URL, s.ID), new ServerCompositeKeyCUI(s.RootServer.URL, s.RootServer.ID),
                            curComponent.ID, curCompName, 1, unitType.ToString(), null));
                    }
                    else
                    {
                        // IPS components get one entry per feeder, keyed by the feeder number, so
                        // a component with three feeders adds three choices.
                        var allFeeders = curComponent.GetFeedersAndNames();
                        foreach (var feeder in allFeeders)
                        {
                            // For example, a component named "Pump" with a feeder named "Main"
                            // shows as "Pump - Main".
                            string fullComponentName = curComponent.GetVirtualName() + " - " + feeder.Value;
                            AvailableComponentWithFeeders.Add(new ComponentWithFeederViewModel(new ServerCompositeKeyCUI(s.URL, s.ID), new ServerCompositeKeyCUI(s.RootServer.URL, s.RootServer.ID),
                                curComponent.ID, fullComponentName, feeder.Key, unitType.ToString(), null));
                        }
                    }
                }
            }

            var dsConf = Configuration as ComponentDataSourceConfiguration;
            if (dsConf != null && dsConf != null && dsConf.Components.Count() > 0)
            {
                // Only the first component of the data source is used as the G3 controller, even
                // if several are listed.
                Guid curRequiredComponentID = dsConf.Components.ToList().First();
                _g3CompID = curRequiredComponentID;
            }
            // Selection changes reload channels through the event handlers below rather than
            // through a base-class refresh.
            SupportRefreshOnSelection = false;
            _isNeedToRefresh = false;
        }
        #endregion Constructors
        #region Methods
        #endregion Methods
        #region eventHandler
        /// <summary>
        /// Handler attached to each group's SelectionChanged; it marks the group as edited and
        /// reloads its channels for the newly chosen component.
        /// </summary>
        public void LoadDOChannels(object sender, EventArgs ea)
        {
            if (sender != null)
            {
                G3GroupsComponentWithFeederViewModel curRes = sender as G3GroupsComponentWithFeederViewModel;
                if (curRes != null)
                {
                    // Flags the group as changed before the reload, so IsConfigurationChanged sees
                    // the edit while channels are still loading.
                    curRes.SetIsChanged(true);
                    LoadDOChannelsAsync(curRes);
                }
            }
        }

        /// <summary>
        /// Handler attached alongside LoadDOChannels in the installed-count branch of
        /// LoadConfigurationImpl; it records that some group's selection was edited.
        /// </summary>
        public void OnSelectionChanged(object sender, EventArgs ea)
        {
            if (sender != null && sender is G3GroupsComponentWithFeederViewModel)
            {
                _selectionHasChanged = true;
            }
        }

        /// <summary>
        /// Reports invalid input when any group carries a non-empty Error text; an empty or null
        /// group list counts as valid.
        /// </summary>
        public override bool HasInvalidValues()
        {
            if (GroupsWithComponentAndFeeders != null)
            {
                foreach (var curRes in GroupsWithComponentAndFeeders)
                {
                    if (string.IsNullOrEmpty(curRes.Error) == false)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Refreshes the digital-output channels of one group in two steps: it fetches the selected
        /// component's electrical map and the stored group list in the background, then rebuilds
        /// the channel list on the dispatcher. Channels stored for this group are marked as
        /// selected.
        /// </summary>
        private void LoadDOChannelsAsync(G3GroupsComponentWithFeederViewModel groupCompWithFeeder)
        {
            // Runs on the calling thread, which here is the dispatcher thread, so old channels
            // vanish at once; if the map request fails, the list stays empty.
            groupCompWithFeeder.AvailableDOChannels.Clear();
            Task.Run(async () =>
            {
                //Collection AvailableDOChannels cannot be modified from different thread! 
                //Nedded additional invoke to dispatcher or async method
                 var curRes = await ConfigurationService.GetElectricalMap(_s.GetServerCompositeKey(), new Dictionary<ServerCompositeKey, IEnumerable<Guid>>()
                        {
                            {   _s.GetServerCompositeKey() , new List<Guid> { groupCompWithFeeder.SelectedComponentWithFeeder.CompID } }
                        });
                        // Continues only with a successful, non-empty map response; otherwise the
                        // group is left with no channels.
                        if (curRes.ResponseStatus == PQZStatus.OK && curRes.Response != null && curRes.Response.Count() > 0)
                        {
                            ListValuesContainer<string> groupConfs = new ListValuesContainer<string>();
                            List<uint> curChosenChannels = new List<uint>();
                            // Reads the stored group list again so that channels saved earlier can
                            // be marked as selected.
                            var configRes = await ConfigurationService.GetInstantConfigurations(_s.GetServerCompositeKey(), _g3CompID, new List<ConfigurationParameterBase>() { new CustomConfiguration("G3_GroupConfigurations", FENROBEXType.VSTRING) });
                            // Warns when the controller holds more group entries than the groups
                            // shown, for example three stored entries against two groups.
                            if (configRes.ResponseStatus == PQZStatus.OK && configRes.Response != null &&
                                configRes.Response.TryGetConfigurationValue(new CustomConfiguration("G3_GroupConfigurations", FENROBEXType.VSTRING), out groupConfs) == true &&
                                GroupsWithComponentAndFeeders != null && GroupsWithComponentAndFeeders.Count < groupConfs.Count)
                            {
                                WarningMessage = TranslationManager.Instance.TranslateOrSetDefault("System_G3_Group_Configuration_InconsistencyWarningMessage", "There is an inconsistency between the number of groups configured at the controller \n and the configuration of groups at the component");
                            }

                            // Invoke is synchronous, so the background task waits until the
                            // channel list has been rebuilt on the dispatcher thread.
                            _dispatcher.Invoke(() =>
                            {
                            // Only the first map in the response is used, matching the single
                            // component that was requested.
                            var elMap = new SystemElectricalMap(curRes.Response.First().Value);

                            #region set available dochannels
                            List<uint> availableDOChannels;
                                // Preselection needs stored entries; without them every channel
                                // starts unselected.
                                if (groupConfs != null && groupConfs.Count > 0)
                                {
                                    try
                                    {
                                        // Matches the leading group number to the second word of
                                        // the group name, so the name "Group 2" selects the entry
                                        // that begins with "2#". A name without a space throws
                                        // here, and the catch below logs it.
                                        var curGroupConfRes = groupConfs.FirstOrDefault(x => x.ToString().Split('#')[0] == groupCompWithFeeder.GroupName.Split(' ')[1]);
                                        if (curGroupConfRes != null)
                                        {
                                            var arInfos = curGroupConfRes.ToString().Split('#');
                                            // An entry such as "2#<guid>_3#4,7#85" splits into
                                            // four fields: group number, component_feeder, channel
                                            // list and percentage. Fields 2 and 3 are only read
                                            // when at least four fields exist.
                                            if (arInfos != null && arInfos.Length > 3)
                                            {
                                                float curKoef;
                                                if (float.TryParse(arInfos[3], out curKoef))
                                                {
                                                    // A stored percentage that parses replaces the
                                                    // group's value. The group's changed flag is then
                                                    // cleared, because the value came from the
                                                    // controller.
                                                    groupCompWithFeeder.ReactivePowerWarningPercent = curKoef;
                                                    groupCompWithFeeder.ReactivePowerWarningPercentSTR = curKoef.ToString();
                                                    groupCompWithFeeder.SetIsChanged(false);
                                                }

                                                var arCompIDAndFeeder = arInfos[1].Split('_');
                                                if (arCompIDAndFeeder != null && arCompIDAndFeeder.Length > 1)
                                                {
                                                    // A malformed Guid throws here and ends the
                                                    // preselection for this group through the catch
                                                    // below.
                                                    Guid curCompID = new Guid(arCompIDAndFeeder[0].ToString());
                                                    uint curFeederID;
                                                    // A feeder text that fails to parse leaves
                                                    // curFeederID at 0, which then matches only a
                                                    // selection with feeder 0.
                                                    uint.TryParse(arCompIDAndFeeder[1].ToString(), out curFeederID);
                                                    // Stored channels apply only while the group still
                                                    // shows the stored component and feeder; after the
                                                    // user picks another pair, all channels start
                                                    // unselected.
                                                    if (curCompID == groupCompWithFeeder.SelectedComponentWithFeeder.CompID && curFeederID == groupCompWithFeeder.SelectedComponentWithFeeder.FeederID)
                                                    {
                                                        // With the example entry, channels 4 and 7 are
                                                        // collected; empty or non-numeric items are skipped.
                                                        foreach (var curDOStr in arInfos[2].Split(','))
                                                        {
                                                            uint curDoNumber;
                                                            if (uint.TryParse(curDOStr, out curDoNumber))
                                                                curChosenChannels.Add(curDoNumber);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        UILoggerUtils.LogException(ex);
                                    }
                                }
                            // Only DigitalOut channels of the map are offered; a map without them
                            // leaves the list empty.
                            if (elMap.TryGetChannelsByType(ChannelTypeEnum.DigitalOut, out availableDOChannels))
                            {
                                foreach (var curDOChannelNumber in availableDOChannels)
                                {
                                    string curDOChannelName = string.Empty;
                                    elMap.TryGetChannelName(curDOChannelNumber, out curDOChannelName);
                                    // An unnamed channel is shown by its number, for example "5".
                                    if (string.IsNullOrEmpty(curDOChannelName))
                                        curDOChannelName = curDOChannelNumber.ToString();
                                    bool curIsSelected = curChosenChannels.Contains(curDOChannelNumber);
                                    groupCompWithFeeder.AvailableDOChannels.Add(new DOChannelViewModel(curDOChannelNumber, curDOChannelName, curIsSelected));
                                }
                            }
                            #endregion set available dochannels 
                            });
                        }
            });
        }

        /// <summary>
        /// Reports a pending change when any group has its changed flag set or a selection was
        /// edited since the last GetUpdatedValues.
        /// </summary>
        public override bool IsConfigurationChanged()
        {
            foreach(var curGroup in GroupsWithComponentAndFeeders)
            {
                if(curGroup != null && curGroup.IsChanged == true)
                    return true;
            }
            if (_selectionHasChanged == true)
                return true;
            return false;
        }
        /// <summary>
        /// Serializes all groups into one G3_GroupConfigurations string list and wraps it as a
        /// change for the configured components. It also resets the change flags read by
        /// IsConfigurationChanged.
        /// </summary>
        public override ChangedConfigurationsBase GetUpdatedValues()
        {
            ConfigurationParameterAndValueContainer curContainer = new ConfigurationParameterAndValueContainer();
                CustomConfiguration curRequiredConf = new CustomConfiguration("G3_GroupConfigurations", FENROBEXType.VSTRING);
                ListValuesContainer<string> curAvailableValues = new ListValuesContainer<string>();


                for (int i = 0; i < GroupsWithComponentAndFeeders.Count; i++)
                {
                    var curSelectedComponentWithFeederItem = GroupsWithComponentAndFeeders[i].SelectedComponentWithFeeder;
                    // Groups without a selected component are left out, so the stored numbers can
                    // have gaps, such as entries for groups 1 and 3 only.
                    if (curSelectedComponentWithFeederItem != null)
                    {
                        Guid curCompID = curSelectedComponentWithFeederItem.CompID;
                        uint curFeederID = curSelectedComponentWithFeederItem.FeederID;
                        string curDoChannelsParams = string.Empty;
                        // Appends every selected channel followed by a comma, for example "3,5,".
                        foreach (var curAvailableDo in GroupsWithComponentAndFeeders[i].AvailableDOChannels)
                        {
                            if (curAvailableDo.IsSelected == true)
                                curDoChannelsParams += string.Format("{0},", curAvailableDo.ChannelNum);
                        }
                        if (string.IsNullOrEmpty(curDoChannelsParams) == false)
                            curDoChannelsParams = curDoChannelsParams.Trim(',');
                        float curKoef = GroupsWithComponentAndFeeders[i].ReactivePowerWarningPercent;
                        // Group number is the 1-based index. For index 0, component G, feeder 2,
                        // channels "3,5" and percentage 85, this gives "1#G_2#3,5#85", the layout
                        // that LoadConfigurationImpl and LoadDOChannelsAsync parse.
                        curAvailableValues.Add(string.Format("{0}#{1}_{2}#{3}#{4}", i + 1, curCompID, curFeederID, curDoChannelsParams, curKoef));
                        // Clears the group's flag as soon as its entry is written, so
                        // IsConfigurationChanged reports false after the values are taken.
                        GroupsWithComponentAndFeeders[i].SetIsChanged(false);
                           
                    }
                }
                // The selection flag is cleared as well, even for groups that were skipped above.
                _selectionHasChanged = false;
                // The whole list is sent as one VSTRING value under the single parameter
                // G3_GroupConfigurations.
                FENROBEXValue<ListValuesContainer<string>> value = new FENROBEXValue<ListValuesContainer<string>>(curAvailableValues, FENROBEXType.VSTRING);
                curContainer.Add(curRequiredConf, value);
                ComponentChangedConfiguration curChangedConfig = new ComponentChangedConfiguration();
                var curDataSourceConfig = Configuration as ComponentDataSourceConfiguration;
                curChangedConfig.ServerKey = Configuration.ServerKey;
                curChangedConfig.Group = Configuration.GroupCode;
                curChangedConfig.UpdatedValues = curContainer;
                // Requires Configuration to be a ComponentDataSourceConfiguration; the list copy
                // reads its Components directly.
                curChangedConfig.Components = new List<Guid>(curDataSourceConfig.Components);
                return curChangedConfig;

        }

        /// <summary>
        /// After a save, stores each channel's current selection as its OldValue baseline.
        /// </summary>
        public override void ApplyNewValues(IEnumerable<ConfigurationParameterBase> notUpdatedValues)
        {
            try
            {
                // The baseline moves only when the list of parameters left unapplied is present
                // and empty; a null list or any failed parameter leaves it as it was.
                if (notUpdatedValues != null && notUpdatedValues.Count() == 0)
                {
                    for (int i = 0; i < GroupsWithComponentAndFeeders.Count; i++)
                    {
                        foreach (var curAvailableDo in GroupsWithComponentAndFeeders[i].AvailableDOChannels)
                        {
                            curAvailableDo.OldValue = curAvailableDo.IsSelected;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

        }
        #endregion eventHandler


        #region Properties
        /// <summary>
        /// Replacing the collection raises a change notification; the constructor assigns it before
        /// any group is added.
        /// </summary>
        public ObservableCollection<G3GroupsComponentWithFeederViewModel> GroupsWithComponentAndFeeders
        {
            get { return _groupsWithComponentAndFeeders; }
            set
            {
                _groupsWithComponentAndFeeders = value;
                RaisePropertyChanged("GroupsWithComponentAndFeeders");
            }
        }

        /// <summary>
        /// One shared instance is passed to every group, so all groups offer the same
        /// component/feeder choices.
        /// </summary>
        public ObservableCollection<ComponentWithFeederViewModel> AvailableComponentWithFeeders { get; private set; }

        /// <summary>
        /// Shown in the view; set when the stored group list is inconsistent or when the installed
        /// group count could not be read.
        /// </summary>
        public string WarningMessage
        {
            get
            {
                return _warningMessage;
            }
            set
            {
                _warningMessage = value;
                RaisePropertyChanged("WarningMessage");
            }
        }

        #endregion Properties 


        #region Overrides

        /// <summary>
        /// Reads the group count and stored group list from the G3 component and rebuilds the group
        /// view models on the dispatcher. Groups with a stored selection are preselected and get
        /// their channels loaded. The visual state ends as Loading, Normal or Error depending on
        /// the outcome.
        /// </summary>
        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            _connectionError = false;
            VisualState = WizardVisualState.Loading;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

            // The request runs on a worker thread so that awaiting it does not block the
            // dispatcher, which the inner Invoke needs in order to run.
            await Task.Run(async () =>
            {
                // Both values are read in one request: the installed group count and the stored
                // group list.
                var curRes = await ConfigurationService.GetInstantConfigurations(
                    _s.GetServerCompositeKey(), _g3CompID, new List<ConfigurationParameterBase>()
                        { new CustomConfiguration("G3_GroupsInstalled",FENROBEXType.UINT2),
                        new CustomConfiguration("G3_GroupConfigurations",FENROBEXType.VSTRING) });
                // Holds one parsed (group number, component ID, feeder) entry per valid stored
                // group.
                List<Tuple<int, Guid, uint>> groupToSelectedCompIDAndFeeder = new List<Tuple<int, Guid, uint>>();

                if (curRes.ResponseStatus == PQZStatus.OK)
                {
                    // A non-OK status skips this block; _connectionError stays false, so the state
                    // below ends as Normal with no groups added.
                    _dispatcher.Invoke(() =>
                    {
                        ListValuesContainer<string> groupConfs = null;
                        if (curRes.Response != null)
                        {
                            Guid selectedCompID = Guid.Empty;
                            this.VisualState = WizardVisualState.Normal;
                            this.NotificationMessage = string.Empty;
                            // A missing G3_GroupConfigurations value leaves groupConfs null, and
                            // no groups are preselected.
                            curRes.Response.TryGetConfigurationValue(new CustomConfiguration("G3_GroupConfigurations", FENROBEXType.VSTRING), out groupConfs);

                            try
                            {
                                if (groupConfs != null && groupConfs.Count > 0)
                                {
                                    foreach (var curGroupConf in groupConfs)
                                    {
                                        // Each entry is parsed in its own try block, so one
                                        // malformed entry is logged and skipped without losing the
                                        // others.
                                        try
                                        {
                                            var arInfos = curGroupConf.ToString().Split('#');
                                            // Needs at least the group number and the
                                            // component_feeder field; the channel and percentage
                                            // fields are not read here.
                                            if (arInfos != null && arInfos.Length > 2)
                                            {
                                                var arCompIDAndFeeder = arInfos[1].Split('_');
                                                if (arCompIDAndFeeder != null && arCompIDAndFeeder.Length > 1)
                                                {
                                                    selectedCompID = new Guid(arCompIDAndFeeder[0].ToString());
                                                    uint curFeederID;
                                                    uint.TryParse(arCompIDAndFeeder[1].ToString(), out curFeederID);
                                                    // int.Parse throws on a non-numeric group number,
                                                    // which drops only this entry.
                                                    groupToSelectedCompIDAndFeeder.Add(new Tuple<int, Guid, uint>(int.Parse(arInfos[0]), selectedCompID, curFeederID));
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            UILoggerUtils.LogException(ex);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                UILoggerUtils.LogException(ex);
                            }

                            ushort curGroupCount;

                            // A readable group count decides how many groups are shown; a count of
                            // 0 shows none.
                            if (curRes.Response.TryGetConfigurationValue(new CustomConfiguration("G3_GroupsInstalled", FENROBEXType.UINT2), out curGroupCount) == true)
                            {
                                for (int i = 0; i < curGroupCount; i++)
                                {
                                    // Groups are named by the translated word and a 1-based
                                    // number, for example "Group 1"; LoadDOChannelsAsync later
                                    // recovers the number from the second word.
                                    GroupsWithComponentAndFeeders.Add(new G3GroupsComponentWithFeederViewModel(string.Format("{0} {1}", TranslationManager.Instance.TranslateOrSetDefault("System_G3_Group_Configuration_Group", "Group"), i + 1), AvailableComponentWithFeeders, 0, 85));
                                    // Looks up the stored entry whose number matches this group;
                                    // if several entries share a number, the first one is used.
                                    var selectedGroupCompIDAndFeeder = groupToSelectedCompIDAndFeeder.FirstOrDefault(x => x.Item1 == i + 1);
                                    if (groupToSelectedCompIDAndFeeder != null && selectedGroupCompIDAndFeeder != null)
                                    {
                                        // The stored pair is used only if it still exists among
                                        // the selectable choices built in the constructor.
                                        var availComponentCompWithFeeder = AvailableComponentWithFeeders.FirstOrDefault(x => x.CompID == selectedGroupCompIDAndFeeder.Item2 && x.FeederID == selectedGroupCompIDAndFeeder.Item3);
                                        if (availComponentCompWithFeeder != null)
                                        {
                                            GroupsWithComponentAndFeeders[i].SelectedComponentWithFeeder = availComponentCompWithFeeder;
                                            // Channels are loaded directly here, because the
                                            // handlers are attached only after this point.
                                            LoadDOChannelsAsync(GroupsWithComponentAndFeeders[i]);
                                        }
                                    }
                                    // Last() is the group just added; attaching the handlers after
                                    // the preselection keeps it from marking the group as changed.
                                    GroupsWithComponentAndFeeders.Last().SelectionChanged += LoadDOChannels;
                                    GroupsWithComponentAndFeeders.Last().SelectionChanged += OnSelectionChanged;
                                }
                                NotificationMessage = string.Empty;
                                VisualState = WizardVisualState.Normal;
                                // Leaves only the dispatcher callback; the final state is still
                                // set after the background task completes.
                                return;
                            }
                            else if (groupConfs != null && groupConfs.Count > 0)
                            {
                                // Without a group count, one group is created per stored entry,
                                // for example three groups for three entries.
                                for (int i = 0; i < groupConfs.Count; i++)
                                {
                                    GroupsWithComponentAndFeeders.Add(new G3GroupsComponentWithFeederViewModel(string.Format("{0} {1}", TranslationManager.Instance.TranslateOrSetDefault("System_G3_Group_Configuration_Group", "Group"), i + 1), AvailableComponentWithFeeders, 0, 85));

                                    var selectedGroupCompIDAndFeeder = groupToSelectedCompIDAndFeeder.FirstOrDefault(x => x.Item1 == i + 1);
                                    if(groupToSelectedCompIDAndFeeder != null && selectedGroupCompIDAndFeeder != null)
                                    {
                                        var availComponentCompWithFeeder = AvailableComponentWithFeeders.FirstOrDefault(x => x.CompID == selectedGroupCompIDAndFeeder.Item2 && x.FeederID == selectedGroupCompIDAndFeeder.Item3);
                                        if (availComponentCompWithFeeder != null)
                                        {
                                            GroupsWithComponentAndFeeders[i].SelectedComponentWithFeeder = availComponentCompWithFeeder;
                                            LoadDOChannelsAsync(GroupsWithComponentAndFeeders[i]);
                                        }
                                    }
                                    // Only the channel-reload handler is attached here; a
                                    // selection edit is still detected through the group's changed
                                    // flag set in LoadDOChannels.
                                    GroupsWithComponentAndFeeders.Last().SelectionChanged += LoadDOChannels;
                                }
                                NotificationMessage = string.Empty;
                                VisualState = WizardVisualState.Normal;
                                // The stored list came through but the group count did not, which
                                // is reported as the controller not responding.
                                WarningMessage = TranslationManager.Instance.TranslateOrSetDefault("System_G3_Group_Configuration_G3ControllerNotResponding", "G3 controller not responding");
                                return;
                            }
                            else
                            {
                                // With neither a count nor stored entries, the load is treated as
                                // a connection failure.
                                _connectionError = true;
                                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_DeviceConnectionState_DeviceFailedToConnect", "Failed to connect");
                                VisualState = WizardVisualState.Error;
                            }
                        }
                        
                    });
                }
            });

            // Runs after the background task and its synchronous Invoke have finished, so
            // _connectionError holds the result of this load.
            if (_connectionError)
            {
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_DeviceConnectionState_DeviceFailedToConnect", "Failed to connect");
                VisualState = WizardVisualState.Error;
            }
            else
            {
                NotificationMessage = string.Empty;
                VisualState = WizardVisualState.Normal;
            }
            // Marks the load as finished whether it ended in the Normal or the Error state.
            IsLoaded = true;
        }
        /// <summary>
        /// Left empty: parameters are loaded through LoadConfigurationImpl instead of from the
        /// header response.
        /// </summary>
        protected override void BuildParameters(Dictionary<string, ConfigurationParameterAndValueContainer> headerResponce)
        {

        }
        /// <summary>
        /// Reloads the configuration about once a second until the token is cancelled. Cancellation
        /// is noticed only after the current delay and load have finished.
        /// </summary>
        protected override async Task StartRefresh(CancellationToken ct)
        {
            while (ct.IsCancellationRequested == false)
            {
                // The delay gives the service time to apply newly written values before they are
                // read back.
                await Task.Delay(1000);  //wait for service to aplly new values!
                await LoadConfigurationImpl(Configuration);
                
            }
        }
        #endregion Overrides
    }
}
