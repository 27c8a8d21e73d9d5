/*
 * Lets the wizard choose the parameters a trends widget plots over time, and stores them in a
 * WidgetTrendsData. The constructor reuses the parent's trends data when it has some, registers it
 * with the base, builds the parameter tree, lists stored picks and sets the page's description
 * text. Picks added to SelectedPhasesCharges are turned into SelectedParametersData entries kept
 * in both the stored list and SelectedParameters, then the picks are cleared. For charges, the
 * kind of charge decides whether a measurement parameter is built at all.
 */
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Client.EnergyModule.ViewModel.Wizard.Widgets;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard
{
    public class WizardTrendsWidgetViewModel : SelectParametersViewModel
    {
        /// <summary>
        /// Stored trends data; its SelectedParameters list and the base SelectedParameters view
        /// models are changed together.
        /// </summary>
        private WidgetTrendsData _widgetParamData;
        private List<NetworkFeederMeasurementParameter> _selectedMeasurementParameter;

        public WizardTrendsWidgetViewModel( CustomDashboardDatasource customDashboardDatasource, SelectWidgetPageWizardViewModel parent ) : base( customDashboardDatasource, parent )
        {
            // Data of any other widget type, or none, casts to null and gives a fresh
            // WidgetTrendsData with no picks.
            _widgetParamData = parent.GetOriginalWidgetDataSource() as WidgetTrendsData;
            if( _widgetParamData == null )
            {
                _widgetParamData = new WidgetTrendsData();
            }

            // Assigned before WidgetSelected, whose setter writes the widget type into this data
            // source.
            _widgetDataSource = _widgetParamData;
            WidgetSelected = FENROBEX.Client.EnergyModule.Data.Enums.WidgetType.Trends;

            // load data feeders and parameters
            if( _customDashboardDatasource.SelectedFeedersParameters != null )
            {
                BuildAvailableParametersSortedByNetworkFeeder( _customDashboardDatasource.SelectedFeedersParameters );
            }

            // Each stored entry becomes a view model; _selectedParameterGroup ends at the last
            // entry's group.
            SetSelectedParameters( _widgetParamData );

            // The key is looked up through TranslationManager, with the English text passed as the
            // default.
            Description = TranslationManager.Instance.TranslateOrSetDefault( "EnergyModule_Wizard_WidgetTrends_Description", "Plot the following parameter over time:" );
        }

        private void SetSelectedParameters( WidgetTrendsData widgetParamData )
        {
            foreach( var param in widgetParamData.SelectedParameters )
            {
                SelectedParametersData selectedParamData = new SelectedParametersData();
                // The wrapper shares PhaseCharge and MeasurementParameter with the stored entry,
                // so UnselectParameter's PhaseCharge match still finds it.
                _selectedParameterGroup = selectedParamData.ParameterGroup = param.ParameterGroup;
                selectedParamData.MeasurementParameter = param.MeasurementParameter;
                selectedParamData.PhaseCharge = param.PhaseCharge;
                _selectedParamVM = new SelectedParameterViewModel( selectedParamData, UnselectParameter );
                SelectedParameters.Add( _selectedParamVM );
            }
        }

        protected override void AddSelectedParameters()
        {
            // Needs a chosen parameter group and at least one picked phase or charge.
            if( _selectedParameterGroup == null || SelectedPhasesCharges.Count() == 0 )
            {
                return;
            }

            foreach( BaseNamedViewModel component in SelectedPhasesCharges )
            {
                if( component is PhaseViewModel )
                {
                    PhaseViewModel selectedPhase = component as PhaseViewModel;

                    SelectedParametersData selectedParametesData = new SelectedParametersData();
                    selectedParametesData.ParameterGroup = _selectedParameterGroup;
                    selectedParametesData.PhaseCharge = selectedPhase;
                    // Checked before the feeder search, so a phase already listed under this group
                    // costs no lookup.
                    if( IsSelectedParamCanBeAdded( selectedParametesData ) )
                    {
                        // Only an RMS feeder parameter with the same group and phase is used; with
                        // no match, Find gives null and the phase is not added.
                        var selectedfeederParam = _customDashboardDatasource.SelectedFeedersParameters.Find( x => x.Group == _selectedParameterGroup.ConvertEnergyParameterTypeToMeasurementGroup() &&
                                                                                                                   x.Phase == selectedPhase.Phase &&
                                                                                                                   x.Quantity == QuantityEnum.RMS );
                        if( selectedfeederParam != null )
                        {
                            // The sync interval is derived from the sub-resolution and the custom
                            // start and end of the dashboard's resolution.
                            var syncInterval = _customDashboardDatasource.Resolution.SubResolution.GetSyncIntervalByResolution( _customDashboardDatasource.Resolution.CustomStart, _customDashboardDatasource.Resolution.CustomEnd );
                            selectedParametesData.MeasurementParameter = new NetworkFeederMeasurementParameter( 0, 0, selectedfeederParam.FeederNumber, selectedfeederParam.Phase, selectedfeederParam.Group,
                                                                                                                syncInterval: syncInterval, calcBase: CalculationBase.AProbeMultipliedProbe,
                                                                                                                quantity: selectedfeederParam.Quantity );

                            // The stored list and the view-model list get the same entry, and the
                            // view model calls back into UnselectParameter when removed.
                            _widgetParamData.SelectedParameters.Add( selectedParametesData );
                            _selectedParamVM = new SelectedParameterViewModel( selectedParametesData, UnselectParameter );
                            SelectedParameters.Add( _selectedParamVM );
                        }

                    }
                }
                else if( component is ChargeViewModel )
                {
                    ChargeViewModel selectedCharge = component as ChargeViewModel;

                    // create measurement parameter based on the selected charge
                    SelectedParametersData selectedParametesData = new SelectedParametersData();
                    selectedParametesData.PhaseCharge = selectedCharge;
                    selectedParametesData.ParameterGroup = _selectedParameterGroup;
                    // Computed once, though only the Consumption and Demand cases use it.
                    var syncInterval = _customDashboardDatasource.Resolution.SubResolution.GetSyncIntervalByResolution( _customDashboardDatasource.Resolution.CustomStart, _customDashboardDatasource.Resolution.CustomEnd );
                    ChargeUnitsEnum unit = ChargeUnitsEnum.Reactive;
                    // Consumption and Demand take their unit from typed charge data and build a
                    // parameter on Item3 of the first selected feeder; the other listed types
                    // leave MeasurementParameter unset.
                    switch( selectedCharge.Charge.ChargeType )
                    {
                        case ChargeTypeEnum.Consumption:
                            // Expects a Consumption charge to carry ChargeConsumptionData; the as
                            // cast gives null otherwise and reading Unit then throws.
                            unit = ( selectedCharge.Charge.ChargeData as ChargeConsumptionData ).Unit;
                            selectedParametesData.MeasurementParameter = EnergyUtils.CreateParameterByUnits( unit, _customDashboardDatasource.SelectedFeeders.First().Item3, syncInterval );
                            break;
                        case ChargeTypeEnum.Demand:
                            unit = ( selectedCharge.Charge.ChargeData as ChargeDemandData ).Unit;
                            selectedParametesData.MeasurementParameter = EnergyUtils.CreateParameterByUnits( unit, _customDashboardDatasource.SelectedFeeders.First().Item3, syncInterval );
                            break;
                        // These charge types still pass through the duplicate check below and are
                        // added, only without a measurement parameter.
                        case ChargeTypeEnum.MaximumDemand:
                        case ChargeTypeEnum.MaximumDemandReset:
                        case ChargeTypeEnum.Constant:
                        case ChargeTypeEnum.TimeOfUse:
                            break;
                    }

                    // Duplicates are judged by group and PhaseCharge display name, not by the
                    // parameter just built.
                    if( IsSelectedParamCanBeAdded( selectedParametesData ) )
                    {
                        _widgetParamData.SelectedParameters.Add( selectedParametesData );
                        _selectedParamVM = new SelectedParameterViewModel( selectedParametesData, UnselectParameter );
                        SelectedParameters.Add( _selectedParamVM );
                    }
                }
            }
        }

        protected override void UnselectParameter( SelectedParameterViewModel paramVM )
        {
            if( _widgetParamData != null && _widgetParamData.SelectedParameters != null )
            {
                // Removes stored entries by PhaseCharge alone, across all groups, before the base
                // drops the view model.
                _widgetParamData.SelectedParameters.RemoveAll( x => x.PhaseCharge == paramVM.GetSelectedParametersData().PhaseCharge );
            }
            base.UnselectParameter( paramVM );
        }

        protected override void ClearAllParametersForSelectedComponentsOnTree()
        {
            base.ClearAllParametersForSelectedComponentsOnTree();
            // The stored list is emptied after the base has done its own clearing.
            _widgetParamData.SelectedParameters.Clear();
        }

        protected override void SelectedPhasesCharges_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // Other actions are ignored, including any notification the Clear below may raise, so
            // the handler does not run on its own clearing.
            if( e.Action == NotifyCollectionChangedAction.Add )
            {
                AddSelectedParameters();

                // After this, the next Add holds only newly picked items.
                SelectedPhasesCharges.Clear();

                RaisePropertyChanged( "SelectedPhases" );
            }
        }

        protected override bool IsSelectedParamCanBeAdded( SelectedParametersData selectedParametesData )
        {
            // An entry with the same group and the same PhaseCharge display name blocks the new
            // one; the same phase under another group is allowed.
            return !_widgetParamData.SelectedParameters.Any( x => x.ParameterGroup == selectedParametesData.ParameterGroup &&
            x.PhaseCharge.DisplayName == selectedParametesData.PhaseCharge.DisplayName );
        }
    }
}
