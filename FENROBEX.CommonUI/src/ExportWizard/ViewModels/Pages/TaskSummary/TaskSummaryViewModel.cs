/*
 * Builds the read-only text summary for an export task wizard as a flat list of display strings,
 * where empty strings serve as spacer lines. Reading TaskSummary calls CreateTaskSummaryAsList,
 * which asks a chain of private builders for one section each, in this order: task name and run
 * type, selected components and tags, trigger details chosen by TriggerType, PQZ flags when the
 * source is a PQZDataSource, and finally parameters. The state they read comes from the single
 * ExportWizardDataSource given to the constructor, and enum values become text through
 * TranslationManager, each key with an English default. A switch that meets an unlisted enum value
 * throws NotSupportedException, which escapes through the TaskSummary getter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ViewModels.ComponentsTree;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.Triggers.Schedule;
using FENROBEX.Data.Triggers.Schedule.Enums;
using FENROBEX.Translator;
using FENROBEX.Tasks.ExportPQZTaskUI.Data;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages.TaskSummary
{
    /// <summary>
    /// Holds no cached text: the summary is rebuilt from the data source on each read, so it shows
    /// whatever the wizard pages have written into that source by the time it is read.
    /// </summary>
    public class TaskSummaryViewModel
    {
        /// <summary>
        /// Wizard state that the section builders read; it is assigned once in the constructor and
        /// not null-checked, so a null source fails on the first TaskSummary read rather than at
        /// construction.
        /// </summary>
        private ExportWizardDataSource _wizardDataSource;

        /// <summary>
        /// Each get rebuilds the whole list through CreateTaskSummaryAsList, so every read, such as
        /// one from a data binding, pays the full build cost and can throw if the source holds an
        /// unsupported enum value. The private setter stores nothing.
        /// </summary>
        public IEnumerable<string> TaskSummary { get { return CreateTaskSummaryAsList(); } private set { } }

        /// <summary>
        /// Decides whether the parameter section is appended; the constructor sets it to true, so a
        /// caller must clear it to leave parameters out.
        /// </summary>
        public bool IncludeParameters { get; set; }

        #region ctor

        public TaskSummaryViewModel(ExportWizardDataSource wizardDataSource)
        {
            _wizardDataSource = wizardDataSource;
            IncludeParameters = true;
        }

        #endregion

        /// <summary>
        /// Sections are appended in a fixed order with an empty string after each. Example: a
        /// single-run task with IsIncludeDataTimesInSummary false gives its running-time line
        /// followed by two blanks, one from CreateSingleBaseSummary and one added here.
        /// </summary>
        private IEnumerable<string> CreateTaskSummaryAsList()
        {
            List<string> wizardSummaryList = new List<string>();

            wizardSummaryList.AddRange(CreateTaskNameTypeTrigger());
            wizardSummaryList.Add("");
            wizardSummaryList.AddRange(CreateComponentsList());
            wizardSummaryList.Add("");
            wizardSummaryList.AddRange(CreateTriggerDataAccourdingToType());
            wizardSummaryList.Add("");
            

            // Only the PQZ variant of the data source carries the three include flags; for any
            // other source type the as cast yields null, and the PQZ section and its blank are
            // left out.
            PQZDataSource pqzWizardDataSource = _wizardDataSource as PQZDataSource;

            if(pqzWizardDataSource != null)
            {
                wizardSummaryList.AddRange(CreatePQZSettings(pqzWizardDataSource.IncludeBinary, pqzWizardDataSource.IncludeHistoricalData, pqzWizardDataSource.IncludeHistoricalHarmonicsData));
                wizardSummaryList.Add("");
            }

            // When parameters are included but none are selected, a single translated notice is
            // added with no trailing blank, so the list ends on that notice; otherwise the source
            // builds the parameter lines itself and a blank closes the section.
            if (IncludeParameters)
            {
                if (_wizardDataSource.IsNoParametersSelected())
                {
                    wizardSummaryList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_NoParamsSelected", "No Parameters Selected"));
                }
                else
                {
                    wizardSummaryList.AddRange(_wizardDataSource.CreateSummaryParametersList());
                    wizardSummaryList.Add("");
                }
            }

            return wizardSummaryList;
        }

        /// <summary>
        /// Always returns a header plus three flag lines. The flags are rendered with
        /// bool.ToString, so their values show as True or False in any language; only the labels
        /// are translated.
        /// </summary>
        private IEnumerable<string> CreatePQZSettings(bool includeBinary, bool includeHistoricalData, bool includeHistoricalHarmonicsData)
        {
            return new List<string>
            {
                TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_PQZSettings", "PQZ settings:"),
                TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_IncludeBinaryData", "Include binary data:") + " " + includeBinary.ToString(),
                TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_IncludeHistoricalData", "Include historical data:") + " " + includeHistoricalData.ToString(),
                TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_IncludeHistoricalHarmonicsData", "Include historical harmonics data:") + " " + includeHistoricalHarmonicsData.ToString()
            };
        }

        /// <summary>
        /// Produces exactly two lines: the name label with TaskName appended verbatim, and the
        /// run-type label with the translated trigger name. An unsupported TriggerType throws in
        /// ConvertTaskTriggerTypeToTriggerType before the second line is added.
        /// </summary>
        private IEnumerable<String> CreateTaskNameTypeTrigger()
        {
            List<String> taskNameTypeTrigger = new List<string> { TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_TaskName", "Task name:") + " " + _wizardDataSource.TaskName };

            string triggerType = ConvertTaskTriggerTypeToTriggerType();

            taskNameTypeTrigger.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_TaskTriggerType", "Task run type") + ": " + triggerType);

            return taskNameTypeTrigger;
        }

        /// <summary>
        /// Maps the three supported TriggerType values to display text.
        /// CreateTriggerDataAccourdingToType switches on the same three values, so a new trigger
        /// type needs a case in both places or the summary throws.
        /// </summary>
        private string ConvertTaskTriggerTypeToTriggerType()
        {
            switch (_wizardDataSource.TriggerType)
            {
                case TriggerType.EventBase:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_Wizard_TaskType_EventBaseTask", "Event Base Task Run");
                case TriggerType.Single:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_Wizard_TaskType_SingleTask", "Single Task Run");
                case TriggerType.Schedule:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_Wizard_TaskType_ScheduleBaseTask", "Scheduled Task Run");
                default:
                    throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_TriggerTypeNotSupported", "Trigger type not supported"));
            }
        }

        /// <summary>
        /// Picks the detail builder by TriggerType. Its default case mirrors
        /// ConvertTaskTriggerTypeToTriggerType, which runs earlier in CreateTaskSummaryAsList, so
        /// an unknown value normally throws there first.
        /// </summary>
        private IEnumerable<String> CreateTriggerDataAccourdingToType()
        {
            List<string> taskTypeData = new List<string>();

            switch (_wizardDataSource.TriggerType)
            {
                case TriggerType.EventBase:
                    taskTypeData.AddRange(CreateEventBaseSummary());
                    break;
                case TriggerType.Schedule:
                    taskTypeData.AddRange(CreateScheduleBaseSummary());
                    break;
                case TriggerType.Single:
                    taskTypeData.AddRange(CreateSingleBaseSummary());
                    break;
                default:
                    throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_TriggerTypeNotSupported", "Trigger type not supported"));
            }
            return taskTypeData;
        }

        private IEnumerable<String> CreateEventBaseSummary()
        {
            List<string> eventList = new List<string>();

            // The header is added only if at least one built-in or custom event is selected; with
            // both collections empty the section is empty, and only the caller's blank line
            // appears.
            if (_wizardDataSource.EventBaseSelectedEvents.SelectedEvents.Count > 0 || _wizardDataSource.EventBaseSelectedEvents.SelectedCustomEVents.Count > 0)
            {
                eventList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_UserEventsCaption","Selected events") + ":");

                foreach (var eventsItem in _wizardDataSource.EventBaseSelectedEvents.SelectedEvents)
                {
                    // One line per selected built-in event, in the collection's order, using the
                    // EnumHelper.Description text of each value.
                    eventList.Add(EnumHelper.Description(eventsItem));
                }

                foreach (var customEventItem in _wizardDataSource.EventBaseSelectedEvents.SelectedCustomEVents)
                {
                    // A selected custom event matches a config entry whose Item1 equals the
                    // selection's Item2 and whose Item3 equals the selection's Item1, so the tuple
                    // positions differ between the two collections. A selection with no match is
                    // skipped silently. With several matches, only the first entry's Item2 is
                    // shown. The same filter runs once to test and again to fetch.
                    if (_wizardDataSource.CustomEventConfigIdNameAndClass.Where(p => p.Item1 == customEventItem.Item2 && p.Item3 == customEventItem.Item1).ToList().Count() > 0)
                    {
                        eventList.Add(_wizardDataSource.CustomEventConfigIdNameAndClass.Where(p => p.Item1 == customEventItem.Item2 && p.Item3 == customEventItem.Item1).ToList().First().Item2);
                    }
                }
            }

            return eventList;
        }

        /// <summary>
        /// The summary is empty unless TaskTrigger is an FENROBEXScheduleTrigger. A null or
        /// different trigger type yields no schedule lines rather than an error.
        /// </summary>
        private IEnumerable<String> CreateScheduleBaseSummary()
        {
            List<string> scheduleList = new List<string>();

            FENROBEXScheduleTrigger trigger = _wizardDataSource.TaskTrigger as FENROBEXScheduleTrigger;
            if(trigger != null)
            {
                // The as casts below rely on DateTypeEnum agreeing with the trigger's runtime
                // subclass; if they disagree, the chosen converter receives null.
                switch (trigger.DateTypeEnum)
                {
                    case DateTypeEnum.Hourly:
                        scheduleList.AddRange(ConvertHourlyTriggerToList(trigger as HourlyTrigger));
                        break;
                    case DateTypeEnum.Daily:
                        scheduleList.AddRange(ConvertDailyTriggerToList(trigger as DailyTrigger));
                        break;
                    case DateTypeEnum.Weekly:
                        scheduleList.AddRange(ConvertWeeklyTriggerToList(trigger as WeeklyTrigger));
                        break;
                    case DateTypeEnum.Monthly:
                        scheduleList.AddRange(ConvertMonthlyTriggerToList(trigger as MonthlyTrigger));
                        break;
                    case DateTypeEnum.Yearly:
                        scheduleList.AddRange(ConvertYearlyTriggerToList(trigger as YearlyTrigger));
                        break;
                    default:
                        throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_ScheduleTriggerTypeNotSupported", "Schedule Trigger type not supported"));
                }
            }

            return scheduleList;
        }

        /// <summary>
        /// Hourly summary: one recurrence line holding the trigger's TimeAfterRoundHourToString
        /// text, a blank, then the schedule lines shared with the other schedule types from
        /// CreateScheduleRecurrence.
        /// </summary>
        private IEnumerable<string> ConvertHourlyTriggerToList(HourlyTrigger hourlyTrigger)
        {
            List<string> hourlyList = new List<string> { TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_TaskName", "Hourly Recurrence") + ": " + hourlyTrigger.TimeAfterRoundHourToString(), "" };
            hourlyList.AddRange(CreateScheduleRecurrence(hourlyTrigger));
            return hourlyList;

        }

        private IEnumerable<string> ConvertDailyTriggerToList(DailyTrigger dailyTrigger)
        {
            List<string> dailyList = new List<string>();
            string dailyRecurrenceNotesLine = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_DailyReccurence", "Daily reccurence") + ": ";
            // The recurrence line is built in two steps: this switch appends the mode text, and
            // the block below adds the week-start note for EveryWeekday. Example with DayInterval
            // and DayReoccurrence 3, using the default strings: "Daily reccurence: Every 3 day(s)
            // ". Any other ScheduleMode throws before anything is added to the list.
            switch (dailyTrigger.ScheduleMode)
            {
                case ScheduleModeEnum.DayInterval:
                    dailyRecurrenceNotesLine += TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Every", "Every") + " " + dailyTrigger.DayReoccurrence.ToString() + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Days", "day(s) ");
                    break;  
                case ScheduleModeEnum.EveryWeekday:
                    dailyRecurrenceNotesLine += TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_EveryWeekday", "Every weekday.");
                    break;
                default:
                    throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_DailyScheduleTriggerTypeNotSupported", "Daily schedule type not supported"));
            }

            // Only the weekday mode depends on which day starts the week, so the start-day note is
            // appended only in that case; IsWeekStartOnSunday picks between the Sunday and Monday
            // labels.
            if (dailyTrigger.ScheduleMode == ScheduleModeEnum.EveryWeekday)
            {
                var weekStartDayDesc = dailyTrigger.IsWeekStartOnSunday ? TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Sunday", "sunday") : TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Monday", "monday");
                dailyRecurrenceNotesLine += " (" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_WeekStartsAt", "Week starts at ") + " " + weekStartDayDesc + ")";
            }

            dailyList.Add(dailyRecurrenceNotesLine);
            dailyList.Add("");
            dailyList.AddRange(CreateScheduleRecurrence(dailyTrigger));

            return dailyList;

        }

        /// <summary>
        /// Each selected DayOfWeek gets its own line through DayOfWeek.ToString, which gives the
        /// English enum name rather than a translated one. An empty WeekDayList leaves just the
        /// header before the blank and the shared schedule lines.
        /// </summary>
        private IEnumerable<string> ConvertWeeklyTriggerToList(WeeklyTrigger weeklyTrigger)
        {
            List<string> weeklyList = new List<string> { TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_WeeklyReccurenceOn", "Weekly reccurence on") + ": " };

            foreach (DayOfWeek weekDayItem in weeklyTrigger.WeekDayList)
            {
                weeklyList.Add(weekDayItem.ToString());
            }

            weeklyList.Add("");
            weeklyList.AddRange(CreateScheduleRecurrence(weeklyTrigger));

            return weeklyList;
        }

        private IEnumerable<string> ConvertMonthlyTriggerToList(MonthlyTrigger monthlyTrigger)
        {
            List<string> monthlyList = new List<string> { TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_MonthlyReccurenceOn", "Monthly reccurence on") + ": " };

            // IsLastDayInMonth is tested first and overrides ScheduleMode. Otherwise, DayInterval
            // means a fixed day every N months: with DayInMonth 15 and MonthlyReoccurrence 2 the
            // default strings give "Day 15 of every 2 month". Any other mode is read as the
            // ordinal-weekday form.
            if (monthlyTrigger.IsLastDayInMonth)
            {
                monthlyList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_LastDayOfEachMonth", "Last day of each month"));
            }
            else if (monthlyTrigger.ScheduleMode == ScheduleModeEnum.DayInterval)
            {
                monthlyList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Day", "Day") + " " + monthlyTrigger.DayInMonth.ToString() + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_OfEvery", "of every") + " " + monthlyTrigger.MonthlyReoccurrence.ToString() + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_Month", "month"));
            }
            else
            {
                // IndexOfWeekDayInMonth must be 1 to 5. With 2 and a WeekDay that prints as
                // Tuesday, the line reads "The Second Tuesday of each month".
                string timePeriodConverted = ConvertWeekInMonth(monthlyTrigger.IndexOfWeekDayInMonth);

                monthlyList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_The", "The") + " " + timePeriodConverted + " " + monthlyTrigger.WeekDay.ToString() + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RangeofRecurrence_OfEachMonth", "of each month"));
            }

            monthlyList.Add("");
            monthlyList.AddRange(CreateScheduleRecurrence(monthlyTrigger));

            return monthlyList;
        }

        /// <summary>
        /// Turns the 1-based week ordinal into text for both the monthly and yearly converters.
        /// Zero and anything above 5 throw NotSupportedException, so a trigger holding an
        /// out-of-range index makes the whole summary throw.
        /// </summary>
        private string ConvertWeekInMonth(byte indexOfWeekDayInMonth)
        {
            switch (indexOfWeekDayInMonth)
            {
                case 1:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_First", "First");
                case 2:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_Second", "Second");
                case 3:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_Third", "Third");
                case 4:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_Fourth", "Fourth");
                case 5:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_Fifth", "Fifth");
                default:
                    throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_IndexOfWeekDayInMonthNotSupported", "Index of weekDay in month not supported"));
            }
        }

        private IEnumerable<string> ConvertYearlyTriggerToList(YearlyTrigger yearlyTrigger)
        {
            List<string> yearlyRecurrenceList = new List<string> { TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_YearlyReccurenceOn", "Yearly reccurence on") + ": " };

            // Unlike the monthly case there is no last-day option: DayInterval means a fixed date
            // within the chosen month, and every other mode is read as an ordinal weekday of that
            // month.
            if (yearlyTrigger.ScheduleMode == ScheduleModeEnum.DayInterval)
            {
                string monthNameConverted = ConvertMonthEnumToString(yearlyTrigger.Month);
                // Example with the default strings, Month MAR and DayInMonth 3: "On: March 3'th".
                // The suffix is one fixed translated string, not chosen per number.
                yearlyRecurrenceList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_On", "On") + ": " + monthNameConverted + " " + yearlyTrigger.DayInMonth.ToString() + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_th", "'th"));
            }
            else
            {
                string weekDayInMonthConverted = ConvertWeekInMonth(yearlyTrigger.IndexOfWeekDayInMonth);
                string monthNameConverted = ConvertMonthEnumToString(yearlyTrigger.Month);
                // Example with index 1, a WeekDay that prints as Monday, and Month OCT: "On: First
                // Monday of October".
                yearlyRecurrenceList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_On", "On") + ": " + weekDayInMonthConverted + " " + yearlyTrigger.WeekDay.ToString() + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_of", "of") + " " + monthNameConverted);
            }

            yearlyRecurrenceList.Add("");
            yearlyRecurrenceList.AddRange(CreateScheduleRecurrence(yearlyTrigger));
            return yearlyRecurrenceList;

        }
        /// <summary>
        /// Maps each of the twelve MonthEnum members to its translated name; any other value, such
        /// as an integer cast to MonthEnum, throws.
        /// </summary>
        private string ConvertMonthEnumToString(MonthEnum monthName)
        {
            switch (monthName)
            {
                case MonthEnum.JAN:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_January", "January");
                case MonthEnum.FEB:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_February", "February");
                case MonthEnum.MAR:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_March", "March");
                case MonthEnum.APR:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_April", "April");
                case MonthEnum.MAY:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_May", "May");
                case MonthEnum.JUN:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_June", "June");
                case MonthEnum.JUL:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_July", "July");
                case MonthEnum.AUG:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_August", "August");
                case MonthEnum.SEP:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_September", "September");
                case MonthEnum.OCT:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_October", "October");
                case MonthEnum.NOV:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_November", "November");
                case MonthEnum.DEC:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ScheduleTimePeriod_December", "December");
                default:
                    throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_MonthNameNotSupported", "Month name not supported"));

            }
        }

        /// <summary>
        /// Appends the lines that all five schedule converters share. The wait-for-data hours come
        /// from the data source, while the shift and the data duration come from the trigger.
        /// Example: WaitForDataInHours 2, ShiftFromNextExecutionInHours 1, and
        /// DataTimeDurationAccordingToType 6 with Hours give "Waiting for data: 2 hours", a blank,
        /// "Shift from next execution: 1 hours.", a blank, and "Data time duration: 6 hours".
        /// </summary>
        private IEnumerable<string> CreateScheduleRecurrence(FENROBEXScheduleTrigger scheduleTrigger)
        {
            List<string> tasksList = new List<string>();
            tasksList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_WaitingForData", "Waiting for data") + ": " + _wizardDataSource.WaitForDataInHours.ToString() + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_Hours", "hours"));
            tasksList.Add("");
            tasksList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_ShiftFromNextExecution", "Shift from next execution") + ": " + scheduleTrigger.ShiftFromNextExecutionInHours.ToString() + " " + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_InHours", "hours") + ".");
            tasksList.Add("");

            string duratuionType = ConvertDurationTypeToString(scheduleTrigger.DataDurationType);
            tasksList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_DataTimeDuration", "Data time duration") + ": " + scheduleTrigger.DataTimeDurationAccordingToType.ToString() + " " + duratuionType);

            return tasksList;
        }

        /// <summary>
        /// Supplies the unit word placed after the duration number; only the five listed
        /// DataDurationLength members are handled, and any other value throws.
        /// </summary>
        private string ConvertDurationTypeToString(DataDurationLength dataDurationLength)
        {
            switch (dataDurationLength)
            {
                case DataDurationLength.Minutes:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_DataDuration_mintues", "mintues");
                case DataDurationLength.Hours:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_DataDuration_hours", "hours");
                case DataDurationLength.Days:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_Days", "days");
                case DataDurationLength.Weeks:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_Weeks", "weeks");
                case DataDurationLength.Month:
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_DataDuration_Month", "month");
                default:
                    throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_DataDurationTypeNotSupported", "Data duration type not supported"));
            }
        }

        private IEnumerable<string> CreateSingleBaseSummary()
        {
            List<string> dataTimesList = new List<string>();
            // One format string serves the running time and both data times. It is taken from
            // LocalizationSettings with the WithoutMilliSecondsMicroseconds option, so those
            // fractions never appear in the summary.
            string dateFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.WithoutMilliSecondsMicroseconds, true);

            
            string timeRunningString;
            // Without a specific running time, RunningTime is ignored and the translated Now text
            // is shown in its place.
            if (_wizardDataSource.IsSpecificRunningTime)
            {
                timeRunningString = _wizardDataSource.RunningTime.ToString(dateFormat);
            }
            else
            {
                timeRunningString = TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_Now", "Now");
            }

            dataTimesList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_RunningTime", "Running time") + ": " +  timeRunningString);
            dataTimesList.Add("");

            // Data start and end times appear only when the source asks for them; without them the
            // section is just the running-time line and a blank.
            if (_wizardDataSource.IsIncludeDataTimesInSummary)
            {
                dataTimesList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_DataStartTime", "Data start time") + ": " + _wizardDataSource.DataStartTime.ToString(dateFormat));
                dataTimesList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_DataEndTime", "Data end time") + ": " + _wizardDataSource.DataEndTime.ToString(dateFormat));
            }

            return dataTimesList;
        }

        /// <summary>
        /// Lists tree components first and then tags, each group under its own header and only when
        /// that group is non-empty; two empty collections give an empty section.
        /// </summary>
        private IEnumerable<string> CreateComponentsList()
        {
            List<string> componentList = new List<string>();

            if (_wizardDataSource.SelectedTreeComponents.Count > 0)
            {
                componentList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_TaskSelectedComponents", "Task selected components") + ":");

                foreach (ComponentTreeItemViewModelCUI component in _wizardDataSource.SelectedTreeComponents)
                {
                    // Each component line is prefixed with its parent's display name, so every
                    // selected component is expected to have a non-null Parent.
                    componentList.Add(component.Parent.DisplayName + " " + component.DisplayName);
                }
            }

            if (_wizardDataSource.SelectedTags.Count > 0)
            {   
                componentList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_TaskSelectedTags", "Task Selected Tags") + ":");
                foreach(var tag in _wizardDataSource.SelectedTags)
                {
                    componentList.Add(tag.DisplayName);
                }
            }

            return componentList;
        }

        /// <summary>
        /// Builds parameter lines grouped by kind from the data source cast to
        /// ExportDataWizardDataSource; the direct cast throws InvalidCastException for any other
        /// source type. The result is a HashSet, so a line equal to one already added is not added
        /// again; a parameter description already listed under an earlier heading does not
        /// reappear. The blanks ending each kind of section are strings of zero to four spaces, so
        /// they stay distinct in the set.
        /// </summary>
        private IEnumerable<string> CreateParametersList()
        {
            HashSet<string> parametersSummaryList = new HashSet<string>();

            var exportDataWizardDataSource = (ExportDataWizardDataSource)_wizardDataSource;

            if(exportDataWizardDataSource.SelectedLowResParameters.Count > 0)
            {
                // Low-resolution parameters get one heading per resolution key, naming that
                // resolution through EnumHelper.Description, followed by the key's parameter
                // descriptions.
                foreach(ResolutionTypeData resolutionType in exportDataWizardDataSource.SelectedLowResParameters.Keys)
                {
                    parametersSummaryList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_AddDataTaskWizard_LowResolutionParametersForPeriodic", "Low Resolution Parameters for Periodic") + " (" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_Resolution", "Resolution:") + " " + EnumHelper.Description(resolutionType) + "):");

                    foreach(MeasurementParameterBase parameter in exportDataWizardDataSource.SelectedLowResParameters[resolutionType])
                    {
                        parametersSummaryList.Add(GetParameterDescription(parameter));
                        
                    }
                    parametersSummaryList.Add("");
                }
                
                
            }

            if(exportDataWizardDataSource.SelectedPeriodHighResParameters.Count > 0)
            {
                foreach(ResolutionTypeData resolutionType in exportDataWizardDataSource.SelectedPeriodHighResParameters.Keys)
                {
                    parametersSummaryList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizardHeader_HighParametersResolutionForPeriodic", "High Resolution Parameters For Periodic") + " (" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_Resolution", "Resolution:") + " " + EnumHelper.Description(resolutionType) + "):");

                    foreach (MeasurementParameterBase parameter in exportDataWizardDataSource.SelectedPeriodHighResParameters[resolutionType])
                    {
                        parametersSummaryList.Add(GetParameterDescription(parameter));
                    }
                    parametersSummaryList.Add(" ");
                }
                
            }

            // Periodic waveform parameters share one resolution, read from
            // SelectedPeriodWaveformResolution, so they get a single heading rather than one per
            // key.
            if(exportDataWizardDataSource.SelectedPeriodWaveformResParameters.Count > 0)
            {
                parametersSummaryList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizardHeader_WaveformParametersForPeriodic", "Waveform Parameters for Periodic") + " (" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_Resolution", "Resolution:") + " " + EnumHelper.Description(exportDataWizardDataSource.SelectedPeriodWaveformResolution) + "):");

                foreach(MeasurementParameterBase parameter in exportDataWizardDataSource.SelectedPeriodWaveformResParameters)
                {
                    parametersSummaryList.Add(GetParameterDescription(parameter));
                }
                parametersSummaryList.Add("  ");
            }

            if(exportDataWizardDataSource.SelectedEventsHighResParameters.Count > 0)
            {
                // Event high-resolution parameters follow the same per-key pattern as the periodic
                // ones, with their own heading text and a three-space separator.
                foreach(ResolutionTypeData resolutionType in exportDataWizardDataSource.SelectedEventsHighResParameters.Keys)
                {
                    parametersSummaryList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizardHeader_HighParametersResolutionForEvents", "High Resolution Parameters for Events") + " (" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_Resolution", "Resolution:") + " " + EnumHelper.Description(resolutionType) + "):");

                    foreach (MeasurementParameterBase parameter in exportDataWizardDataSource.SelectedEventsHighResParameters[resolutionType])
                    {
                        parametersSummaryList.Add(GetParameterDescription(parameter));
                    }
                    parametersSummaryList.Add("   ");
                }
            }
            
            if(exportDataWizardDataSource.SelectedEventsWaveformResParameters.Count > 0)
            {
                // Event waveform parameters, like the periodic ones, use one resolution for the
                // group, taken from SelectedEventsWaveformResolution.
                parametersSummaryList.Add(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizardHeader_WaveformParametersForEvents", "Waveform Parameters For Events") + " (" + TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_Resolution", "Resolution:") + " " + EnumHelper.Description(exportDataWizardDataSource.SelectedEventsWaveformResolution) + "):");

                foreach(MeasurementParameterBase parameter in exportDataWizardDataSource.SelectedEventsWaveformResParameters)
                {
                    parametersSummaryList.Add(GetParameterDescription(parameter));
                }
                parametersSummaryList.Add("    ");
            }
            
            return parametersSummaryList;
        }

        /// <summary>
        /// A standard parameter is described by the EnumHelper description of its Group; any other
        /// MeasurementParameterBase falls back to its raw GroupCode. A null param yields null from
        /// the as cast and then fails on GroupCode with a NullReferenceException.
        /// </summary>
        private string GetParameterDescription(MeasurementParameterBase param)
        {
            StandardMeasurementParameter stdParam = param as StandardMeasurementParameter;
            if(stdParam != null)
            {
                return EnumHelper.Description(stdParam.Group);
            }
            else
            {
                return param.GroupCode;
            }
        }
    }
}
