/*
 * Power-quality configuration page that loads one component data source's settings and turns them
 * into bindable state: a recalculation grid, a compliance list, supported events and per-feeder
 * energy settings. AssignData is the entry point. It clears everything, groups the supported
 * measurement parameters by calculation base and group, builds the grid, and then builds events
 * and compliances with _init raised so the selection handlers stay quiet. Maps keyed by
 * CalculationAndGroupKey are shared by grid cells, the fetching-method dependency rules,
 * compliance requirements and event requirements, so a change in one cell can reach other cells.
 * The overrides at the end report pending changes, validate, assemble a PQComponentConfigurations
 * for saving, and then either commit or roll back the edited values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.ObjectModel;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Configurations;
using FENROBEX.Translator;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup;
using System.Threading;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Common;
using FENROBEX.PQZxml;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using System.Data;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.Data;
using FENROBEX.Client.Infrastructers.ViewModels.SystemConfig;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class PQGroupViewModel : DynamicLoadedConfigurationGroupBase
    {
        /// <summary>
        /// Grid cell view models keyed by calculation base and group code. A cell is added only
        /// when a component supports that combination. The dependency rules, compliance
        /// requirements, event requirements and GetUpdatedValues all look cells up here.
        /// </summary>
        Dictionary<CalculationAndGroupKey, ConfigurationGroup.MeasurementParameterSettingsViewModel> _parametersVMMap;
        /// <summary>
        /// One recalculation selector per raw group code, not per translated name. It is filled in
        /// FillParametersTable even for groups whose row is never added to the table.
        /// </summary>
        Dictionary<string, SelectCalculateParameterViewModule> _selectRecalctParametersMap;
        /// <summary>
        /// Backing table for Parameters. Column 0 holds the group's selector object and column 1
        /// the translated group name. Each later column holds one cell view model per calculation
        /// base, in the order returned by GetCalculationBaseList.
        /// </summary>
        DataTable _Parameters;
        /// <summary>
        /// Raised while RecalcAllParameters pushes its value into every row, so that
        /// OnRecalcFlagChanged ignores the per-row notifications those assignments cause and does
        /// not recompute the "all" flag halfway through.
        /// </summary>
        private bool _onSelectUnselectAll = false;
        /// <summary>
        /// Awaits the PQ configurations for the data source. On any status other than OK it
        /// switches to the Error state with the status description and leaves the current view data
        /// untouched.
        /// </summary>
        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            FENROBEXResultStatusPair<IEnumerable<ComponentConfigurationContainer>> pqConfiguratios =
                await this.ConfigurationService.GetPQConfigurations(dsConf as ComponentDataSourceConfiguration);

            if (pqConfiguratios.ResponseStatus != PQZStatus.OK)
            {
                this.VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.Error;
                this.NotificationMessage = EnumHelper.Description(pqConfiguratios.ResponseStatus);
                return;
            }

            // AssignData runs through the dispatcher because it rebuilds ObservableCollections and
            // the DataTable that the UI binds to. Invoke is synchronous, so the Normal state below
            // is set only after the rebuild finishes.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.AssignData(pqConfiguratios.Response);
            }));

            this.VisualState = FENROBEX.CommonUI.Enums.WizardVisualState.Normal;
        }

        /// <summary>
        /// Empty body, so selection-triggered refreshes do no extra work for this group.
        /// </summary>
        protected override async Task StartRefresh(CancellationToken ct)
        {
        }

        /// <summary>
        /// Returns the view of whichever table is current. FillParametersTable replaces _Parameters
        /// with a new instance, which is why it raises "Parameters" afterwards so that bindings
        /// pick up the new view.
        /// </summary>
        public DataView Parameters
        {
            get
            {
                return this._Parameters.DefaultView;
            }
        }
        /// <summary>
        /// Setting the value selects or clears the selector of each row whose IsEnabled is true,
        /// and leaves disabled rows as they are. Example: with three rows, one of them disabled,
        /// setting true selects two rows and the disabled one keeps its old state.
        /// </summary>
        public bool RecalcAllParameters
        {
            get
            {
                return this._recalcAllParameters;
            }
            set
            {
                // Guard on, so the IsSelected writes in the loop do not feed back through
                // OnRecalcFlagChanged.
                this._onSelectUnselectAll = true;
                foreach (DataRow r in this._Parameters.Rows)
                {
                    SelectCalculateParameterViewModule selectModule = r[0] as SelectCalculateParameterViewModule;
                    if (selectModule != null)
                    {
                        if (selectModule.IsEnabled)
                            selectModule.IsSelected = value;
                    }
                }
                this._onSelectUnselectAll = false;
                // The backing field is stored after the loop and the guard is cleared before it;
                // the getter reads only this field.
                this._recalcAllParameters = value;
            }
        }

        /// <summary>
        /// Returns the calculation bases that have at least one group in
        /// _componentMeasurementsParametersMap, ordered as: the six 10-minute slots, then 10-minute
        /// Pval, then 3-second. Example: keys using _3Sec and _10Min_2nd give [_10Min_2nd, _3Sec].
        /// A base missing from the fixed list is never returned, even if it is present in the map.
        /// </summary>
        public IEnumerable<FENROBEX.Data.Measurements.Enums.CalculationBase> GetCalculationBaseList()
        {
            List<FENROBEX.Data.Measurements.Enums.CalculationBase> retList = new List<CalculationBase>();

            // A set, so a base used by several groups is counted once.
            HashSet<CalculationBase> calculationBasesPresent = new HashSet<CalculationBase>();
            foreach (CalculationAndGroupKey key in this._componentMeasurementsParametersMap.Keys)
            {
                calculationBasesPresent.Add(key.Calc);
            }

            // This fixed list sets the grid's column order and the iteration order used elsewhere
            // for the same bases.
            List<CalculationBase> sortedCalculationenums = new List<CalculationBase>();
            sortedCalculationenums.Add(CalculationBase._10Min_1st);
            sortedCalculationenums.Add(CalculationBase._10Min_2nd);
            sortedCalculationenums.Add(CalculationBase._10Min_3rd);
            sortedCalculationenums.Add(CalculationBase._10Min_4th);
            sortedCalculationenums.Add(CalculationBase._10Min_5th);
            sortedCalculationenums.Add(CalculationBase._10Min_6th);
            sortedCalculationenums.Add(CalculationBase._10min_Pval);
            sortedCalculationenums.Add(CalculationBase._3Sec);

            // Walks the fixed order and keeps only the bases that are present, so the result is
            // both filtered and sorted.
            foreach (CalculationBase cb in sortedCalculationenums)
            {
                if (calculationBasesPresent.Contains(cb))
                {
                    retList.Add(cb);
                }
            }
            return retList;
        }

        /// <summary>
        /// Distinct group codes from every key, in dictionary enumeration order.
        /// FillParametersTable sorts them by translated name before making rows.
        /// </summary>
        public IEnumerable<string> GetGroupCodes()
        {
            return this._componentMeasurementsParametersMap.Keys.Select(g => g.Group).Distinct();
        }

        /// <summary>
        /// Gives null when no loaded component supports that base and group combination. Callers
        /// treat null as an empty grid cell.
        /// </summary>
        public FENROBEX.Client.Infrastructers.Data.Configurations.ParametersOfUnitGroupedByCalculationAndParameterGroup GetParameterOfUnit(FENROBEX.Data.Measurements.Enums.CalculationBase cb, string group)
        {

            FENROBEX.Client.Infrastructers.Data.Configurations.ParametersOfUnitGroupedByCalculationAndParameterGroup param = null;
            // TryGetValue leaves param null on a miss, and that null is what the method returns.
            this._componentMeasurementsParametersMap.TryGetValue(new CalculationAndGroupKey(cb, group), out param);

            return param;
        }
        /// <summary>
        /// Rebuilds the parameter grid from _componentMeasurementsParametersMap, which
        /// BuildParameterGroups must already have filled. A row is added only when at least one
        /// calculation base has data for the group. The row's selector is enabled only when some
        /// cell can be recalculated and the page is editable.
        /// </summary>
        private void FillParametersTable(ComponentConfigurationContainer configurations)
        {
            try
            {
                // Kept for the case where the map has not been created yet; the constructor
                // normally creates it.
                if (this._parametersVMMap == null)
                    this._parametersVMMap = new Dictionary<CalculationAndGroupKey, ConfigurationGroup.MeasurementParameterSettingsViewModel>();
                // A new table, not a cleared one. Bindings reach it through the "Parameters"
                // notification raised at the end.
                this._Parameters = new DataTable();
                this._Parameters.Columns.Add(new DataColumn("Recalc", typeof(SelectCalculateParameterViewModule)));
                this._Parameters.Columns.Add(new DataColumn("Group", typeof(String)));
                // The group name column is read-only; only the selector and cell objects are meant
                // to change.
                this._Parameters.Columns[1].ReadOnly = true;

                foreach (FENROBEX.Data.Measurements.Enums.CalculationBase cb in this.GetCalculationBaseList())
                {
                    // The column name is the translation of TRANSLATE_CALCBASE_PREFIX plus the
                    // enum name, falling back to the enum name itself. The column type lets each
                    // cell hold a MeasurementParameterSettingsViewModel.
                    DataColumn dataColumn = new DataColumn(

                        TranslationManager.Instance.TranslateOrSetDefault(TRANSLATE_CALCBASE_PREFIX + cb.ToString()
                        , cb.ToString())

                        , typeof(ConfigurationGroup.MeasurementParameterSettingsViewModel));
                    this._Parameters.Columns.Add(dataColumn);
                }

                // Pairs each raw code with its display name and orders by display name, so rows
                // appear alphabetically as the user sees them. The raw code (Item1) stays the key
                // for every lookup.
                IEnumerable<Tuple<string, string>> groupRecalcMap = this.GetGroupCodes().Select(code => new Tuple<string, string>(code, TranslateGroupName(code))).OrderBy(x => x.Item2);
                foreach (Tuple<string, string> group in groupRecalcMap)
                {
                    DataRow newDataRow = this._Parameters.NewRow();
                    // The selector is created and registered for every group code before it is
                    // known whether the row will be added. The indexer overwrites any earlier
                    // selector for the same code.
                    SelectCalculateParameterViewModule temp = new SelectCalculateParameterViewModule(group.Item1);
                    this._selectRecalctParametersMap[group.Item1] = temp;
                    // Selector changes flow to OnRecalcFlagChanged, which keeps
                    // RecalcAllParameters in step.
                    temp.RecalcChanged += OnRecalcFlagChanged;

                    newDataRow[0] = temp;
                    newDataRow[1] = group.Item2;
                    // Cell columns start at index 2, after the selector and name columns. The
                    // inner loop walks GetCalculationBaseList in the same order used to create the
                    // columns, so each index matches its column.
                    int colmnIterator = 2;
                    // Becomes true once any base has data for this group; decides whether the row
                    // is added at all.
                    bool datacolumnOnThisRowOk = false;
                    // Becomes true once any existing cell can be recalculated; decides whether the
                    // row's selector is enabled.
                    bool isThisGroupAndCalcBaseCombinationWithValue = false;
                    foreach (FENROBEX.Data.Measurements.Enums.CalculationBase cb in this.GetCalculationBaseList())
                    {
                        FENROBEX.Client.Infrastructers.Data.Configurations.ParametersOfUnitGroupedByCalculationAndParameterGroup param = this.GetParameterOfUnit(cb, group.Item1);
                        if (param != null)
                        {
                            if (param.CanBeRecalculated())
                            {
                                isThisGroupAndCalcBaseCombinationWithValue = true;
                            }
                            datacolumnOnThisRowOk = true;
                        }
                        // A cell view model is created for each base, even when param is null, so
                        // every grid cell holds an object. Only cells with data are entered into
                        // _parametersVMMap below.
                        ConfigurationGroup.MeasurementParameterSettingsViewModel paramVM = new ConfigurationGroup.MeasurementParameterSettingsViewModel(param, this.IsEditable, this._componentMeasurementsParametersMap);
                        // Later fetching-method edits in this cell reach OnFetchingMethodChanged,
                        // which re-evaluates the selector and dependent groups.
                        paramVM.FetchingMethodChanged += OnFetchingMethodChanged;
                        newDataRow[colmnIterator] = paramVM;
                        if (param != null)
                            this._parametersVMMap[param.Key] = paramVM;
                        colmnIterator++;

                        MeasurementParameterSettingsViewModel _10MinAverageParameterVM;

                        // The Pval column follows _10Min_6th in the fixed order, so the 6th-slot
                        // cell of this group is already in the map here. The Pval cell copies that
                        // cell's current fetching method and subscribes to its later changes.
                        if (cb == CalculationBase._10min_Pval &&
                            this._parametersVMMap.TryGetValue(new CalculationAndGroupKey(CalculationBase._10Min_6th, group.Item1), out _10MinAverageParameterVM))
                        {
                            paramVM.ApplyFetchingMethodOf10Min(_10MinAverageParameterVM.FetchingMethod);
                            _10MinAverageParameterVM.FetchingMethodChanged += paramVM.OnTenMinutesChanged;
                        }

                        // KFactor depends on both harmonics groups for the same base. If both
                        // exist and either reports it cannot be recalculated, the KFactor cell is
                        // forced to NonPresent. If either group is missing, no rule is applied.
                        if (group.Item1 == FENROBEX.Data.Measurements.Enums.Group.KFactor.ToString())
                        {
                            FENROBEX.Client.Infrastructers.Data.Configurations.ParametersOfUnitGroupedByCalculationAndParameterGroup harmSubGR = null;
                            FENROBEX.Client.Infrastructers.Data.Configurations.ParametersOfUnitGroupedByCalculationAndParameterGroup harmGR = null;

                            // Looked up directly in the parameter map, not in the cell map,
                            // because those harmonics rows may come later in the alphabetical
                            // order and have no cell yet.
                            this._componentMeasurementsParametersMap.TryGetValue(new CalculationAndGroupKey(cb, FENROBEX.Data.Measurements.Enums.Group.HarmonicsSubgroups.ToString()), out harmSubGR);
                            this._componentMeasurementsParametersMap.TryGetValue(new CalculationAndGroupKey(cb, FENROBEX.Data.Measurements.Enums.Group.Harmonics.ToString()), out harmGR);

                            if (harmSubGR != null && harmGR != null)
                            {
                                if (!harmSubGR.CanBeRecalculated() || !harmGR.CanBeRecalculated())
                                {
                                    paramVM.SetFetchingByDependency(FetchingMethodEnum.NonPresent);
                                }
                            }

                        }

                        // The interharmonics percentage cell becomes NonPresent when the plain
                        // interharmonics data for the same base exists but cannot be recalculated.
                        if (group.Item1 == FENROBEX.Data.Measurements.Enums.Group.InterharmonicsPersentage.ToString())
                        {
                            FENROBEX.Client.Infrastructers.Data.Configurations.ParametersOfUnitGroupedByCalculationAndParameterGroup interharmGR = null;
                            this._componentMeasurementsParametersMap.TryGetValue(new CalculationAndGroupKey(cb, FENROBEX.Data.Measurements.Enums.Group.Interharmonics.ToString()), out interharmGR);

                            if (interharmGR != null)
                            {
                                if (!interharmGR.CanBeRecalculated())
                                {
                                    paramVM.SetFetchingByDependency(FetchingMethodEnum.NonPresent);
                                }
                            }
                        }
                    }
                    // Both conditions are needed. A read-only page never enables a selector, and a
                    // group with nothing recalculable stays disabled even when editable.
                    temp.IsEnabled = isThisGroupAndCalcBaseCombinationWithValue && this.IsEditable;
                    // Groups that no loaded component supports under any base produce no row.
                    // Their selectors stay in the map but never appear in the grid.
                    if (datacolumnOnThisRowOk)
                    {
                        this._Parameters.Rows.Add(newDataRow);
                    }
                }
                // AcceptChanges marks all added rows as unchanged, so the table starts with no
                // pending row edits.
                this._Parameters.AcceptChanges();
                this.RaisePropertyChanged("Parameters");
            }
            catch (Exception ex)
            {
                // Any failure is logged; the table keeps whatever columns and rows were added
                // before the exception.
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Reacts to a fetching-method change in a grid cell. It first recomputes whether the
        /// group's recalculation selector can stay enabled. It then pushes the change to dependent
        /// cells of the same calculation base: KFactor follows the two harmonics groups, and the
        /// interharmonics percentage follows interharmonics. A sender whose FetchingMethod is null
        /// is ignored.
        /// </summary>
        void OnFetchingMethodChanged(object sender, EventArgs e)
        {
            try
            {
                ConfigurationGroup.MeasurementParameterSettingsViewModel senderVM = sender as ConfigurationGroup.MeasurementParameterSettingsViewModel;
                if (senderVM != null && senderVM.FetchingMethod != null)
                {
                    if (this._selectRecalctParametersMap.ContainsKey(senderVM.Group))
                    {
                        // The selector is enabled if any cell of the sender's group, in any
                        // calculation base, can be recalculated.
                        bool anySelectedfForGroup = false;
                        foreach (FENROBEX.Data.Measurements.Enums.CalculationBase cb in this.GetCalculationBaseList())
                        {
                            MeasurementParameterSettingsViewModel param;
                            if (this._parametersVMMap.TryGetValue(new CalculationAndGroupKey(cb, senderVM.Group), out param) &&
                                param.CanBeRecalculated())
                            {
                                anySelectedfForGroup = true;
                            }
                        }
                        this._selectRecalctParametersMap[senderVM.Group].IsEnabled = anySelectedfForGroup;
                        // A selector that can no longer act is also cleared, so it cannot stay
                        // checked while disabled. Clearing it reaches OnRecalcFlagChanged through
                        // RecalcChanged.
                        if (!anySelectedfForGroup && this._selectRecalctParametersMap[senderVM.Group].IsSelected)
                        {
                            this._selectRecalctParametersMap[senderVM.Group].IsSelected = false;
                        }

                    }

                    // Either harmonics group changing drives the KFactor cell of the same
                    // calculation base. The other harmonics group is the "underlying" one
                    // consulted below.
                    if (senderVM.Group == FENROBEX.Data.Measurements.Enums.Group.HarmonicsSubgroups.ToString() || senderVM.Group == FENROBEX.Data.Measurements.Enums.Group.Harmonics.ToString())
                    {
                        FENROBEX.Client.Infrastructers.Data.Configurations.ParametersOfUnitGroupedByCalculationAndParameterGroup underlyingParam = null;
                        switch (senderVM.FetchingMethod.Value)
                        {
                            // Calculation: the sibling group is looked up. Example: Harmonics on
                            // _3Sec switches to Calculation while HarmonicsSubgroups on _3Sec
                            // reports it cannot be recalculated and uses OPCFetch, so KFactor on
                            // _3Sec is set to OPCFetch. If the sibling can be recalculated,
                            // KFactor is set to Calculation. Any other sibling method leaves
                            // KFactor unchanged.
                            case FetchingMethodEnum.Calculation:
                                if (senderVM.Group == FENROBEX.Data.Measurements.Enums.Group.HarmonicsSubgroups.ToString())
                                {
                                    this._componentMeasurementsParametersMap.TryGetValue(new CalculationAndGroupKey(senderVM.CalcBase, FENROBEX.Data.Measurements.Enums.Group.Harmonics.ToString()), out underlyingParam);
                                }
                                else if (senderVM.Group == FENROBEX.Data.Measurements.Enums.Group.Harmonics.ToString())
                                {
                                    this._componentMeasurementsParametersMap.TryGetValue(new CalculationAndGroupKey(senderVM.CalcBase, FENROBEX.Data.Measurements.Enums.Group.HarmonicsSubgroups.ToString()), out underlyingParam);
                                }
                                ConfigurationGroup.MeasurementParameterSettingsViewModel lastVMGroup;
                                this._parametersVMMap.TryGetValue(new CalculationAndGroupKey(senderVM.CalcBase, FENROBEX.Data.Measurements.Enums.Group.KFactor.ToString()), out lastVMGroup);
                                // Nothing happens when this base has no KFactor cell or no sibling
                                // data.
                                if (lastVMGroup != null && underlyingParam != null)
                                {
                                    if (!underlyingParam.CanBeRecalculated())
                                    {
                                        if (underlyingParam.FetchingMethod == FetchingMethodEnum.NonPresent)
                                            lastVMGroup.SetFetchingByDependency(FetchingMethodEnum.NonPresent);
                                        else if (underlyingParam.FetchingMethod == FetchingMethodEnum.OPCFetch)
                                            lastVMGroup.SetFetchingByDependency(FetchingMethodEnum.OPCFetch);
                                    }
                                    else
                                    {
                                        lastVMGroup.SetFetchingByDependency(FetchingMethodEnum.Calculation);
                                    }
                                }
                                break;
                            // NonPresent: KFactor becomes NonPresent unless the sibling is fetched
                            // over OPC, in which case KFactor keeps its current method.
                            case FetchingMethodEnum.NonPresent:
                                if (senderVM.Group == FENROBEX.Data.Measurements.Enums.Group.HarmonicsSubgroups.ToString())
                                {
                                    this._componentMeasurementsParametersMap.TryGetValue(new CalculationAndGroupKey(senderVM.CalcBase, FENROBEX.Data.Measurements.Enums.Group.Harmonics.ToString()), out underlyingParam);
                                }
                                else if (senderVM.Group == FENROBEX.Data.Measurements.Enums.Group.Harmonics.ToString())
                                {
                                    this._componentMeasurementsParametersMap.TryGetValue(new CalculationAndGroupKey(senderVM.CalcBase, FENROBEX.Data.Measurements.Enums.Group.HarmonicsSubgroups.ToString()), out underlyingParam);
                                }
                                ConfigurationGroup.MeasurementParameterSettingsViewModel lastVMGrNonePresent;
                                this._parametersVMMap.TryGetValue(new CalculationAndGroupKey(senderVM.CalcBase, FENROBEX.Data.Measurements.Enums.Group.KFactor.ToString()), out lastVMGrNonePresent);
                                if (lastVMGrNonePresent != null && underlyingParam != null)
                                {
                                    if (underlyingParam.FetchingMethod != FetchingMethodEnum.OPCFetch)
                                        lastVMGrNonePresent.SetFetchingByDependency(FetchingMethodEnum.NonPresent);
                                }
                                break;
                            // OPCFetch: KFactor follows to OPCFetch without consulting the
                            // sibling. Methods not listed in this switch (DeviceFetch, Auto) leave
                            // KFactor unchanged.
                            case FetchingMethodEnum.OPCFetch:
                                ConfigurationGroup.MeasurementParameterSettingsViewModel lastVMGroupOPC;
                                this._parametersVMMap.TryGetValue(new CalculationAndGroupKey(senderVM.CalcBase, FENROBEX.Data.Measurements.Enums.Group.KFactor.ToString()), out lastVMGroupOPC);
                                if (lastVMGroupOPC != null)
                                    lastVMGroupOPC.SetFetchingByDependency(FetchingMethodEnum.OPCFetch);
                                break;
                        }

                    }

                    // The interharmonics percentage cell of the same base mirrors whatever method
                    // interharmonics now has.
                    if (senderVM.Group == FENROBEX.Data.Measurements.Enums.Group.Interharmonics.ToString())
                    {
                        ConfigurationGroup.MeasurementParameterSettingsViewModel delendentVMGroup;
                        this._parametersVMMap.TryGetValue(new CalculationAndGroupKey(senderVM.CalcBase, FENROBEX.Data.Measurements.Enums.Group.InterharmonicsPersentage.ToString()), out delendentVMGroup);
                        if (delendentVMGroup != null)
                            delendentVMGroup.SetFetchingByDependency(senderVM.FetchingMethod.Value);
                    }



                }
            }
            catch (Exception ex)
            {
                // Exceptions from the dependency updates are logged and not rethrown to the cell
                // that raised the event.
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Set to false with a change notice by BuidEnergySettings when the container has no energy
        /// settings.
        /// </summary>
        public bool ShowEnergySettings
        {
            get;
            set;
        }
        /// <summary>
        /// Builds one energy-settings view model per network feeder. Each energy parameter is cast
        /// to NetworkFeederConfiguration to group by NetworkFeederID; a parameter of another type
        /// makes the cast throw, and the catch logs it, keeping the feeders added so far. Within a
        /// feeder it picks the override counter, the input ratio and an optional name.
        /// </summary>
        private void BuidEnergySettings(ComponentConfigurationContainer componentConfigurationContainer)
        {
            try
            {
                if (componentConfigurationContainer.EnergySettings == null)
                {
                    this.ShowEnergySettings = false;
                    this.RaisePropertyChanged("ShowEnergySettings");
                    // Returning here leaves EnergySettings empty, because CleanUpVM has already
                    // cleared it.
                    return;
                }

                foreach (var perFeeder in
                    from conf in componentConfigurationContainer.EnergySettings.GetAllConfigurationsParameterAndValues()
                    group conf by ((NetworkFeederConfiguration)conf.ConfigurationParameter).NetworkFeederID into feeder
                    select feeder)
                {
                    // Default display name when no name value is present. Example: feeder ID 2
                    // gives "Feeder2".
                    string feederName = "Feeder" + perFeeder.Key.ToString();
                    BaseValue overwriteValue = null;
                    BaseValue inputRatio = null;
                    // Entries are scanned in order, so if a feeder has the same parameter twice,
                    // the last one wins. Entries for other parameters are ignored.
                    foreach (ConfigurationParameterAndValue value in perFeeder)
                    {
                        // The grouping above already cast this parameter successfully, so nfc is
                        // not null here.
                        NetworkFeederConfiguration nfc = value.ConfigurationParameter as NetworkFeederConfiguration;
                        if (nfc.ParameterEnum == StandardConfigurationEnum.Communication_GSM_OverrideCoundter)
                        {
                            overwriteValue = value.ConfigurationValue;
                        }
                        else if (nfc.ParameterEnum == StandardConfigurationEnum.Communication_GSM_InputRatio)
                        {
                            inputRatio = value.ConfigurationValue;
                        }
                        else if (nfc.ParameterEnum == StandardConfigurationEnum.UserBox_Feeder_Name)
                        {
                            FENROBEXValue<string> nameValue = value.ConfigurationValue as FENROBEXValue<string>;
                            // A name stored as anything other than a string value keeps the
                            // default "Feeder" name.
                            if (nameValue != null)
                            {
                                feederName = nameValue.Value;
                            }
                        }
                    }

                    // Either ratio value may still be null when the feeder did not send it.
                    // IsEditable is passed through so the feeder can stay read-only.
                    EnergySettingsPerFeederViewModel newVM = new EnergySettingsPerFeederViewModel(feederName, perFeeder.Key, overwriteValue, inputRatio, this.IsEditable);
                    this.EnergySettings.Add(newVM);
                }

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }


        /// <summary>
        /// Creates every collection and map up front, so the handlers and CleanUpVM never meet a
        /// null one. The base constructor gets the translated section title, with "Power Quality"
        /// as the fallback.
        /// </summary>
        public PQGroupViewModel(ComponentDataSourceConfiguration configurations, Dispatcher dispatcher)
            :
            base(configurations, TranslationManager.Instance.TranslateOrSetDefault("Inf_ConfigurationSectonName_PowerQuality", "Power Quality"), dispatcher)
        {

            this.Compliances = new ObservableCollection<ComplianceSelectableItem>();
            this.SupportedEvents = new ObservableCollection<SupportedEventViewModel>();
            this._supportedEventsMap = new Dictionary<int, SupportedEventViewModel>();

            // The event aggregator comes from the global service locator, so the locator must be
            // configured before this view model is constructed.
            IServiceLocator loc = ServiceLocator.Current;
            this._eventAggregator = loc.GetInstance<IEventAggregator>();
            // _init starts raised. AssignData lowers it only after compliances and events are
            // built, so user-driven selection handlers stay inactive until a load completes.
            this._init = true;
            this._Parameters = new DataTable();
            this._selectRecalctParametersMap = new Dictionary<string, SelectCalculateParameterViewModule>();
            this._parametersVMMap = new Dictionary<CalculationAndGroupKey, ConfigurationGroup.MeasurementParameterSettingsViewModel>();
            // Filled once by ParseEventsConfuguration and kept across reloads, because CleanUpVM
            // does not clear it.
            this.measuremewntParametersRequieredByEvent = new Dictionary<uint, HashSet<MeasurementParameterBase>>();
            this._eventsPerComplianceMap = new Dictionary<string, List<uint>>();
            this._componentMeasurementsParametersMap = new Dictionary<CalculationAndGroupKey, FENROBEX.Client.Infrastructers.Data.Configurations.ParametersOfUnitGroupedByCalculationAndParameterGroup>();
            this._measurmentParamsRequiredByCompliance = new Dictionary<string, IEnumerable<MeasurementParameterBase>>();
            this.EnergySettings = new ObservableCollection<EnergySettingsPerFeederViewModel>();
            // Base-class flag for refreshing when the group is selected.
            this.SupportRefreshOnSelection = true;
        }

        public ObservableCollection<SupportedEventViewModel> SupportedEvents
        {
            get;
            set;
        }

        public ObservableCollection<ComplianceSelectableItem> Compliances
        {
            get;
            set;
        }

        public ObservableCollection<EnergySettingsPerFeederViewModel> EnergySettings { get; set; }

        /// <summary>
        /// Backing field, also cleared directly by OnRecalcFlagChanged and ApplyNewValues without
        /// walking the events again.
        /// </summary>
        private bool _recalcAllEvents;
        /// <summary>
        /// Setting the value marks or unmarks recalculation on each event whose IsRecalcEnabled is
        /// true. Other events keep their flag.
        /// </summary>
        public bool RecalcAllEvents
        {
            get { return _recalcAllEvents; }
            set
            {
                this._recalcAllEvents = value;
                try
                {
                    // An index loop over the bound collection. Exceptions from an item's setter
                    // are logged, and items after the failing one are not updated.
                    for (int i = 0; i < this.SupportedEvents.Count; i++)
                    {
                        if (this.SupportedEvents[i].IsRecalcEnabled)
                            this.SupportedEvents[i].RecalcRequired = value;
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            }
        }

        private bool _recalcAllCompliances = false;
        /// <summary>
        /// Unlike RecalcAllEvents, this applies the value to every compliance with no enabled
        /// check.
        /// </summary>
        public bool RecalcAllCompliances
        {
            get
            {
                return _recalcAllCompliances;
            }
            set
            {
                this._recalcAllCompliances = value;
                try
                {
                    for (int i = 0; i < this.Compliances.Count; i++)
                    {
                        this.Compliances[i].RecalcRequired = this._recalcAllCompliances;
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            }
        }

        /// <summary>
        /// True while lists are being built. OnComplianceSelectonChanged and
        /// OnEventSelectionChanged return at once while it is set.
        /// </summary>
        private bool _init;
        /// <summary>
        /// Event view models keyed by event ID as int. Compliance code paths hold IDs as uint and
        /// cast them to Int32 for lookup.
        /// </summary>
        private Dictionary<int, SupportedEventViewModel> _supportedEventsMap;

        /// <summary>
        /// Key prefix for calculation-base column headers. Example: _3Sec.ToString() is "_3Sec", so
        /// the key is "Common_Measurements_CalculationBase__3Sec" and the fallback text is "_3Sec".
        /// </summary>
        private const string TRANSLATE_CALCBASE_PREFIX = "Common_Measurements_CalculationBase_";
        private const string TRANSLATE_MEASURMENT_GROUP = "Common_Measurements_Group_";
        private bool _recalcAllParameters = false;
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Required measurement parameters per event ID, read from the container's event
        /// configurations.
        /// </summary>
        private Dictionary<UInt32, HashSet<MeasurementParameterBase>> measuremewntParametersRequieredByEvent;

        /// <summary>
        /// Fixed code for this configuration group.
        /// </summary>
        public string Group
        {
            get { return "PowerQuality"; }
        }

        /// <summary>
        /// Display text for a group code. Codes that parse as the Group enum use its description.
        /// Anything else is looked up as a translation key, with the code itself as the fallback.
        /// Enum.TryParse is case-sensitive here and also accepts numeric strings, so "5" is treated
        /// as enum value 5.
        /// </summary>
        private static string TranslateGroupName(string group)
        {
            string translatedGroupName;

            FENROBEX.Data.Measurements.Enums.Group parsedEmnumVal;
            if (Enum.TryParse(group, out parsedEmnumVal))
            {
                translatedGroupName = EnumHelper.Description(parsedEmnumVal);
            }
            else
            {
                translatedGroupName = TranslationManager.Instance.TranslateOrSetDefault(group, group);
            }
            return translatedGroupName;
        }

        /// <summary>
        /// Function returns a list of enabled Compliances
        /// or an empty list if the value is not avalible on the server.
        /// </summary>
        /// <param name="complianceConfiguration">The server configuration.</param>
        /// <param name="runningCompliancesParam">The running compliances parameter.</param>
        static HashSet<string> SetCurrentlyRunningCompliances(IEnumerable<IClientConfigurationParameterAndValue> complianceConfiguration, ConfigurationParameterBase runningCompliancesParam)
        {
            // The first entry whose parameter equals runningCompliancesParam is used. If that
            // entry exists but its value is not a list of strings, the result is also an empty
            // set. The set drops duplicate codes.
            IClientConfigurationParameterAndValue runningSeverCompliances = complianceConfiguration.FirstOrDefault(p => p.ConfigurationParameter.Equals(runningCompliancesParam));
            HashSet<string> runningComplianceMap;
            if (runningSeverCompliances != null)
            {
                FENROBEXValue<ListValuesContainer<string>> val = runningSeverCompliances.ConfigurationValue as FENROBEXValue<ListValuesContainer<string>>;
                if (val != null)
                {
                    runningComplianceMap = new HashSet<string>(val.Value);
                }
                else
                {
                    runningComplianceMap = new HashSet<string>();
                }

            }
            else
            {
                runningComplianceMap = new HashSet<string>();
            }
            return runningComplianceMap;
        }

        /// <summary>
        /// Fills the compliances and events.
        /// </summary>
        /// <param name="configurations">The configurations.</param>
        /// <param name="compliances">The compliances.</param>
        /// <param name="runningComplianceMap">The running compliance map.</param>
        private void FillCompliancesAndEvents(ComponentConfigurationContainer configurations, FENROBEXValue<ListValuesContainer<string>> compliances, HashSet<string> runningComplianceMap)
        {
            // Order matters. Events are rebuilt first, so BuildSupportedCompliances can find them
            // in _supportedEventsMap when it attaches running compliances to them.
            this.ClearSupportedEvents();
            this.BuildSupportedEventsList(configurations);
            this.BuildSupportedCompliances(configurations, compliances, runningComplianceMap);

        }

        /// <summary>
        /// Clears the supported events.
        /// </summary>
        private void ClearSupportedEvents()
        {
            foreach (SupportedEventViewModel vm in this._supportedEventsMap.Values)
            {
                vm.PropertyChanged -= OnEventSelectionChanged;
            }
            // The map and the bound list are cleared together, so lookups and the UI stay
            // consistent.
            this._supportedEventsMap.Clear();
            this.SupportedEvents.Clear();
        }

        /// <summary>
        /// Builds the supported compliances list.
        /// </summary>
        /// <param name="configurations">The configurations.</param>
        /// <param name="compliances">The compliances.</param>
        /// <param name="runningComplianceMap">The running compliance map.</param>
        private void BuildSupportedCompliances(ComponentConfigurationContainer configurations, FENROBEXValue<ListValuesContainer<string>> compliances, HashSet<string> runningComplianceMap)
        {
            // Makes one item per available compliance code, pre-selected when the code is in the
            // running set. Then it reads the compliance's optional configuration: option
            // parameters, the events it involves and the measurement parameters it needs. It
            // depends on the grid cells and the supported events already existing, because running
            // compliances mark both.
            this.Compliances.Clear();
            foreach (String complianceCode in compliances.Value)
            {
                ComplianceSelectableItem item = new ComplianceSelectableItem(complianceCode, runningComplianceMap.Contains(complianceCode));
                // Selection, recalculation and option editing all follow the page's IsEditable at
                // build time.
                item.IsEnabled = this.IsEditable;
                item.SelectionChanged += this.OnComplianceSelectonChanged;
                item.RecalcChanged += OnRecalcFlagChanged;
                this.Compliances.Add(item);

                ConfigurationParameterAndValueContainer value;
                //search for optional parameters
                if (configurations.ComplianceConfigurations.TryGetValue(complianceCode, out value))
                {
                    string compConf;
                    ListValuesContainer<uint> eventsInvolved;
                    ListValuesContainer<string> measurmentParams;
                    if (value.TryGetConfigurationValue<string>(StandardConfigurationEnum.Domain_Comp_Configuration_ParamList, out compConf))
                    {
                        // The option list arrives as a string that is parsed into parameter/value
                        // pairs; each pair becomes an editable parameter view model with an OK
                        // status.
                        ConfigurationParameterAndValueContainer optionalconfParamVals = PQZxmlReader.ReadConfigurationAndValueContainer(compConf, null);
                        foreach (ConfigurationParameterAndValue optionalconfParamVal in optionalconfParamVals.GetAllConfigurationsParameterAndValues())
                        {
                            ConfigurationParameterViewModel newVM = ConfigurationParameterFactory.CreateParameter(new Data.Configurations.ClientConfigurationParameterAndValue(
                                optionalconfParamVal.ConfigurationParameter,
                                optionalconfParamVal.ConfigurationValue, PQZStatus.OK));
                            newVM.IsEditable = this.IsEditable;
                            // Option values may not be cleared to null.
                            newVM.AllowNullValues = false;
                            newVM.PropertyChanged += OnComplianceConfigurationChanged;
                            item.Configurations.Add(newVM);
                        }
                        // Details are expanded only for selected compliances that actually have
                        // options.
                        item.ShowDetails = item.IsSelected && item.Configurations.Count > 0;
                    }

                    if (value.TryGetConfigurationValue<ListValuesContainer<uint>>(StandardConfigurationEnum.Compliance_EventID, out eventsInvolved))
                    {
                        // Stored for every compliance, running or not, so
                        // ApplyComplianceConfiguration can attach or detach events when the user
                        // toggles the selection later.
                        this._eventsPerComplianceMap[complianceCode] = new List<uint>(eventsInvolved);

                        // At load only running compliances are attached to their events. Event IDs
                        // not present in _supportedEventsMap are skipped.
                        if (runningComplianceMap.Contains(complianceCode))
                        {
                            foreach (uint eventId in eventsInvolved)
                            {
                                SupportedEventViewModel supportedEvent;
                                if (this._supportedEventsMap.TryGetValue((Int32)eventId, out supportedEvent))
                                {
                                    supportedEvent.AddCompliance(complianceCode, true);
                                }
                            }
                        }

                    }

                    if (value.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.Compliance_MeasurmentParamsRequired, out measurmentParams))
                    {
                        List<MeasurementParameterBase> parameterBases = new List<MeasurementParameterBase>();
                        foreach (string measurmentParam in measurmentParams)
                        {
                            try
                            {
                                // A parameter string that cannot be turned into a measurement
                                // parameter throws, and the catch below skips just that string.
                                // Only parsed parameters end up in the stored list.
                                MeasurementParameterBase param = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(measurmentParam, FENROBEXType.Number, null, true);

                                parameterBases.Add(param);

                                MeasurementParameterSettingsViewModel vm;
                                // Only running compliances mark grid cells at load. The cell is
                                // found by the parameter's calculation base and group code;
                                // parameters with no matching cell are skipped.
                                if (runningComplianceMap.Contains(complianceCode) &&
                                    this._parametersVMMap.TryGetValue(new CalculationAndGroupKey(param.CalcultionBase, param.GroupCode), out vm))
                                {
                                    vm.AddComplianceRequeredThisParameter(complianceCode, false);
                                }
                            }
                            catch
                            {
                                //can happen that non of the compoents support this parameter
                            }
                        }
                        // Stored for every compliance, so a later selection can mark the cells and
                        // a later deselection can unmark them.
                        this._measurmentParamsRequiredByCompliance[complianceCode] = parameterBases;
                    }
                }
            }
        }

        /// <summary>
        /// Parses the events confuguration.
        /// </summary>
        /// <param name="configurationContainer">The configuration container.</param>
        private void ParseEventsConfuguration(ComponentConfigurationContainer configurationContainer)
        {
            // Fills the per-event requirements only when the map is empty. Reloads reuse the first
            // data seen. If an event ID appears twice, its later entry wins.
            if (this.measuremewntParametersRequieredByEvent.Count == 0 && configurationContainer.EventConfigurations != null)
            {
                foreach (var eventConf in configurationContainer.EventConfigurations)
                {
                    this.measuremewntParametersRequieredByEvent[eventConf.ID] = new HashSet<MeasurementParameterBase>(eventConf.RequiredParameters);
                }
            }
        }

        private void BuildSupportedEventsList(ComponentConfigurationContainer configurations)
        {
            // Builds one view model per event code reported by the server. Running state comes
            // from EventsRunningOnComponents and selection from the CurrentlyEnabledEvents value
            // of the first configuration entry. Events that are selected at load immediately mark
            // their required grid cells.
            this.ParseEventsConfuguration(configurations);
            HashSet<UInt32> eventsEnabled = new HashSet<uint>();
            {
                ListValuesContainer<uint> enabledEvent;
                // Reads only the first entry of Configurations. AssignData has already read that
                // same first entry, so the collection is not empty on this path. A missing value
                // leaves every event unselected.
                if (configurations.Configurations.First().Value.TryGetConfigurationValue<ListValuesContainer<uint>>(StandardConfigurationEnum.CurrentlyEnabledEvents, out enabledEvent))
                {
                    foreach (uint eventId in enabledEvent)
                    {
                        eventsEnabled.Add(eventId);
                    }
                }
            }
            foreach (var item in configurations.EventsCodesRunningOnServer)
            {
                bool isRunning = configurations.EventsRunningOnComponents.Contains(item.Key);
                bool _isSelected = eventsEnabled.Contains((UInt32)item.Key);
                HashSet<MeasurementParameterBase> requiredParams;

                // Events without configured requirements get an empty set, so their selection
                // marks no grid cells.
                if (!this.measuremewntParametersRequieredByEvent.TryGetValue((UInt32)item.Key, out requiredParams))
                {
                    requiredParams = new HashSet<MeasurementParameterBase>();
                }
                else
                {
                    // The members are copied out and re-added rather than converted in place,
                    // because the conversion changes each parameter's CalcultionBase while it sits
                    // in the set. These are the same objects stored in
                    // measuremewntParametersRequieredByEvent, so the conversion persists across
                    // reloads.
                    List<MeasurementParameterBase> old = requiredParams.ToList();
                    requiredParams.Clear();
                    foreach (var oldParam in old)
                    {
                        requiredParams.Add(this.ConvertCalculationBaseIfNeeded(oldParam));
                    }
                }

                SupportedEventViewModel newVM = new SupportedEventViewModel(item.Value, item.Key, _isSelected, isRunning, IsEditable, requiredParams);

                // Indexer assignment, so a repeated event code replaces the earlier view model in
                // the map while both stay in SupportedEvents.
                this._supportedEventsMap[item.Key] = newVM;
                newVM.SelectionChanged += this.OnEventSelectionChanged;
                newVM.RecalcChanged += this.OnRecalcFlagChanged;
                this.SupportedEvents.Add(newVM);

                if (newVM.IsSelected)
                {
                    // notifyOnchange is false, so marking cells for events that are already
                    // selected does not announce a change.
                    this.ApplySigningOfParametersRequieredByEvent(newVM, false);
                }
            }
        }

        /// <summary>
        /// Moves a requirement on any of the six 10-minute slots onto the 10-minute Pval base, so
        /// that it lands on the Pval column. Example: a parameter on _10Min_3rd becomes
        /// _10min_Pval; one on _3Sec is returned unchanged. The passed instance is modified and
        /// returned; no copy is made.
        /// </summary>
        public FENROBEX.Data.Measurements.MeasurementParameterBase ConvertCalculationBaseIfNeeded(FENROBEX.Data.Measurements.MeasurementParameterBase neededParam)
        {
            FENROBEX.Data.Measurements.Enums.CalculationBase cb = neededParam.CalcultionBase;
            if (cb == FENROBEX.Data.Measurements.Enums.CalculationBase._10Min_1st ||
                    cb == FENROBEX.Data.Measurements.Enums.CalculationBase._10Min_2nd ||
                    cb == FENROBEX.Data.Measurements.Enums.CalculationBase._10Min_3rd ||
                    cb == FENROBEX.Data.Measurements.Enums.CalculationBase._10Min_4th ||
                    cb == FENROBEX.Data.Measurements.Enums.CalculationBase._10Min_5th ||
                    cb == FENROBEX.Data.Measurements.Enums.CalculationBase._10Min_6th
                )
            {
                neededParam.CalcultionBase = FENROBEX.Data.Measurements.Enums.CalculationBase._10min_Pval;
            }
            return neededParam;
        }

        /// <summary>
        /// Keeps the three "recalculate all" flags in step with the individual flags. Clearing any
        /// single flag clears the matching "all" flag. Setting a parameter row re-checks
        /// RecalcAllParameters once every row is selected. The fields are written directly, not
        /// through the setters, so the change is not pushed back to every item.
        /// </summary>
        private void OnRecalcFlagChanged(object sender, EventArgs e)
        {
            if (sender == null)
                return;
            try
            {
                if (sender is SupportedEventViewModel)
                {
                    if (!((sender as SupportedEventViewModel)).RecalcRequired)
                    {
                        if (this._recalcAllEvents)
                        {
                            this._recalcAllEvents = false;
                            this.RaisePropertyChanged("RecalcAllEvents");
                        }
                    }
                }
                else if (sender is ComplianceSelectableItem)
                {
                    if (!((sender as ComplianceSelectableItem)).RecalcRequired)
                    {
                        if (this._recalcAllCompliances)
                        {
                            this._recalcAllCompliances = false;
                            this.RaisePropertyChanged("RecalcAllCompliances");
                        }
                    }
                }
                else if (sender is SelectCalculateParameterViewModule)
                {
                    SelectCalculateParameterViewModule wasSelected = ((sender as SelectCalculateParameterViewModule));

                    // A bulk change from RecalcAllParameters is in progress; the final value is
                    // stored by that setter.
                    if (this._onSelectUnselectAll)
                        return;

                    if (!wasSelected.IsSelected)
                    {
                        if (this._recalcAllParameters)
                        {
                            this._recalcAllParameters = false;
                            this.RaisePropertyChanged("RecalcAllParameters");
                        }
                    }
                    else
                    {
                        // Counts every row in the table, including rows with a disabled selector.
                        // Example: three rows, two selected and one disabled and unselected, gives
                        // false. Selectors whose group has no row are not counted.
                        bool allRemainingSelected = true;
                        foreach (DataRow r in this._Parameters.Rows)
                        {
                            SelectCalculateParameterViewModule selectModule = r[0] as SelectCalculateParameterViewModule;
                            if (selectModule != null)
                            {
                                if (!selectModule.IsSelected)
                                    allRemainingSelected = false;
                            }
                        }
                        this._recalcAllParameters = allRemainingSelected;
                        this.RaisePropertyChanged("RecalcAllParameters");
                    }

                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// True when the tuple's first item is an ID in CurrentlyRunningEvents.
        /// </summary>
        private bool IsEventSelected(Tuple<int, string> item, ComponentConfigurationsDataSource configurations)
        {
            return configurations.CurrentlyRunningEvents.Contains(item.Item1);
        }

        /// <summary>
        /// Resets the view before a reload. It detaches handlers, clears the bound collections, the
        /// grid's rows and columns, and every map except the per-event requirements. It then turns
        /// the three "all" flags off through their setters and notifies. The setters run after the
        /// clearing, so they walk empty collections.
        /// </summary>
        private void CleanUpVM()
        {
            try
            {
                for (int i = 0; i < Compliances.Count; i++)
                {
                    Compliances[i].SelectionChanged -= OnComplianceSelectonChanged;
                    for (int j = 0; j < Compliances[i].Configurations.Count; j++)
                    {
                        Compliances[i].PropertyChanged -= OnComplianceConfigurationChanged;
                        Compliances[i].RecalcChanged -= OnRecalcFlagChanged;
                    }
                }
                this.Compliances.Clear();
                if (this.SupportedEvents != null)
                {
                    foreach (var supEvent in this.SupportedEvents)
                    {
                        supEvent.PropertyChanged -= OnComplianceConfigurationChanged;
                        supEvent.RecalcChanged -= OnRecalcFlagChanged;
                    }
                    this.SupportedEvents.Clear();
                }
                // The current table is emptied in place. FillParametersTable later swaps in a new
                // table.
                this._Parameters.Rows.Clear();
                this._Parameters.Columns.Clear();
                if (this._parametersVMMap != null)
                    this._parametersVMMap.Clear();
                this._supportedEventsMap.Clear();
                this._componentMeasurementsParametersMap.Clear();
                this.EnergySettings.Clear();

                this._parametersVMMap.Clear();
                // Going through the setters also resets the backing fields that
                // IsConfigurationChanged and GetUpdatedValues read.
                this.RecalcAllCompliances = false;
                this.RecalcAllEvents = false;
                this.RecalcAllParameters = false;
                this.RaisePropertyChanged("RecalcAllCompliances");
                this.RaisePropertyChanged("RecalcAllEvents");
                this.RaisePropertyChanged("RecalcAllParameters");

                // Selectors are cleared last; the RecalcAllParameters setter above walked table
                // rows, not this map.
                this._selectRecalctParametersMap.Clear();


            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        private void OnComplianceConfigurationChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ConfigurationParameterViewModel senderVM = sender as ConfigurationParameterViewModel;
            if (senderVM != null)
            {
                object newVal = senderVM.Value;
            }
        }

        /// <summary>
        /// Handles a user toggling a compliance. It does nothing while _init is set. The toggle is
        /// pushed to the compliance's events and required grid cells, and then the event pass runs
        /// with a null sender.
        /// </summary>
        private void OnComplianceSelectonChanged(object sender, EventArgs e)
        {
            if (this._init)
                return;
            List<string> items = new List<string>();
            for (int i = 0; i < this.Compliances.Count; i++)
            {
                if (this.Compliances[i].IsSelected)
                {
                    items.Add(this.Compliances[i].ComplianceCode);
                }
            }
            if (items.Count > 0)
            {
                FENROBEXValue<ListValuesContainer<string>> newPQvalue = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(items), FENROBEXType.List);
            }
            else
            {
                FENROBEXValue<ListValuesContainer<string>> newPQvalue = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(new List<string>()), FENROBEXType.List);
            }

            ComplianceSelectableItem complianceSelectableItem = sender as ComplianceSelectableItem;
            if (complianceSelectableItem != null)
            {
                // A non-item sender skips the per-compliance update but still reaches the event
                // pass below.
                this.ApplyComplianceConfiguration(complianceSelectableItem.ComplianceCode, complianceSelectableItem.IsSelected);
            }

            this.OnEventSelectionChanged(null, null);

        }

        /// <summary>
        /// Attaches the compliance to, or detaches it from, each event it involves and each grid
        /// cell it needs. Event IDs or parameters without a matching view model are skipped, and an
        /// unknown code does nothing.
        /// </summary>
        private void ApplyComplianceConfiguration(string complinceCode, bool isSelected)
        {
            List<UInt32> eventsToApply;
            IEnumerable<MeasurementParameterBase> paramsRequiered;
            if (this._eventsPerComplianceMap.TryGetValue(complinceCode, out eventsToApply))
            {
                foreach (uint eventID in eventsToApply)
                {
                    SupportedEventViewModel vm;
                    if (this._supportedEventsMap.TryGetValue((Int32)eventID, out vm))
                    {
                        if (isSelected)
                        {
                            vm.AddCompliance(complinceCode, false);
                        }
                        else
                        {
                            vm.RemoveCompliance(complinceCode);
                        }
                    }
                }
            }
            // Cells are found by the parameter's own calculation base and group code. Compliance
            // parameters are not moved onto Pval the way event requirements are.
            if (this._measurmentParamsRequiredByCompliance.TryGetValue(complinceCode, out paramsRequiered))
            {
                foreach (MeasurementParameterBase param in paramsRequiered)
                {
                    MeasurementParameterSettingsViewModel vm;
                    if (this._parametersVMMap.TryGetValue(new CalculationAndGroupKey(param.CalcultionBase, param.GroupCode), out vm))
                    {
                        if (isSelected)
                        {
                            vm.AddComplianceRequeredThisParameter(complinceCode, true);
                        }
                        else
                        {
                            vm.RemoveComplianceRequiredThisParameter(complinceCode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after a user toggles an event, or with a null sender after a compliance toggle. It
        /// does nothing while _init is set. With an event as sender, the event's required cells are
        /// marked or unmarked through ApplySigningOfParametersRequieredByEvent.
        /// </summary>
        private void OnEventSelectionChanged(object sender, EventArgs e)
        {
            if (this._init)
                return;

            // Iterates a snapshot, so changes to SupportedEvents during the pass do not disturb
            // the loop.
            List<SupportedEventViewModel> localCopy = new List<SupportedEventViewModel>(this.SupportedEvents);
            ListValuesContainer<UInt32> _parsedEventsToRun = new ListValuesContainer<UInt32>();

            SupportedEventViewModel selectedEvent = sender as SupportedEventViewModel;
            if (selectedEvent != null)
            {
                this.ApplySigningOfParametersRequieredByEvent(selectedEvent);
            }

            foreach (SupportedEventViewModel item in localCopy)
            {
                if (item != null && item.IsSelected)
                {
                    _parsedEventsToRun.Add((UInt32)item.EventID);
                }
            }
        }

        /// <summary>
        /// Marks or unmarks each grid cell that a required parameter maps to, according to the
        /// event's current selection. The (event ID, display name) tuple identifies the event to
        /// the cell. Requirements with no matching cell are skipped. Because 10-minute requirements
        /// were moved to Pval, they reach the Pval column.
        /// </summary>
        private void ApplySigningOfParametersRequieredByEvent(SupportedEventViewModel selectedEvent, bool notifyOnchange = true)
        {
            foreach (MeasurementParameterBase item in selectedEvent.RequiredParameter)
            {
                ConfigurationGroup.MeasurementParameterSettingsViewModel vm;
                if (this._parametersVMMap.TryGetValue(new CalculationAndGroupKey(item.CalcultionBase, item.GroupCode), out vm))
                {
                    if (selectedEvent.IsSelected)
                    {
                        vm.SetAsRequredByEvent(new Tuple<int, string>(selectedEvent.EventID, ((BaseNamedViewModel)selectedEvent).DisplayName), notifyOnchange);
                    }
                    else
                    {
                        vm.UnsetAsRequiredByEvent(new Tuple<int, string>(selectedEvent.EventID, ((BaseNamedViewModel)selectedEvent).DisplayName));
                    }
                }
            }
        }
        /// <summary>
        /// Aggregated parameters per calculation base and group, filled by BuildParameterGroups.
        /// The grid's columns and rows come from it, and change tracking, saving and rollback all
        /// walk its values.
        /// </summary>
        Dictionary<CalculationAndGroupKey, FENROBEX.Client.Infrastructers.Data.Configurations.ParametersOfUnitGroupedByCalculationAndParameterGroup> _componentMeasurementsParametersMap;
        /// <summary>
        /// Compliance code to the event IDs it involves, filled by BuildSupportedCompliances.
        /// </summary>
        Dictionary<string, List<uint>> _eventsPerComplianceMap;
        /// <summary>
        /// Compliance code to the measurement parameters it needs, filled by
        /// BuildSupportedCompliances.
        /// </summary>
        Dictionary<string, IEnumerable<MeasurementParameterBase>> _measurmentParamsRequiredByCompliance;
        /// <summary>
        /// Load entry point. Everything is cleared first, and null or empty input leaves an empty
        /// view. Only the first container is used. The grid, compliances and events are built only
        /// when its first configuration entry yields more than one PQ parameter and the
        /// available-compliances value is a string list. The energy settings are built afterwards
        /// in every case except the early return below.
        /// </summary>
        public void AssignData(IEnumerable<ComponentConfigurationContainer> configurations)
        {
            this.CleanUpVM();
            if (configurations == null || configurations.Count() == 0)
            {
                return;
            }
            ComponentConfigurationContainer cc = configurations.First();
            // Groups are built before anything else, because the grid columns, rows and all cell
            // lookups come from _componentMeasurementsParametersMap.
            this.BuildParameterGroups(cc);

            IEnumerable<IClientConfigurationParameterAndValue> PQConfigurations = this.GetPQConfigurations(configurations.First().Configurations.First().Value);
            if (PQConfigurations != null)
            {
                ConfigurationParameterBase availableCompliancesParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Compliance_AllAvailableCompliances);
                ConfigurationParameterBase runningCompliancesParam = StandardConfigurationMapping.Instance.GetParameterBase(
                        StandardConfigurationEnum.Compliance_EnabledCompliances);

                if (PQConfigurations.Count() > 1)
                {
                    try
                    {
                        // First throws InvalidOperationException when no entry matches the
                        // available-compliances parameter; the catch logs it, and the energy
                        // settings are still built afterwards.
                        FENROBEXValue<ListValuesContainer<string>> compliances = (PQConfigurations.First(p => p.ConfigurationParameter.Equals(availableCompliancesParam)).ConfigurationValue as FENROBEXValue<ListValuesContainer<string>>);
                        // list of supported or running compliances might be null. the servers is not permited to send in such case such a list
                        // configuration parameter would be omitted, i.e will equal zero
                        if (compliances == null)
                        {
                            // This return leaves AssignData entirely, so BuidEnergySettings is
                            // skipped as well.
                            return;
                        }


                        HashSet<string> runningComplianceMap = SetCurrentlyRunningCompliances(PQConfigurations, runningCompliancesParam);
                        // The grid has to be built before compliances and events, because both
                        // mark cells through _parametersVMMap.
                        this.FillParametersTable(cc);
                        // Raised during the build so selection changes caused by loading are not
                        // treated as user edits, and lowered afterwards so real user changes
                        // propagate.
                        this._init = true;
                        FillCompliancesAndEvents(cc, compliances, runningComplianceMap);
                        this._init = false;
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex, false);
                    }

                }
            }
            BuidEnergySettings(configurations.First());
        }

        /// <summary>
        /// Groups every supported ParameterOfUnit of the container by the group and calculation
        /// base it reports. The first unit of a combination creates the aggregate with count 1, the
        /// component ID and the CPC/PPC flag; later units are added to the existing aggregate. If
        /// any step throws, the map keeps the combinations added so far.
        /// </summary>
        private void BuildParameterGroups(ComponentConfigurationContainer cc)
        {
            try
            {
                if (cc.SupportedMeasurementParameters != null)
                {
                    // The component type is found through the server for this configuration's
                    // ServerKey. A missing server, component or unit type leaves the flag false.
                    Server containingServerForComrpess = ConfigurationService.GetServer(this.Configuration.ServerKey);
                    bool isCurrentComponentCPCPorPPC = false;
                    Component currentContainingComponent;
                    if (containingServerForComrpess != null &&
                    containingServerForComrpess.TryGetComponent(cc.ID, out currentContainingComponent))
                    {
                        FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum cmpType;
                        if (currentContainingComponent.TryGetUnitType(out cmpType))
                        {
                            if (cmpType == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.PPC || cmpType == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.CPC)
                            {
                                isCurrentComponentCPCPorPPC = true;
                            }
                        }
                    }

                    // Null SupportedMeasurementParameters skips the loop and leaves the map empty,
                    // which later yields a grid with no base columns.
                    foreach (FENROBEX.Data.Measurements.ParameterOfUnit.ParameterOfUnit unit in cc.SupportedMeasurementParameters)
                    {
                        string group;
                        CalculationBase calc;

                        unit.GetGroupAndCalcBase(out group, out calc);

                        FENROBEX.Client.Infrastructers.Data.Configurations.ParametersOfUnitGroupedByCalculationAndParameterGroup param;
                        if (this._componentMeasurementsParametersMap.TryGetValue(
                            new CalculationAndGroupKey(calc, group), out param))
                        {
                            param.AddComponentsParameters(cc.ID,
                                new List<ParameterOfUnit>() { unit });
                        }
                        else
                        {
                            CalculationAndGroupKey key = new CalculationAndGroupKey(calc, group);
                            // The same key instance is stored in the aggregate and used as the map
                            // key, so param.Key in FillParametersTable matches the lookups.
                            this._componentMeasurementsParametersMap[key] = new FENROBEX.Client.Infrastructers.Data.Configurations.ParametersOfUnitGroupedByCalculationAndParameterGroup(
                                key, 1, cc.ID,
                               new List<ParameterOfUnit>() { unit }, isCurrentComponentCPCPorPPC);

                            this._componentMeasurementsParametersMap[new CalculationAndGroupKey(calc, group)].FetchingMethodChanged += this.ComponentConfigurationsDataSource_FetchingMethodChanged;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        void ComponentConfigurationsDataSource_FetchingMethodChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Wraps each parameter/value pair of the container in a
        /// ClientConfigurationParameterAndValue with OK status. It returns a list in every case; an
        /// empty container gives an empty list.
        /// </summary>
        private IEnumerable<IClientConfigurationParameterAndValue> GetPQConfigurations(ConfigurationParameterAndValueContainer keyValuePair)
        {
            List<IClientConfigurationParameterAndValue> confs = new List<IClientConfigurationParameterAndValue>();
            foreach (ConfigurationParameterAndValue conf in keyValuePair.GetAllConfigurationsParameterAndValues())
            {
                ClientConfigurationParameterAndValue employee = new ClientConfigurationParameterAndValue(
                    conf.ConfigurationParameter,
                    conf.ConfigurationValue,
                    FENROBEX.Data.Common.PQZStatus.OK);
                confs.Add(employee);
            }
            return confs;
        }

        /// <summary>
        /// Detaches compliance selection and event PropertyChanged handlers, then clears
        /// compliances, events and the selector map. The grid, the other maps and the energy
        /// settings are left as they are.
        /// </summary>
        public void CleanUp()
        {
            for (int i = 0; i < Compliances.Count; i++)
            {
                Compliances[i].SelectionChanged -= OnComplianceSelectonChanged;
            }
            this.Compliances.Clear();
            if (this.SupportedEvents != null)
            {
                foreach (var supEvent in this.SupportedEvents)
                {
                    supEvent.PropertyChanged -= OnComplianceConfigurationChanged;
                }
                this.SupportedEvents.Clear();
            }
            this._selectRecalctParametersMap.Clear();
        }


        /// <summary>
        /// Returns true at the first pending change it finds. It checks, in order: the three "all"
        /// flags, each compliance's selection, option values and recalculation flag, the parameter
        /// aggregates, the row selectors, each event's change and recalculation flag, and finally
        /// the feeders.
        /// </summary>
        public override bool IsConfigurationChanged()
        {
            if (this._recalcAllCompliances)
                return true;
            if (this._recalcAllEvents)
                return true;
            if (this._recalcAllParameters)
                return true;

            foreach (ComplianceSelectableItem complVM in this.Compliances)
            {
                if (complVM.HashChanged)
                    return true;
                foreach (ConfigurationParameterViewModel confVM in complVM.Configurations)
                {
                    if (confVM.IsChanged)
                        return true;
                }
                if (complVM.RecalcRequired)
                    return true;
            }

            foreach (FENROBEX.Client.Infrastructers.Data.Configurations.ParametersOfUnitGroupedByCalculationAndParameterGroup comp in this._componentMeasurementsParametersMap.Values)
            {
                if (comp.HasChanged)
                    return true;
            }

            foreach (SelectCalculateParameterViewModule sel in this._selectRecalctParametersMap.Values)
            {
                if (sel.IsSelected)
                    return true;
            }

            foreach (SupportedEventViewModel item in this.SupportedEvents)
            {
                if (item.IsChanged)
                    return true;
                if (item.RecalcRequired)
                    return true;
            }

            foreach (EnergySettingsPerFeederViewModel item in this.EnergySettings)
            {
                if (item.IsChanged)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Collects pending edits into a PQComponentConfigurations. Changed option values, energy
        /// values and any new enabled-compliance or enabled-event lists go into one container.
        /// Recalculation requests for compliances, events and parameter groups are set as flags and
        /// lists, and changed measurement parameters are written as XML. Configuration must be a
        /// ComponentDataSourceConfiguration, because its Components list is copied without a check.
        /// </summary>
        public override ChangedConfigurationsBase GetUpdatedValues()
        {
            ConfigurationParameterAndValueContainer toSave = new ConfigurationParameterAndValueContainer();
            PQComponentConfigurations retModel = new PQComponentConfigurations();
            ComponentDataSourceConfiguration component = this.Configuration as ComponentDataSourceConfiguration;
            retModel.ServerKey = this.Configuration.ServerKey;
            retModel.Group = this.Configuration.GroupCode;
            retModel.UpdatedValues = toSave;
            retModel.Components = new List<Guid>(component.Components);

            bool complinaceSelectionChanged = false;
            foreach (ComplianceSelectableItem complVM in this.Compliances)
            {
                if (complVM.HashChanged)
                    complinaceSelectionChanged = true;
                foreach (ConfigurationParameterViewModel confVM in complVM.Configurations)
                {
                    if (confVM.IsChanged)
                        toSave.Add(confVM.Parameter, confVM.Value);
                }
                if (complVM.RecalcRequired)
                {
                    retModel.CompliancesToRecalculate.Add(complVM.ComplianceCode);
                    retModel.RecalculateCompliance = true;
                }
            }
            // When any compliance's selection changed, the full list of selected codes is written,
            // not just the difference. Example: A and B selected and C cleared writes ["A", "B"]
            // in display order.
            if (complinaceSelectionChanged)
            {
                // something was changed.      
                // gather enabled compliances
                ListValuesContainer<string> enabledCompliances = new ListValuesContainer<string>();
                foreach (ComplianceSelectableItem item in this.Compliances)
                {
                    if (item.IsSelected)
                        enabledCompliances.Add(item.ComplianceCode);
                }
                toSave.AddParamWithValue(StandardConfigurationEnum.Compliance_EnabledCompliances, enabledCompliances);
            }
            if (this._recalcAllCompliances)
            {
                retModel.RecalculateCompliance = true;
            }

            // dealing with supported eventes
            bool eventOptionChanged = false;
            foreach (SupportedEventViewModel supportedEvent in this.SupportedEvents)
            {
                if (supportedEvent.IsChanged)
                    eventOptionChanged = true;
                if (supportedEvent.RecalcRequired)
                {
                    retModel.RecalulateEvents = true;
                    retModel.EventsToRecalc.Add((uint)supportedEvent.EventID);
                }
            }
            // When any event changed, the saved EnabledEvents list holds only events in
            // CalculateAndFetchFromDevice mode; events in any other mode are left out.
            if (eventOptionChanged)
            {
                ListValuesContainer<UInt32> eventsToRun = new ListValuesContainer<uint>();
                foreach (SupportedEventViewModel event2Run in this.SupportedEvents)
                {
                    if (event2Run.EventMode == EventRunningOfComponentMode.CalculateAndFetchFromDevice)
                    {
                        eventsToRun.Add((uint)event2Run.EventID);
                    }
                }
                toSave.AddParamWithValue(StandardConfigurationEnum.EnabledEvents, eventsToRun);
            }
            if (this._recalcAllEvents)
            {
                retModel.RecalulateEvents = true;
            }

            List<ParameterOfUnit> chnagedParameters = new List<ParameterOfUnit>();
            foreach (FENROBEX.Client.Infrastructers.Data.Configurations.ParametersOfUnitGroupedByCalculationAndParameterGroup comp in this._componentMeasurementsParametersMap.Values)
            {
                try
                {
                    if (comp.HasChanged)
                    {
                        // Only the first component in Components is queried. If that list is
                        // empty, First throws and the empty catch skips this aggregate.
                        IEnumerable<FENROBEX.Data.Measurements.ParameterOfUnit.ParameterOfUnit> param2save = comp.GetParameters(retModel.Components.First());
                        if (param2save != null && param2save.Count() > 0)
                        {
                            chnagedParameters.AddRange(param2save);
                        }
                        comp.GetParameter();
                    }
                }
                catch
                {
                    // it might happen that one of the comonents would not have avalible parameter to save
                    // this would not be an issue.
                }
            }
            if (chnagedParameters.Count > 0)
            {
                retModel.ChangedMeasurmentParametersXml = ParameterOfUnitUtils.WriteParammeterOfUnits(chnagedParameters);
            }

            // For each selected group and each base with both a cell that has a fetching method
            // and an aggregate, the aggregate's parameter is sorted by the aggregate's own
            // fetching method. DeviceFetch and Calculation are queued for recalculation, OPCFetch
            // goes to NonAndDeleteParameters and Auto to AutoFetchParams. NonPresent adds the
            // parameter to no list, yet RecalculateParameters is still set.
            foreach (SelectCalculateParameterViewModule sel in this._selectRecalctParametersMap.Values)
            {
                if (sel.IsSelected)
                {
                    foreach (FENROBEX.Data.Measurements.Enums.CalculationBase cb in this.GetCalculationBaseList())
                    {
                        ConfigurationGroup.MeasurementParameterSettingsViewModel param;
                        FENROBEX.Client.Infrastructers.Data.Configurations.ParametersOfUnitGroupedByCalculationAndParameterGroup vm;
                        if (this._parametersVMMap.TryGetValue(new CalculationAndGroupKey(cb, sel.Group), out param)
                            && param.FetchingMethod != null &&
                            this._componentMeasurementsParametersMap.TryGetValue(new CalculationAndGroupKey(cb, sel.Group), out vm))
                        {
                            FENROBEX.Data.Measurements.MeasurementParameterBase parameter = vm.GetParameter();
                            if (parameter != null)
                            {
                                retModel.RecalculateParameters = true;
                                if (vm.FetchingMethod.HasValue)
                                {
                                    switch (vm.FetchingMethod.Value)
                                    {
                                        case FetchingMethodEnum.DeviceFetch:
                                        case FetchingMethodEnum.Calculation:
                                            retModel.AddParameterForRecalc(vm.FetchingMethod.Value, parameter);
                                            break;
                                        case FetchingMethodEnum.OPCFetch:
                                            retModel.NonAndDeleteParameters.Add(parameter);
                                            break;
                                        case FetchingMethodEnum.Auto:
                                            retModel.AutoFetchParams.Add(parameter);
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Copied as-is, so the receiver can tell a full recalculation from per-group requests.
            retModel.RecalculateAllParameters = this._recalcAllParameters;
            if (this._recalcAllParameters)
            {
                retModel.RecalculateParameters = true;
            }

            // Feeder values go into the same toSave container as the compliance and event
            // settings.
            foreach (EnergySettingsPerFeederViewModel item in this.EnergySettings)
            {
                if (item.IsChanged)
                {
                    foreach (ConfigurationParameterAndValue tosave in item.GetValues())
                        toSave.Add(tosave);

                }
            }
            return retModel;
        }

        /// <summary>
        /// Commits pending values as the new baseline after a save and clears every recalculation
        /// request. The "all" fields are reset directly and announced together at the end, so the
        /// single-flag resets in between do not need to update them.
        /// </summary>
        public override void ApplyNewValues(IEnumerable<ConfigurationParameterBase> notUpdatedValue)
        {
            this._recalcAllParameters = false;
            this._recalcAllCompliances = false;


            foreach (ComplianceSelectableItem complVM in this.Compliances)
            {
                if (complVM.HashChanged)
                    complVM.ApplyNewValue();
                foreach (ConfigurationParameterViewModel confVM in complVM.Configurations)
                {
                    if (confVM.IsChanged)
                        confVM.LoadNewValues();
                }
                if (complVM.RecalcRequired)
                    complVM.RecalcRequired = false;
            }
            this._recalcAllEvents = false;
            foreach (SupportedEventViewModel supportedEvent in this.SupportedEvents)
            {
                if (supportedEvent.IsChanged)
                    supportedEvent.ApplyNewValue();
                if (supportedEvent.RecalcRequired)
                    supportedEvent.RecalcRequired = false;
            }

            foreach (FENROBEX.Client.Infrastructers.Data.Configurations.ParametersOfUnitGroupedByCalculationAndParameterGroup comp in this._componentMeasurementsParametersMap.Values)
            {
                if (comp.HasChanged)
                    comp.ApplyNewValue();
            }
            foreach (SelectCalculateParameterViewModule sel in this._selectRecalctParametersMap.Values)
            {
                if (sel.IsSelected)
                    sel.IsSelected = false;
            }
            // Every cell view model commits, not only the changed ones, so dependency-driven
            // changes also become the new baseline.
            foreach (ConfigurationGroup.MeasurementParameterSettingsViewModel paramVM in this._parametersVMMap.Values)
            {
                paramVM.ApplyNewValue();
            }

            // Each feeder commits whether or not it changed.
            foreach (EnergySettingsPerFeederViewModel item in this.EnergySettings)
            {
                item.ApplyNewValue();
            }

            this.RaisePropertyChanged("RecalcAllCompliances");
            this.RaisePropertyChanged("RecalcAllEvents");
            this.RaisePropertyChanged("RecalcAllParameters");
        }

        /// <summary>
        /// Reports the first invalid compliance option, then the first invalid feeder, and copies
        /// its error text into InvalidMessage. With nothing invalid, the message is reset to empty
        /// and the result is false. Events and grid cells are not checked here.
        /// </summary>
        public override bool HasInvalidValues()
        {
            foreach (ComplianceSelectableItem complVM in this.Compliances)
            {
                foreach (ConfigurationParameterViewModel confVM in complVM.Configurations)
                {
                    if (confVM.IsInvalid)
                    {
                        this.InvalidMessage = confVM.ErrorToolTip;
                        return true;
                    }
                }
            }
            foreach (EnergySettingsPerFeederViewModel item in this.EnergySettings)
            {
                if (!item.IsValid)
                {
                    this.InvalidMessage = item.ErrorMessage;
                    return true; ;
                }
            }

            this.InvalidMessage = string.Empty;
            return false;
        }

        /// <summary>
        /// Rolls each edited view model back to its last committed value and drops all
        /// recalculation requests. Event recalculation flags are cleared on every event, and every
        /// feeder is restored whether or not it changed. Any exception is logged, and items after
        /// the failing one keep their edits.
        /// </summary>
        public override void RestoreOldValues()
        {
            try
            {
                foreach (SupportedEventViewModel supportedEvent in SupportedEvents)
                {
                    if (supportedEvent.IsChanged)
                        supportedEvent.RestoreOldValue();
                    supportedEvent.RecalcRequired = false;
                }

                foreach (ComplianceSelectableItem complVM in Compliances)
                {
                    if (complVM.HashChanged)
                        complVM.RestoreOld();
                    foreach (ConfigurationParameterViewModel confVM in complVM.Configurations)
                    {
                        if (confVM.IsChanged)
                            confVM.LoadOldValues();

                    }
                    if (complVM.RecalcRequired)
                        complVM.RecalcRequired = false;
                }

                foreach (FENROBEX.Client.Infrastructers.Data.Configurations.ParametersOfUnitGroupedByCalculationAndParameterGroup comp in this._componentMeasurementsParametersMap.Values)
                {
                    if (comp.HasChanged)
                        comp.RestoreOldValues();
                }
                foreach (SelectCalculateParameterViewModule sel in this._selectRecalctParametersMap.Values)
                {
                    if (sel.IsSelected)
                        sel.IsSelected = false;
                }
                // Only changed cells are restored; unchanged cells keep their state.
                foreach (ConfigurationGroup.MeasurementParameterSettingsViewModel paramVM in this._parametersVMMap.Values)
                {
                    if (paramVM.IsChanged)
                        paramVM.RestoreOldValues();
                }
                foreach (EnergySettingsPerFeederViewModel item in this.EnergySettings)
                {
                    item.RestoreOldValues();
                }

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }


    }
}
