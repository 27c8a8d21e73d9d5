/*
 * Serves the low-resolution parameter page of the export data wizard, passing
 * ParametersSelectionResolutionType.LowResolution to the shared base view model. Its hooks match
 * the high-resolution page. Phase, channel and custom picks fill the quantity column for their
 * sorting. Each list rebuild takes the base's non-waveform list, then prunes it, and only the
 * network feeder sorting loses groups. UpdateResolution records the chosen resolution in the
 * inherited field. GetSelectedParametrsAndResolutions returns the final choice as clones grouped
 * by resolution.
 */
using FENROBEX.CommonUI.ExportWizard.Data;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Data;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.SelectedParametersGroup;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Translator;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels
{
    public class SelectLowParametersViewModelExportData : SelectParametersWithResolutionVMED
    {
        /// <summary>
        /// Forwards the arguments unchanged and marks this page as LowResolution for the shared
        /// base logic.
        /// </summary>
        public SelectLowParametersViewModelExportData(bool doDisplayOnlyWaveformOrWithoutWaveform, FENROBEX.CommonUI.Controllers.WizardDialogController wizardDialogController, ExportDataWizardDataSource exportDataWizardDataSource) : base(doDisplayOnlyWaveformOrWithoutWaveform, wizardDialogController, exportDataWizardDataSource, ParametersSelectionResolutionType.LowResolution)
        {

        }
        /// <summary>
        /// A phase pick rebuilds the quantity column from the network feeder sorting; channel and
        /// custom picks use their own column builders.
        /// </summary>
        protected override void HandleSelectedPhaseAction()
        {
            FillQuantityColumnSortedByFeederNetwork();
        }

        protected override void HandleSelectedChannelAction()
        {
            FillQuantityColumnSortedByChannel();
        }

        protected override void HandleSelectedCustomParamAction()
        {
            FillQuantityColumnSortedByCustom();
        }

        /// <summary>
        /// Overwrites the inherited resolution field only; the available lists are not refreshed by
        /// this call and pick up the value on their next rebuild.
        /// </summary>
        public void UpdateResolution(ResolutionTypeData resolution)
        {
            var oldSelectedRes = _currenltySelectedResolution;
            _currenltySelectedResolution = resolution;
        }


        /// <summary>
        /// Drops the three harmonic amplitude THD spectrum groups plus V_Avg and V_Max from the
        /// feeder list. The matches are copied into a list with ToList first, so the collection is
        /// not changed while the query is reading it. The notification is raised whether or not
        /// anything was removed.
        /// </summary>
        private void FilterSelectedNetworkFeederParametersAccordingToSelectedLowResolution()
        {
            var toRemove = AvailableParameters.Where(x =>
            x.Value == FENROBEX.Data.Measurements.Enums.Group.HarmoncAmplitudeTHD_Spectrum_Avg ||
            x.Value == FENROBEX.Data.Measurements.Enums.Group.HarmoncAmplitudeTHD_Spectrum_Min ||
            x.Value == FENROBEX.Data.Measurements.Enums.Group.HarmoncAmplitudeTHD_Spectrum_Max ||
            x.Value == FENROBEX.Data.Measurements.Enums.Group.V_Avg ||
            x.Value == FENROBEX.Data.Measurements.Enums.Group.V_Max).ToList();

            foreach (var iterateTorem in toRemove)
            {
                AvailableParameters.Remove(iterateTorem);
            }
            RaisePropertyChanged("FilteredAvailableParameters");
        }

        /// <summary>
        /// Channel and custom lists are not pruned on this page; these two methods only notify
        /// bindings that FilteredAvailableParameters may have changed.
        /// </summary>
        private void FilterSelectedChannelParametersAccordingToSelectedLowResolution()
        {
            RaisePropertyChanged("FilteredAvailableParameters");
        }

        private void FilterSelectedCustomParametersAccordingToSelectedLowResolution()
        {
            RaisePropertyChanged("FilteredAvailableParameters");
        }

        /// <summary>
        /// Passes false to the base whatever displayWaveform holds, so the list never includes
        /// waveform entries. Pruning runs after the base has filled AvailableParameters, which it
        /// needs in order to find the groups to remove.
        /// </summary>
        protected override void BuildAvailableParametersSortedByNetworkFeeder(bool displayWaveform = false)
        {
            base.BuildAvailableParametersSortedByNetworkFeeder(false);

            FilterSelectedNetworkFeederParametersAccordingToSelectedLowResolution();
        }

        protected override void BuildAvailableParametersSortedByChannel(bool displayWaveform = false)
        {
            base.BuildAvailableParametersSortedByChannel(false);
            FilterSelectedChannelParametersAccordingToSelectedLowResolution();
        }

        protected override void BuidAvailableParametersSortedByCustom()
        {
            base.BuidAvailableParametersSortedByCustom();

            FilterSelectedCustomParametersAccordingToSelectedLowResolution();
        }

        /// <summary>
        /// Returns the feeder, channel and additional sorting options in left, centre and right
        /// toolbar order. The additional option is also returned through customType, and that out
        /// value is assigned once, just before it is added last.
        /// </summary>
        protected override IEnumerable<MeasurementParameterSortingTypeViewModelCUI> CreateSortingTypesList(out MeasurementParameterSortingTypeViewModelCUI customType)
        {
            var toReturn = new List<MeasurementParameterSortingTypeViewModelCUI>();

            var byFeeder = new MeasurementParameterSortingTypeViewModelCUI(
              EnumHelper.Description(FENROBEX.CommonUI.Enums.MeasurementParameterSortingType.ByNetworkFeeder),
              ToolBarLocation.Left,
              FENROBEX.CommonUI.Enums.MeasurementParameterSortingType.ByNetworkFeeder
              );
            toReturn.Add(byFeeder);

            var byChannel = new MeasurementParameterSortingTypeViewModelCUI(
              EnumHelper.Description(FENROBEX.CommonUI.Enums.MeasurementParameterSortingType.ByChannel),
              ToolBarLocation.Center,
              FENROBEX.CommonUI.Enums.MeasurementParameterSortingType.ByChannel
              );
            toReturn.Add(byChannel);

            customType = new MeasurementParameterSortingTypeViewModelCUI(
              EnumHelper.Description(FENROBEX.CommonUI.Enums.MeasurementParameterSortingType.ByAdditional),
              ToolBarLocation.Right,
              FENROBEX.CommonUI.Enums.MeasurementParameterSortingType.ByAdditional
              );
            toReturn.Add(customType);

            return toReturn;
        }


        /// <summary>
        /// For each resolution in _selectedParameters that holds at least one parameter, returns a
        /// new set of Clone results cast with as. Resolutions with no choice are left out, so an
        /// empty selection gives an empty dictionary.
        /// </summary>
        public override Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> GetSelectedParametrsAndResolutions()
        {
            var toReturn = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();
            foreach (var resolution in _selectedParameters)
            {
                if (resolution.Value.Keys.Count > 0)
                {
                    var parameters = new HashSet<MeasurementParameterBase>();
                    foreach (var key in resolution.Value.Keys)
                    {
                        parameters.Add(key.Clone() as MeasurementParameterBase);
                    }
                    toReturn.Add(resolution.Key, parameters);
                }
            }
            return toReturn;
        }
    }
}
