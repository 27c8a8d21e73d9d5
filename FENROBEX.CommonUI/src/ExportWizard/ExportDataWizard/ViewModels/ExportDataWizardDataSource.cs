/*
 * Holds the export data wizard's selections and answers two questions about them: whether any
 * parameter is selected, and what text summary to show. Selections are kept per record kind: event
 * and periodic high-resolution sets keyed by resolution, a low-resolution set also keyed by
 * resolution, and waveform and energy sets that each pair with one resolution property. The
 * constructor calls LimitComponentSelection and then InitData, so every collection is non-null
 * after construction unless a setter later replaces it. Both query methods read the collections
 * without null checks.
 */
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Data;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels
{
    /// <summary>
    /// Overrides the base data source's IsNoParametersSelected and CreateSummaryParametersList,
    /// using the trigger, output records type and selected events it inherits from that base.
    /// </summary>
    public class ExportDataWizardDataSource : ExportWizardDataSource
    {
        #region Include/Exclude
        /// <summary>
        /// Selected events high parameters
        /// </summary>
        public Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> SelectedEventsHighResParameters
        {
            // Each key is a resolution and its set holds the parameters chosen at that resolution,
            // so one dictionary can carry several resolutions at once.
            get;
            set;
        }

        /// <summary>
        /// Selected events high resolution
        /// </summary>
        public ResolutionTypeData SelectedEventsHighResolution
        {
            get;
            set;
        }

        /// <summary>
        /// Selected events waveform parameters
        /// </summary>
        public HashSet<MeasurementParameterBase> SelectedEventsWaveformResParameters
        {
            // Unlike the high-resolution dictionaries, this is a flat set, and the summary labels
            // all of it with the single SelectedEventsWaveformResolution.
            get;
            set;
        }

        /// <summary>
        /// Selected events waveform resolution
        /// </summary>
        public ResolutionTypeData SelectedEventsWaveformResolution
        {
            get;
            set;
        }

        /// <summary>
        /// Selected low parameters for periodic
        /// </summary>
        public Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> SelectedLowResParameters
        {
            // Same shape as the event high-resolution dictionary; the summary emits one section
            // per key that has a non-empty set, in the dictionary's enumeration order.
            get;
            set;
        }

        /// <summary>
        /// Selected low resolution for periodic
        /// </summary>
        public ResolutionTypeData SelectedLowResolution
        {
            get;
            set;
        }

        /// <summary>
        /// Selected energy parameters for periodic
        /// </summary>
        public HashSet<MeasurementParameterBase> SelectedEnergyResParameters
        {
            get;
            set;
        }

        /// <summary>
        /// Selected energy resolution for periodic
        /// </summary>
        public EnergyResolutionTypeData SelectedEnergyResolution
        {
            get;
            set;
        }

        /// <summary>
        /// Selected high parameters for periodic
        /// </summary>
        public Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> SelectedPeriodHighResParameters
        {
            get;
            set;
        }

        /// <summary>
        /// Selected high resolution for periodic
        /// </summary>
        public ResolutionTypeData SelectedPeriodHighResolution
        {
            // InitData does not assign this, nor either waveform resolution, so they hold
            // default(ResolutionTypeData) until a caller sets them.
            get;
            set;
        }

        /// <summary>
        /// Selected waveform parameters for periodic
        /// </summary>
        public HashSet<MeasurementParameterBase> SelectedPeriodWaveformResParameters
        {
            get;
            set;
        }

        /// <summary>
        /// Selected waveform resolution for periodic
        /// </summary>
        public ResolutionTypeData SelectedPeriodWaveformResolution
        {
            get;
            set;
        }

        /// <summary>
        /// Selected components container
        /// </summary>
        public List<ComponentAvailableParametersContainerData> SelectedComponentsAvailableParameters
        {
            get;
            set;
        }

        /// <summary>
        /// Selected components container not calculatedd
        /// </summary>
        public List<ComponentAvailableParametersContainerData> SelectedComponentsAvailableParametersAutoBase
        {
            get;
            set;
        }

        /// <summary>
        /// Task export data type
        /// </summary>
        public TaskExportDataType TaskExportDataType
        {
            // InitData starts this at PQDIF.
            get;
            set;
        }

        /// <summary>
        /// Selected CSV-Building Method from configuration 
        /// </summary>
        public string SelectedCSVChar
        {
            get;
            set;
        }

        /// <summary>
        /// State  Loaded From file
        /// </summary>
        public bool WriteValueStatus
        {
            get;
            set;
        }
        #endregion

        #region Public constructor
        /// <summary>
        /// isSingleComponentSelection defaults to false, so the parameterless form leaves component
        /// selection unlimited by this argument.
        /// </summary>
        public ExportDataWizardDataSource(bool isSingleComponentSelection = false)
        {
            // Runs before InitData, so anything it does cannot depend on the collections created
            // there.
            LimitComponentSelection(isSingleComponentSelection); 
            InitData();
        }
        #endregion

        #region Private functions
        /// <summary>
        /// Creates empty collections and sets defaults for the export type and for the low, energy
        /// and event high resolutions; calling it again would discard any current selections.
        /// </summary>
        private void InitData()
        {
            SelectedEventsHighResParameters = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();
            SelectedEventsWaveformResParameters = new HashSet<MeasurementParameterBase>();
            SelectedLowResParameters = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();
            SelectedEnergyResParameters = new HashSet<MeasurementParameterBase>();
            SelectedPeriodHighResParameters = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();
            SelectedPeriodWaveformResParameters = new HashSet<MeasurementParameterBase>();
            SelectedComponentsAvailableParameters = new List<ComponentAvailableParametersContainerData>();
            SelectedComponentsAvailableParametersAutoBase = new List<ComponentAvailableParametersContainerData>();
            TaskExportDataType = TaskExportDataType.PQDIF;

            SelectedLowResolution = ResolutionTypeData.SecVal_10Cycl_12;
            SelectedEnergyResolution = EnergyResolutionTypeData.FifteenMinutes;
            SelectedEventsHighResolution = ResolutionTypeData.HalfCycle_PK_RV_PkTm_5kHz;
        }

        /// <summary>
        /// Return true if no parameters have been selected
        /// </summary>
        /// <returns></returns>
        public override bool IsNoParametersSelected()
        {
            if (TaskTrigger is FENROBEX.Data.Triggers.Event.FENROBEXEventTrigger)
            {
                // Dictionary.Count counts resolution keys, not parameters, so a single key that
                // maps to an empty set already makes the sum 1 and the result false.
                return SelectedEventsHighResParameters.Count + SelectedEventsWaveformResParameters.Count == 0;
            }
            else
            {
                // With any trigger other than FENROBEXEventTrigger, the output records type
                // decides which groups count; for example, PeriodicOnly ignores both event groups
                // even if they are filled.
                switch (ExportDataOutputRecordsType)
                {
                    case ExportDataRecordsType.PeriodicAndEvents:
                        return SelectedEventsHighResParameters.Count + SelectedEventsWaveformResParameters.Count +
                               SelectedLowResParameters.Count + SelectedEnergyResParameters.Count + 
                               SelectedPeriodHighResParameters.Count + SelectedPeriodWaveformResParameters.Count == 0;
                    case ExportDataRecordsType.PeriodicOnly:
                        return SelectedLowResParameters.Count + SelectedEnergyResParameters.Count +
                                SelectedPeriodHighResParameters.Count + SelectedPeriodWaveformResParameters.Count == 0;
                    case ExportDataRecordsType.EventsOnly:
                        return SelectedEventsHighResParameters.Count + SelectedEventsWaveformResParameters.Count == 0;
                    // FullWaveformWavelet has no branch of its own and falls through to default,
                    // so it throws just as any unlisted value does.
                    case ExportDataRecordsType.FullWaveformWavelet:
                    default: throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_DataRecordsTypeNotSupported", "Data Records type not supported"));
                }
            }
        }

        /// <summary>
        /// Create the summary list of the selected events and parameters
        /// </summary>
        public override IEnumerable<string> CreateSummaryParametersList()
        {
            // Sections are added in a fixed order: selected events, periodic low, periodic high,
            // periodic waveform, event high, event waveform; each is a header line followed by its
            // items.
            List<string> results = new List<string>();

            //user events
            if (EventRecordsSelectedEvents != null && EventRecordsSelectedEvents.SelectedEvents.Count > 0)
            {
                // Skipped when EventRecordsSelectedEvents is null or holds no events, so the list
                // never starts with an empty events header.
                results.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_UserEventsCaption", "Selected Events") + ":");
                results.AddRange(CreateEventsSet(EventRecordsSelectedEvents.SelectedEvents));
            }

            //low parameters
            if (SelectedLowResParameters.Count > 0)
            {
                // A key whose set is empty is skipped, so it produces no header even though the
                // dictionary's Count is above zero.
                foreach (ResolutionTypeData res in SelectedLowResParameters.Keys)
                {
                    if (SelectedLowResParameters[res].Count > 0)
                    {
                        // The header is caption + " (" + the translated resolution label + " " +
                        // the enum's description + "):"; with the default texts it reads "Low
                        // Resolution Parameters for Periodic (Resolution: <description>):".
                        results.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_LowResolutionParametersForPeriodic", "Low Resolution Parameters for Periodic") + " (" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_Resolution", "Resolution:") + " " + Translator.EnumHelper.Description(res) + "):");
                        results.AddRange(CreateParametersSet(SelectedLowResParameters[res]));
                    }
                }
            }

            //high parameters
            if (SelectedPeriodHighResParameters.Count > 0)
            {
                foreach (ResolutionTypeData res in SelectedPeriodHighResParameters.Keys)
                {
                    if (SelectedPeriodHighResParameters[res].Count > 0)
                    {
                        results.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizardHeader_HighParametersResolutionForPeriodic", "High Resolution Parameters for Periodic") + " (" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_Resolution", "Resolution:") + " " + Translator.EnumHelper.Description(res) + "):");
                        results.AddRange(CreateParametersSet(SelectedPeriodHighResParameters[res]));
                    }
                }
            }

            //waveform parameters for periodic
            if (SelectedPeriodWaveformResParameters.Count > 0)
            {
                // Uses the single SelectedPeriodWaveformResolution, because this flat set carries
                // no per-item resolution.
                results.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizardHeader_WaveformParametersForPeriodic", "Waveform Parameters for Periodic") + " (" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_Resolution", "Resolution:") + " " + Translator.EnumHelper.Description(SelectedPeriodWaveformResolution) + "):");
                results.AddRange(CreateParametersSet(SelectedPeriodWaveformResParameters));
            }

            //events parameters
            if (SelectedEventsHighResParameters.Count > 0)
            {
                foreach (ResolutionTypeData res in SelectedEventsHighResParameters.Keys)
                {
                    if (SelectedEventsHighResParameters[res].Count > 0)
                    {
                        results.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizardHeader_HighParametersResolutionForEvents", "High Resolution Parameters for Events") + " (" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_Resolution", "Resolution:") + " " + Translator.EnumHelper.Description(res) + "):");
                        results.AddRange(CreateParametersSet(SelectedEventsHighResParameters[res]));
                    }
                }
            }

            //waveform parameters for events
            if (SelectedEventsWaveformResParameters.Count > 0)
            {
                results.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizardHeader_WaveformParametersForEvents", "Waveform Parameters for Events") + " (" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_Resolution", "Resolution:") + " " + Translator.EnumHelper.Description(SelectedEventsWaveformResolution) + "):");
                results.AddRange(CreateParametersSet(SelectedEventsWaveformResParameters));
            }

            // Returns an empty list when nothing is selected, because every section is guarded by
            // a count check.
            return results;
        }
        #endregion
    }
}
