/*
 * Holds the selection state of the COMTRADE export wizard: a periodic and an event-based parameter
 * set, a sample rate for each, and component-to-parameter collections. The constructor creates all
 * of these, so they start out non-null. IsNoParametersSelected checks only the set that matters
 * for the inherited output record type. CreateSummaryParametersList builds display lines from the
 * selected events and from each non-empty parameter set, each under a translated caption. A
 * private helper formats each parameter with its phase or channel.
 */
using System;
using System.Collections.Generic;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data;
using FENROBEX.Translator;
using FENROBEX.Tasks.ExportComtradeTaskUI.Data;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Data;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.ViewModels
{
    public class ExportComtradeWizardDataSource : ExportDataWizardDataSource
    {
        #region Public Members

        public Dictionary<Guid, ComponentParameterContainerExportWizardComtrade> SelectedComponentsIDsWithParameters { get; set; }
        public List<ComponentAvailableParametersContainerData> SelectedComponentsIDsWithAvailableParameters { get; set; }

        public HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase> PeriodicSelectedParameters { get; set; }
        public HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase> EventBasedSelectedParameters { get; set; }

        public int PeriodicSampleRate { get; set; }
        public int EventBasedSampleRate { get; set; }
        #endregion Public Members

        #region Private members
        /// <summary>
        /// Instance field rather than a constant; it sets the starting value of both sample rates.
        /// </summary>
        private int DEFAULT_SAMPLE_RATE = 1000;
        #endregion Private members

        #region constructor
        /// <summary>
        /// The collections are created here so that IsNoParametersSelected can read Count on them
        /// without null checks; both sample rates start at 1000.
        /// </summary>
        public ExportComtradeWizardDataSource() : base(false)
        {
            PeriodicSampleRate = DEFAULT_SAMPLE_RATE;
            EventBasedSampleRate = DEFAULT_SAMPLE_RATE;

            PeriodicSelectedParameters = new HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase>();
            EventBasedSelectedParameters = new HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase>();
            SelectedComponentsIDsWithParameters = new Dictionary<Guid, ComponentParameterContainerExportWizardComtrade>();
            SelectedComponentsIDsWithAvailableParameters = new List<ComponentAvailableParametersContainerData>();
        }
        #endregion constructor

        #region Public Methods
        public override bool IsNoParametersSelected()
        {
            switch (ExportDataOutputRecordsType)
            {
                case ExportDataRecordsType.PeriodicAndEventRecords:
                    // True only when both sets are empty; for example, 0 periodic and 2 event
                    // parameters gives 2, which returns false.
                    return PeriodicSelectedParameters.Count + EventBasedSelectedParameters.Count == 0;
                case ExportDataRecordsType.PeriodicRecords:
                    return PeriodicSelectedParameters.Count == 0;
                case ExportDataRecordsType.EventRecords:
                    return EventBasedSelectedParameters.Count == 0;
                case ExportDataRecordsType.EventAndTriggeredTimeRangeRecords:
                    // For this record type, only an EventBase trigger with at least one event
                    // parameter counts as a selection, and the periodic set is ignored. With any
                    // other trigger type this returns true even if event parameters are selected.
                    return !(TriggerType == TriggerType.EventBase && EventBasedSelectedParameters.Count > 0);
                default:
                    // Any record type not listed above throws instead of returning a default
                    // answer.
                    throw new NotSupportedException("ExportDataRecordsType not supported");
            }
        }

        public override IEnumerable<string> CreateSummaryParametersList()
        {
            List<string> summaryList = new List<string>();

            // Sections are appended in a fixed order: selected events, then periodic parameters,
            // then event parameters. A section that is null or empty adds no caption.
            if (EventRecordsSelectedEvents != null && EventRecordsSelectedEvents.SelectedEvents.Count > 0)
            {
                summaryList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_UserEventsCaption", "Selected Events") + ":");
                summaryList.AddRange(CreateEventsSet(EventRecordsSelectedEvents.SelectedEvents));
            }

            if (PeriodicSelectedParameters != null && PeriodicSelectedParameters.Count > 0)
            {
                summaryList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_PeriodicParameters", "Periodic Parameters") + ":");
                summaryList.AddRange(CreateParametersSetWithDetails(PeriodicSelectedParameters));
            }

            if (EventBasedSelectedParameters != null && EventBasedSelectedParameters.Count > 0)
            {
                summaryList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_EventParameters", "Event Parameters") + ":");
                summaryList.AddRange(CreateParametersSetWithDetails(EventBasedSelectedParameters));
            }   

            return summaryList;
        }
        #endregion Public Methods

        /// <summary>
        /// Returns a set of strings, so parameters that produce the same text appear once.
        /// Parameters that are neither network-feeder nor channel types add nothing. The two type
        /// checks run independently.
        /// </summary>
        private IEnumerable<string> CreateParametersSetWithDetails(HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase> paramsList)
        {
            var parametersList = new HashSet<string>();

            foreach (var parameter in paramsList)
            {
                var networkFeeder = parameter as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
                if (networkFeeder != null)
                {                    
                    // The phase is shown through its enum description text rather than the raw
                    // enum name.
                    parametersList.Add(GetParameterDescription(parameter) + ", Phase " + FENROBEX.Translator.EnumHelper.Description(networkFeeder.Phase));
                }

                var channelParam = parameter as FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter;
                if (channelParam != null)
                {
                    // When the channel has no description, its number is used instead; for
                    // example, a parameter described as "V" on channel 3 becomes "V, Channel 3".
                    if (string.IsNullOrEmpty(channelParam.ChannelDescription))
                    {
                        parametersList.Add(GetParameterDescription(parameter) +", Channel " + channelParam.ChannelNumber);
                    }
                    else
                    {
                        parametersList.Add(GetParameterDescription(parameter) + ", " + channelParam.ChannelDescription);
                    }
                }
            }     
            // Adds an empty entry to the set, which shows as a blank line in the summary. Because
            // this is a set, it appears only once.
            parametersList.Add("");
            return parametersList;       
        }
    }
}
