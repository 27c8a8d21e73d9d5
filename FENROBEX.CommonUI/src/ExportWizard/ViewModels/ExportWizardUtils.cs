/*
 * Builds the configuration for an export or report task from the wizard's selections and sends it
 * to a server as XML. The static helpers fill two containers. The add-on container gets the
 * selected events and margins, the wait time, the output-folder entries and the electrical
 * mapping. WriteAddOnConfigurations then turns it into one string inside the main task container.
 * The localization helpers remove date, time and language entries, or add them from the current
 * culture. CreateUpdateTaskAsync wraps the main container in a single request record, hands the
 * XML to a caller-supplied delegate and reads the status from the first response record. Order
 * matters: every add-on entry must be added before the add-on container is turned into a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.PQZxml;

using TelroLor;
using FENROBEX.Data.LocalizationSettings;
using System.Globalization;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels
{
    /// <summary>
    /// Holds only static methods and no fields, so the helpers share no state between calls; each
    /// one works on the containers passed in.
    /// </summary>
    public class ExportWizardUtils
    {  
       /// <summary>
       /// FaultLocationReport always takes the event-records selection when building events.
       /// </summary>
       public enum ReportType
        {
            /// <summary>
            /// GetEventsToDataFile compares only against FaultLocationReport, so CommonReport and
            /// PQZip both choose their event list by whether the event-records selection is empty.
            /// </summary>
            CommonReport = 0,
            FaultLocationReport=1,
            // Names the server and other parts use.
            PQZip = 2
        }


        /// <summary>
        /// Removes the common date and time configurations
        /// </summary>
        public static void RemoveCommonTimeConfiguration(ConfigurationParameterAndValueContainer  confContainer)
        {
            // Each key pairs a setting with its data type. Four of these settings (date separator,
            // time separator, day-month order and time format) are the ones
            // AddDateTimeCultureConfigurations writes, but TimePattern is left in place.
            confContainer.Remove(new StandardConfiguration(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_WEEK_STARTS_AT, FENROBEXType.UINT1));
            confContainer.Remove(new StandardConfiguration(StandardConfigurationEnum.FormatOfTheDate, FENROBEXType.STRING));
            confContainer.Remove(new StandardConfiguration(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_MANUAL_UTC_OFFSET_VALUE, FENROBEXType.REAL4));
            confContainer.Remove(new StandardConfiguration(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_TIME_DAY_MONTH_ORDER, FENROBEXType.UINT1));
            confContainer.Remove(new StandardConfiguration(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_FORMAT, FENROBEXType.UINT1));
            confContainer.Remove(new StandardConfiguration(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_SEPERATOR, FENROBEXType.STRING));
            confContainer.Remove(new StandardConfiguration(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_SEPERATOR, FENROBEXType.STRING));
            confContainer.Remove(new StandardConfiguration(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_SELECTED_TIME_ZONE_ID, FENROBEXType.STRING));
        }
        /// <summary>
        /// Fills four localization entries from the OS culture, but only when TimePattern is OS and
        /// no date separator is stored yet. After one successful call the separator is present, so
        /// a second call adds nothing.
        /// </summary>
        public static void AddDateTimeCultureConfigurations(ConfigurationParameterAndValueContainer confContainer)
        {
            // only if not Europe5, we use the current culture
            if (confContainer.GetConfigurationValue<byte>(StandardConfigurationEnum.TimePattern) == (byte)TimePatternEnum.OS
                && !confContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_SEPERATOR, out string formatOfTheDate))
            {
                var culture = CultureInfo.CurrentCulture.DateTimeFormat;
                // "tt" is the .NET AM/PM designator specifier, so "h:mm tt" yields AM_PM and
                // "HH:mm" yields TwentyFourHours.
                TimeFormatEnum timeFormatValue = culture.ShortTimePattern.Contains("tt") ? TimeFormatEnum.AM_PM : TimeFormatEnum.TwentyFourHours;
                var shortDatePattern = culture.ShortDatePattern;
                // IndexOf returns -1 for a missing letter, so a pattern without 'M' counts as
                // month before day.
                bool monthPlacedBeforeDay = shortDatePattern.IndexOf('M') < shortDatePattern.IndexOf('d');
                // "yyyy-MM-dd" gives YearMonthDay; "MM/dd/yyyy" gives MonthDayYear; "dd.MM.yyyy"
                // gives DayMonthYear.
                bool yearPlacedBeforeDay = shortDatePattern.IndexOf('y') < shortDatePattern.IndexOf('d');
                DateOrderEnum dateOrderValue = monthPlacedBeforeDay ? DateOrderEnum.MonthFirst : DateOrderEnum.DayFirst;
                // The year check overrides the month check. For "yyyy-MM-dd", 'M' at 5 before 'd'
                // at 8 first gives MonthFirst, then 'y' at 0 before 'd' replaces it with
                // YearFirst. For "MM/dd/yyyy", 'y' at 6 comes after 'd' at 3, so MonthFirst stays.
                if (yearPlacedBeforeDay)
                    dateOrderValue = DateOrderEnum.YearFirst;

                // Reuses the out variable from the condition; from here on it holds the culture's
                // date separator, not a date format.
                formatOfTheDate = culture.DateSeparator;
                var timeSeparatorValue = culture.TimeSeparator;

                confContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_SEPERATOR, formatOfTheDate);
                confContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_SEPERATOR, timeSeparatorValue);
                confContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_TIME_DAY_MONTH_ORDER, (byte)dateOrderValue);
                confContainer.AddParamWithValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_FORMAT, (byte)timeFormatValue);

                // Always use the OS setting to avoid confilcting user settings(if this method is called)
                confContainer.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TimePattern));
                // The entry was removed just above and is written back as OS. That is the value
                // the condition already required, so the stored value stays the same.
                confContainer.AddParamWithValue(StandardConfigurationEnum.TimePattern, (byte)TimePatternEnum.OS);

            }
        }

        /// <summary>
        /// Replaces the "Auto" language with the current culture name, e.g. "de-DE"; any other
        /// value is kept.
        /// </summary>
        public static void AddCultureLanguageConfigurations(ConfigurationParameterAndValueContainer confContainer)
        {
            string language = CultureInfo.CurrentCulture.Name;
            // The == comparison is exact and case-sensitive, so a value such as "auto" is kept
            // unchanged.
            if (confContainer.GetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_LANGUAGE) == "Auto")
            {
                
                // The old entry is removed before the culture name is added, so the task language
                // ends up holding the culture name.
                confContainer.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_TASK_LANGUAGE));
                confContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_LANGUAGE, language);
            }            
        }


        /// <summary>
        /// The add-on settings travel as one XML string inside the task's STD_TASK_CONFIGURATIONS
        /// entry.
        /// </summary>
        public static void WriteAddOnConfigurations(ConfigurationParameterAndValueContainer addNewTaskConfigurationContainer, ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer)
        {
            // The result is a string built at this moment, so add-on entries added after this call
            // are not carried into the task.
            string confParamsString = PQZxmlWriter.WriteParameterAndValueContainer(addOnTaskConfigurationContainer);
            addNewTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS,
                confParamsString);
        }


        /// <summary>
        /// Nests one XML string inside another: the event container from GetEventsToDataFile is
        /// written to XML and stored under CATSelectedEvents in the add-on container.
        /// </summary>
        public static void AddSelectedEvents(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer, ExportWizardDataSource wizardDataSource, ReportType reportType)
        {
            string eventsToDataFile = PQZxmlWriter.WriteParameterAndValueContainer(GetEventsToDataFile(wizardDataSource, reportType));
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.CATSelectedEvents,
                eventsToDataFile);
        }

        /// <summary>
        /// The event-records selection is used when it holds any event or custom event, or for
        /// fault location reports; otherwise the event-base selection is used.
        /// </summary>
        public static ConfigurationParameterAndValueContainer GetEventsToDataFile(ExportWizardDataSource wizardDataSource, ReportType reportType)
        {
            // A fresh container on every call, holding exactly three entries: the selected-events
            // XML, the pre-margin and the post-margin.
            ConfigurationParameterAndValueContainer confParamAndValueCont = new ConfigurationParameterAndValueContainer();
            string selectedEventsInTaskAsXMLString = string.Empty;

            // For example, a CommonReport with no events and no custom events in the event-records
            // selection writes the event-base lists. A FaultLocationReport writes the
            // event-records lists even when both are empty.
            if (wizardDataSource.EventRecordsSelectedEvents.SelectedEvents.Count > 0 || wizardDataSource.EventRecordsSelectedEvents.SelectedCustomEVents.Count > 0 || ReportType.FaultLocationReport == reportType)
                selectedEventsInTaskAsXMLString = EventXMLUtility.WriteEventsAndCustomEvents(wizardDataSource.EventRecordsSelectedEvents.SelectedEvents, wizardDataSource.EventRecordsSelectedEvents.SelectedCustomEVents, true);
            else
                selectedEventsInTaskAsXMLString = EventXMLUtility.WriteEventsAndCustomEvents(wizardDataSource.EventBaseSelectedEvents.SelectedEvents, wizardDataSource.EventBaseSelectedEvents.SelectedCustomEVents, true);

            confParamAndValueCont.AddParamWithValue<string>(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS, selectedEventsInTaskAsXMLString);

            // Margins always come from the event-records selection, whichever event list was
            // written.
            confParamAndValueCont.AddParamWithValue<long>(StandardConfigurationEnum.PreMargin, wizardDataSource.EventRecordsSelectedEvents.PreEventMargin.TicksTelroLor);
            confParamAndValueCont.AddParamWithValue<long>(StandardConfigurationEnum.PostMargin, wizardDataSource.EventRecordsSelectedEvents.PostEventMargin.TicksTelroLor);           

            return confParamAndValueCont;
        }


        /// <summary>
        /// Sends the request off the calling thread; throws if the first record is an error or the
        /// response carries no task GUID.
        /// </summary>
        public static async Task<PQZStatus> CreateANewTaskAsync(ConfigurationParameterAndValueContainer addNewTaskConfigurationContainer, Func<string, string> xmlRequest)
        {
            var addTaskRequest = new FENROBEXRequest();
            // The request carries exactly one record, an AddNewReport operation built from the
            // main task container.
            var operationRequestRecord = new OperationRequestRecord(null, OperationType.AddNewReport, addNewTaskConfigurationContainer);
            addTaskRequest.AddRecord(operationRequestRecord);
            string requestXML = PQZxmlWriter.WriteMessage(addTaskRequest, true);

            // Task.Run runs the caller's delegate on a thread-pool thread, so a blocking send does
            // not hold the awaiting context. The reply string is then parsed back into a message.
            var responseAddTask = PQZxmlReader.ReadMessage(await Task.Run(() => xmlRequest(requestXML))) as FENROBEXResponse;
            // Exception if error
            if (responseAddTask.GetRecord(0) is ErrorRecord)
            {
                // Both failure paths throw the same plain Exception with the same text, so callers
                // cannot tell them apart by type or message.
                throw new Exception("Fail to add task");
            }

            var operationResponseRecord = responseAddTask.GetRecord(0) as OperationResponseRecord;
            // Success requires the result configuration to contain STD_TASK_ID. Only the record's
            // Status is returned, not the new ID.
            if (!operationResponseRecord.OperationConfigurationResult.Contains(StandardConfigurationEnum.STD_TASK_ID))
            {
                throw new Exception("Fail to add task");
            }
            return operationResponseRecord.Status;
        }

        /// <summary>
        /// Adds the edited task GUID to the caller's container, so that container is changed by
        /// this call. An error record's status is returned instead of thrown.
        /// </summary>
        public static async Task<PQZStatus> UpdateExistingReportAsync(ConfigurationParameterAndValueContainer addNewTaskConfigurationContainer, Func<string, string> xmlRequest, Guid editedTaskID)
        {
            var updateTaskRequest = new FENROBEXRequest();

            // Guid.ToString() uses the default format of 32 hex digits in hyphen-separated groups.
            // The entry is added to the caller's container before the request is built.
            addNewTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_ID, editedTaskID.ToString());

            // Same request shape as the create path, but with the UpdateReport operation.
            var operationRequestRecord = new OperationRequestRecord(null, OperationType.UpdateReport, addNewTaskConfigurationContainer);
            updateTaskRequest.AddRecord(operationRequestRecord);
            string requestXML = PQZxmlWriter.WriteMessage(updateTaskRequest, true);


            var responseUpdateTask = PQZxmlReader.ReadMessage(await Task.Run(() => xmlRequest(requestXML))) as FENROBEXResponse;
            // The soft cast gives null for any record that is not an ErrorRecord, so only a real
            // error record takes the early return.
            var errRecord = responseUpdateTask.GetRecord(0) as ErrorRecord;
            if (errRecord != null)
            {
                return errRecord.Status;
            }

            // Unlike the create path, success here is not checked for STD_TASK_ID; the first
            // record's status is returned as it is.
            var operationResponseRecord = responseUpdateTask.GetRecord(0) as OperationResponseRecord;

            return operationResponseRecord.Status;
        }

        /// <summary>
        /// Create mode throws on failure while edit mode returns the error status, so callers must
        /// handle both.
        /// </summary>
        public static async Task<PQZStatus> CreateUpdateTaskAsync(bool isWizardRunningInEditMode,ConfigurationParameterAndValueContainer addNewTaskConfigurationContainer, Func<string, string> xmlRequest, Guid editedTaskID)
        {
            // In create mode editedTaskID is not used at all.
            if (!isWizardRunningInEditMode)
            {
                return await ExportWizardUtils.CreateANewTaskAsync(addNewTaskConfigurationContainer, xmlRequest);
            }
            else
            {
                return await ExportWizardUtils.UpdateExistingReportAsync(addNewTaskConfigurationContainer, xmlRequest, editedTaskID);
            }
        }

        /// <summary>
        /// Writes three things into the add-on container in order: the wait time in hours, then
        /// whatever the delegate adds, then the electrical mapping XML.
        /// </summary>
        public static void WriteRunTimeConfigurations(ExportWizardDataSource wizardDataSource, ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer,
            Action<ConfigurationParameterAndValueContainer> addTaskOutputFolderConfigurations)
        {
            // Output-folder settings come from the caller's delegate and are written into the same
            // add-on container.
            addOnTaskConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_WAIT_FOR_DATA_TIME_IN_HOURS,wizardDataSource.WaitForDataInHours);

            // The delegate runs synchronously between the two writes. If it throws, the electrical
            // mapping entry is never added.
            addTaskOutputFolderConfigurations(addOnTaskConfigurationContainer);


            // The selected component-to-electrical mapping is turned into an XML string and stored
            // as one value under TaskElectricalMapping.
            var str = TaskXMLUtility.WriteComponentsElectricalMap(wizardDataSource.SelectedComponentsElecricalMapping, true);
            addOnTaskConfigurationContainer.AddParamWithValue(
                StandardConfigurationEnum.TaskElectricalMapping, str);

        }

    }
}
