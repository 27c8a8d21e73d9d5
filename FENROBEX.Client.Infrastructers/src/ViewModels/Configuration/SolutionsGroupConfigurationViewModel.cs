/*
 * Builds a list of component feeders from one server, loads the stored solutions XML into view
 * models matched against that list, lets the user add and remove solutions, and writes the whole
 * list back as a single XML configuration value. The feeder list and the line diagram list are
 * passed as the same collection instances to every solution view model, so all solutions choose
 * from one shared source. The constructor must fill the feeder list before loading starts, because
 * loaded groups are matched against it. Loading is asynchronous and versioned, so only the latest
 * of several overlapping loads fills the list. After a save, ApplyNewValues turns the current
 * state into the baseline that IsConfigurationChanged compares against.
 */
#region Using Directives

using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.ElectricalDiagram;
using FENROBEX.Data.Solution;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Translator;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using Microsoft.Practices.Prism.Events;

#endregion

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    /// <summary>
    /// Edits the list of solutions stored on the server as one XML configuration value; each
    /// solution holds capacitor groups tied to a component feeder and may link to a line diagram.
    /// </summary>
    public class SolutionsGroupConfigurationViewModel : ListConfigurationViewModel
    {
        #region Members

        private bool _isNeedToRefresh;
        private bool _isInRefresh;
        /// <summary>
        /// Number of solutions present after the last load or successful save;
        /// IsConfigurationChanged compares the current count with it.
        /// </summary>
        private int _numberOfInitialSolutions;
        /// <summary>
        /// Incremented by each call to TryLoadExistingConfigurations; a load whose captured number
        /// no longer matches this field after its server reply stops without filling the list.
        /// </summary>
        private int _loadVersion;

        /// <summary>
        /// Captures the dispatcher of the thread running the constructor, not the dispatcher
        /// parameter, which goes to the base class.
        /// </summary>
        private Dispatcher _dispatcher;
        private ObservableCollection<ComponentWithFeederViewModel> _componentWithFeeders;
        private ObservableCollection<G3GroupsComponentWithFeederViewModel> _groupsWithComponentAndFeeders;
        /// <summary>
        /// Holds the server resolved in the constructor from the configuration's server key.
        /// </summary>
        private Server _s;
        private Guid _g3CompID;
        private bool _connectionError;
        private string _warningMessage;
        private bool _selectionHasChanged;
        private IConfigurationService _configurationService;
        #endregion

        public SolutionsGroupConfigurationViewModel(BaseDataSourceConfiguration configuration, string groupName, Dispatcher dispatcher)
            : base(configuration, groupName, dispatcher)
        {
            // Kept for LoadLineDiagrams; TryLoadExistingConfigurations resolves its own instance
            // from the service locator on each call.
            _configurationService = ServiceLocator.Current.GetInstance<IConfigurationService>();

            _numberOfInitialSolutions = 0;
            SolutionsList = new ObservableCollection<SolutionConfigurationViewModel>();
            ShowExport = false;
            _selectionHasChanged = false;

            _dispatcher = Dispatcher.CurrentDispatcher;

            // The server is resolved through the base class ConfigurationService with the edited
            // configuration's key; its URL and ID, and those of its root server, form the two
            // composite keys stored in each feeder entry.
            var server = ConfigurationService.GetServer(this.Configuration.ServerKey);
            _connectionError = false;

            _s = server;

            // Add is always enabled because its can-execute delegate is null; Delete is enabled
            // only while IsRowSelected finds a selected solution.
            ToolBarValuesCommands = new List<ICommand>
            {
                new ToolbarCommand(AddNewSolution, null, ToolbarButtonType.Add, null),
                new ToolbarCommand(RemoveSolution, IsRowSelected, ToolbarButtonType.Delete, null)
            };

            AvailableComponentWithFeeders = new ObservableCollection<ComponentWithFeederViewModel>();
            foreach (var component in server.GetAllComponents())
            {
                ComponentUnitTypeEnum compUnitType;
                // A component whose unit type cannot be read gets no entry at all, so groups saved
                // against it are dropped on the next load.
                if (component.TryGetUnitType(out compUnitType))
                {
                    if (compUnitType == ComponentUnitTypeEnum.B1000v1v2 ||
                        compUnitType == ComponentUnitTypeEnum.B1000v3)
                    {
                        var compVirtualName = component.GetVirtualName();
                        // B1000 units get a single entry with feeder ID 1; every other unit type
                        // gets one entry per feeder, named "component - feeder".
                        AvailableComponentWithFeeders.Add(new ComponentWithFeederViewModel(new ServerCompositeKeyCUI(server.URL, server.ID),
                           new ServerCompositeKeyCUI(server.RootServer.URL, server.RootServer.ID), component.ID, compVirtualName, 1,
                           compUnitType.ToString(), null));
                    }
                    else
                    {
                        // Each pair gives the feeder ID as its key and the feeder name as its
                        // value.
                        foreach (var kvPair in component.GetFeedersAndNames())
                        {
                            // Example: a component named X with feeders {1: A, 2: B} gives the
                            // entries "X - A" with feeder ID 1 and "X - B" with feeder ID 2.
                            var compVirtualName = component.GetVirtualName() + " - " + kvPair.Value;
                            AvailableComponentWithFeeders.Add(new ComponentWithFeederViewModel(new ServerCompositeKeyCUI(server.URL, server.ID),
                               new ServerCompositeKeyCUI(server.RootServer.URL, server.RootServer.ID), component.ID, compVirtualName, kvPair.Key,
                               compUnitType.ToString(), null));
                        }
                    }
                }
            }

            // Loading needs AvailableComponentWithFeeders filled first, because saved groups are
            // matched against that list and unmatched groups are dropped.
            TryLoadExistingConfigurations();

            // Each line diagram list change reloads everything, which clears SolutionsList and
            // discards unsaved edits.
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<RefreshLineDiagramsListEvent>().Subscribe(OnLineDiagramListChanged);

            // Set after loading has been started; the load itself does not depend on this flag.
            SupportRefreshOnSelection = false;
            _isNeedToRefresh = false;
        }

        /// <summary>
        /// The event arguments are not used; any change to the diagram list triggers the same full
        /// reload.
        /// </summary>
        private void OnLineDiagramListChanged(RefreshLineDiagramEventsArgs obj)
        {
            TryLoadExistingConfigurations();
        }

        /// <summary>
        /// This is async void, so callers cannot await it or catch its exceptions; failures are
        /// logged here instead.
        /// </summary>
        private async void LoadLineDiagrams(ServerCompositeKey serverKey)
        {
            FENROBEXResultStatusPair<IEnumerable<ElectricalDiagram>> resp;
            try
            {
                resp = await this._configurationService.GetElectricalDiagramsAsync(serverKey);

                // The await may resume off the UI thread, and the bound AvailableLineDiagrams
                // collection must only be changed on the dispatcher thread.
                Dispatcher.Invoke(() =>
                {
                    if (resp.ResponseStatus == PQZStatus.OK)
                    {
                        // The list is cleared only on success, so a failed request keeps the
                        // previous entries, including the initial empty placeholder.
                        AvailableLineDiagrams.Clear();

                        // Each diagram is shown under its DiagramName and is typed as an AutoCad
                        // file.
                        foreach (ElectricalDiagram diagram in resp.Response)
                        {
                            AvailableLineDiagrams.Add(new LineDiagramItemViewModel<ElectricalDiagram>(
                                diagram.DiagramName, diagram, FileExtensionType.AutoCad));
                        }
                    }
                });
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Async void: the solutions list is cleared at once but filled later, after the server
        /// replies, so callers see an empty list until then.
        /// </summary>
        public async void TryLoadExistingConfigurations()
        {
            // Example: the constructor starts load 1, then a diagram event starts load 2 before
            // load 1 gets its reply; load 1 sees that 1 no longer equals 2 and returns, so only
            // load 2 fills the list.
            var loadVersion = ++_loadVersion;
            try
            {
                if (SolutionsList != null)
                {
                    // Clearing happens before the await, so every overlapping load empties the
                    // list, but only the newest refills it.
                    SolutionsList.Clear();
                }
                _numberOfInitialSolutions = 0;

                var configurationSvc = ServiceLocator.Current.GetInstance<IConfigurationService>();
                if (configurationSvc != null)
                {
                    // Only server data source configurations are loaded; any other kind leaves the
                    // list empty and the baseline at zero.
                    ServerDataSourceConfiguration conf = this.Configuration as ServerDataSourceConfiguration;
                    if (conf != null)
                    {
                        var serverKey = conf.ServerKey;

                        try
                        {
                            // Not awaited, so the diagrams may still be loading when the solutions
                            // below are built; both share the same AvailableLineDiagrams
                            // collection, which fills in place.
                            LoadLineDiagrams(serverKey);
                        }
                        catch (Exception)
                        {
                        }

                        // The key must match the one written in GetUpdatedValues, otherwise a save
                        // and the next load would address different values.
                        var config = new CustomConfiguration("Solution_SolutionsConfiguration", FENROBEXType.XML);
                        var resp = await configurationSvc.GetInstantConfigurations(serverKey, new List<ConfigurationParameterBase>
                        {
                            config
                        });

                        if (loadVersion != _loadVersion)
                        {
                            return;
                        }

                        string solutionsXml;
                        // A missing, empty or failed configuration leaves the list empty and
                        // _numberOfInitialSolutions at zero.
                        if (resp.ResponseStatus == PQZStatus.OK && resp.Response != null && resp.Response.Count > 0 &&
                            resp.Response.TryGetConfigurationValue<string>(config, out solutionsXml) && !string.IsNullOrEmpty(solutionsXml))
                        {
                            // The XML is parsed into solution records, each with its own list of
                            // group records.
                            var solutions = SolutionXMLUtils.ReadXML(solutionsXml);
                            if (solutions != null && solutions.Count > 0 && SolutionsList != null)
                            {
                                foreach (var solution in solutions)
                                {
                                    // Every solution receives the same feeder and line diagram
                                    // collections, so entries added to them later, such as
                                    // diagrams arriving from the server, also appear in solutions
                                    // already built.
                                    SolutionConfigurationViewModel solutionMD = new SolutionConfigurationViewModel(solution.ID,
                                        solution.SolutionName,
                                        this.AvailableComponentWithFeeders,
                                        solution.NetworkVoltageNominal,
                                        AvailableLineDiagrams,
                                        solution.SelectedLineDiagram);

                                    if (solution.GroupsData != null && solution.GroupsData.Count > 0)
                                    {
                                        foreach (var groupData in solution.GroupsData)
                                        {
                                            // A group whose component and feeder pair is no longer
                                            // offered is skipped, so saving afterwards removes it
                                            // from the stored XML.
                                            if (groupData.ComponentAndFeederID != null && this.AvailableComponentWithFeeders != null && this.AvailableComponentWithFeeders.Count > 0)
                                            {
                                                // A group matches only when both the component ID
                                                // and the feeder ID are equal; for B1000 units the
                                                // feeder ID is always 1, as built in the
                                                // constructor.
                                                var componentWithFeeder = this.AvailableComponentWithFeeders.FirstOrDefault(x => x.CompID == groupData.ComponentAndFeederID.Item1 && x.FeederID == groupData.ComponentAndFeederID.Item2);
                                                if (componentWithFeeder != null)
                                                {
                                                    GroupConfigurationViewModel groupMD = new GroupConfigurationViewModel(groupData.ID,
                                                        groupData.GroupName,
                                                        this.AvailableComponentWithFeeders,
                                                        groupData.ReactivePowerNominal,
                                                        groupData.CapacitorNominal,
                                                        groupData.GroupWarningPercent,
                                                        componentWithFeeder);
                                                    // The matched entry is also set as the selection, so
                                                    // the group shows the same instance that is held in
                                                    // the shared feeder list.
                                                    groupMD.SelectedComponentAndFeeder = componentWithFeeder;
                                                    solutionMD.GroupsList.Add(groupMD);
                                                }
                                            }
                                        }

                                        if (solutionMD.GroupsList != null && solutionMD.GroupsList.Count > 0)
                                        {
                                            // Only set when at least one group survived; otherwise
                                            // NumberOfInitialGroups keeps its default.
                                            solutionMD.NumberOfInitialGroups = solutionMD.GroupsList.Count;
                                        }
                                    }

                                    // A solution is added even when it has no groups or all of its
                                    // groups were skipped.
                                    SolutionsList.Add(solutionMD);
                                }

                                // Baseline for IsConfigurationChanged; adding or removing a
                                // solution changes the count and is reported as a change.
                                _numberOfInitialSolutions = SolutionsList.Count;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // If an exception hits part way through, the solutions already added stay in the
                // list while the baseline stays zero, so IsConfigurationChanged then reports a
                // change.
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Only group values are checked; the first invalid group ends the search with true, and
        /// solutions whose GroupsList is null count as valid.
        /// </summary>
        public override bool HasInvalidValues()
        {
            if (SolutionsList != null)
            {
                foreach (var solution in SolutionsList)
                {
                    if (solution.GroupsList != null)
                    {
                        foreach (var group in solution.GroupsList)
                        {
                            if (group.HasInvalidValues())
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        #region Commands, Properties

        /// <summary>
        /// Holds the Add and Delete commands created in the constructor, in that order.
        /// </summary>
        public IEnumerable<ICommand> ToolBarValuesCommands { get; protected set; }

        /// <summary>
        /// Replacing the collection raises no change notification; AddNewSolution and
        /// RemoveSolution raise it by name instead.
        /// </summary>
        public ObservableCollection<SolutionConfigurationViewModel> SolutionsList { get; set; }
        public SolutionConfigurationViewModel SelectedSolution { get; set; }
        public ObservableCollection<ComponentWithFeederViewModel> AvailableComponentWithFeeders
        {
            get { return _availableComponentWithFeeders; }
            set
            {
                _availableComponentWithFeeders = value;
                RaisePropertyChanged("AvailableComponentWithFeeders");
            }
        }

        /// <summary>
        /// Starts with one entry that has an empty name; a successful diagram load clears the list,
        /// which removes this entry.
        /// </summary>
        public ObservableCollection<BaseNamedViewModel> AvailableLineDiagrams { get; set; } = new ObservableCollection<BaseNamedViewModel>()
        {
            new BaseNamedViewModel(String.Empty)
        };

        private ObservableCollection<ComponentWithFeederViewModel> _availableComponentWithFeeders;

        /// <summary>
        /// Serves as the can-execute check for the Delete toolbar command.
        /// </summary>
        private bool IsRowSelected()
        {
            if (SelectedSolution != null)
            {
                return true;
            }

            return false;
        }

        public void AddNewSolution()
        {
            // Example: existing IDs {1,3} give ID 2, and the new solution is named from the
            // translated caption and the ID, such as "Solution_2".
            int solID = GetFirstAvailableID();
            string baseSolName = TranslationManager.Instance.TranslateOrSetDefault("System_Solution_SolutionCaption", "Solution");

            if (SolutionsList != null)
            {
                // A new solution starts with a nominal voltage of 0, no selected line diagram and
                // the shared feeder and diagram lists.
                SolutionsList.Add(new SolutionConfigurationViewModel(solID, string.Format("{0}_{1}", baseSolName, solID),
                    AvailableComponentWithFeeders, 0, AvailableLineDiagrams, null));
            }

            // Raised whether or not a solution was added.
            RaisePropertyChanged("SolutionsList");
        }

        /// <summary>
        /// Returns the smallest positive ID not in use, so freed IDs are reused. Example: IDs
        /// {1,2,4} give 3; an empty list gives 1.
        /// </summary>
        public int GetFirstAvailableID()
        {
            List<int> ids = new List<int>();
            // Throws if SolutionsList is null, since it is enumerated without a check.
            foreach (SolutionConfigurationViewModel solutionConf in SolutionsList)
            {
                ids.Add(solutionConf.ID);
            }

            int freeId = 1;
            // Each step searches the whole ID list; the loop ends at the first gap or one past the
            // highest consecutive ID.
            while (ids.Contains(freeId))
            {
                freeId++;
            }

            return freeId;
        }

        public void RemoveSolution()
        {
            // Removing a solution frees its ID, which the next AddNewSolution reuses through
            // GetFirstAvailableID.
            if (SelectedSolution != null && SolutionsList != null && SolutionsList.Contains(SelectedSolution))
            {
                // SelectedSolution still refers to the removed item afterwards, so IsRowSelected
                // keeps returning true until the selection changes.
                SolutionsList.Remove(SelectedSolution);
            }

            RaisePropertyChanged("SolutionsList");
        }

        public override bool IsConfigurationChanged()
        {
            var res = false;

            // This reads SolutionsList.Count before the null check below, so it throws if
            // SolutionsList is null.
            if (_numberOfInitialSolutions != this.SolutionsList.Count)
            {
                return true;
            }

            // Once the count matches the baseline, the first solution that reports its own change
            // makes the whole group count as changed.
            if (this.SolutionsList != null && this.SolutionsList.Count > 0)
            {
                foreach (var solutionVM in this.SolutionsList)
                {
                    if (solutionVM.IsConfigurationChanged())
                    {
                        return true;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Rebuilds the whole XML from the current view models; nothing is merged with the stored
        /// value.
        /// </summary>
        public override ChangedConfigurationsBase GetUpdatedValues()
        {
            ConfigurationParameterAndValueContainer updated = new ConfigurationParameterAndValueContainer();

            // Same key and XML type as the load, so the value written here is what
            // TryLoadExistingConfigurations reads back.
            CustomConfiguration solutionsConfiguration = new CustomConfiguration("Solution_SolutionsConfiguration", FENROBEXType.XML);

            if (this.SolutionsList != null && this.SolutionsList.Count > 0)
            {
                List<SolutionConfigurations> solutionsForXML = new List<SolutionConfigurations>();
                foreach (var solutionVM in this.SolutionsList)
                {
                    SolutionConfigurations configForSolution = new SolutionConfigurations();
                    // The integer ID is copied as is, so the IDs handed out by GetFirstAvailableID
                    // persist across saves.
                    configForSolution.ID = solutionVM.ID;
                    float networkVoltageNominal;
                    // Text that does not parse as a float leaves the field at its default rather
                    // than failing the save.
                    if (float.TryParse(solutionVM.NetworkNominalVoltage, out networkVoltageNominal))
                    {
                        configForSolution.NetworkVoltageNominal = networkVoltageNominal;
                    }

                    configForSolution.SolutionName = solutionVM.SolutionName;
                    // A new UID is generated on every save, so UIDs are not stable between saves;
                    // the integer ID is what persists.
                    configForSolution.UID = Guid.NewGuid();

                    // A selection that is not a line diagram item, such as the initial empty
                    // entry, writes no diagram reference.
                    if (solutionVM.SelectedLineDiagram != null)
                    {
                        var electricalDiagramVM =
                            solutionVM.SelectedLineDiagram as LineDiagramItemViewModel<ElectricalDiagram>;
                        if (electricalDiagramVM != null && electricalDiagramVM.Diagram != null)
                        {
                            // The diagram ID is what the load later passes back to each solution
                            // view model as its selected line diagram.
                            configForSolution.SelectedLineDiagram = electricalDiagramVM.Diagram.ID;
                        }

                    }

                    // GroupsData is always set, even to an empty list, so every solution in the
                    // XML carries a groups list.
                    configForSolution.GroupsData = new List<GroupConfigurations>();
                    if (solutionVM.GroupsList != null && solutionVM.GroupsList.Count > 0)
                    {
                        foreach (var group in solutionVM.GroupsList)
                        {
                            GroupConfigurations configForGroup = new GroupConfigurations();
                            float capacitorNominal;
                            // Each numeric group field follows the same rule: text that does not
                            // parse leaves that field at its default instead of stopping the save.
                            if (float.TryParse(group.CapacitorNominal, out capacitorNominal))
                            {
                                configForGroup.CapacitorNominal = capacitorNominal;
                            }

                            configForGroup.GroupName = group.GroupName;
                            configForGroup.ID = group.ID;

                            float reactivePowerNominal;
                            if (float.TryParse(group.ReactivePowerNominal, out reactivePowerNominal))
                            {
                                configForGroup.ReactivePowerNominal = reactivePowerNominal;
                            }

                            float groupWarningPercent;
                            if (float.TryParse(group.GroupWarningPercent, out groupWarningPercent))
                            {
                                configForGroup.GroupWarningPercent = groupWarningPercent;
                            }

                            configForGroup.UID = Guid.NewGuid();

                            // A group with no selected feeder is saved without a component and
                            // feeder pair, and the next load skips it because that pair is null.
                            if (group.SelectedComponentAndFeeder != null)
                            {
                                configForGroup.ComponentAndFeederID = new Tuple<Guid, uint>(group.SelectedComponentAndFeeder.CompID,
                                    group.SelectedComponentAndFeeder.FeederID);
                            }

                            configForSolution.GroupsData.Add(configForGroup);
                        }
                    }

                    solutionsForXML.Add(configForSolution);
                }

                if (solutionsForXML != null && solutionsForXML.Count > 0)
                {
                    var configXML = SolutionXMLUtils.WriteXML(solutionsForXML);

                    FENROBEXValue<string> solutionConf = new FENROBEXValue<string>(configXML, FENROBEXType.XML);

                    // The XML is stored as one string value under the solutions key, replacing the
                    // whole stored list.
                    updated.Add(solutionsConfiguration, solutionConf);
                }
            }
            else
            {
                // With no solutions an empty XML string is sent, which clears the stored
                // configuration.
                FENROBEXValue<string> emptyVal = new FENROBEXValue<string>(string.Empty, FENROBEXType.XML);
                updated.Add(solutionsConfiguration, emptyVal);
            }

            ServerChangedConfiguration res = new ServerChangedConfiguration();
            // The result is addressed to the same server and marked as the Solutions group, which
            // ties it to the values built above.
            res.ServerKey = this.Configuration.ServerKey;
            res.Group = ServerConfigurationGroup.Solutions;
            res.UpdatedValues = updated;

            return res;
        }

        /// <summary>
        /// Baselines are only reset when the server rejected nothing, that is, the list is empty; a
        /// null list or partial failure keeps the old values, so the change stays pending.
        /// </summary>
        public override void ApplyNewValues(IEnumerable<ConfigurationParameterBase> notUpdatedValues)
        {
            try
            {
                // Count() enumerates the sequence; an empty sequence means every submitted value
                // was accepted.
                if (notUpdatedValues != null && notUpdatedValues.Count() == 0)
                {
                    if (this.SolutionsList != null)
                    {
                        // The current count becomes the baseline, so an add or remove that was
                        // just saved no longer counts as a change.
                        _numberOfInitialSolutions = this.SolutionsList.Count;
                        for (int i = 0; i < this.SolutionsList.Count; i++)
                        {
                            //Reset the oldValues of updated fields
                            foreach (var groupViewModel in this.SolutionsList[i].GroupsList)
                            {
                                // Each group's current values become its reference values, so only
                                // edits made after this save count as changes.
                                groupViewModel.OldGroupName = groupViewModel.GroupName;
                                groupViewModel.OldSelectedComponentAndFeeder = groupViewModel.SelectedComponentAndFeeder;
                                groupViewModel.OldCapacitorNominal = groupViewModel.CapacitorNominal;
                                groupViewModel.OldReactivePowerNominal = groupViewModel.ReactivePowerNominal;
                                groupViewModel.OldGroupWarningPercent = groupViewModel.GroupWarningPercent;
                            }

                            // Set for every solution here, including those without groups, unlike
                            // the load, which sets it only when groups survived.
                            this.SolutionsList[i].NumberOfInitialGroups = this.SolutionsList[i].GroupsList.Count;

                            this.SolutionsList[i].OldNetworkNominalVoltage = this.SolutionsList[i].NetworkNominalVoltage;
                            this.SolutionsList[i].OldSolutionName = this.SolutionsList[i].SolutionName;
                            // Solution name, nominal voltage and line diagram are reset the same
                            // way as the group fields.
                            this.SolutionsList[i].OldSelectedLineDiagram = this.SolutionsList[i].SelectedLineDiagram;
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// This load fetches nothing; solutions and diagrams come from
        /// TryLoadExistingConfigurations, and this only resets the visual state, clears the message
        /// and marks the group loaded.
        /// </summary>
        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            this.VisualState = WizardVisualState.Normal;
            this.NotificationMessage = string.Empty;
            this.IsLoaded = true;
        }
        #endregion

        /// <summary>
        /// Header responses are not used; the solutions XML is requested and parsed in
        /// TryLoadExistingConfigurations instead.
        /// </summary>
        protected override void BuildParameters(Dictionary<string, ConfigurationParameterAndValueContainer> headerResponce)
        {
        }

        /// <summary>
        /// Reloads once a second until cancelled; the load only resets visual state and does not
        /// fetch solutions.
        /// </summary>
        protected override async Task StartRefresh(System.Threading.CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                // The delay does not take the token, so a cancel during the wait is seen only
                // after the delay ends and one more load has run.
                await Task.Delay(1000);
                await LoadConfigurationImpl(Configuration);
            }
        }
    }
}
