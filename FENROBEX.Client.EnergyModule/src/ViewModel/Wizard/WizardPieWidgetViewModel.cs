/*
 * Wizard page that collects the parameter entries for a pie-chart widget. It edits a WidgetPieData
 * taken from the parent or created empty, and it keeps that data's SelectedParameters in step with
 * the SelectedParameters view-model list. Each chosen phase or charge becomes a
 * PieSelectedParametersData with the current parameter group and grouping and a measurement
 * parameter built from the first selected feeder. The grouping choices offered to the user are
 * filled in or cleared as phases and charges are selected or deselected.
 */
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Client.EnergyModule.ViewModel.Wizard.Widgets;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;
using System;
using System.Linq;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard
{
    public class WizardPieWidgetViewModel : SelectParametersViewModel
    {
        private WidgetPieData _widgetParamData = null;

        public WizardPieWidgetViewModel(CustomDashboardDatasource customDashboardDatasource, SelectWidgetPageWizardViewModel parent) : base(customDashboardDatasource, parent)
        {
            _widgetParamData = parent.GetOriginalWidgetDataSource() as WidgetPieData;
            if (_widgetParamData == null)
            {
                _widgetParamData = new WidgetPieData();
            }

            _widgetDataSource = _widgetParamData;
            WidgetSelected = WidgetType.Pie;

            SetSelectedParameters(_widgetParamData);            
        }

        /// <summary>
        /// Copies each stored entry's parameter group, measurement, phase/charge and grouping into
        /// new view-model entries; the last entry's parameter group becomes the current selection.
        /// </summary>
        private void SetSelectedParameters(WidgetPieData widgetParamData)
        {
            foreach (var pieSelectedParameterData in widgetParamData.SelectedParameters)
            {
                var newData = new PieSelectedParametersData();
                _selectedParameterGroup = newData.ParameterGroup = pieSelectedParameterData.ParameterGroup;
                newData.MeasurementParameter = pieSelectedParameterData.MeasurementParameter;
                newData.PhaseCharge = pieSelectedParameterData.PhaseCharge;
                newData.GroupedBy = pieSelectedParameterData.GroupedBy;

                _selectedParamVM = new SelectedParameterViewModel(newData, UnselectParameter);
                SelectedParameters.Add(_selectedParamVM);
            }
        }

        protected override void AddSelectedParameters()
        {
            // Unlike bars, a grouping is not required here; only a parameter group and at least
            // one phase or charge are.
            if (!_selectedParameterGroup.HasValue || SelectedPhasesCharges.Count() == 0)
            {
                return;
            }            

            // A single existing entry is replaced rather than kept; with two or more entries, new
            // ones are added alongside them.
            if(SelectedParameters.Count == 1)
            {
                SelectedParameters.Clear();
                _widgetParamData.SelectedParameters.Clear();
            }

            foreach (var phaseCharge in SelectedPhasesCharges)
            {
                PhaseMeasurementEnum phase = PhaseMeasurementEnum.all;
                // Phase entries only consider feeder-metering parameters, whatever parameter group
                // was chosen.
                Group group = Group.FeederMetering;
                var widgetData = new PieSelectedParametersData();

                widgetData.ParameterGroup = _selectedParameterGroup;
                widgetData.PhaseCharge = phaseCharge;
                widgetData.GroupedBy = _selectedGroup;
                

                if (phaseCharge is PhaseViewModel)
                {
                    phase = (phaseCharge as PhaseViewModel).Phase;

                    foreach (NetworkFeederMeasurementParameter selectedParam in _customDashboardDatasource.SelectedFeedersParameters)
                    {
                        if (selectedParam.Group == group && selectedParam.Phase == phase)
                        {
                            var syncInterval = new SyncInterval(IntervalSynchronized.IS15MIN);
                            // Requires at least one selected feeder, since First() throws
                            // otherwise; the measurement uses a fixed 15-minute sync interval and
                            // TotalKWh.
                            var measurement = new NetworkFeederMeasurementParameter(0, 0, _customDashboardDatasource.SelectedFeeders.First().Item3, selectedParam.Phase, selectedParam.Group, syncInterval, CalculationBase.TotalKWh, selectedParam.Quantity, AvgCalculationType.None);

                            // The duplicate check runs before the measurement is set, because it
                            // compares only parameter group, phase/charge and grouping.
                            if(IsSelectedParamCanBeAdded(widgetData))
                            {
                                widgetData.MeasurementParameter = measurement;
                                _widgetParamData.SelectedParameters.Add(widgetData);
                                _selectedParamVM = new SelectedParameterViewModel(widgetData, UnselectParameter);
                                SelectedParameters.Add(_selectedParamVM);
                                // At most one feeder parameter is taken per phase; the first
                                // accepted match ends the search.
                                break;
                            }                                                        
                            
                        }
                    }
                }
                else if (phaseCharge is ChargeViewModel)
                {
                    var viewmodel = phaseCharge as ChargeViewModel;

                    var syncInterval = EnergyServiceUtils.GetSyncIntervalByResolution(_customDashboardDatasource.Resolution.SubResolution, _customDashboardDatasource.Resolution.CustomStart, _customDashboardDatasource.Resolution.CustomEnd);

                    var chargeUnit = ChargeUnitsEnum.KWh;
                    // Only consumption and demand charges supply their own unit; other types keep
                    // KWh.
                    switch (viewmodel.Charge.ChargeType)
                    {
                        case ChargeTypeEnum.Consumption:
                            chargeUnit = (viewmodel.Charge.ChargeData as ChargeConsumptionData).Unit;
                            break;
                        case ChargeTypeEnum.Demand:
                            chargeUnit = (viewmodel.Charge.ChargeData as ChargeDemandData).Unit;
                            break;
                        case ChargeTypeEnum.MeasurementItem:
                            break;
                        case ChargeTypeEnum.Tax:
                            break;
                        case ChargeTypeEnum.OtherItem:
                            break;
                        case ChargeTypeEnum.Limit:
                            break;
                        default:
                            break;
                    }
                    phase = PhaseMeasurementEnum.AvgPh;
                    // The sync interval here follows the dashboard's sub-resolution and custom
                    // range rather than the fixed 15 minutes.
                    widgetData.MeasurementParameter = EnergyUtils.CreateParameterByUnits(chargeUnit, _customDashboardDatasource.SelectedFeeders.First().Item3, syncInterval);

                    if (IsSelectedParamCanBeAdded(widgetData))
                    {
                        _widgetParamData.SelectedParameters.Add(widgetData);
                        _selectedParamVM = new SelectedParameterViewModel(widgetData, UnselectParameter);
                        SelectedParameters.Add(_selectedParamVM);
                    }
                }
            }
            ClearPreviousUserSelections();
        }

        protected override bool IsSelectedParamCanBeAdded(SelectedParametersData selectedParametesData)
        {
            var pieParamData = selectedParametesData as PieSelectedParametersData;

            if (pieParamData == null)
            {
                return false;
            }

            // A duplicate is a stored entry with the same parameter group, phase/charge and
            // grouping; for example, the same phase chosen twice under one grouping is added once.
            return !_widgetParamData.SelectedParameters.Any(x => x.ParameterGroup == pieParamData.ParameterGroup && x.PhaseCharge == pieParamData.PhaseCharge && x.GroupedBy == pieParamData.GroupedBy);
        }

        protected override void UnselectParameter(SelectedParameterViewModel param)
        {            
            // A null entry or one that is not pie data is ignored entirely, and the base is not
            // called.
            if(param == null || !(param.GetSelectedParametersData() is PieSelectedParametersData))
            {
                return;
            }

            if(_widgetParamData.SelectedParameters != null && param.GetSelectedParametersData() is PieSelectedParametersData)
            {
                var pieParamsData = param.GetSelectedParametersData() as PieSelectedParametersData;

                // Only the entry with the removed entry's grouping, parameter group and phase or
                // charge is removed.
                _widgetParamData.SelectedParameters.RemoveAll(x => x.GroupedBy == pieParamsData.GroupedBy && x.ParameterGroup == pieParamsData.ParameterGroup && x.PhaseCharge == pieParamsData.PhaseCharge);
            }
            base.UnselectParameter(param);
        }

        /// <summary>
        /// The base is cleared first, then the widget's own list, leaving both empty.
        /// </summary>
        protected override void ClearAllParametersForSelectedComponentsOnTree()
        {
            base.ClearAllParametersForSelectedComponentsOnTree();
            _widgetParamData.SelectedParameters.Clear();
        }

        /// <summary>
        /// When the first phase or charge is selected and no groupings exist yet, Tariff, Shifts
        /// and Feeders are offered. When the selection becomes empty, the groupings are cleared. A
        /// change notification is raised each time, because Groups may have been replaced by a new
        /// collection.
        /// </summary>
        protected override void SelectedPhasesCharges_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (SelectedPhasesCharges.Count() > 0)
            {
                if (Groups.Count() == 0)
                {
                    var listTwo = EnumHelper.GetValuesAndDescriptions(new System.Collections.Generic.List<WidgetParameterArrangement> { WidgetParameterArrangement.Tariff, WidgetParameterArrangement.Shifts, WidgetParameterArrangement.Feeders }).ToList();
                    Groups = new System.Collections.ObjectModel.ObservableCollection<ValueAndDescription>(listTwo);
                }
            }
            else
            {
                Groups.Clear();
            }
            RaisePropertyChanged("Groups");
        }
    }
}
