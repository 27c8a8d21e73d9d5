/*
 * Lets the wizard choose the parameters a table widget shows, and stores them in a
 * WidgetTableData. The constructor takes the parent's stored table data, or a new one, and hands
 * it to the base as the widget data source. It then builds the parameter tree from the dashboard's
 * feeder parameters and lists any stored picks. Each Add to SelectedPhasesCharges runs
 * AddSelectedParameters, which writes one SelectedParametersData per new phase or charge into both
 * the stored list and SelectedParameters, then empties the picks. Unselecting or clearing trims
 * the stored list too.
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
using System;
using System.Collections.Specialized;
using System.Linq;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard
{
    public class WizardTableWidgetViewModel : SelectParametersViewModel
    {
        /// <summary>
        /// Stored data for the widget; its SelectedParameters list is kept in step with the base
        /// SelectedParameters view models, so each add and remove here touches both.
        /// </summary>
        private WidgetTableData _widgetParamData;

        public WizardTableWidgetViewModel( CustomDashboardDatasource customDashboardDatasource, SelectWidgetPageWizardViewModel parent ) : base( customDashboardDatasource, parent )
        {
            // The as cast gives null when the parent holds no data or data of another widget type,
            // so only an existing table widget keeps its saved picks.
            _widgetParamData = parent.GetOriginalWidgetDataSource() as WidgetTableData;
            if( _widgetParamData == null )
            {
                _widgetParamData = new WidgetTableData();
            }

            // Must come before WidgetSelected is set, since that setter writes the type into
            // _widgetDataSource.
            _widgetDataSource = _widgetParamData;
            WidgetSelected = FENROBEX.Client.EnergyModule.Data.Enums.WidgetType.Table;
            // load data feeders and parameters
            if( _customDashboardDatasource.SelectedFeedersParameters != null )
            {
                BuildAvailableParametersSortedByNetworkFeeder( customDashboardDatasource.SelectedFeedersParameters );
            }

            // Leaves _selectedParameterGroup at the group of the last stored entry, if there is
            // one.
            SetSelectedParameters( _widgetParamData );
        }

        protected override void AddSelectedParameters()
        {
            // Nothing is added until a parameter group is chosen and at least one phase or charge
            // is picked.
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
                    // The duplicate check runs before the feeder lookup, so a phase already listed
                    // under this group is skipped without searching.
                    if( IsSelectedParamCanBeAdded( selectedParametesData ) )
                    {
                        // Takes the first RMS feeder parameter whose group and phase match; when
                        // there is none, Find returns null and nothing is added for this phase.
                        var selectedfeederParam = _customDashboardDatasource.SelectedFeedersParameters.Find( x => x.Group == _selectedParameterGroup.ConvertEnergyParameterTypeToMeasurementGroup() &&
                                                                                                                   x.Phase == selectedPhase.Phase &&
                                                                                                                   x.Quantity == QuantityEnum.RMS );
                        if( selectedfeederParam != null )
                        {
                            // The sync interval comes from the dashboard's sub-resolution over its
                            // custom start and end.
                            var syncInterval = _customDashboardDatasource.Resolution.SubResolution.GetSyncIntervalByResolution( _customDashboardDatasource.Resolution.CustomStart, _customDashboardDatasource.Resolution.CustomEnd );
                            selectedParametesData.MeasurementParameter = new NetworkFeederMeasurementParameter( 0, 0, selectedfeederParam.FeederNumber, selectedfeederParam.Phase, selectedfeederParam.Group,
                                                                                                                syncInterval: syncInterval, calcBase: CalculationBase.AProbeMultipliedProbe,
                                                                                                                quantity: selectedfeederParam.Quantity );

                            // The view model gets UnselectParameter as its callback, so removing
                            // it later goes through the override below.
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
                    var syncInterval = _customDashboardDatasource.Resolution.SubResolution.GetSyncIntervalByResolution( _customDashboardDatasource.Resolution.CustomStart, _customDashboardDatasource.Resolution.CustomEnd );
                    // The unit falls back to Reactive when ChargeData is not
                    // ChargeMeasurementData.
                    var chargeData = selectedCharge.Charge.ChargeData as ChargeMeasurementData;
                    ChargeUnitsEnum unit = ChargeUnitsEnum.Reactive;
                    if( chargeData != null )
                    {
                        unit = chargeData.Unit;
                    }

                    // The parameter is tied to Item3 of the first selected feeder; First throws
                    // when SelectedFeeders is empty.
                    selectedParametesData.MeasurementParameter = EnergyUtils.CreateParameterByUnits( unit, _customDashboardDatasource.SelectedFeeders.First().Item3, syncInterval );

                    // Unlike the phase branch, here the parameter is built before the duplicate
                    // check.
                    if( IsSelectedParamCanBeAdded( selectedParametesData ) )
                    {
                        _widgetParamData.SelectedParameters.Add( selectedParametesData );
                        _selectedParamVM = new SelectedParameterViewModel( selectedParametesData, UnselectParameter );
                        SelectedParameters.Add( _selectedParamVM );
                    }

                }
            }
        }

        protected override bool IsSelectedParamCanBeAdded( SelectedParametersData selectedParametesData )
        {
            // Entries clash when they share both the parameter group and the PhaseCharge display
            // name, so the same phase can still be listed under different groups.
            return !_widgetParamData.SelectedParameters.Any( x => x.ParameterGroup == selectedParametesData.ParameterGroup &&
            x.PhaseCharge.DisplayName == selectedParametesData.PhaseCharge.DisplayName );
        }

        protected override void ClearAllParametersForSelectedComponentsOnTree()
        {
            base.ClearAllParametersForSelectedComponentsOnTree();
            // Empties the stored list after the base has done its own clearing.
            _widgetParamData.SelectedParameters.Clear();
        }

        protected override void SelectedPhasesCharges_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // Only Add is handled, so a notification that the Clear below may raise does not run
            // this again.
            if( e.Action == NotifyCollectionChangedAction.Add )
            {
                AddSelectedParameters();

                // Emptying the picks means the next Add holds only newly picked items.
                SelectedPhasesCharges.Clear();

                RaisePropertyChanged( "SelectedPhases" );
            }
        }

        protected override void UnselectParameter( SelectedParameterViewModel paramVM )
        {
            if( _widgetParamData != null && _widgetParamData.SelectedParameters != null )
            {
                // Matches on PhaseCharge alone, so stored entries for that phase or charge are
                // removed under every group, not only the one shown in paramVM.
                _widgetParamData.SelectedParameters.RemoveAll( x => x.PhaseCharge == paramVM.GetSelectedParametersData().PhaseCharge );
            }
            base.UnselectParameter( paramVM );
        }

        private void SetSelectedParameters( WidgetTableData widgetParamData )
        {
            foreach( var param in widgetParamData.SelectedParameters )
            {
                SelectedParametersData selectedParamData = new SelectedParametersData();
                // The new wrapper shares PhaseCharge with the stored entry, which lets the
                // PhaseCharge match in UnselectParameter find that entry later.
                _selectedParameterGroup = selectedParamData.ParameterGroup = param.ParameterGroup;
                selectedParamData.MeasurementParameter = param.MeasurementParameter;
                selectedParamData.PhaseCharge = param.PhaseCharge;
                _selectedParamVM = new SelectedParameterViewModel( selectedParamData, UnselectParameter );
                SelectedParameters.Add( _selectedParamVM );
            }
        }
    }
}
