/*
 * A base class for the export wizard's parameter-selection pages that keeps the selected
 * parameters separately for each resolution. Init records the chosen components, prepares the view
 * for the current sorting type, and rebuilds the selection from a map of resolution to parameters.
 * Two stores are kept in step: the nested dictionary, which backs lookup and
 * GetSelectedParameters, and the SelectedParameters collection that the view shows. Adding and
 * removing both go through the resolution in _currenltySelectedResolution or the one given.
 */
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels.Pages.SelectedParametersGroup;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels
{
    public abstract class SelectParametersWithResolutionVMED : SelectParametersViewModelExportDataBase
    {
        /// <summary>
        /// Keys are resolution first, then parameter. Each inner value is the row view model for
        /// that parameter, which is also held in SelectedParameters.
        /// </summary>
        protected Dictionary<ResolutionTypeData, Dictionary<MeasurementParameterBase, SelectedParameterViewModelData>> _selectedParameters;

        public SelectParametersWithResolutionVMED(bool doDisplayOnlyWaveformOrWithoutWaveform,
            WizardDialogController wizardDialogController, ExportDataWizardDataSource exportDataWizardDataSource,
            ParametersSelectionResolutionType resolutionType)
            : base(wizardDialogController, exportDataWizardDataSource, resolutionType)
        {
            _selectedParameters = new Dictionary<ResolutionTypeData, Dictionary<MeasurementParameterBase, SelectedParameterViewModelData>>();
        }

        /// <summary>
        /// Call it after ClearSelectedParameters when the selection is being replaced.
        /// Dictionary.Add throws if a resolution in selectedParameters is already stored here.
        /// </summary>
        public void Init(HashSet<ComponentTreeItemViewModelCUI> selectedComponents, bool setAutoBase, 
            Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> selectedParameters = null)
        {
            _isSetAutoBase = setAutoBase;
            var selectedComponentMps = new HashSet<ComponentMeasurementPoint>();
            _currentSelectedComponents.Clear();
            // Null components are skipped. Each of the others adds its composite key to the shared
            // _currentSelectedComponents, which was emptied just before.
            foreach (var component in selectedComponents)
            {
                if (component != null)
                {
                    selectedComponentMps.Add(component.GetComponentCompositeKey());
                    _currentSelectedComponents.Add(component.GetComponentCompositeKey());
                }
            }  

            // This runs before the stored selection is rebuilt, so the available lists match the
            // current sorting type first.
            SetDataAccordingMeasurementParameterSortingType();

            if (selectedParameters != null && selectedParameters.Count > 0)
            {
                foreach (var kvp in selectedParameters)
                {
                    var paramsInCurrentResolution = new Dictionary<MeasurementParameterBase, SelectedParameterViewModelData>();
                    foreach (var parameter in kvp.Value)
                    {
                        var standard = parameter as ChannelMeasurementParameter;
                        var networFeeder = parameter as NetworkFeederMeasurementParameter;
                        SelectedParameterViewModelData paramVM = null;
                        // Channel parameters get a list of channels with descriptions for their
                        // group, so their row can offer a channel choice. Network or feeder
                        // parameters, and any other kind, get null.
                        if (standard != null)
                            paramVM = new SelectedParameterViewModelData(parameter, 
                                true, UnselectParameter, kvp.Key, 
                                GetChannelsWithDescriptionsList(standard.Group));
                        else
                        {
                            if (networFeeder != null)
                            {
                                // Each "Top_50" worst-case or harmonics group is replaced by its
                                // base group. For example Current_INT_HARMONICS_Top_50 becomes
                                // Current_INT_HARMONICS. This changes the caller's parameter
                                // object in place, before the row is built and before it is used
                                // as a key.
                                if ((networFeeder.Group == Group.Worst_Case_Voltage_INT_HARMONICS_Top_50))
                                    networFeeder.Group = Group.Worst_Case_Voltage_INT_HARMONICS;
                                if ((networFeeder.Group == Group.Worst_Case_Voltage_INTER_HARMONICS_Top_50))
                                    networFeeder.Group = Group.Worst_Case_Voltage_INTER_HARMONICS;
                                if ((networFeeder.Group == Group.Worst_Case_EN50160_095_Voltage_INT_HARMONICS_Top_50))
                                    networFeeder.Group = Group.Worst_Case_EN50160_095_Voltage_INT_HARMONICS;
                                if ((networFeeder.Group == Group.Worst_Case_EN50160_Current_Harmonics_Top_50))
                                    networFeeder.Group = Group.Worst_Case_EN50160_Current_Harmonics;
                                if ((networFeeder.Group == Group.Current_INT_HARMONICS_Top_50))
                                    networFeeder.Group = Group.Current_INT_HARMONICS;
                            }
                            paramVM = new SelectedParameterViewModelData(parameter,
                                true, UnselectParameter, kvp.Key, null);
                        }
                        
                        parameter.Clone();
                        // The same parameter object becomes the key in the resolution's map, and
                        // its row is added to the visible collection. This keeps both stores
                        // matching.
                        paramsInCurrentResolution.Add(parameter,paramVM);
                        SelectedParameters.Add(paramVM);
                    }
                    _selectedParameters.Add(kvp.Key, paramsInCurrentResolution);
                }
                // The change notification is raised once after all resolutions are loaded, and
                // only when a non-empty map was given.
                RaisePropertyChanged("SelectedParameters");
            }
        }

        /// <summary>
        /// Returns clones of the parameters stored under the current resolution only, so callers
        /// cannot change the stored keys. The result is an empty list when nothing is stored, or
        /// when that resolution has no entry.
        /// </summary>
        public override List<MeasurementParameterBase> GetSelectedParameters()
        {
            if (_selectedParameters.Count < 1)
                return new List<MeasurementParameterBase>();

            var results = new List<MeasurementParameterBase>();

            Dictionary<MeasurementParameterBase, SelectedParameterViewModelData> dict;
            if (_selectedParameters.TryGetValue(_currenltySelectedResolution, out dict))
            {
                foreach (var keyValuePair in dict)
                {
                    results.Add(keyValuePair.Key.Clone() as MeasurementParameterBase);
                }
            }
            return results;
        }

        /// <summary>
        /// Empties every available-option list and the phase and channel selections, and puts the
        /// harmonic options back to their defaults. Both "at most one" flags go back to true until
        /// new components are examined.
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

            IsCurrentSelectedComponentsHasAtMostOneFeeder = true;
            IsCurrentSelectedComponentsHasAtMostOneNetwork = true;
        }

        protected override void ClearSelectedParameters()
        {
            base.ClearSelectedParameters();
            SelectedParameters.Clear();
            _selectedParameters.Clear();
        }

        /// <summary>
        /// Removes the row only when both the resolution and the parameter are found, taking it out
        /// of both the map and the visible collection. Otherwise nothing happens. A resolution
        /// whose map becomes empty keeps its entry.
        /// </summary>
        protected override void UnselectParameter(MeasurementParameterBase paramWithQuantity, ResolutionTypeData resolution)
        {
            Dictionary<MeasurementParameterBase, SelectedParameterViewModelData> dict = null;
            SelectedParameterViewModelData paramVM = null;
            if (_selectedParameters.TryGetValue(resolution, out dict) && dict.TryGetValue(paramWithQuantity, out paramVM))
            {
                dict.Remove(paramWithQuantity);
                SelectedParameters.Remove(paramVM);
            }
        }

        protected override void AddSelectedMeasurementParameter(MeasurementParameterBase clonedParam, 
            SelectedParameterViewModelData paramVM)
        {
            Dictionary<MeasurementParameterBase, SelectedParameterViewModelData> dict = null;
            // The stored key is another clone, taken from the parameter passed in, so later
            // changes to that object do not affect the key.
            var clone = clonedParam.Clone() as MeasurementParameterBase;
            if (_selectedParameters.TryGetValue(_currenltySelectedResolution, out dict))
            {
                // Dictionary.Add throws if an equal parameter is already selected under this
                // resolution.
                dict.Add(clone, paramVM);
                return;
            }
            // new resolution selected, create new dict for this resolution
            dict = new Dictionary<MeasurementParameterBase, SelectedParameterViewModelData>();
            dict.Add(clone, paramVM);
            _selectedParameters.Add(_currenltySelectedResolution, dict);
        }


    }
}
