/*
 * Represents one chosen parameter as a row in the selected list. The constructor composes its
 * display label from the parameter data and keeps that data and its measurement parameter for
 * later retrieval. Its unselect command hands the row back to the owner's removal callback.
 */
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.ViewModel.Wizard.Widgets;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard
{
    public class SelectedParameterViewModel : BaseNamedViewModel
    {

        public DelegateCommand UnselectGroupItemCommand { get; private set; }
        private SelectedParametersData _selectedParametesData;
        private MeasurementParameterBase _selectedMeasurementParam;

        /// <summary>
        /// Always true, so a bound row is never disabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The label starts empty. A phase selection adds the group and phase descriptions, and a
        /// charge selection adds the group and the charge name. Otherwise the measurement parameter
        /// must be a `StandardMeasurementParameter`, or the cast throws. Bar data then appends
        /// whichever of group, pivot and display are set, and pie data appends only the group. For
        /// example, a bar with group and pivot set and display null gets two extra segments.
        /// </summary>
        public SelectedParameterViewModel(SelectedParametersData selectedParametesData, Action<SelectedParameterViewModel> removeParameter, MeasurementParameterBase measurementParam = null) : base("")
        {
            if (selectedParametesData.PhaseCharge is PhaseViewModel)
            {
                var phaseCharge = selectedParametesData.PhaseCharge as PhaseViewModel;
                DisplayName += EnumHelper.Description(selectedParametesData.ParameterGroup) + ", " + EnumHelper.Description(phaseCharge.Phase);

            }
            else if(selectedParametesData.PhaseCharge is ChargeViewModel)
            {
                var phaseCharge = selectedParametesData.PhaseCharge as ChargeViewModel;
                DisplayName += EnumHelper.Description(selectedParametesData.ParameterGroup) + ", " + phaseCharge.DisplayName;
            }
            else 
            {
                DisplayName += EnumHelper.Description(((StandardMeasurementParameter)selectedParametesData.MeasurementParameter).Group) + ", " + EnumHelper.Description(selectedParametesData.MeasurementParameter.Phase);
            }
            
            if(selectedParametesData is BarsSelectedParametersData)
            {
                var param = selectedParametesData as BarsSelectedParametersData;
                if(param.GroupedBy != null)
                {
                    DisplayName += $", {EnumHelper.Description(param.GroupedBy)}";
                }
                if (param.PivotBy != null)
                {
                    DisplayName += $", {EnumHelper.Description(param.PivotBy)}";
                }
                if (param.Display != null)
                {
                    DisplayName += $", {EnumHelper.Description(param.Display)}";
                }
            }
            else if(selectedParametesData is PieSelectedParametersData)
            {
                var param = selectedParametesData as PieSelectedParametersData;
                if (param.GroupedBy != null)
                {
                    DisplayName += $", {EnumHelper.Description(param.GroupedBy)}";
                }
            }

            _selectedParametesData = selectedParametesData;
            _selectedMeasurementParam = selectedParametesData.MeasurementParameter;

            // Passes this instance so the owner removes exactly this row.
            UnselectGroupItemCommand = new DelegateCommand(()=>removeParameter(this));
        }

        public SelectedParametersData GetSelectedParametersData()
        {
            return _selectedParametesData;
        }

        public MeasurementParameterBase GetSelectedMeasurementParameter()
        {
            return _selectedMeasurementParam;
        }
    }

}
