/*
 * Configures a parameter-selection page for energy data in the export wizard and passes the energy
 * resolution type to its base class. UpdateResolution stores the chosen energy resolution and maps
 * it to the base class's resolution field. Picking a phase looks up the energy quantity for the
 * selected parameter and phase in the first component container, stamps it with a sync interval
 * derived from that resolution, and adds it to the selection. The available list is sorted only by
 * network feeder and offers only the phases that have such a parameter. After each rebuild, the
 * list is cut down to a fixed set of energy groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Data;
using FENROBEX.CommonUI.ExportWizard.Data;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.SelectedParametersGroup;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels
{
    public class SelectEnergyParametersViewModelExportData : SelectParametersWithoutResolutionVMED
    {
        /// <summary>
        /// Set by UpdateResolution; HandleSelectedPhaseAction turns it into a sync interval, and a
        /// value outside the nine handled cases throws there.
        /// </summary>
        private EnergyResolutionTypeData _resolution;
        /// <summary>
        /// Phases offered for an energy parameter; FillPhasesColumnSortedByFeederNetwork keeps only
        /// those that have a matching parameter.
        /// </summary>
        private readonly PhaseMeasurementEnum[] ENERGY_AVAILABLE_PHASES = new[]
        {
            PhaseMeasurementEnum.PhaseA, 
            PhaseMeasurementEnum.PhaseB, 
            PhaseMeasurementEnum.PhaseC , 
            PhaseMeasurementEnum.ResultantPhase 
        };

        public SelectEnergyParametersViewModelExportData(bool doDisplayOnlyWaveformOrWithoutWaveform,
            WizardDialogController wizardDialogController, ExportDataWizardDataSource exportDataWizardDataSource):base(doDisplayOnlyWaveformOrWithoutWaveform, wizardDialogController, exportDataWizardDataSource, ParametersSelectionResolutionType.EnergyResolution )
        {
        }
        /// <summary>
        /// Runs on a phase pick; the calculation base is set to EnergyClassicalE10Min_d whatever
        /// resolution is set.
        /// </summary>
        protected override void HandleSelectedPhaseAction() 
        {          
            _selectedBase = CalculationBase.EnergyClassicalE10Min_d;
            // First() throws InvalidOperationException if no component container exists, and only
            // the first selected phase is used.
            var measParamBase = GetAvailableParametersBaseAutoContainersForCurrentSelectedComponents().First().GetSelectedNetworkFeederParameter(_selectedParameter.Value,
                SelectedPhases[0].Value, QuantityEnum.e); //since this is a single selection, I am taking the first element

            // The interval is converted before the null check, so an unsupported _resolution
            // throws even when no parameter is found.
            IntervalSynchronized intSync = ConvertEnergyResolutionToSyncInterval(_resolution);
            if (measParamBase != null)
            {
                measParamBase.SyncInterval = new SyncInterval(intSync);
                AddSelectedParameters(measParamBase);
            }
          
            // Cleared whether or not a parameter was added, so each phase pick starts from an
            // empty selection.
            SelectedPhases.Clear();
        }

        /// <summary>
        /// A channel pick only refills the quantity column.
        /// </summary>
        protected override void HandleSelectedChannelAction() 
        {
            FillQuantityColumnSortedByChannel();
        }

        protected override void HandleSelectedCustomParamAction() 
        {
            FillQuantityColumnSortedByCustom();
        }

        protected override IEnumerable<MeasurementParameterSortingTypeViewModelCUI> CreateSortingTypesList(
            out MeasurementParameterSortingTypeViewModelCUI customType)
        {
            var types = new List<MeasurementParameterSortingTypeViewModelCUI>();

            // No custom sorting type is offered.
            customType = null;

            var byNetworkFeeder = new MeasurementParameterSortingTypeViewModelCUI(
               EnumHelper.Description(MeasurementParameterSortingType.ByNetworkFeeder),
               ToolBarLocation.Center, MeasurementParameterSortingType.ByNetworkFeeder);
            
            // The list holds this one entry, so network feeder is the only sorting offered.
            types.Add(byNetworkFeeder);

            return types;
        }

        public override bool GetDoDisplayPhaseColumn()
        {
            return true;
        }

        protected override void FillPhasesColumnSortedByFeederNetwork()
        {
            // Every column and selection is cleared first, so the phase list is rebuilt from
            // scratch for the current parameter.
            AvailablePhases.Clear();
            AvailableBases.Clear();
            AvailableQuantities.Clear();
            SetHarmonicOptionsToDefault();
            SelectedPhases.Clear();
            SelectedChannels.Clear();

            // Only the first component's container is consulted, and First() throws on an empty
            // sequence.
            var headCollection = GetAvailableParametersBaseAutoContainersForCurrentSelectedComponents().First();

            foreach (var phase in ENERGY_AVAILABLE_PHASES)
            {
                var phaseBase = new ValueAndDescriptionExportWizard<PhaseMeasurementEnum>();
                phaseBase.Value = phase;
                phaseBase.Description = EnumHelper.Description(phase);
                phaseBase.IsEnabled = true;

                // Example: if the container has the energy parameter only for PhaseA and
                // ResultantPhase, just those two phases appear.
                if (headCollection.GetSelectedNetworkFeederParameter( _selectedParameter.Value, phase, QuantityEnum.e) != null)
                {
                    AvailablePhases.Add(phaseBase);
                }
            }
        }

        public void UpdateResolution(EnergyResolutionTypeData resolution)
        {
            // Stored before the switch, so for an unsupported value this field keeps the new
            // value, _currenltySelectedResolution keeps the old one, and NotSupportedException is
            // thrown.
            _resolution = resolution;

            switch (_resolution)
            {
                case EnergyResolutionTypeData._10sec:
                    _currenltySelectedResolution = ResolutionTypeData.EnergyE10Sec; break;
                case EnergyResolutionTypeData.OneMinute:
                    _currenltySelectedResolution = ResolutionTypeData.EnergyE1Min; break;
                case EnergyResolutionTypeData._2_5_min:
                    // Example: _2_5_min maps to ResolutionTypeData.EnergyE2x5Min.
                    _currenltySelectedResolution = ResolutionTypeData.EnergyE2x5Min; break;
                case EnergyResolutionTypeData._10min_d:
                    _currenltySelectedResolution = ResolutionTypeData.EnergyE10Min_d; break;
                case EnergyResolutionTypeData._10min_nd:
                    _currenltySelectedResolution = ResolutionTypeData.EnergyE10Min_nd; break;
                case EnergyResolutionTypeData._10min_t:
                    _currenltySelectedResolution = ResolutionTypeData.EnergyE10Min_t; break;
                case EnergyResolutionTypeData._2hr_d:
                    _currenltySelectedResolution = ResolutionTypeData.EnergyE2hr_d; break;
                case EnergyResolutionTypeData._2hr_nd:
                    _currenltySelectedResolution = ResolutionTypeData.EnergyE2hr_nd; break;
                case EnergyResolutionTypeData._2hr_t:
                    _currenltySelectedResolution = ResolutionTypeData.EnergyE2hr_t; break;
                default:
                    throw new NotSupportedException();
            }
        }

        private IntervalSynchronized ConvertEnergyResolutionToSyncInterval(EnergyResolutionTypeData energyRes)
        {
            // Each of the nine energy resolutions maps to one IntervalSynchronized value; any
            // other value throws NotSupportedException.
            switch (energyRes)
            {
                case EnergyResolutionTypeData._10sec:
                    return IntervalSynchronized._10SYNbyTime ; 
                case EnergyResolutionTypeData.OneMinute:
                    return IntervalSynchronized.IS200MS;
                case EnergyResolutionTypeData._2_5_min:
                    return IntervalSynchronized.IS1SEC;
                case EnergyResolutionTypeData._10min_d:
                    return IntervalSynchronized._3sSyncDarkNT;
                case EnergyResolutionTypeData._10min_nd:
                    return IntervalSynchronized._3sSyncDayNT;
                case EnergyResolutionTypeData._10min_t:
                    return IntervalSynchronized._3sSyncDayAndDarkNT;
                case EnergyResolutionTypeData._2hr_d:
                    return IntervalSynchronized._150Cycle;
                case EnergyResolutionTypeData._2hr_nd:
                    return IntervalSynchronized._12SecSynByTimeD;
                case EnergyResolutionTypeData._2hr_t:
                    return IntervalSynchronized._12SecSynByTimeN;
                default:
                    throw new NotSupportedException();
            }
        }

        private void FilterSelectedParametersAccordingToSelectedResolution()
        {
            HashSet<Group> filteredGroupsHash = new HashSet<Group>();
            // The same five groups are added for every component, so the set depends only on
            // whether any component exists; with none, the set stays empty and every available
            // parameter is removed.
            foreach (var component in GetAvailableParametersContainersForCurrentSelectedComponents())
            {
                var groupList = new List<Group>();
                groupList.Add(Group.EnergyE10Min_d);
                groupList.Add(Group.EnergyE10Min_nd);
                groupList.Add(Group.EnergyE10Min_t);

                groupList.Add(Group.EnergyE10Sec);
                groupList.Add(Group.EnergyE1Min);

                foreach (var pm in groupList)
                {
                    filteredGroupsHash.Add(pm);
                }
            }

            // ToList takes a snapshot of the items first, so removing from AvailableParameters
            // does not disturb the enumeration.
            foreach (var itemToRemove in AvailableParameters.Where(x => !filteredGroupsHash.Contains(x.Value)).ToList())
            {
                AvailableParameters.Remove(itemToRemove);
            }
            // Notifies bindings on the filtered view after the removals.
            RaisePropertyChanged("FilteredAvailableParameters");
        }
        private CalculationBase ConvertResolutionToCalcBase(EnergyResolutionTypeData resolution)
        {
            // Handles seven of the energy resolutions; the others throw NotSupportedException with
            // a translated message.
            switch (resolution)
            {
                case EnergyResolutionTypeData._10sec : return CalculationBase.EnergyClassical10Sec ;
                case EnergyResolutionTypeData.OneMinute : return CalculationBase.EnergyClassical1Min ;
                case EnergyResolutionTypeData._2_5_min:return CalculationBase.EnergyIEC;
                case EnergyResolutionTypeData._10min_d:return CalculationBase.EnergyClassical1hr_d ;
                case EnergyResolutionTypeData._10min_nd:return CalculationBase.EnergyClassical2hr_d ;
                case EnergyResolutionTypeData._10min_t:return CalculationBase.EnergyClassical2hr_nd ;
                case EnergyResolutionTypeData._2hr_d:return CalculationBase.EnergyClassical2hr_t ;
                default: throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_EnergyResolutionNotSupported" , "Energy resolution not supported"));
            }
        }

        protected override void BuildAvailableParametersSortedByNetworkFeeder(bool displayWaveform = false)
        {
            // Waveform display is forced off whatever the caller passes, and the resolution filter
            // runs after the base build.
            base.BuildAvailableParametersSortedByNetworkFeeder(false);
            FilterSelectedParametersAccordingToSelectedResolution();
        }
        protected override void BuildAvailableParametersSortedByChannel(bool displayWaveform = false)
        {
            base.BuildAvailableParametersSortedByChannel(false);
            FilterSelectedParametersAccordingToSelectedResolution();
        }

        /// <summary>
        /// Returns a new, empty dictionary on every call.
        /// </summary>
        public override Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> GetSelectedParametrsAndResolutions()
        {
            return new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();
        }
    }
}
