/*
 * Wizard page that collects the parameter entries for a bar-chart widget. It edits a
 * WidgetBarsData taken from the parent or created empty, and it keeps that data's
 * SelectedParameters in step with the SelectedParameters view-model list. When the user confirms a
 * selection, each chosen phase or charge becomes a BarsSelectedParametersData. The entry carries
 * the current parameter group, grouping, pivot and display, plus a measurement parameter built
 * from the first selected feeder. Duplicate checks and removals compare those settings field by
 * field, not by object identity.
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
    public class WizardBarsWidgetViewModel : SelectParametersViewModel
    {
        /// <summary>
        /// The same object is also stored in the base's _widgetDataSource, so changes made here are
        /// visible through the base class.
        /// </summary>
        private WidgetBarsData _widgetParamData = null;

        public WizardBarsWidgetViewModel(CustomDashboardDatasource customDashboardDatasource, SelectWidgetPageWizardViewModel parent):base(customDashboardDatasource, parent)
        {            
            // If the parent's data is null or belongs to another widget type, the cast yields null
            // and the page starts with empty bar data.
            _widgetParamData = parent.GetOriginalWidgetDataSource() as WidgetBarsData;
            if (_widgetParamData == null)
            {
                _widgetParamData = new WidgetBarsData();
            }

            _widgetDataSource = _widgetParamData;
            WidgetSelected = WidgetType.Bars;

            SetSelectedParameters(_widgetParamData);
            Description = TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_Wizard_WidgetBars_Description", "Create bar chart showing:");
        }

        /// <summary>
        /// Rebuilds view-model entries from copies of the stored entries, while the widget data
        /// keeps its originals. The last entry's parameter group becomes the current
        /// _selectedParameterGroup.
        /// </summary>
        private void SetSelectedParameters(WidgetBarsData widgetParamData)
        {
            foreach (var barSelectedParameterData in widgetParamData.SelectedParameters)
            {
                var newData = new BarsSelectedParametersData();
                _selectedParameterGroup = newData.ParameterGroup = barSelectedParameterData.ParameterGroup;
                newData.MeasurementParameter = barSelectedParameterData.MeasurementParameter;
                newData.PhaseCharge = barSelectedParameterData.PhaseCharge;
                newData.PivotBy = barSelectedParameterData.PivotBy;
                newData.GroupedBy = barSelectedParameterData.GroupedBy;
                newData.Display = barSelectedParameterData.Display;

                _selectedParamVM = new SelectedParameterViewModel(newData, UnselectParameter);
                SelectedParameters.Add(_selectedParamVM);
            }
        }

        protected override void AddSelectedParameters()
        {
            // All five choices are required: parameter group, at least one phase or charge,
            // grouping, pivot and display. If any is missing, nothing is added and the selections
            // are not reset.
            if (!_selectedParameterGroup.HasValue || SelectedPhasesCharges.Count() == 0 || !_selectedGroup.HasValue || !_selectedPivot.HasValue || !_selectedDisplay.HasValue)
            {
                return;
            }

            foreach (var phaseCharge in SelectedPhasesCharges)
            {
                PhaseMeasurementEnum phase = PhaseMeasurementEnum.all;

                var widgetData = new BarsSelectedParametersData();

                widgetData.ParameterGroup = _selectedParameterGroup;
                widgetData.PhaseCharge = phaseCharge;
                widgetData.GroupedBy = _selectedGroup;
                widgetData.PivotBy = _selectedPivot;
                widgetData.Display = _selectedDisplay;
                

                if (phaseCharge is PhaseViewModel)
                {
                    phase = (phaseCharge as PhaseViewModel).Phase;
                    // Both lists are emptied on every phase entry, so each phase replaces what was
                    // selected before.
                    SelectedParameters.Clear();
                    _widgetParamData.SelectedParameters.Clear();

                    foreach (NetworkFeederMeasurementParameter selectedParam in _customDashboardDatasource.SelectedFeedersParameters)
                    {
                        var group = selectedParam.Group;

                        // Only feeder parameters in the group derived from the chosen parameter
                        // group, on this phase, measuring active energy consumption qualify.
                        if (group == EnergyUtils.ConvertEnergyParameterTypeToMeasurementGroup(_selectedParameterGroup) && selectedParam.Phase == phase && selectedParam.Quantity == QuantityEnum.ActiveEnergyConsumption)
                        {
                            var syncInterval = new SyncInterval(IntervalSynchronized.IS15MIN);
                            // Requires at least one selected feeder, since First() throws
                            // otherwise; the measurement uses a fixed 15-minute sync interval and
                            // TotalKWh.
                            var measurement = new NetworkFeederMeasurementParameter(0, 0, _customDashboardDatasource.SelectedFeeders.First().Item3, selectedParam.Phase, selectedParam.Group, syncInterval, CalculationBase.TotalKWh, selectedParam.Quantity, AvgCalculationType.None);

                            widgetData.MeasurementParameter = measurement;
                            _selectedParamVM = new SelectedParameterViewModel(widgetData, UnselectParameter);
                            SelectedParameters.Add(_selectedParamVM);
                            _widgetParamData.SelectedParameters.Add(widgetData);
                        }
                    }                    
                }
                else if (phaseCharge is ChargeViewModel)
                {
                    var viewmodel = phaseCharge as ChargeViewModel;
                    var syncInterval = EnergyServiceUtils.GetSyncIntervalByResolution(_customDashboardDatasource.Resolution.SubResolution, _customDashboardDatasource.Resolution.CustomStart, _customDashboardDatasource.Resolution.CustomEnd);

                    var chargeUnit = ChargeUnitsEnum.KWh;
                    // Only consumption and demand charges supply their own unit; every other
                    // charge type keeps the KWh default.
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
                    // Unlike phase entries, the sync interval here follows the dashboard's
                    // sub-resolution and custom range.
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

        /// <summary>
        /// An entry is accepted when no stored entry matches it in display, grouping, parameter
        /// group, phase/charge display name and pivot, or when some stored entry differs from it in
        /// display, grouping, parameter group or pivot. Example: with an empty list the result is
        /// true. If an identical entry is stored, the result is false, unless another stored entry
        /// has a different pivot. Anything other than bar data is refused.
        /// </summary>
        protected override bool IsSelectedParamCanBeAdded(SelectedParametersData selectedParametesData)
        {
            var barParamData = selectedParametesData as BarsSelectedParametersData;

            if (barParamData == null)
            {
                return false;
            }

            return !_widgetParamData.SelectedParameters.Any(x => x.Display == barParamData.Display && x.GroupedBy == barParamData.GroupedBy && x.ParameterGroup == barParamData.ParameterGroup && x.PhaseCharge.DisplayName == barParamData.PhaseCharge.DisplayName && x.PivotBy == barParamData.PivotBy)
                || !_widgetParamData.SelectedParameters.All(x => x.Display == barParamData.Display && x.GroupedBy == barParamData.GroupedBy && x.ParameterGroup == barParamData.ParameterGroup && x.PivotBy == barParamData.PivotBy);
        }

        /// <summary>
        /// The base clears its part first; the widget's own list is emptied afterwards so that both
        /// end up empty.
        /// </summary>
        protected override void ClearAllParametersForSelectedComponentsOnTree()
        {
            base.ClearAllParametersForSelectedComponentsOnTree();
            _widgetParamData.SelectedParameters.Clear();
        }

        protected override void UnselectParameter(SelectedParameterViewModel paramData)
        {
            if (_widgetParamData == null)
            {
                return;
            }

            if (_widgetParamData.SelectedParameters != null && paramData.GetSelectedParametersData() is BarsSelectedParametersData)
            {
                var barParamsData = paramData.GetSelectedParametersData() as BarsSelectedParametersData;

                // The phase or charge is not compared, so every stored entry sharing these four
                // settings is removed together.
                _widgetParamData.SelectedParameters.RemoveAll(x => x.Display == barParamsData.Display && x.PivotBy == barParamsData.PivotBy && x.GroupedBy == barParamsData.GroupedBy && x.ParameterGroup == barParamsData.ParameterGroup);
            }
            base.UnselectParameter(paramData);
        }
    }
}
