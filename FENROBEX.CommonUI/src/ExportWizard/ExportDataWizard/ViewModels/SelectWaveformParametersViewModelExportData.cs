/*
 * A parameter-selection page for waveform data, built on the flat, single-resolution selection. It
 * fixes its resolution to Waveform and offers two sorting types, network/feeder and channel. It
 * always asks the base builders to include waveform parameters. Its count methods report how many
 * distinct parameter groups the chosen components support, reading either the automatic-base or
 * the ordinary containers. When asked for the selection by resolution, it wraps everything under
 * the single current resolution.
 */
using System.Collections.Generic;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Data;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.SelectedParametersGroup;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels
{
    public class SelectWaveformParametersViewModelExportData : SelectParametersWithoutResolutionVMED
    {
        public SelectWaveformParametersViewModelExportData(bool doDisplayOnlyWaveformOrWithoutWaveform,
            WizardDialogController wizardDialogController, ExportDataWizardDataSource exportDataWizardDataSource,
            ParametersSelectionResolutionType resolutionType)
            : base(doDisplayOnlyWaveformOrWithoutWaveform, wizardDialogController, exportDataWizardDataSource, resolutionType)
        {
            // The selection starts at Waveform resolution. GetSelectedParametrsAndResolutions
            // files everything under this value, and UpdateResolution can change it.
            _currenltySelectedResolution = ResolutionTypeData.Waveform;
        }

        protected override void HandleSelectedPhaseAction()
        {
            SetSelectedParameterSortedByFeederNetwork();
        }

        protected override void HandleSelectedChannelAction()
        {
            SetSelectedParameterSortedByChannel();
        }

        protected override void HandleSelectedCustomParamAction()
        {
            SetSelectedParametersSortedByCustom();
        }


        /// <summary>
        /// Only network/feeder, on the left, and channel, on the right, are offered. No custom
        /// sorting type exists here, so customType is always null.
        /// </summary>
        protected override IEnumerable<MeasurementParameterSortingTypeViewModelCUI> CreateSortingTypesList(out MeasurementParameterSortingTypeViewModelCUI customType)
        {
            var types = new List<MeasurementParameterSortingTypeViewModelCUI>();
            customType = null;
            var networkFeederType = new MeasurementParameterSortingTypeViewModelCUI(
                EnumHelper.Description(MeasurementParameterSortingType.ByNetworkFeeder), ToolBarLocation.Left,
                MeasurementParameterSortingType.ByNetworkFeeder);
            types.Add(networkFeederType);
            var channelType = new MeasurementParameterSortingTypeViewModelCUI(
                EnumHelper.Description(MeasurementParameterSortingType.ByChannel), ToolBarLocation.Right,
                MeasurementParameterSortingType.ByChannel);
            types.Add(channelType);
            return types;
        }


        protected override void BuildAvailableParametersSortedByNetworkFeeder(bool displayWaveform = false)
        {
            // The argument is ignored and true is always passed, so the base builder always
            // includes waveform parameters.
            base.BuildAvailableParametersSortedByNetworkFeeder(true);
        }

        protected override void BuildAvailableParametersSortedByChannel(bool displayWaveform = false)
        {
            base.BuildAvailableParametersSortedByChannel(true);
        }

        protected override void BuidAvailableParametersSortedByCustom()
        {
            base.BuidAvailableParametersSortedByCustom();
        }

        protected override int CountAvailableParametersSortedByNetworkFeeder()
        {
            IEnumerable<ComponentAvailableParametersContainerData> componentsParams = null;
            // The set of containers read depends on whether automatic base is on: the
            // automatic-base containers are used then, the ordinary ones otherwise.
            if (_isSetAutoBase)
            {
                componentsParams = GetAvailableParametersBaseAutoContainersForCurrentSelectedComponents();
            }
            else
            {
                componentsParams = GetAvailableParametersContainersForCurrentSelectedComponents();
            }

            IEnumerable<Group> groups = new List<Group>();
            foreach (var group in componentsParams)
            {
                var groupsFromCurrentCmp = group.GetSupportednetworkFeederParametersGroups();
                if (groupsFromCurrentCmp != null)
                {
                    // Groups from every component are joined into one sequence, so a group
                    // supported by several components appears more than once. Components that
                    // return null are skipped.
                    groups = System.Linq.Enumerable.Concat(groups, groupsFromCurrentCmp);
                }
            }

            // The map holds each gathered group once, with the number of times it was found.
            var groupsUsage = new Dictionary<Group, int>();
            foreach (var g in groups)
            {
                int usage;
                groupsUsage.TryGetValue(g, out usage);
                groupsUsage[g] = usage + 1;
            }

            // The count is the number of distinct groups. For example, component groups [A, B] and
            // [B, C] give the map {A:1, B:2, C:1}, so the result is 3.
            return groupsUsage.Count;
        }


        /// <summary>
        /// This works like the network/feeder count but uses each container's channel parameter
        /// groups.
        /// </summary>
        protected override int CountAvailableParametersSortedByChannel()
        {
            IEnumerable<ComponentAvailableParametersContainerData> componentsParams = null;
            if (_isSetAutoBase)
            {
                componentsParams = GetAvailableParametersBaseAutoContainersForCurrentSelectedComponents();
            }
            else
            {
                componentsParams = GetAvailableParametersContainersForCurrentSelectedComponents();
            }

            IEnumerable<Group> groups = new List<Group>();
            foreach (var group in componentsParams)
            {
                var groupsFromCurrentCmp = group.GetSupportedChannelParametersGroups();
                if (groupsFromCurrentCmp != null)
                {
                    groups = System.Linq.Enumerable.Concat(groups, groupsFromCurrentCmp);
                }
            }

            // The map holds each gathered group once, with the number of times it was found.
            var groupsUsage = new Dictionary<Group, int>();
            foreach (var g in groups)
            {
                int usage;
                groupsUsage.TryGetValue(g, out usage);
                groupsUsage[g] = usage + 1;
            }

            // This is the number of distinct channel groups across the chosen components, with
            // repeats counted once.
            return groupsUsage.Count;
        }

        /// <summary>
        /// All selected parameters are cloned into one set under the current resolution. The result
        /// is an empty map, not a map with an empty set, when nothing is selected.
        /// </summary>
        public override Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> GetSelectedParametrsAndResolutions()
        {
            var resolutionToParamList = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();
            var paramsList = new HashSet<MeasurementParameterBase>();
            if (_selectedParameters.Keys.Count > 0)
            {
                foreach (var keyValuePair in _selectedParameters)
                {
                    paramsList.Add(keyValuePair.Key.Clone() as MeasurementParameterBase);
                }

                // there is one resolution
                resolutionToParamList.Add(_currenltySelectedResolution, paramsList);
            }
            return resolutionToParamList;
        }

        /// <summary>
        /// The field is set before the rebuild, so the rebuilt available parameters use the new
        /// resolution.
        /// </summary>
        public void UpdateResolution(ResolutionTypeData rdt)
        {
            _currenltySelectedResolution = rdt;
            BuildAvailableParameters();
        }

        public override bool GetDoDisplayPhaseColumn()
        {
            // The phase column is shown only when sorting by network/feeder. Channel sorting hides
            // it.
            return (SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.ByNetworkFeeder);
        }
        
    }
}
