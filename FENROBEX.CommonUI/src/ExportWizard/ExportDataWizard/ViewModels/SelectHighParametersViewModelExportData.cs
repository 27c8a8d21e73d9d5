/*
 * Serves the high-resolution parameter page of the export data wizard, passing
 * ParametersSelectionResolutionType.HighResolution to the shared base view model. Protected
 * overrides plug into that base. The selection hooks fill the quantity column for network feeder,
 * channel or custom sorting. The Build overrides let the base fill AvailableParameters or
 * AvailableCustomGroups, then prune that list and raise a change for FilteredAvailableParameters.
 * The chosen resolution lives in the inherited _currenltySelectedResolution field, set from
 * outside through UpdateHighResolution. GetSelectedParametrsAndResolutions returns the final
 * choice as cloned parameters grouped by resolution.
 */
using FENROBEX.CommonUI.ExportWizard.Data;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Data;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.SelectedParametersGroup;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels
{
    public class SelectHighParametersViewModelExportData : SelectParametersWithResolutionVMED
    {
        /// <summary>
        /// Forwards the three arguments unchanged and fixes the page's resolution type to
        /// HighResolution, so the base logic knows which page it is serving.
        /// </summary>
        public SelectHighParametersViewModelExportData(bool doDisplayOnlyWaveformOrWithoutWaveform, FENROBEX.CommonUI.Controllers.WizardDialogController wizardDialogController, ExportDataWizardDataSource exportDataWizardDataSource) : base(doDisplayOnlyWaveformOrWithoutWaveform, wizardDialogController, exportDataWizardDataSource, ParametersSelectionResolutionType.HighResolution)
        {

        }
        /// <summary>
        /// Picking a phase rebuilds the quantity column from the network feeder sorting; the
        /// channel and custom hooks below do the same for their own sortings.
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
        /// Builds three sorting options in toolbar order left, centre and right: by network feeder,
        /// by channel, and by the additional group. The additional entry is also handed out through
        /// customType, so the caller holds the same instance that sits last in the returned list.
        /// </summary>
        protected override IEnumerable<MeasurementParameterSortingTypeViewModelCUI> CreateSortingTypesList(out MeasurementParameterSortingTypeViewModelCUI customType)
        {
            var toReturn = new List<MeasurementParameterSortingTypeViewModelCUI>();
            // Assigning null first meets the compiler's rule that an out parameter is set before
            // any return; the real value replaces it at the end.
            customType = null;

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
        /// Only stores the new resolution. The available lists are not rebuilt or refiltered by
        /// this call, so they change only when one of the Build overrides runs again.
        /// </summary>
        public void UpdateHighResolution(ResolutionTypeData highResolution)
        {
            _currenltySelectedResolution = highResolution;
        }

        /// <summary>
        /// The displayWaveform argument is ignored: the base is always asked for the list without
        /// waveform, and then the harmonic spectrum and V groups are stripped by the filter below.
        /// </summary>
        protected override void BuildAvailableParametersSortedByNetworkFeeder(bool displayWaveform = false)
        {
            base.BuildAvailableParametersSortedByNetworkFeeder(false);

            FilterSelectedNetworkFeederParametersAccordingToSelectedLowResolution();
        }

        /// <summary>
        /// Same pattern for channel sorting: the base builds the non-waveform list, and the
        /// follow-up step removes nothing and only raises the change notification.
        /// </summary>
        protected override void BuildAvailableParametersSortedByChannel(bool displayWaveform = false)
        {
            base.BuildAvailableParametersSortedByChannel(false);
            FilterSelectedChannelParametersAccordingToSelectedLowResolution();
        }

        /// <summary>
        /// The base fills AvailableCustomGroups; the follow-up step raises
        /// FilteredAvailableParameters so bound views re-read the rebuilt list.
        /// </summary>
        protected override void BuidAvailableParametersSortedByCustom()
        {
            base.BuidAvailableParametersSortedByCustom();

            FilterSelectedCustomParametersAccordingToSelectedLowResolution();
        }


        private void FilterSelectedNetworkFeederParametersAccordingToSelectedHighResolution()
        {
            var containers = GetAvailableParametersContainersForCurrentSelectedComponents();
            var filteredGroupsHash = new HashSet<FENROBEX.Data.Measurements.Enums.Group>();

            foreach (var container in containers)
            {
                var highCalcbase = ConvertResolutionToCalcBase(_currenltySelectedResolution);

                foreach (var networkFeederParamGroup in container.GetSupportednetworkFeederParametersGroups(highCalcbase, QuantityEnum.QAVG).ToList())
                {
                    filteredGroupsHash.Add(networkFeederParamGroup);
                }
                foreach (var networkFeederParamGroup in container.GetSupportednetworkFeederParametersGroups(highCalcbase, QuantityEnum.QMIN).ToList())
                {
                    filteredGroupsHash.Add(networkFeederParamGroup);
                }
                foreach (var networkFeederParamGroup in container.GetSupportednetworkFeederParametersGroups(highCalcbase, QuantityEnum.QMAX).ToList())
                {
                    filteredGroupsHash.Add(networkFeederParamGroup);
                }

            }

            var toRemove = AvailableParameters.Where(x => !filteredGroupsHash.Contains(x.Value)).ToList();
            foreach (var iterateTorem in toRemove)
            {
                AvailableParameters.Remove(iterateTorem);
            }

            RaisePropertyChanged("FilteredAvailableParameters");
        }

        private void FilterSelectedChannelParametersAccordingToSelectedHighResolution()
        {
            var containers = GetAvailableParametersContainersForCurrentSelectedComponents();
            var filteredGroupsHash = new HashSet<FENROBEX.Data.Measurements.Enums.Group>();

            foreach (var container in containers)
            {
                var highCalcbase = ConvertResolutionToCalcBase(_currenltySelectedResolution);

                foreach (var networkFeederParamGroup in container.GetSupportedChannelParametersGroups(highCalcbase, QuantityEnum.QAVG).ToList())
                {
                    filteredGroupsHash.Add(networkFeederParamGroup);
                }
                foreach (var networkFeederParamGroup in container.GetSupportedChannelParametersGroups(highCalcbase, QuantityEnum.QMIN).ToList())
                {
                    filteredGroupsHash.Add(networkFeederParamGroup);
                }
                foreach (var networkFeederParamGroup in container.GetSupportedChannelParametersGroups(highCalcbase, QuantityEnum.QMAX).ToList())
                {
                    filteredGroupsHash.Add(networkFeederParamGroup);
                }

            }

            var toRemove = AvailableParameters.Where(x => !filteredGroupsHash.Contains(x.Value)).ToList();
            foreach (var iterateTorem in toRemove)
            {
                AvailableParameters.Remove(iterateTorem);
            }

            RaisePropertyChanged("FilteredAvailableParameters");
        }

        private void FilterSelectedCustomParametersAccordingToSelectedHighResolution()
        {
            var containers = GetAvailableParametersContainersForCurrentSelectedComponents();
            var filteredGroupsHash = new HashSet<String>();

            foreach (var container in containers)
            {
                var highCalcbase = ConvertResolutionToCalcBase(_currenltySelectedResolution);

                foreach (var networkFeederParamGroup in container.GetSupportedCustomParametersGroups(highCalcbase, QuantityEnum.QAVG).ToList())
                {
                    filteredGroupsHash.Add(networkFeederParamGroup);
                }
                foreach (var networkFeederParamGroup in container.GetSupportedCustomParametersGroups(highCalcbase, QuantityEnum.QMIN).ToList())
                {
                    filteredGroupsHash.Add(networkFeederParamGroup);
                }
                foreach (var networkFeederParamGroup in container.GetSupportedCustomParametersGroups(highCalcbase, QuantityEnum.QMAX).ToList())
                {
                    filteredGroupsHash.Add(networkFeederParamGroup);
                }

            }

            var toRemove = AvailableCustomGroups.Where(x => !filteredGroupsHash.Contains(x.Value)).ToList();
            foreach (var iterateTorem in toRemove)
            {
                AvailableCustomGroups.Remove(iterateTorem);
            }

            RaisePropertyChanged("FilteredAvailableParameters");
        }


        /// <summary>
        /// Removes every entry whose group is HarmoncAmplitudeTHD_Spectrum_Avg, _Min or _Max, V_Avg
        /// or V_Max. For example, a list holding V_Avg, V_Min and V_Max keeps only V_Min. A list
        /// with none of these groups is left as it was.
        /// </summary>
        private void FilterSelectedNetworkFeederParametersAccordingToSelectedLowResolution()
        {
            // The matches are copied into a list with ToList before the loop, so
            // AvailableParameters is not changed while the Where query is still reading it.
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
            // Raised even when nothing was removed, so bindings re-read
            // FilteredAvailableParameters after every rebuild.
            RaisePropertyChanged("FilteredAvailableParameters");
        }

        /// <summary>
        /// Channel sorting has no exclusions on this page; the method only tells bindings that
        /// FilteredAvailableParameters may differ after the base rebuilt the list.
        /// </summary>
        private void FilterSelectedChannelParametersAccordingToSelectedLowResolution()
        {
            RaisePropertyChanged("FilteredAvailableParameters");
        }

        /// <summary>
        /// Custom groups are not pruned either, so only the notification is raised.
        /// </summary>
        private void FilterSelectedCustomParametersAccordingToSelectedLowResolution()
        {
            RaisePropertyChanged("FilteredAvailableParameters");
        }

        /// <summary>
        /// Maps four resolutions to calculation bases: Cycle to BCYC, Res3_Sec to B1SEC,
        /// Res10_Cycle to TenCycle and Res30_Cycle to ThirtyCycle. Any other value falls through to
        /// a NotSupportedException. Its message comes from the translation manager, with "High
        /// resolution not supported" as the fallback text.
        /// </summary>
        private FENROBEX.Data.Measurements.Enums.CalculationBase ConvertResolutionToCalcBase(ResolutionTypeData resolution)
        {
            if (resolution == ResolutionTypeData.Cycle)
                return CalculationBase.BCYC;
            if (resolution == ResolutionTypeData.Res3_Sec)
                return CalculationBase.B1SEC;
            if (resolution == ResolutionTypeData.Res10_Cycle)
                return CalculationBase.TenCycle;
            if (resolution == ResolutionTypeData.Res30_Cycle)
                return CalculationBase.ThirtyCycle;

            throw new NotSupportedException(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault(
                    "Common_ExceptionsMessages_HighResolutionNotSupported", "High resolution not supported"));
        }


        /// <summary>
        /// Walks _selectedParameters, whose values hold the chosen parameters as keys. For each
        /// resolution with at least one choice it builds a new set from Clone results. Because of
        /// the as cast, a Clone result that is not a MeasurementParameterBase is added as null.
        /// </summary>
        public override Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> GetSelectedParametrsAndResolutions()
        {
            var toReturn = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();
            foreach (var resolution in _selectedParameters)
            {
                // Resolutions with no selected parameters get no entry at all. For example, Cycle
                // with two parameters and Res3_Sec with none gives a result with only the Cycle
                // key and two items. An empty selection gives an empty dictionary.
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
