/*
 * A base class for parameter-selection pages whose selection is a single flat set with no separate
 * resolutions. One dictionary maps each selected parameter to its row view model, and the
 * SelectedParameters collection shows the same rows. Add, remove and clear keep the two in step,
 * and GetSelectedParameters returns clones of the keys.
 */
using System.Collections.Generic;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels.Pages.SelectedParametersGroup;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels
{
    public abstract class SelectParametersWithoutResolutionVMED : SelectParametersViewModelExportDataBase
    {
        /// <summary>
        /// Maps each selected parameter to the row shown for it in SelectedParameters.
        /// </summary>
        protected Dictionary<MeasurementParameterBase, SelectedParameterViewModelData> _selectedParameters;


        public SelectParametersWithoutResolutionVMED(bool doDisplayOnlyWaveformOrWithoutWaveform,
            WizardDialogController wizardDialogController, ExportDataWizardDataSource exportDataWizardDataSource,
            ParametersSelectionResolutionType resolutionType)
            : base(wizardDialogController, exportDataWizardDataSource, resolutionType)
        {
            _selectedParameters = new Dictionary<MeasurementParameterBase, SelectedParameterViewModelData>();
        }


        /// <summary>
        /// Returns a clone of every selected key, so callers cannot change the stored parameters.
        /// The list is empty when nothing is selected.
        /// </summary>
        public override List<MeasurementParameterBase> GetSelectedParameters()
        {
            var results = new List<MeasurementParameterBase>();
            foreach (var keyValuePair in _selectedParameters)
            {
                results.Add(keyValuePair.Key.Clone() as MeasurementParameterBase);
            }
            return results;
        }

        protected override void ClearSelectedParameters()
        {
            base.ClearSelectedParameters();
            SelectedParameters.Clear();
            _selectedParameters.Clear();
        }

        /// <summary>
        /// The resolution argument is ignored because the selection has only one level. The call
        /// does nothing when the parameter is not selected.
        /// </summary>
        protected override void UnselectParameter(MeasurementParameterBase paramWithQuantity, ResolutionTypeData resolution)
        {
            SelectedParameterViewModelData paramVM = null;
            if (_selectedParameters.TryGetValue(paramWithQuantity, out paramVM))
            {
                _selectedParameters.Remove(paramWithQuantity);
                SelectedParameters.Remove(paramVM);
            }
        }

        /// <summary>
        /// Resets the available lists and the phase and channel choices. The selected parameters
        /// are cleared only when asked, so a selection can survive a change of components.
        /// </summary>
        protected override void ClearPreviousUserSelections(bool doNeedToClearSelectedParameters)
        {
            AvailableParameters.Clear();
            AvailableChannels.Clear();
            AvailableBases.Clear();
            AvailableQuantities.Clear();
            AvailableNetworks.Clear();
            AvailableFeeders.Clear();
            AvailablePhases.Clear();
            SetHarmonicOptionsToDefault();
            AvailableCustomGroups.Clear();
            SelectedPhases.Clear();
            SelectedChannels.Clear();

            if (doNeedToClearSelectedParameters)
                ClearSelectedParameters();

            IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
            IsCurrentSelectedComponentsHasAtMostOneNetwork = true;
        }

        protected override void AddSelectedMeasurementParameter(MeasurementParameterBase clonedParam, SelectedParameterViewModelData paramVM)
        {
            // The parameter is stored exactly as passed, with no further clone. Dictionary.Add
            // throws if an equal parameter is already selected.
            _selectedParameters.Add(clonedParam, paramVM);
        }
    }
}
