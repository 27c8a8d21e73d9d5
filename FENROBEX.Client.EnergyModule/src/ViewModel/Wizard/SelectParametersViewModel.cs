/*
 * Backs the wizard page where the user picks energy parameters for a dashboard widget. The
 * constructor builds the list of parameter types from the datasource's feeder parameters. Choosing
 * a `SelectedParameter` clears every later choice and fills the phase column, or for `Charges`,
 * the tariff-charge column. Selecting phases or charges fills `Groups`. Choosing `GroupedBy` fills
 * `Pivots`, and choosing `PivotBy` fills `DisplayTypes`. Each of those three setters then calls
 * the `AddSelectedParameters` hook, which does nothing in this class, and the page is valid once
 * `SelectedParameters` holds at least one entry.
 */
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Client.EnergyModule.ViewModel.Wizard.Widgets;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.Views;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;


namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard
{
    public class SelectParametersViewModel : WizardWidgetBaseViewModel
    {
        /// <summary>
        /// When `Filter` equals this watermark text, the filter is treated as inactive and the full
        /// list is shown.
        /// </summary>
        private readonly string FILTER_WATERMARK_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_Msg_FilterWatermark", "Search...");

        /// <summary>
        /// Remembers the first selected feeder at the time parameters were last built, so
        /// `SetAvailableParameters` rebuilds only when that first feeder changes.
        /// </summary>
        Tuple<String, Guid, uint> _previousSelectedFeeder;
        protected EnergyParameterType? _selectedParameterGroup;
        protected List<EnergyParameterType> _availableParameters;
        /// <summary>
        /// Backing fields for the three-step chain: a group choice fills the pivots, and a pivot
        /// choice fills the display types.
        /// </summary>
        protected WidgetParameterArrangement? _selectedGroup, _selectedPivot, _selectedDisplay;
        protected SelectedParameterViewModel _selectedParamVM;

        private string _filter;

        public DelegateCommand ClearAllItemsCommand { get; private set; }

        public SelectParametersViewModel(CustomDashboardDatasource customDashboardDatasource, SelectWidgetPageWizardViewModel parent) : base(customDashboardDatasource, parent)
        {
            _availableParameters = new List<EnergyParameterType>();
            AvailablePhasesCharges = new ObservableCollection<BaseNamedViewModel>();
            SelectedPhasesCharges = new ObservableCollection<BaseNamedViewModel>();
            // Subscribed before any data is loaded, so the first phase or charge the user selects
            // fills `Groups`.
            SelectedPhasesCharges.CollectionChanged += SelectedPhasesCharges_CollectionChanged;
            Groups = new ObservableCollection<ValueAndDescription>();
            DisplayTypes = new ObservableCollection<ValueAndDescription>();
            Pivots = new ObservableCollection<ValueAndDescription>();
            SelectedParameters = new ObservableCollection<SelectedParameterViewModel>();

            ClearAllItemsCommand = new DelegateCommand(() => ClearAllParametersForSelectedComponentsOnTree());

            _filter = string.Empty;

            if (_customDashboardDatasource.SelectedFeeders.Count > 0)
            {
                _previousSelectedFeeder = _customDashboardDatasource.SelectedFeeders.First();
            }

            PhaseChargeColumnName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_PhaseCaption", "Phase");

            // Parameters are built only when the datasource already has feeder parameters;
            // otherwise the available list stays empty until `SetAvailableParameters` is called.
            if (_customDashboardDatasource.SelectedFeedersParameters != null)
            {
                BuildAvailableParametersSortedByNetworkFeeder(_customDashboardDatasource.SelectedFeedersParameters);
            }
        }

        /// <summary>
        /// Always clears the chosen parameters. It expects at least one selected feeder, because
        /// `First` throws on an empty list. The `!=` test on the tuple compares references, since
        /// `Tuple` does not overload the operator.
        /// </summary>
        public virtual void SetAvailableParameters()
        {
            SelectedParameters.Clear();
            if (_customDashboardDatasource.SelectedFeeders.First() != _previousSelectedFeeder)
            {
                SetAvailableParametersSortedByNetworkFeeder(_customDashboardDatasource.SelectedFeedersParameters);
                _previousSelectedFeeder = _customDashboardDatasource.SelectedFeeders.First();
            }
        }

        public void SetAvailableParametersSortedByNetworkFeeder(List<NetworkFeederMeasurementParameter> feederParameters)
        {
            BuildAvailableParametersSortedByNetworkFeeder(feederParameters);
        }

        public string Description { get; protected set; }

        public string PhaseChargeColumnName { get; private set; }

        /// <summary>
        /// Recomputed on every read from `_availableParameters`, so a rebuild shows up the next
        /// time the property is read.
        /// </summary>
        public IEnumerable<ValueAndDescription> AvailableParameters => EnumHelper.GetValuesAndDescriptions(_availableParameters);

        public ObservableCollection<BaseNamedViewModel> AvailablePhasesCharges { get; private set; }

        public ObservableCollection<ValueAndDescription> Groups { get; protected set; }

        public ObservableCollection<ValueAndDescription> Pivots { get; private set; }

        public ObservableCollection<ValueAndDescription> DisplayTypes { get; private set; }

        public ObservableCollection<BaseNamedViewModel> SelectedPhasesCharges { get; set; }

        public ObservableCollection<SelectedParameterViewModel> SelectedParameters { get; set; }

        /// <summary>
        /// Refills `Pivots` for the new group, but does not reset an earlier pivot or display
        /// choice.
        /// </summary>
        public WidgetParameterArrangement? GroupedBy
        {
            get => _selectedGroup;
            set
            {
                _selectedGroup = value;
                FillPivots(_selectedGroup);
                AddSelectedParameters();
            }
        }

        /// <summary>
        /// Refills `DisplayTypes` with `Stacked` and `SideBySide` whatever the pivot value is.
        /// </summary>
        public WidgetParameterArrangement? PivotBy
        {
            get => _selectedPivot;
            set
            {
                _selectedPivot = value;
                FillDisplay();
                AddSelectedParameters();
            }
        }

        public WidgetParameterArrangement? Display
        {
            get => _selectedDisplay; set
            {
                _selectedDisplay = value;
                AddSelectedParameters();
            }
        }

        public EnergyParameterType? SelectedParameter
        {
            get => _selectedParameterGroup;
            set
            {
                // Runs before the assignment, because it sets `_selectedParameterGroup` to null
                // itself.
                ClearPreviousUserSelections();
                _selectedParameterGroup = value;
                if (_selectedParameterGroup != null)
                {
                    if (_selectedParameterGroup == EnergyParameterType.Charges)
                    {
                        FillChargeColumn(_selectedParameterGroup.Value);
                    }
                    else
                    {
                        FillPhasesColumn(_selectedParameterGroup);
                    }
                }
                else
                {
                    AvailablePhasesCharges.Clear();
                    SelectedPhasesCharges.Clear();
                }
                RaisePropertyChanged("AvailablePhasesCharges");
                RaisePropertyChanged("SelectedParameter");

            }
        }

        /// <summary>
        /// Because the method is `async void`, the setter continues as soon as the first await is
        /// reached, and exceptions are logged here instead of reaching the caller. If the tariff
        /// map is missing, billing data is loaded through the parent wizard while it shows the
        /// loading state. A failed load shows `Item2` as the error message and leaves the column
        /// empty.
        /// </summary>
        private async void FillChargeColumn(EnergyParameterType value)
        {
            AvailablePhasesCharges.Clear();

            try
            {
                if (_customDashboardDatasource.TOUConfigurationsMap ==  null)
                {
                    _parent.Parent.VisualState = WizardVisualState.Loading;
                    _parent.Parent.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                    var result = await _parent.Parent.SetBillingsAsync();
                    if (!result.Item1)
                    {
                        _parent.Parent.VisualState = WizardVisualState.ErrorMessage;
                        _parent.Parent.NotificationMessage = result.Item2;
                        return;
                    }
                    _parent.Parent.VisualState = WizardVisualState.DEFAULT;
                }


                // Keyed by tariff configuration ID and calendar name, so feeders that share both
                // add their charges only once. For example, two feeders with the same ID and
                // calendar give one entry, and the later feeder's charge list overwrites the
                // earlier one.
                var TOUParametersCollection = new Dictionary<Tuple<Guid, string>, List<PlanChargeData>>();
                foreach(var feeder in _customDashboardDatasource.SelectedFeeders)
                {
                    TOUConfigurationData currentFeederTOU;
                    // Feeders with no tariff configuration in the map add no charges.
                    if(_customDashboardDatasource.TOUConfigurationsMap.TryGetValue(feeder, out currentFeederTOU))
                    {
                        var touIdAndCalendarName = Tuple.Create(currentFeederTOU.TouConfigurationID, currentFeederTOU.ConfigurationCollection.CalendarName);
                        TOUParametersCollection[touIdAndCalendarName] = currentFeederTOU.ChargeCollection.Items;
                    }
                }

                foreach (var parametersCollection in TOUParametersCollection)
                {
                    foreach (PlanChargeData param in parametersCollection.Value)
                    {
                        AvailablePhasesCharges.Add(new ChargeViewModel(parametersCollection.Key, param));
                    }
                }

            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }

        }

        /// <summary>
        /// An empty filter matches every description, because `IndexOf` of an empty string returns
        /// 0. Otherwise the match is a case-insensitive substring search.
        /// </summary>
        public IEnumerable<ValueAndDescription> FilteredAvailableParameters
        {
            get
            {
                if (_filter.Equals(FILTER_WATERMARK_MSG))
                {
                    return AvailableParameters;
                }
                else
                {
                    return AvailableParameters.Where(param => param.Description.IndexOf(_filter.ToLower(), StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
                }
            }
        }

        public string Filter
        {
            get => _filter;
            // Removes leading whitespace and collapses runs of whitespace into one space, so "  a
            // b " becomes "a b "; trailing whitespace stays. No change notification is raised
            // while the value equals the watermark.
            set
            {
                _filter = value;
                if (!string.IsNullOrEmpty(_filter))
                {
                    _filter = _filter.TrimStart();
                    _filter = Regex.Replace(_filter, @"\s+", " ");
                }

                if (!_filter.Equals(FILTER_WATERMARK_MSG))
                {
                    RaisePropertyChanged("FilteredAvailableParameters");
                }
            }
        }

        /// <summary>
        /// Hook called after every change of `GroupedBy`, `PivotBy` or `Display`; subclasses turn
        /// the current choices into entries of `SelectedParameters`.
        /// </summary>
        protected virtual void AddSelectedParameters()
        {
        }

        /// <summary>
        /// Hook for subclasses to reject a selection; the base accepts every one.
        /// </summary>
        protected virtual bool IsSelectedParamCanBeAdded(SelectedParametersData selectedParametesData)
        {
            return true;
        }

        private void FillDisplay()
        {
            DisplayTypes.Clear();
            var displayOptions = new List<WidgetParameterArrangement> { WidgetParameterArrangement.Stacked, WidgetParameterArrangement.SideBySide };

            foreach (var item in EnumHelper.GetValuesAndDescriptions(displayOptions).ToList())
            {
                DisplayTypes.Add(item);
            }
        }

        /// <summary>
        /// Collects each distinct phase among feeder parameters whose measurement group matches the
        /// chosen type. The phases are then listed in enum order.
        /// </summary>
        private void FillPhasesColumn(EnergyParameterType? value)
        {
            try
            {
                AvailablePhasesCharges.Clear();

                var phases = new HashSet<PhaseMeasurementEnum>();
                foreach (NetworkFeederMeasurementParameter networkFeederMeasurementParameter in _customDashboardDatasource.SelectedFeedersParameters)
                {
                    if (networkFeederMeasurementParameter.Group == value.ConvertEnergyParameterTypeToMeasurementGroup())
                    {
                        phases.Add(networkFeederMeasurementParameter.Phase);
                    }
                }

                var validPhasesWithFrequency = new Dictionary<PhaseMeasurementEnum, int>();

                foreach (var phase in phases)
                {
                    if(validPhasesWithFrequency.ContainsKey(phase))
                    {
                        validPhasesWithFrequency[phase] += 1;
                    }
                    else
                    {
                        validPhasesWithFrequency[phase] = 1;
                    }
                }

                var orderedPhases = validPhasesWithFrequency.Keys.ToList();
                orderedPhases.Sort();

                foreach (var phase in orderedPhases)
                {
                    AvailablePhasesCharges.Add(new PhaseViewModel(phase));
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// A null group returns before clearing, so the previous pivots stay. The candidates are
        /// `Time`, `Tariff`, `Shifts` and `Feeders`, minus the chosen group. For `Month`, `Week`,
        /// `Day` or `Hour`, `Time` is removed as well. For example, grouping by `Tariff` leaves
        /// `Time`, `Shifts` and `Feeders`, and grouping by `Day` leaves `Tariff`, `Shifts` and
        /// `Feeders`.
        /// </summary>
        private void FillPivots(WidgetParameterArrangement? selectedGroup)
        {
            if (!selectedGroup.HasValue)
            {
                return;
            }
            Pivots.Clear();

            var pivotsList = EnumHelper.GetValuesAndDescriptions(new List<WidgetParameterArrangement>() { WidgetParameterArrangement.Time, WidgetParameterArrangement.Tariff, WidgetParameterArrangement.Shifts , WidgetParameterArrangement.Feeders}).ToList();
            var toRemove = new List<ValueAndDescription> { EnumHelper.GetValuesAndDescriptions(new List<WidgetParameterArrangement> { selectedGroup.Value }).ToList().First() };

            switch (selectedGroup.Value)
            {
                case WidgetParameterArrangement.Month:
                case WidgetParameterArrangement.Week:
                case WidgetParameterArrangement.Day:
                case WidgetParameterArrangement.Hour:
                    var daysRelatedArrangementsWhitespaces = EnumHelper.GetValuesAndDescriptions(new List<WidgetParameterArrangement>() { WidgetParameterArrangement.Time }).ToList();
                    toRemove.AddRange(daysRelatedArrangementsWhitespaces);
                    break;
            }

            foreach (var val in toRemove)
            {
                // Entries are matched by enum value, not by object identity.
                pivotsList.RemoveAll(x => ((WidgetParameterArrangement)x.Value) == ((WidgetParameterArrangement)val.Value));
            }
               

            foreach (var item in pivotsList)
            {
                Pivots.Add(item);
            }
        }

        /// <summary>
        /// Maps each parameter's measurement group to an energy type, keeps distinct types in
        /// sorted order, and always appends `Charges` last. An empty input therefore yields just
        /// `Charges`. It also clears both phase/charge columns, so earlier selections do not
        /// outlive a rebuild.
        /// </summary>
        internal void BuildAvailableParametersSortedByNetworkFeeder(List<NetworkFeederMeasurementParameter> feederParameters)
        {
            _availableParameters.Clear();
            AvailablePhasesCharges.Clear();
            SelectedPhasesCharges.Clear();

            var paramTypes = new List<EnergyParameterType>();

            foreach (var networkFeederMeasurementParameter in feederParameters)
            {
                var paramType = networkFeederMeasurementParameter.Group.ConvertMeasurementGroupToEnergyParameterType();
                if (!paramTypes.Contains(paramType))
                {
                    paramTypes.Add(paramType);
                }
            }

            paramTypes.Sort();
            paramTypes.AddRange(new List<EnergyParameterType> { EnergyParameterType.Charges });

            _availableParameters = paramTypes;
        }

        /// <summary>
        /// `Groups` is built only when the first item is selected and `Groups` is empty. It is
        /// assigned a new collection, and the property setter does not notify, so the explicit
        /// notification is what updates the view.
        /// </summary>
        protected virtual void SelectedPhasesCharges_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            if (SelectedPhasesCharges.Count > 0 && Groups.Count() == 0)
            {
                List<WidgetParameterArrangement> groupOptions = new List<WidgetParameterArrangement> { WidgetParameterArrangement.Time, WidgetParameterArrangement.Tariff, WidgetParameterArrangement.Shifts, WidgetParameterArrangement.Feeders };

                var possibleGroup = EnumHelper.GetValuesAndDescriptions(groupOptions).ToList();
                Groups = new ObservableCollection<ValueAndDescription>(possibleGroup);
            }
            RaisePropertyChanged("Groups");
        }

        protected virtual void ClearAllParametersForSelectedComponentsOnTree()
        {
            SelectedParameters.Clear();
        }

        /// <summary>
        /// Resets the collections and backing fields directly rather than through the setters, so
        /// neither `FillPivots` nor `AddSelectedParameters` runs. `SelectedPhasesCharges` is
        /// cleared first, so its change handler sees zero items and does not rebuild `Groups`
        /// before it is cleared.
        /// </summary>
        protected void ClearPreviousUserSelections()
        {
            AvailablePhasesCharges.Clear();
            SelectedPhasesCharges.Clear();
            Groups.Clear();
            Pivots.Clear();
            DisplayTypes.Clear();

            _selectedGroup = null;
            _selectedParameterGroup = null;
            _selectedPivot = null;
            _selectedDisplay = null;
            RaisePropertyChanged("AvailablePhasesCharges");
            RaisePropertyChanged("SelectedParameter");
            RaisePropertyChanged("GroupedBy");
            RaisePropertyChanged("PivotBy");
            RaisePropertyChanged("Display");
        }

        /// <summary>
        /// Has the `Action&lt;SelectedParameterViewModel&gt;` shape that
        /// `SelectedParameterViewModel` calls from its unselect command.
        /// </summary>
        protected virtual void UnselectParameter(SelectedParameterViewModel param)
        {
            if (SelectedParameters != null)
            {
                SelectedParameters.Remove(param);
            }
        }
        public override bool IsValid()
        {
            return SelectedParameters.Count != 0;
        }
    }
}
