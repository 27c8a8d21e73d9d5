/*
 * Holds the shared logic that task classes build on. It reads task settings from a configuration
 * container and works out the data window for schedule, immediate, continuous and event triggers.
 * It finds the selected components, their feeders and their channels from electrical maps, and
 * sends every data-server query (events, configuration, data availability) through the abstract
 * RequestFromServer. Output files are named by BuildFileName and staged in the Temp folder that
 * SetOutputDirectory sets up. They are then moved to a custom path or uploaded over FTP, with '?'
 * codes in those paths filled in by BuildSpecialPath. E-mail and SMS summaries are assembled from
 * labels looked up through TranslationManager, whose provider InitializeLanguageManager and
 * LoadLanguage install.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Triggers;
using TelroLor;
using FENROBEX.Data.Triggers.Schedule;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Triggers.Immediate;
using System.Linq;
using FENROBEX.Data.Triggers.Event;
using FENROBEX.Translator;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Tasks.ExportDataTask;
using System.Reflection;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Tasks.ExportDataTask.Data;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using System.IO;
using System.Diagnostics;
using FENROBEX.Data.Common;
using System.Net;
using System.Text;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.CommonTask;

namespace FENROBEX.Data.Tasks
{
    /// <summary>
    /// Derived tasks must supply the assembly name and resource path for their own texts, the
    /// parameters a trigger needs, the event classes, margins and event parameters read from
    /// configuration, and the server call itself. The event readers and RequestFromServer are
    /// called by the helpers below, and the protected fields carry state such as the staging folder
    /// and translation provider between calls.
    /// </summary>
    public abstract class BaseTask
    {
        /// <summary>
        /// A '?' in a configured custom path marks a code. The character right after it picks the
        /// value to insert: component name, date, and so on.
        /// </summary>
        public static char PATH_CODE_SEPERATOR_CHARACTER = '?';
        /// <summary>
        /// ValidateString walks this list and replaces each of these nine characters with '.', so
        /// both path separators, the drive colon and the path-code '?' cannot reach a generated
        /// file name.
        /// </summary>
        private readonly List<char> NOT_ALLOWD_CHARS = new List<char>() { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        /// <summary>
        /// GetMintuesPart multiplies the fractional part of an hour by this to get minutes.
        /// </summary>
        private const int MINUTES_IN_HOUR = 60;

        /// <summary>
        /// SetOutputDirectory appends this folder name to build the staging folder that output
        /// files are written to before they are moved or uploaded.
        /// </summary>
        protected const string TEMP_FOLDER = "Temp";

        /// <summary>
        /// BuildStartTimeFromDataDuration multiplies a week count by this to step back in days, so
        /// 2 weeks becomes 14 days.
        /// </summary>
        private const int DAYS_IN_WEEK = 7;
        /// <summary>
        /// WaitForData sleeps this long between availability checks; 60000 milliseconds is one
        /// minute.
        /// </summary>
        private const int MILLI_IN_ONE_MINUTE = 60000;
        /// <summary>
        /// This is the least pre and post margin added around an event window. It is in PQZ time
        /// ticks, the unit of the margin properties it is compared with.
        /// </summary>
        protected const long MIN_EVENT_PRE_AND_POST_MARGINS_TICKS = 50000000;
        /// <summary>
        /// BuildFileName puts this marker before the component name, and "EV" on the next line
        /// before an event ID, so both parts can be told apart in a file name.
        /// </summary>
        private const string COMP = "COMP";
        private const string EVENT = "EV";
        private const string DEFAULT_LANGUAGE = "en-US";
        /// <summary>
        /// LoadLanguage joins this assembly name to the folder that holds BaseTask, and reads the
        /// common default texts from the resource path on the next line.
        /// </summary>
        private const string COMMON_ASSEMBLY_NAME = "FENROBEX.CommonMessages.dll";
        private const string COMMON_DEFAULT_LANGUAGE_RESOURCE_PATH = "FENROBEX.CommonMessages.Messages.FENROBEXCommonMessages.xml";
        /// <summary>
        /// WriteLog writes every entry under this event log source name.
        /// </summary>
        private const string EVENT_LOG_SOURCE = "Application";
        /// <summary>
        /// The e-mail builders use this empty table cell, holding one non-breaking space, as a
        /// spacer between blocks of the HTML body.
        /// </summary>
        protected const string HTML_LINE = "<td>&nbsp;</td>";
        /// <summary>
        /// GetLanguageDirectories looks for translation files in a folder of this name beside the
        /// data assembly.
        /// </summary>
        protected const string DEFAULT_BASE_MESSAGES_DIRECTORY = "Messages";
        protected string _customCultureName = "en-US";
        /// <summary>
        /// SetPrecision replaces this with the configured numeral culture name when one is set;
        /// otherwise this default goes into the shared number format settings.
        /// </summary>
        protected string _numericCustomCultureName = "en-US";
        /// <summary>
        /// SetPrecision falls back to these decimal places, 3 for plain numbers and 2 for
        /// percentages, when the configuration has no value.
        /// </summary>
        protected const uint NUMERIC_PERCISION = 3;
        protected const uint PERCENTAGE_PERCISION = 2;
        protected FENROBEX.Data.LocalizationSettings.Enums.DateTimeFormatMode _dateTimeFormatMode = FENROBEX.Data.LocalizationSettings.Enums.DateTimeFormatMode.DateTimeFormat;


        /// <summary>
        /// FTPUpload copies the file to the request stream in chunks of at most this many bytes,
        /// which is 24 KB.
        /// </summary>
        private const int BUFFER_SIZE = 24576;
        /// <summary>
        /// Each FTP request times out after this many seconds. FTPUpload takes it as its default,
        /// and FTPCreateDirectory always uses it.
        /// </summary>
        private const int DEFAULT_TIMEOUT_IN_SECONDS = 30;
        private const int DEFAULT_TIMEOUT_FOR_TEST_IN_SECONDS = 15;
        private const int FILE_STREAM_WRITE_FLUSH_THRESHOLD = 32768; // 32 kilobyte 
        private const string DOWNLOADING_SUFFIX = "_Downloading";
        private const int MAX_DOWNLOAD_REATTEMPTS = 1;
        /// <summary>
        /// With a value of 3, an upload can be tried four times in all: the first try plus three
        /// retries, whichever of the retry points fails.
        /// </summary>
        private const int MAX_UPLOAD_REATTEMPTS = 3;
        private const int MAX_LIST_REATTEMPTS = 3;
        private const int DOWNLOAD_REATTEMPT_TIMEOUT_IN_SECONDS = 3;
        private const int UPLOAD_REATTEMPT_TIMEOUT_IN_SECONDS = 10;
        private const int LIST_REATTEMPT_TIMEOUT_IN_SECONDS = 10;

        #region Fields

        protected Action<byte[], Action<byte[]>> _binaryAsyncRequest;
        protected Action<string, Action<string>> _xmlAsyncRequest;

        protected Func<byte[], byte[]> _binaryRequest;
        protected Func<string, string> _xmlRequest;
        protected Guid _taskId;
        protected string _taskName;
        /// <summary>
        /// WaitForData checks this before and after each one-minute sleep and returns as soon as it
        /// is true, so setting it ends a wait within about a minute.
        /// </summary>
        protected bool _stopTask;
        protected double _progressForEachCompFeeder;
        protected double _progressForEachEvent;
        protected double _lastProgressChange;
        /// <summary>
        /// SetOutputDirectory sets this to the Temp staging path, the same value as _tempDirectory,
        /// and not to the base folder that it returns.
        /// </summary>
        protected string _outputDirectory;
        /// <summary>
        /// HandleMoveFilesToCustomPath takes each file from this folder by its file name, so
        /// SetOutputDirectory has to run first.
        /// </summary>
        protected string _tempDirectory;
        /// <summary>
        /// This stays null until LoadLanguage creates it. While it is null, TranslateOrSetDefault
        /// returns the given default, and once it is set, later LoadLanguage calls only change its
        /// language.
        /// </summary>
        protected XMLTranslationProvider _translationProvider;

        protected FENROBEX.Data.LocalizationSettings.Enums.DateOrderEnum _dateOrderType;
        protected FENROBEX.Data.LocalizationSettings.Enums.TimeFormatEnum _timeFormatMode;
        protected string _dateSeperator;
        protected string _timeSeperator;
        #endregion

        #region AbstractMethods

        /// <summary>
        /// GetLanguageDirectories joins this name to the data assembly's folder to find the derived
        /// task's own assembly of default texts.
        /// </summary>
        protected abstract string LocalAssemblyName { get; }

        /// <summary>
        /// LoadLanguage reads the derived task's default texts from this resource path inside that
        /// assembly.
        /// </summary>
        protected abstract string LocalDefaultLanguageResourcePathInAssembly { get; }
        protected abstract HashSet<MeasurementParameterBase> GetTaskParametersFromConfigurations(TaskTriggerType triggerType, ConfigurationParameterAndValueContainer taskConfiguration);
        protected abstract Dictionary<Guid, SystemElectricalMappingByTime> GetElectricalMapFromServer(long startTime, long endTime, IEnumerable<Guid> comps);
        /// <summary>
        /// Every server query in this class goes through here. Callers cast the reply to a records
        /// container and check record 0 for an ErrorRecord before reading it.
        /// </summary>
        protected abstract FENROBEXResponse RequestFromServer(FENROBEXRequest request);
        #endregion

        /// <summary>
        /// Returns the path unchanged if no file has it. Otherwise it returns the first free
        /// "name(n).ext", starting at n = 1.
        /// </summary>
        public static string GetNextFileFullName(string fullFileName)
        {
            if (!System.IO.File.Exists(fullFileName))
                return fullFileName;

            bool bFinalNameIsFound = false;
            // The name is split into folder, base name and extension so the counter can go between
            // the base name and the extension. For example, C:\out\a.csv gives C:\out, a and .csv.
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fullFileName);
            string directoryName = Path.GetDirectoryName(fullFileName);
            string extension = Path.GetExtension(fullFileName);

            // Any trailing "(n)" is stripped so the numbering starts again from the base name. For
            // example, "a(3).csv" is tried as "a(1).csv", "a(2).csv", and so on. A name that ends
            // in ")" with no "(" would run past the start of the string.
            if (fileNameWithoutExtension.EndsWith(")"))
            {
                while (fileNameWithoutExtension[fileNameWithoutExtension.Length - 1] != '(')
                {
                    fileNameWithoutExtension = fileNameWithoutExtension.Remove(fileNameWithoutExtension.Length - 1, 1);
                }
                // The loop above stops on the '(' without removing it, so this drops that last
                // character and leaves only the base name.
                fileNameWithoutExtension = fileNameWithoutExtension.Remove(fileNameWithoutExtension.Length - 1, 1);
            }

            string finalFileName = string.Empty;
            int fileOriginatorNumber = 1;
            // The loop ends only when a free name is found, checking one number at a time. If
            // a(1).csv and a(2).csv both exist, the result is a(3).csv.
            while (bFinalNameIsFound == false)
            {
                finalFileName = fileNameWithoutExtension + "(" + fileOriginatorNumber.ToString() + ")" + extension;

                // Path.Combine puts the candidate back into the original folder, so the existence
                // check and the returned value are both full paths.
                finalFileName = Path.Combine(directoryName, finalFileName);

                if (!System.IO.File.Exists(finalFileName))
                {
                    bFinalNameIsFound = true;
                }
                else
                {
                    fileOriginatorNumber++;
                }
            }
            return finalFileName;
        }


        /// <summary>
        /// The channel numbers are returned as one text joined with ", ", such as 1, 2, 5. A null
        /// or empty list gives an empty string.
        /// </summary>
        protected string GetJoinedChannels(List<ChannelMeasurementParameter> channels)
        {
            List<string> channelsStrings = new List<string>();

            if (channels != null && channels.Count > 0)
            {
                foreach (ChannelMeasurementParameter chParam in channels)
                {
                    channelsStrings.Add(chParam.ChannelNumber.ToString());
                }
            }

            return string.Join(", ", channelsStrings.ToArray());
        }


        /// <summary>
        /// Each signal's phase is turned into its tag name, and the names are joined with ", ".
        /// Repeated phases are kept, so two signals on the same phase print the tag twice, and a
        /// null or empty list gives an empty string.
        /// </summary>
        protected string GetJoinedSignals(List<NetworkFeederMeasurementParameter> signals)
        {
            List<string> signalStrings = new List<string>();

            if (signals != null && signals.Count > 0)
            {
                foreach (NetworkFeederMeasurementParameter feederParam in signals)
                {
                    TagConfigEnum tag = TagPhaseUtils.ConvertPhaseToTag(feederParam.Phase);
                    signalStrings.Add(tag.ToString());
                }
            }

            return string.Join(", ", signalStrings.ToArray());
        }



        /// <summary>
        /// A failure is written to the event log and not thrown, so a caller only finds out the
        /// folder is missing later, when it tries to use it.
        /// </summary>
        protected void CreateDirectoryIfNotExists(string tempPathBuilder)
        {
            try
            {

                if (!Directory.Exists(tempPathBuilder))
                    Directory.CreateDirectory(tempPathBuilder);
            }
            catch (Exception ex)
            {
                BaseTask.WriteLog(@"Error in creating directory: " + ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// The channels each signal maps to in the component's electrical map are collected in
        /// signal order. Voltage tags look up the network's voltage channels, and current tags look
        /// up the feeder's current channels. Nothing removes duplicates, so a channel shared by two
        /// signals or two time spans appears more than once.
        /// </summary>
        protected IEnumerable<uint> GetNeededChannelsFromCompSignals(List<NetworkFeederMeasurementParameter> signals, SystemElectricalMappingByTime componentElectricalMap, long startTime, long endTime)
        {
            var neededChannels = new List<uint>();

            foreach (NetworkFeederMeasurementParameter signal in signals)
            {
                TagConfigEnum tagSignal = TagPhaseUtils.ConvertPhaseToTag(signal.Phase);

                // A tag that is in neither group of cases adds nothing, so such a signal is passed
                // over without an error.
                switch (tagSignal)
                {
                    case TagConfigEnum.V1N:
                    case TagConfigEnum.V2N:
                    case TagConfigEnum.V3N:
                    case TagConfigEnum.VN:
                    case TagConfigEnum.VLN:
                    case TagConfigEnum.VLL:
                    case TagConfigEnum.Vall:
                    case TagConfigEnum.V12:
                    case TagConfigEnum.V23:
                    case TagConfigEnum.V31:
                    case TagConfigEnum.VLX:
                    case TagConfigEnum.VX:
                        // Voltage channels belong to the whole network, so only the network number
                        // is passed. The feeder number is used only for current signals.
                        List<uint> voltageChannels = GetChannelsOfVoltageSignal(signal.NetworkNumber, tagSignal, componentElectricalMap);
                        neededChannels.AddRange(voltageChannels);
                        break;
                    case TagConfigEnum.I1:
                    case TagConfigEnum.I2:
                    case TagConfigEnum.I3:
                    case TagConfigEnum.I4:
                    case TagConfigEnum.IN:
                    case TagConfigEnum.IG:
                    case TagConfigEnum.IGR:
                    case TagConfigEnum.IG1:
                    case TagConfigEnum.IS:
                    case TagConfigEnum.IR:
                    case TagConfigEnum.IX:
                        // A network number of 0 widens this lookup to every network that has the
                        // feeder, as GetChannelsOfCurrentSignal shows.
                        List<uint> currentChannels = GetChannelsOfCurrentSignal(signal.NetworkNumber, signal.FeederNumber, tagSignal, componentElectricalMap);
                        neededChannels.AddRange(currentChannels);
                        break;
                }


            }

            return neededChannels;
        }

        /// <summary>
        /// The lookup is the same as in the overload above, but the result is split. Each virtual
        /// channel found goes to virtualsChannels, and the physical channels behind it go to
        /// physicalChannels. One virtual entry can therefore add up to four physical channels for
        /// each time span of its mapping.
        /// </summary>
        protected void GetNeededChannelsFromCompSignals(List<NetworkFeederMeasurementParameter> signals, SystemElectricalMappingByTime componentElectricalMap, long startTime, long endTime,
                                                   out List<uint> virtualsChannels, out List<uint> physicalChannels)
        {
            virtualsChannels = new List<uint>();
            physicalChannels = new List<uint>();

            foreach (NetworkFeederMeasurementParameter signal in signals)
            {
                TagConfigEnum tagSignal = TagPhaseUtils.ConvertPhaseToTag(signal.Phase);

                switch (tagSignal)
                {
                    case TagConfigEnum.V1N:
                    case TagConfigEnum.V2N:
                    case TagConfigEnum.V3N:
                    case TagConfigEnum.VN:
                    case TagConfigEnum.VLN:
                    case TagConfigEnum.VLL:
                    case TagConfigEnum.Vall:
                    case TagConfigEnum.V12:
                    case TagConfigEnum.V23:
                    case TagConfigEnum.V31:
                    case TagConfigEnum.VLX:
                    case TagConfigEnum.VX:
                        List<uint> voltageChannels = GetChannelsOfVoltageSignal(signal.NetworkNumber, tagSignal, componentElectricalMap);
                        foreach (uint virtualChannel in voltageChannels)
                        {
                            List<uint> physical = GetPhysicalChannelsForVirtual(virtualChannel, componentElectricalMap);
                            // Each virtual channel is added once for each match, while its
                            // physical channels come in the order A, B, C, D for every time span.
                            virtualsChannels.Add(virtualChannel);
                            physicalChannels.AddRange(physical);
                        }

                        break;
                    case TagConfigEnum.I1:
                    case TagConfigEnum.I2:
                    case TagConfigEnum.I3:
                    case TagConfigEnum.I4:
                    case TagConfigEnum.IN:
                    case TagConfigEnum.IG:
                    case TagConfigEnum.IGR:
                    case TagConfigEnum.IG1:
                    case TagConfigEnum.IS:
                    case TagConfigEnum.IR:
                    case TagConfigEnum.IX:
                        List<uint> currentChannels = GetChannelsOfCurrentSignal(signal.NetworkNumber, signal.FeederNumber, tagSignal, componentElectricalMap);
                        foreach (uint virtualChannel in currentChannels)
                        {
                            List<uint> physical = GetPhysicalChannelsForVirtual(virtualChannel, componentElectricalMap);
                            virtualsChannels.Add(virtualChannel);
                            physicalChannels.AddRange(physical);
                        }
                        break;
                }

            }
        }

        /// <summary>
        /// Only the parameters that are channel parameters are kept, and every other kind is
        /// dropped. The order follows the set's own enumeration order.
        /// </summary>
        protected List<ChannelMeasurementParameter> GetComponentChannels(HashSet<MeasurementParameterBase> parameters)
        {
            List<ChannelMeasurementParameter> retVal = new List<ChannelMeasurementParameter>();
            foreach (var parameter in parameters)
            {
                ChannelMeasurementParameter channel = parameter as ChannelMeasurementParameter;
                if (channel != null)
                {
                    retVal.Add(channel);
                }
            }

            return retVal;
        }
        /// <summary>
        /// Negative hours give negative minutes. For example, -1.5 gives -30, so the caller's
        /// TimeSpan(-1, -30, 0) is still minus one and a half hours.
        /// </summary>
        protected int GetMintuesPart(double hour)
        {
            // This returns the fractional hour as whole minutes, rounded. For example, 1.75 gives
            // 45 and 2.5 gives 30.
            return (int)Math.Round((hour - (int)hour) * MINUTES_IN_HOUR);
        }

        /// <summary>
        /// The trigger XML is read from the task configuration and parsed. The concrete trigger
        /// class that comes back depends on that XML, and ReadStartEndTimeFromTriggerConfigurations
        /// casts it by trigger type.
        /// </summary>
        protected IPQSTrigger GetTaskTriggerFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            string taskTrigger = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.TaskTriggerXML);
            IPQSTrigger triggerConfiguration = FENROBEXTriggerUtility.ParseXMLString(taskTrigger);

            return triggerConfiguration;
        }


        /// <summary>
        /// This works out the data window in PQZ ticks for the trigger type. The trigger
        /// configuration must be of the concrete trigger class that matches triggerType, or the
        /// cast throws.
        /// </summary>
        protected void ReadStartEndTimeFromTriggerConfigurations(TaskTriggerType triggerType,
                                                             ConfigurationParameterAndValueContainer taskConfiguration,
                                                             IPQSTrigger triggerConfiguration,
                                                             out long startTime,
                                                             out long endTime)
        {

            switch (triggerType)
            {
                case TaskTriggerType.Schedule:

                    // For a schedule, the end is the next execution time minus the configured
                    // shift, cut to the whole minute. The start is then a configured length of
                    // data before that end.
                    FENROBEXScheduleTrigger scheduleTrigger = (FENROBEXScheduleTrigger)triggerConfiguration;
                    DataDurationLength dataDurationType = scheduleTrigger.DataDurationType;
                    double shiftFromNextExecutionInHours = scheduleTrigger.ShiftFromNextExecutionInHours;
                    double dataTimeDuration = scheduleTrigger.DataTimeDurationAccordingToType;

                    PQZDateTime scheduleTriggerNextExecutionLocalTime = taskConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.STD_TASK_NEXT_EXECUTION_TIME);

                    int minutes = GetMintuesPart(shiftFromNextExecutionInHours);
                    // The shift is built from the whole hours plus the rounded minutes, and
                    // seconds are dropped. For example, 1.51 hours gives 1 hour 31 minutes, since
                    // 0.51 times 60 is 30.6 and rounds to 31.
                    TimeSpan shift = new TimeSpan((int)shiftFromNextExecutionInHours, minutes, 0);

                    // The shift is taken off the next execution time in DateTime ticks, then
                    // converted back to PQZ ticks. For example, a run at 06:00 with a 1.5h shift
                    // gives an end time of 04:30.
                    endTime = new PQZDateTime(new DateTime(scheduleTriggerNextExecutionLocalTime.TicksDateTimeFormat - shift.Ticks)).TicksTelroLor;

                    PQZDateTime endTimePQZ = new PQZDateTime(endTime);

                    // Seconds and sub-seconds are cut off, so the end time always falls on a whole
                    // minute.
                    endTimePQZ = new PQZDateTime(endTimePQZ.Year, endTimePQZ.Month, endTimePQZ.Day, endTimePQZ.Hour, endTimePQZ.Minute, 0);
                    endTime = endTimePQZ.TicksTelroLor;

                    // The offset is worked out at the end time, so a time-zone offset reflects
                    // daylight saving on that date.
                    PQZTimeSpan offset = GetOffsetFromConfigurations(taskConfiguration, new PQZDateTime(endTime));
                    // The start is stepped back from the truncated end. For example, an end of
                    // 04:30 with a length of 2 hours gives a start of 02:30.
                    startTime = BuildStartTimeFromDataDuration(endTimePQZ, dataDurationType, dataTimeDuration, offset);

                    break;
                case TaskTriggerType.Immediate:
                    // An immediate trigger carries its own start and end in PQZ ticks. They are
                    // used as they are, with no margins or rounding.
                    FENROBEXImmediateTrigger immediateTrigger = (FENROBEXImmediateTrigger)triggerConfiguration;
                    startTime = immediateTrigger.DataStartTime;
                    endTime = immediateTrigger.DataEndTime;
                    break;
                case TaskTriggerType.Continuous:
                case TaskTriggerType.EventBase:
                    FENROBEXEventTrigger eventTrigger = (FENROBEXEventTrigger)triggerConfiguration;
                    // For continuous and event triggers, the window comes from the task's own
                    // start and end settings and is then widened by the trigger's margins.
                    PQZDateTime dataStartTime = taskConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.STD_TASK_START_TIME);
                    PQZDateTime dataEndTime = taskConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.STD_TASK_END_TIME);
                    long preMargin = eventTrigger.PreMarginPQZTimeSpanTicks;
                    long postMargin = eventTrigger.PostMarginPQZTimeSpanTicks;

                    // A zero or MaxValue end time means the event has not ended, so the window is
                    // centred on its start alone.
                    if (dataEndTime.TicksTelroLor == 0 || dataEndTime.TicksTelroLor == PQZDateTime.MaxValue.TicksTelroLor)
                        dataEndTime = dataStartTime;

                    // Margins below the minimum, zero included, are raised to
                    // MIN_EVENT_PRE_AND_POST_MARGINS_TICKS. This keeps the window from collapsing
                    // to a single instant.
                    if (eventTrigger.PreMarginPQZTimeSpanTicks == 0 || eventTrigger.PreMarginPQZTimeSpanTicks < MIN_EVENT_PRE_AND_POST_MARGINS_TICKS)
                        preMargin = MIN_EVENT_PRE_AND_POST_MARGINS_TICKS;

                    if (eventTrigger.PostMarginPQZTimeSpanTicks == 0 || eventTrigger.PostMarginPQZTimeSpanTicks < MIN_EVENT_PRE_AND_POST_MARGINS_TICKS)
                        postMargin = MIN_EVENT_PRE_AND_POST_MARGINS_TICKS;

                    // Worked example: with both margins at the minimum MIN and an open end, a
                    // start S gives a window from S - MIN to S + MIN, which is twice the minimum
                    // wide.
                    PQZDateTime startTimePQZDateTime = new PQZDateTime(dataStartTime.TicksTelroLor - preMargin);
                    PQZDateTime endTimePQZDateTime = new PQZDateTime(dataEndTime.TicksTelroLor + postMargin);
                    startTime = startTimePQZDateTime.TicksTelroLor;
                    endTime = endTimePQZDateTime.TicksTelroLor;

                    // Since both margins are at least the minimum, this throws only when that
                    // minimum is zero.
                    if (startTime == endTime)
                        throw new ArgumentException("End time cannot be equal to start time");

                    break;
                default:
                    // Any other trigger type throws here instead of returning an empty window.
                    throw new NotImplementedException("Not supported TaskTriggerType");
            }
        }

        /// <summary>
        /// The offset type defaults to the component offset when it is not configured. A missing
        /// value for the chosen type gives a zero offset.
        /// </summary>
        protected PQZTimeSpan GetOffsetFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, PQZDateTime taskStartTime)
        {
            // The stored type is a byte cast to the enum. AutoTimeZone, and any byte that matches
            // no handled value, goes to the default branch, which reads the component's stored
            // offset.
            UTCOffsetType offsetType = UTCOffsetType.AutoTimeZone;
            byte offsetTypeByte;
            if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_UTC_OFFSET_TYPE, out offsetTypeByte))
                offsetType = (UTCOffsetType)offsetTypeByte;
            switch (offsetType)
            {
                case UTCOffsetType.CustomTimeZone:
                    string timeZoneId;
                    // The offset is taken at taskStartTime, so the same time-zone ID gives
                    // different offsets on either side of a daylight-saving change.
                    if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_SELECTED_TIME_ZONE_ID, out timeZoneId))
                    {
                        // FindSystemTimeZoneById throws for an unknown ID, and that exception is
                        // not caught here.
                        TimeSpan utcOffset = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId).GetUtcOffset(taskStartTime.DateTime);
                        return PQZTimeSpan.FromDateTimeTicks(utcOffset.Ticks);
                    }
                    return PQZTimeSpan.Zero;
                case UTCOffsetType.Manual:
                    float offsetInHours;
                    // The manual value is a float in hours, so a half-hour zone works: 5.5 gives
                    // five and a half hours.
                    if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_MANUAL_UTC_OFFSET_VALUE, out offsetInHours))
                        return PQZTimeSpan.FromHours(offsetInHours);
                    return PQZTimeSpan.Zero;
                default:
                    long offsetInTicks;
                    // The stored component offset is already in PQZ ticks and is wrapped without
                    // any conversion.
                    if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_UTC_OFFSET, out offsetInTicks))
                        return new PQZTimeSpan(offsetInTicks);
                    return PQZTimeSpan.Zero;
            }
        }
        /// <summary>
        /// A missing wait setting gives 0, which makes WaitForData return at once without querying
        /// the server.
        /// </summary>
        protected double GetWaitForDataInHoursFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            double waitingPeriod;
            if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_WAIT_FOR_DATA_TIME_IN_HOURS, out waitingPeriod))
                return waitingPeriod;
            return 0;
        }
        /// <summary>
        /// The components-and-tags XML of the task is parsed here. GetTaskComponents treats a null
        /// result as an empty selection.
        /// </summary>
        protected TaskSelectedComponentsAndTags GetSelectedComponentsAndTagsFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            return TaskXMLUtility.ReadTaskComponentsAndTags
                (taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS));
        }

        /// <summary>
        /// This polls every minute until more than minPercentsRequested of the data is available,
        /// the task is stopped, or the wait runs out. A wait of 0 hours returns at once.
        /// </summary>
        virtual protected void WaitForData(Guid componentID, HashSet<MeasurementParameterBase> parameters,
                                           PQZDateTime startTime, PQZDateTime endTime, float minPercentsRequested, double maxWaitingTimeInHours)
        {
            // The wait is timed from this point, so the first availability query and every sleep
            // after it count toward the limit.
            PQZDateTime utcNow = PQZDateTime.UtcNowTelroLor;
            long maxWaitingTimeTicks = PQZTimeSpan.FromHours(maxWaitingTimeInHours).TicksTelroLor;

            // This check comes before the first query, so a zero wait makes no server call at all.
            if (maxWaitingTimeInHours == 0)
                return;

            // A failed availability query returns NaN, and NaN compares false, so a failure counts
            // as "not enough data yet" and the wait goes on.
            if (GetAvailableDataPercents(componentID, parameters, startTime, endTime) > minPercentsRequested)
                return;

            PQZDateTime nowPQZ;
            // The loop always sleeps at least once, so after a failed first check the wait lasts
            // at least one minute, even when maxWaitingTimeInHours is shorter. A 2-hour wait
            // allows about 120 further checks.
            do
            {
                if (this._stopTask == true)
                    return;

                System.Threading.Thread.Sleep(MILLI_IN_ONE_MINUTE);

                if (this._stopTask == true)
                    return;

                if (GetAvailableDataPercents(componentID, parameters, startTime, endTime) > minPercentsRequested)
                    return;

                nowPQZ = PQZDateTime.UtcNowTelroLor;
            }
            while ((nowPQZ.TicksTelroLor - utcNow.TicksTelroLor) < maxWaitingTimeTicks);
        }

        /// <summary>
        /// BuildSpecialPathForFTP strips this six-character scheme before splitting the path and
        /// adds it back in front of the host part.
        /// </summary>
        private static string FTP_PREFIX = "ftp://";
        /// <summary>
        /// The file name is built from the task name and, when compVN is set, "COMP", the cleaned
        /// compVN and the first four characters of the GUID. Then come an optional "EV_id", the
        /// start time as dd_MM_yy_HH_mm_ss, an optional duration, an optional postfix, and the
        /// extension.
        /// </summary>
        protected string BuildFileName(Guid compID, string taskName, string compVN,
                                       long dataStartTimeTicks, string extension,
                                       long? eventID = null, string postFix = "", long? durationInSeconds = null)
        {

            // Only the component name is cleaned. taskName is used as it is given, so its
            // characters reach the file name unchanged.
            if (!string.IsNullOrEmpty(compVN))
                compVN = this.ValidateString(compVN);

            string compIDContainer = string.Empty;

            // Only the first four hex digits of the GUID are used. Guid.Empty leaves this part
            // empty.
            if (compID != Guid.Empty)
                compIDContainer = compID.ToString().Substring(0, 4);

            PQZDateTime startTimePQZ = new PQZDateTime(dataStartTimeTicks);

            string fileName = string.Empty;

            // Without compVN, no '_' follows the task name, so the next part runs straight on. For
            // task T and event 7 the name starts TEV_7_, and without an event the date follows T
            // directly.
            if (string.IsNullOrEmpty(compVN))
                fileName = taskName;
            else
                fileName = taskName + "_" + COMP + "_" + compVN + "_" + compIDContainer + "_";

            if (eventID != null)
                fileName = fileName + EVENT + "_" + eventID + "_";

            // With compVN the layout is task, COMP, name, four GUID digits, then the date part
            // dd_MM_yy and the time part HH_mm_ss. For example, task Export and component Meter
            // with ID 1a2b... give Export_COMP_Meter_1a2b_ followed by the date and time parts.
            fileName = fileName + startTimePQZ.ToString("dd_MM_yy", 0) + "_" + startTimePQZ.ToString("HH_mm_ss", 0);

            if (durationInSeconds != null)
                fileName = fileName + "_" + durationInSeconds;

            if (!string.IsNullOrEmpty(postFix))
                fileName = fileName + "_" + postFix;

            // The extension is expected without a dot, because one is added here; csv gives .csv.
            fileName = fileName + "." + extension;

            return fileName;
        }



        /// <summary>
        /// Every character that Windows does not allow in a file name is replaced with '.'.
        /// </summary>
        protected string ValidateString(string input)
        {
            // Each forbidden character is replaced in turn, so a:b/c gives a.b.c. Unlike
            // RemoveNotAllowedCharchters, this list also covers the backslash and the double
            // quote.
            foreach (var charToCheck in NOT_ALLOWD_CHARS)
            {
                if (input.Contains(charToCheck))
                {
                    input = input.Replace(charToCheck, '.');
                }
            }
            return input;
        }



        /// <summary>
        /// Each output file is uploaded to the FTP path, with path codes filled in for each
        /// component. Nothing is sent when no FTP path is configured.
        /// </summary>
        protected void HandleFTPOutputRequests(ConfigurationParameterAndValueContainer taskConfiguration, Dictionary<Guid, Tuple<string, List<string>>> outputFiles)
        {
            // A null or empty file map makes this do nothing, and no FTP setting is read.
            if (outputFiles != null && outputFiles.Count > 0)
            {
                string ftpPath = null;

                if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_FTP_PATH, out ftpPath))
                {
                    string ftpUserName = string.Empty;
                    string ftpPassword = string.Empty;
                    bool ftpUsePassive = false;

                    taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_FTP_USERNAME, out ftpUserName);
                    taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_FTP_PASSWORD, out ftpPassword);
                    // Passive mode is on unless the configuration holds a value for it.
                    if (!taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_FTP_IS_PASSIVE, out ftpUsePassive))
                        ftpUsePassive = true;

                    // Each key is a component ID, Item1 is that component's virtual name, and
                    // Item2 lists file paths. Every file is opened from its listed path, not from
                    // the temp folder.
                    foreach (KeyValuePair<Guid, Tuple<string, List<string>>> pair in outputFiles)
                    {
                        for (int i = 0; i < pair.Value.Item2.Count; i++)
                        {
                            string fileName = Path.GetFileName(pair.Value.Item2[i]);

                            string url;
                            string folderNameToCreate;
                            // The URL and folder are worked out again for every file. Date and
                            // time codes can therefore differ between files whose uploads fall
                            // either side of a change of second, minute or day.
                            BuildSpecialPathForFTP(ftpPath, pair.Key.ToString(), pair.Value.Item1, out url, out folderNameToCreate);

                            // Each file stays open only for its own upload and is closed even when
                            // FTPUpload throws. That exception then ends the loop for all the
                            // remaining files.
                            using (FileStream stream = new FileStream(pair.Value.Item2[i], FileMode.Open, FileAccess.Read))
                            {
                                // The upload passes keepAlive true and SSL false, along with the
                                // configured usePassive setting.
                                this.FTPUpload(ftpUserName, ftpPassword, url, folderNameToCreate, fileName, stream, true, ftpUsePassive, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Files are moved out of the temp directory into the custom path, and each list entry is
        /// updated to the new location. A name that is already taken gets a "(n)" suffix rather
        /// than being overwritten.
        /// </summary>
        protected void HandleMoveFilesToCustomPath(ConfigurationParameterAndValueContainer taskConfiguration, Dictionary<Guid, Tuple<string, List<string>>> outputFiles)
        {
            // Without an output path setting, nothing is moved and every list keeps its temp
            // paths.
            string customPath = null;
            if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, out customPath))
            {

                // A path without codes is the same for all components, so the else branch uses it
                // as it is for every file.
                if (customPath.Contains(PATH_CODE_SEPERATOR_CHARACTER))
                {
                    foreach (KeyValuePair<Guid, Tuple<string, List<string>>> pair in outputFiles)
                    {
                        for (int i = 0; i < pair.Value.Item2.Count; i++)
                        {
                            string fileName = Path.GetFileName(pair.Value.Item2[i]);
                            // When the path has codes, the folder is worked out for each
                            // component, so files of different components can land in different
                            // folders.
                            string finalPath = BuildSpecialPath(customPath, pair.Key.ToString(), pair.Value.Item1, "\\", false);

                            if (!Directory.Exists(finalPath))
                                Directory.CreateDirectory(finalPath);

                            // The free-name check runs just before each move. Two files with the
                            // same name in one run therefore become name.ext and name(1).ext.
                            finalPath = Path.Combine(finalPath, fileName);
                            finalPath = BaseTask.GetNextFileFullName(finalPath);
                            // The source is rebuilt from the temp folder and the file name alone,
                            // so the listed folder of the file is not used as the source.
                            System.IO.File.Move(Path.Combine(_tempDirectory, fileName), finalPath);
                            // Writing the new path back into Item2 lets a later reader of the same
                            // lists, such as HandleFTPOutputRequests, open the file where it now
                            // lies.
                            pair.Value.Item2[i] = finalPath;
                        }
                    }
                }
                else
                {
                    foreach (KeyValuePair<Guid, Tuple<string, List<string>>> pair in outputFiles)
                    {
                        for (int i = 0; i < pair.Value.Item2.Count; i++)
                        {
                            string fileName = Path.GetFileName(pair.Value.Item2[i]);
                            string finalPath = customPath;

                            if (!Directory.Exists(finalPath))
                                Directory.CreateDirectory(finalPath);

                            finalPath = Path.Combine(finalPath, fileName);
                            finalPath = BaseTask.GetNextFileFullName(finalPath);
                            System.IO.File.Move(Path.Combine(_tempDirectory, fileName), finalPath);
                            pair.Value.Item2[i] = finalPath;
                        }
                    }
                }
            }

        }

        #region FTP
        /// <summary>
        /// Before uploading, this creates the target folder, then retries the upload up to
        /// MAX_UPLOAD_REATTEMPTS times on web errors. It returns after a ClosingData reply, and
        /// also when an SSL upload ends in a protocol error.
        /// </summary>
        private void FTPUpload(string userName, string password, string url,
                               string folderName, string fileName,
                               Stream stream, bool keepAlive, bool usePassive, bool isSSLEnable,
                               int timeOutInSeconds = DEFAULT_TIMEOUT_IN_SECONDS)
        {

            // isRetry stays true until a ClosingData reply arrives. numberOfAttempts counts
            // failures at all three retry points: opening the request stream, a reply with another
            // status, and a web error while sending.
            bool isRetry = true;
            int numberOfAttempts = 0;

            Stream requestStream = null;
            FtpWebRequest request = null;
            FtpWebResponse res = null;

            TimeSpan timeOut = TimeSpan.FromSeconds(timeOutInSeconds);

            Exception createDirectoryException;

            // An empty folder name skips the MakeDirectory step, and the file then goes directly
            // under url followed by '/' and its name.
            if (!string.IsNullOrEmpty(folderName) && !FTPCreateDirectory(userName, password, usePassive, url, folderName, isSSLEnable, out createDirectoryException))
            {
                if (createDirectoryException != null && createDirectoryException is WebException)
                    throw (WebException)createDirectoryException;
                else
                    throw new WebException("Fail to connect");
            }

            // folderName is used here without a null check, so a null folder name throws.
            url += folderName;
            if (!folderName.EndsWith("/"))
                url += "/";
            // For example, a host URL with folder /out/a and file x.csv gives the host URL
            // followed by /out/a/x.csv.
            url += fileName;

            while (isRetry == true)
            {
                try
                {
                    // A new request is built on every pass, because a WebRequest object cannot be
                    // sent a second time.
                    request = (FtpWebRequest)WebRequest.Create(url);
                    // An empty WebProxy has no address, so the request goes out directly and not
                    // through a system proxy.
                    request.Proxy = new WebProxy();
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                    request.Credentials = new NetworkCredential(userName, password);
                    request.UseBinary = true;
                    request.KeepAlive = keepAlive;
                    request.UsePassive = usePassive;
                    request.Timeout = (int)timeOut.TotalMilliseconds;
                    // MaxIdleTime is in milliseconds, so a pooled connection that stays idle is
                    // dropped after 20 seconds.
                    request.ServicePoint.MaxIdleTime = 20000;
                    // The content length comes from stream.Length, which needs a seekable stream,
                    // as the FileStream opened by HandleFTPOutputRequests is.
                    request.ContentLength = stream.Length;
                    request.EnableSsl = isSSLEnable;

                    try
                    {
                        // A failure to open the data stream counts as a failed attempt and is
                        // retried. After the last retry, the WebException goes to the caller.
                        requestStream = request.GetRequestStream();
                    }
                    catch (WebException ex)
                    {
                        if (numberOfAttempts < MAX_UPLOAD_REATTEMPTS)
                        {
                            // Thread.Sleep takes milliseconds, so this value is used as a pause in
                            // milliseconds.
                            System.Threading.Thread.Sleep(UPLOAD_REATTEMPT_TIMEOUT_IN_SECONDS);
                            numberOfAttempts++;
                            isRetry = true;
                            continue;
                        }
                        else
                        {
                            throw ex;
                        }
                    }

                    var sw = new Stopwatch();
                    sw.Start();

                    try
                    {
                        byte[] buffer = new byte[BUFFER_SIZE];
                        int readBytes = 0;
                        // The length is cast to int, so the file must be smaller than 2 GB.
                        int len = (int)stream.Length;
                        // Rewinding to 0 means each retry sends the whole file again from the
                        // start.
                        stream.Position = 0;
                        do
                        {
                            // Each read asks for no more than what is left. A 50000-byte file goes
                            // out as 24576, 24576 and 848 bytes, and a read of zero bytes also
                            // ends the loop.
                            readBytes = stream.Read(buffer, 0, Math.Min(len, BUFFER_SIZE));
                            requestStream.Write(buffer, 0, readBytes);
                            len = len - readBytes;
                        } while (len > 0 && readBytes > 0);

                        // Closing the request stream ends the upload data, and only then is the
                        // server's reply read.
                        requestStream.Close();

                        try
                        {
                            res = (FtpWebResponse)request.GetResponse();

                            // ClosingData (226) is the server's reply after a transfer has
                            // finished successfully.
                            if (res.StatusCode == FtpStatusCode.ClosingData)
                            {
                                isRetry = false;
                            }
                            else
                            {
                                // Any status other than ClosingData counts as a failed attempt and
                                // is retried the same way as a connection failure.
                                if (numberOfAttempts < MAX_UPLOAD_REATTEMPTS)
                                {
                                    System.Threading.Thread.Sleep(UPLOAD_REATTEMPT_TIMEOUT_IN_SECONDS);
                                    numberOfAttempts++;
                                    isRetry = true;
                                    continue;
                                }
                                throw new WebException("Can't upload the file");
                            }
                        }
                        catch (WebException ex)
                        {
                            // With SSL, a protocol error after the data was sent ends the upload
                            // loop without an exception.
                            if (isSSLEnable && (ex.Status == WebExceptionStatus.ProtocolError))
                            {
                                break;
                            }
                            else
                                throw ex;
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }


                    }
                    catch (IOException ex)
                    {
                        // Read or write errors on the streams, and unsupported-stream errors, are
                        // not retried and go straight to the caller.
                        throw ex;
                    }
                    catch (NotSupportedException ex)
                    {
                        throw ex;
                    }
                    catch (WebException ex)
                    {
                        // A web error while sending, or one passed up from the reply check, is
                        // retried until the attempts run out. The loop then goes round again,
                        // since isRetry is still true.
                        if (numberOfAttempts < MAX_UPLOAD_REATTEMPTS)
                        {
                            System.Threading.Thread.Sleep(UPLOAD_REATTEMPT_TIMEOUT_IN_SECONDS);
                            numberOfAttempts++;
                            isRetry = true;
                        }
                        else
                            throw ex;
                    }

                    sw.Stop();
                }
                finally
                {
                    // The request is aborted after every attempt, whether it succeeded or not, so
                    // no connection stays open into the next retry.
                    if (request != null)
                    {
                        request.Abort();
                    }
                    if (res != null)
                    {
                        res.Close();
                    }

                }
            }
        }

        /// <summary>
        /// The folder URL is built by joining url and basicFolderString with exactly one '/'
        /// between them, and a MakeDirectory request is sent. True means the folder was made or the
        /// server answered 550.
        /// </summary>
        private bool FTPCreateDirectory(string FTPUserName, string FTPPassword, bool usePassive, string url, string basicFolderString, bool isSSLEnable, out Exception exOut)
        {
            TimeSpan timeOut = TimeSpan.FromSeconds(DEFAULT_TIMEOUT_IN_SECONDS);
            string folderNameToCreate = string.Empty;
            exOut = null;

            // With a trailing '/' on the host and a leading '/' on the folder, only one slash
            // remains. For example, host/ plus /out becomes host/out.
            if (url.EndsWith("/"))
            {
                //Remowe the last char
                url = url.Remove(url.Length - 1, 1);
            }

            if (!basicFolderString.StartsWith("/"))
            {
                folderNameToCreate = url + @"/" + basicFolderString;
            }
            else
            {
                folderNameToCreate = url + basicFolderString;
            }

            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(folderNameToCreate);
                request.Proxy = new WebProxy();
                request.Method = WebRequestMethods.Ftp.MakeDirectory;
                request.Credentials = new NetworkCredential(FTPUserName, FTPPassword);
                request.KeepAlive = true;
                request.UsePassive = usePassive;
                request.Timeout = (int)timeOut.TotalMilliseconds;
                request.ServicePoint.MaxIdleTime = 20000;
                request.EnableSsl = isSSLEnable;

                // The response is closed at once. Getting here without an exception means the
                // server accepted the MakeDirectory request.
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {

                }

                return true;
            }
            catch (WebException wex)
            {
                // exOut is set even when the 550 reply is then treated as success. The caller
                // looks at it only when false is returned.
                exOut = wex;
                FtpWebResponse response = (FtpWebResponse)wex.Response;
                // An FTP server answers ActionNotTakenFileUnavailable (550) when the directory
                // already exists, so that reply counts as success and the upload can go on.
                if (response != null &&
                     response.StatusCode ==
                     FtpStatusCode.ActionNotTakenFileUnavailable)
                {
                    // Any MakeDirectory failure other than "file unavailable" reports false; the
                    // caller rethrows a WebException as is, and any other error becomes "Fail to
                    // connect".
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // Errors that are not web errors, such as a URI that cannot be parsed, are caught
                // here too and handed back through exOut.
                exOut = ex;
                return false;
            }
        }
        #endregion


        /// <summary>
        /// The event-to-output list is serialized and stored as the single value of a new
        /// configuration container, and that container is returned written out as XML.
        /// </summary>
        protected string WriteEventsIndexToOutpus(List<EventToOutputs> eventsToOutput)
        {
            string eventsToOutputsString = TaskXMLUtility.WriteEventToOutputs(eventsToOutput, false);

            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            container.AddParamWithValue<string>(StandardConfigurationEnum.CSV_EVENT_INDEXES_473, eventsToOutputsString);

            return PQZxml.PQZxmlWriter.WriteParameterAndValueContainer(container, false, false, null);
        }





        public static void BuildSpecialPathForFTP(string path, string compPhysicalName, string compVirtualName,
                                                   out string url, out string directory)
        {
            if (path.ToLower().IndexOf(FTP_PREFIX) != -1)
            {
                path = path.Remove(0, 6);
            }


            string[] parts = path.Split(new string[] { "/" }, StringSplitOptions.None);

            // Everything before the first '/' is taken as the host, and the scheme is added back
            // in lower case, whatever case was configured.
            url = FTP_PREFIX + parts[0];
            directory = string.Empty;

            for (int i = 1; i < parts.Length; i++)
            {
                directory = directory + @"/" + parts[i];
            }

            // Only the folder part goes through code replacement, with '/' as the separator and a
            // leading separator kept. The host part is never changed by path codes.
            directory = BuildSpecialPath(directory, compPhysicalName, compVirtualName, "/", true);
        }


        /// <summary>
        /// This splits the path on pathSeparator and replaces each "prefix?X" token with the prefix
        /// and the value for code X. The values come from the component names or the current local
        /// time. A '?' at the end of a token, or an unknown code, throws ArgumentException.
        /// </summary>
        protected static string BuildSpecialPath(string path, string compPhysicalName, string compVirtualName, string pathSeparator, bool isSeparatorHeaderIsNeeded)
        {
            if (!path.Contains(PATH_CODE_SEPERATOR_CHARACTER))
                return path;

            // The dashes are removed from the physical (GUID) name, so it appears as 32 hex
            // digits.
            compPhysicalName = compPhysicalName.Replace("-", "");
            compVirtualName = RemoveNotAllowedCharchters(compVirtualName);

            string[] pathDirectoryTokens = path.Split(new string[] { pathSeparator }, StringSplitOptions.None);

            string target = string.Empty;

            foreach (string rawStr in pathDirectoryTokens)
            {
                var remainingToken = rawStr;
                while (remainingToken.Contains(PATH_CODE_SEPERATOR_CHARACTER))
                {
                    int separatorCharPlace = remainingToken.IndexOf(PATH_CODE_SEPERATOR_CHARACTER);

                    if (separatorCharPlace == remainingToken.Length - 1)
                        throw new ArgumentException();

                    string type = string.Empty;

                    // For a token of two characters or fewer, such as "?V", the prefix stays
                    // empty.
                    if (remainingToken.Length > 2)
                        type = remainingToken.Substring(0, separatorCharPlace);

                    // Only the one character after '?' is the code. It is upper-cased before
                    // parsing, so ?y and ?Y mean the same.
                    string keyWord = remainingToken.Substring(separatorCharPlace + 1, 1);

                    // The rest of the token is kept for another pass of the loop, so ?Y?M gives
                    // two folder levels, the year and then the month.
                    remainingToken = remainingToken.Substring(separatorCharPlace + 2, remainingToken.Length - separatorCharPlace - 2);

                    FENROBEX.Data.File.FilePathCodeEnum tag;

                    if (!Enum.TryParse<FENROBEX.Data.File.FilePathCodeEnum>(keyWord.ToUpper(), out tag))
                        throw new ArgumentException();


                    switch (tag)
                    {
                        case FENROBEX.Data.File.FilePathCodeEnum.N:
                            // Each code starts a new folder level: first the separator, then any
                            // prefix text, then the value. For example, C:\out\data?Y gives
                            // C:\out\data followed by the year.
                            target = target + pathSeparator + type + compPhysicalName;
                            break;
                        case FENROBEX.Data.File.FilePathCodeEnum.V:
                            target = target + pathSeparator + type + compVirtualName;
                            break;
                        case FENROBEX.Data.File.FilePathCodeEnum.Y:
                            // Year, month and day are written as plain numbers with no leading
                            // zero, so March gives 3 and the fifth day gives 5.
                            target = target + pathSeparator + type + DateTime.Now.Year;
                            break;
                        case FENROBEX.Data.File.FilePathCodeEnum.M:
                            target = target + pathSeparator + type + DateTime.Now.Month;
                            break;
                        case FENROBEX.Data.File.FilePathCodeEnum.D:
                            target = target + pathSeparator + type + DateTime.Now.Day;
                            break;
                        case FENROBEX.Data.File.FilePathCodeEnum.C:
                            // The C code writes the whole date zero-padded with dd_MM_yyyy as a
                            // single folder level.
                            target = target + pathSeparator + type + DateTime.Now.Date.ToString("dd_MM_yyyy");
                            break;
                        case FENROBEX.Data.File.FilePathCodeEnum.T:
                            // hh is the 12-hour clock, so times at 14:05 and at 02:05 give the
                            // same hours part.
                            target = target + pathSeparator + type + DateTime.Now.ToString("hh_mm_ssss");
                            break;
                        // A code that parses but has no case here adds nothing to the path.
                        default:
                            break;

                    }
                }
                // Text left after the last code is appended. The first segment gets a leading
                // separator only when isSeparatorHeaderIsNeeded is set, which lets FTP paths start
                // with "/".
                if (string.IsNullOrEmpty(target))
                {
                    if (isSeparatorHeaderIsNeeded)
                        target = target + pathSeparator + remainingToken;
                    else
                        target += remainingToken;
                }
                else if (!string.IsNullOrEmpty(remainingToken))
                {
                    // For example, a token a?Vb with the virtual name Meter gives aMeter and then
                    // b as a separate folder level.
                    target = target + pathSeparator + remainingToken;
                }
            }
            return target;
        }


        /// <summary>
        /// Seven characters are replaced with '.'. The backslash and the double quote are left as
        /// they are, unlike in ValidateString.
        /// </summary>
        private static string RemoveNotAllowedCharchters(string value)
        {
            return value.Replace("/", ".")
                .Replace(":", ".")
                .Replace("?", ".")
                .Replace("*", ".")
                .Replace("<", ".")
                .Replace(">", ".")
                .Replace("|", ".");
        }

        /// <summary>
        /// Both texts are built from the same inputs, with the trigger type shown through its
        /// Description(). The e-mail gets the event details and offset, while the SMS never
        /// includes them.
        /// </summary>
        protected void GetEmailSMSNotificationMessage(List<string> componentsNames, string taskName, string addonVersion,
                                                      TaskTriggerType taskTriggerType, string taskStatus,
                                                      string taskGroup, string taskType,
                                                      out string emailMessage, out string smsMessage, EventBase triggerEvent = null, string compTriggerName = null,
                                                      PQZTimeSpan? GMTOffset = null)
        {

            emailMessage = CreateNotificationMessageEmail(componentsNames, taskName, addonVersion,
                                                          taskTriggerType.Description(), taskStatus,
                                                          taskGroup, taskType, triggerEvent, compTriggerName, GMTOffset);

            smsMessage = CreateNotificationMessageSMS(componentsNames, taskName, addonVersion,
                                                      taskTriggerType.Description(), taskStatus,
                                                      taskGroup, taskType);
        }

        /// <summary>
        /// The e-mail has one block for each component and feeder pair, joined by '$'. The SMS
        /// lists each component name only once.
        /// </summary>
        protected void GetEmailSMSNotificationMessageForEachComponent(List<Tuple<string, string>> componentsNamesAndFeeder, string taskName, string addonVersion,
                                                      TaskTriggerType taskTriggerType, string taskStatus,
                                                      string taskGroup, string taskType,
                                                      out string emailMessage, out string smsMessage, EventBase triggerEvent = null, string compTriggerName = null,
                                                      PQZTimeSpan? GMTOffset = null)
        {

            emailMessage = string.Empty;
            foreach (var pair in componentsNamesAndFeeder)
            {
                // The same event details and offset are repeated in every component-and-feeder
                // block.
                emailMessage += CreateNotificationMessageEmailForOneFeeder(pair.Item1, pair.Item2, taskName, addonVersion,
                                                          taskTriggerType.Description(), taskStatus,
                                                          taskGroup, taskType, triggerEvent, compTriggerName, GMTOffset) + "$";
            }

            // This removes the trailing '$' added after the last block.
            if (emailMessage.Length > 1)
                emailMessage = emailMessage.Remove(emailMessage.Length - 1, 1);

            // A HashSet drops repeated names, so a component with three selected feeders is listed
            // once in the SMS, in the set's enumeration order.
            HashSet<string> componentNames = new HashSet<string>();
            foreach (var componentName in componentsNamesAndFeeder)
            {
                componentNames.Add(componentName.Item1);
            }
            smsMessage = CreateNotificationMessageSMS(componentNames.ToList(), taskName, addonVersion,
                                                      taskTriggerType.Description(), taskStatus,
                                                      taskGroup, taskType);


        }
        /// <summary>
        /// The result is the subject, a '$', then the HTML body. When triggerEvent is set,
        /// GMTOffset must have a value, or .Value throws.
        /// </summary>
        virtual protected string CreateNotificationMessageEmail(List<string> componentsNames, string taskName, string addonVersion,
                                                                string taskTriggerType, string taskStatus,
                                                                string taskGroup, string taskType,
                                                                EventBase triggerEvent, string compTriggerName,
                                                                PQZTimeSpan? GMTOffset)
        {
            string emailMessage = string.Empty;

            emailMessage += TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskExecutionSummary", "Task execution summary");
            // The '$' separates the subject from the HTML body.
            emailMessage += "$";

            emailMessage += "<p DIR=\"LTR\">";

            // A null or empty name list leaves out the whole component block, including its
            // heading.
            if (componentsNames != null && componentsNames.Count > 0)
            {
                emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_DeviceName",
                    "Copmonent name") + ": </b></div>";

                // The loop stops one short, and the last name is written after it. With names A
                // and B the lines read 1) A and 2) B.
                for (int i = 0; i < componentsNames.Count - 1; i++)
                {
                    emailMessage = emailMessage + "<div>" + (i + 1).ToString() + ") " + componentsNames[i] + "</div>";
                }

                emailMessage = emailMessage + "<div>" + componentsNames.Count.ToString() + ") " + componentsNames[componentsNames.Count - 1] + "</div>";
                emailMessage += HTML_LINE;
            }





            emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName",
                "Task name") + ": </b>" + taskName + "</div>";

            emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.
                TranslateOrSetDefault("Common_Task_TaskGroup", "Task group") + ": </b>" + taskGroup + "</div>";

            emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.
                TranslateOrSetDefault("Common_Task_TaskType", "Task type") + ": </b>" + taskType + "</div>";


            if (triggerEvent != null)
            {
                emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.
                                              TranslateOrSetDefault("Common_EventCaption_Type", "Event type") + ": </b>" + triggerEvent.Class.Description() + "</div>";

                emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.
                                                 TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_ID", "Event ID") + ": </b>" + triggerEvent.SystemIndex.ToString() + "</div>";

                emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault
                    ("Common_Wizard_EventGroupBox_Source", "Source") + ": </b>" + compTriggerName + "</div>";

                // The event's start is shifted by GMTOffset before printing, so a +2 hour offset
                // shows a start of 10:00 as 12:00.
                emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.
                                                TranslateOrSetDefault("Common_Wizard_TimeSelection_StartTime", "Start time") + ": </b>" + (triggerEvent.StartTime + GMTOffset.Value).ToString() + "</div>";

                // The end time is shown only when it is set, meaning neither MinValue nor
                // MaxValue.
                if (triggerEvent.EndTime != PQZDateTime.MaxValue && triggerEvent.EndTime != PQZDateTime.MinValue)
                {
                    emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault
                                                ("Common_Wizard_TimeSelection_EndTime", "End time") + ": </b>" + (triggerEvent.EndTime + GMTOffset.Value).ToString() + "</div>";
                }

                emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault
                    ("Investigation_EventColumnType_EventSource", "Generated by") + ": </b>" + triggerEvent.GeneratedBy + "</div>";
            }

            emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.
                TranslateOrSetDefault("Common_Task_AddOnVersion", "Add-On version") + ": </b>" + addonVersion + "</div>";

            emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault
                ("Common_Task_TriggerType", "Trigger type") + ": </b>" + taskTriggerType + "</div>";

            emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault
                ("Common_Task_TaskResult", "Task result") + ": </b>" + taskStatus + "</div>";

            emailMessage += HTML_LINE;

            emailMessage = emailMessage + "<div><b>- " + TranslationManager.Instance.TranslateOrSetDefault
                                          ("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this message") + "! -</b></div>";
            emailMessage += "</p>";

            return emailMessage;
        }

        /// <summary>
        /// The layout is the same as in CreateNotificationMessageEmail, but with one unnumbered
        /// component, a feeder-name block, and the same rule that an event needs GMTOffset. Each
        /// block is also subject, '$', body, and the caller adds another '$' after it. The joined
        /// text therefore alternates subjects and bodies: subject$body$subject$body.
        /// </summary>
        virtual protected string CreateNotificationMessageEmailForOneFeeder(string componentsName, string feederName, string taskName, string addonVersion,
                                                                            string taskTriggerType, string taskStatus,
                                                                            string taskGroup, string taskType,
                                                                            EventBase triggerEvent, string compTriggerName,
                                                                            PQZTimeSpan? GMTOffset)
        {
            string emailMessage = string.Empty;

            emailMessage += TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskExecutionSummary", "Task execution summary");
            emailMessage += "$";

            emailMessage += "<p DIR=\"LTR\">";

            emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_DeviceName",
                "Copmonent name") + ": </b></div>";

            emailMessage = emailMessage + "<div>" + componentsName + "</div>";
            emailMessage = emailMessage + HTML_LINE;

            emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_FeederName",
                "Feeder name") + ": </b></div>";

            emailMessage = emailMessage + "<div>" + feederName + "</div>";
            emailMessage = emailMessage + HTML_LINE;


            emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName",
                "Task name") + ": </b>" + taskName + "</div>";

            emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.
                TranslateOrSetDefault("Common_Task_TaskGroup", "Task group") + ": </b>" + taskGroup + "</div>";

            emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.
                TranslateOrSetDefault("Common_Task_TaskType", "Task type") + ": </b>" + taskType + "</div>";


            if (triggerEvent != null)
            {
                emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.
                                              TranslateOrSetDefault("Common_EventCaption_Type", "Event type") + ": </b>" + triggerEvent.Class.Description() + "</div>";

                emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.
                                                 TranslateOrSetDefault("Common_TASK_EVENTLOGHEADERS_ID", "Event ID") + ": </b>" + triggerEvent.SystemIndex.ToString() + "</div>";

                emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault
                    ("Common_Wizard_EventGroupBox_Source", "Source") + ": </b>" + compTriggerName + "</div>";

                emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.
                                                TranslateOrSetDefault("Common_Wizard_TimeSelection_StartTime", "Start time") + ": </b>" + (triggerEvent.StartTime + GMTOffset.Value).ToString() + "</div>";

                if (triggerEvent.EndTime != PQZDateTime.MaxValue && triggerEvent.EndTime != PQZDateTime.MinValue)
                {
                    emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault
                                                ("Common_Wizard_TimeSelection_EndTime", "End time") + ": </b>" + (triggerEvent.EndTime + GMTOffset.Value).ToString() + "</div>";
                }

                emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault
                    ("Investigation_EventColumnType_EventSource", "Generated by") + ": </b>" + triggerEvent.GeneratedBy + "</div>";
            }

            emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.
                TranslateOrSetDefault("Common_Task_AddOnVersion", "Add-On version") + ": </b>" + addonVersion + "</div>";

            emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault
                ("Common_Task_TriggerType", "Trigger type") + ": </b>" + taskTriggerType + "</div>";

            emailMessage = emailMessage + "<div><b>" + TranslationManager.Instance.TranslateOrSetDefault
                ("Common_Task_TaskResult", "Task result") + ": </b>" + taskStatus + "</div>";

            emailMessage += HTML_LINE;

            emailMessage = emailMessage + "<div><b>- " + TranslationManager.Instance.TranslateOrSetDefault
                                          ("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this message") + "! -</b></div>";
            emailMessage += "</p>";

            return emailMessage;
        }


        /// <summary>
        /// The SMS is plain text with one entry per line and empty lines between groups. It has no
        /// subject separator and no event block.
        /// </summary>
        virtual protected string CreateNotificationMessageSMS(List<string> componentsNames, string taskName, string addonVersion,
                                                                string taskTriggerType, string taskStatus,
                                                                string taskGroup, string taskType)
        {
            StringBuilder sms = new StringBuilder();

            sms.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskExecutionSummary", "Task execution summary"));
            sms.AppendLine("");

            // Components are numbered the same way as in the e-mail, with the last name written
            // after the loop.
            if (componentsNames != null && componentsNames.Count > 0)
            {
                sms.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_DeviceName",
                    "Component name") + ": ");

                for (int i = 0; i < componentsNames.Count - 1; i++)
                {
                    sms.AppendLine((i + 1).ToString() + ") " + componentsNames[i]);
                }

                sms.AppendLine(componentsNames.Count.ToString() + ") " + componentsNames[componentsNames.Count - 1]);

                sms.AppendLine("");
            }





            sms.AppendLine(TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskName",
                "Task name") + ": " + taskName);

            sms.AppendLine(TranslationManager.Instance.
                TranslateOrSetDefault("Common_Task_TaskGroup", "Task group") + ": " + taskGroup);

            sms.AppendLine(TranslationManager.Instance.
                TranslateOrSetDefault("Common_Task_TaskType", "Task type") + ": " + taskType);


            sms.AppendLine(TranslationManager.Instance.
                TranslateOrSetDefault("Common_Task_AddOnVersion", "Add-On version") + ": " + addonVersion);

            sms.AppendLine(TranslationManager.Instance.TranslateOrSetDefault
                ("Common_Task_TriggerType", "Trigger type") + ": " + taskTriggerType);

            sms.AppendLine(TranslationManager.Instance.TranslateOrSetDefault
                ("Common_Task_TaskResult", "Task result") + ": " + taskStatus);

            sms.AppendLine("");

            sms.AppendLine("- " + TranslationManager.Instance.TranslateOrSetDefault
                ("Common_Task_PleaseDoNotReplyToThisMeassage", "Please do not reply to this message") + "! -");

            return sms.ToString();
        }

        /// <summary>
        /// This throws for None and for any unknown record type.
        /// </summary>
        virtual protected OutputRecordsTypeData GetOutputRecordsData(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            // The builder is chosen by the stored records type. PeriodicAndEvents combines what
            // the periodic-only and events-only builders read.
            ExportDataRecordsType outputRecordsType = (ExportDataRecordsType)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_EXPORT_DATA_OUTPUT_RECORDS_TYPE);
            switch (outputRecordsType)
            {
                case ExportDataRecordsType.PeriodicAndEvents:
                    return CreatePeriodicAndEventsOutputRecordsTypeData(taskConfiguration);
                case ExportDataRecordsType.PeriodicOnly:
                    return CreatePeriodOnlyOutputRecordsTypeData(taskConfiguration);
                case ExportDataRecordsType.EventsOnly:
                    return CreateEventsOnlyOutputRecordsTypeData(taskConfiguration);
                case ExportDataRecordsType.None:
                default:
                    throw new NotSupportedException("ExportDataRecordsType not supported");
            }
        }

        /// <summary>
        /// The event classes, custom events and margins are collected first, then the event
        /// parameters, both through the derived task's overrides. They are packed into one object,
        /// and no server call is made.
        /// </summary>
        virtual protected EventsOnlyOutputRecordsTypeData CreateEventsOnlyOutputRecordsTypeData(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            List<FENROBEX.Data.Events.Enums.EventClass> eventsToRecordsList = null;
            long eventPreMargin = 0;
            long eventPostMargin = 0;
            List<Tuple<FENROBEX.Data.Events.Enums.EventClass, uint>> customEvents = null;


            GetEventsDataFromConfigurations(taskConfiguration, out eventsToRecordsList, out customEvents, out eventPreMargin, out eventPostMargin);

            Dictionary<ExportDataTask.Enums.ResolutionTypeData, HashSet<MeasurementParameterBase>> events_HighResolutionParameters = null;
            HashSet<MeasurementParameterBase> events_WaveformResolutionParameters = null;
            ExportDataTask.Enums.ResolutionTypeData? events_WaveformResolutionParametersType = null;

            //Parameters
            GetEventsParametersFromConfigurations(taskConfiguration, out events_HighResolutionParameters,
                                                  out events_WaveformResolutionParameters,
                                                  out events_WaveformResolutionParametersType);


            return new EventsOnlyOutputRecordsTypeData(
                        eventsToRecordsList, customEvents, eventPreMargin, eventPostMargin,
                        events_HighResolutionParameters, events_WaveformResolutionParameters, events_WaveformResolutionParametersType);
        }

        protected abstract void GetEventsDataFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration,
                                                                out List<FENROBEX.Data.Events.Enums.EventClass> eventsToRecordsList,
                                                                out List<Tuple<FENROBEX.Data.Events.Enums.EventClass, uint>> customEvents,
                                                                out long preMargin,
                                                                out long postMargin);

        protected abstract void GetEventsParametersFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration,
                                                                     out Dictionary<ExportDataTask.Enums.ResolutionTypeData, HashSet<MeasurementParameterBase>> highResParameters,
                                                                     out HashSet<MeasurementParameterBase> waveformResParameters,
                                                                     out ExportDataTask.Enums.ResolutionTypeData? waveformResParametersType);

        virtual protected PeriodOnlyOutputRecordsTypeData CreatePeriodOnlyOutputRecordsTypeData(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            // The low, high and waveform settings are read directly, while the energy settings
            // below use TryGet and fall back when missing.
            Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> lowResolutionParameters = TaskXMLUtility.ReadTaskResolutionParameters(taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_LOW_RESOLUTION_PARAMETERS));
            Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> highResolutionParameters = TaskXMLUtility.ReadTaskResolutionParameters(taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_PERIOD_BASED_HIGH_RESOLUTION_PARAMETERS));
            HashSet<MeasurementParameterBase> waveformResolutionParameters = TaskXMLUtility.ReadTaskParameters(taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_PARAMETERS));
            // The byte is cast straight to the enum, so this nullable always has a value.
            ResolutionTypeData? waveformResolutionParametersType = (ResolutionTypeData)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_PERIOD_BASED_WAVEFORM_RESOLUTION_SELECTED);

            string energyConfiguration = String.Empty;
            HashSet<MeasurementParameterBase> energyResolutionParameters = new HashSet<MeasurementParameterBase>();
            // Without energy parameters an empty set is used, never null.
            if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_PERIOD_BASED_ENERGY_RESOLUTION_PARAMETERS, out energyConfiguration))
            {
                energyResolutionParameters = TaskXMLUtility.ReadTaskParameters(energyConfiguration);
            }

            byte energyResolution = 0;
            taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_PERIOD_BASED_ENERGY_RESOLUTION_SELECTED, out energyResolution);
            // When no energy type is configured, this is 0 cast to the enum, never null.
            EnergyResolutionTypeData? energyResolutionType = (EnergyResolutionTypeData)energyResolution;

            return new PeriodOnlyOutputRecordsTypeData(lowResolutionParameters, highResolutionParameters, waveformResolutionParameters, energyResolutionParameters, waveformResolutionParametersType, energyResolutionType);
        }

        virtual protected PeriodicAndEventsOutputRecordsTypeData CreatePeriodicAndEventsOutputRecordsTypeData(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            // The periodic half is built by the same virtual method as PeriodicOnly, so an
            // override of CreatePeriodOnlyOutputRecordsTypeData also changes this result.
            PeriodOnlyOutputRecordsTypeData periodData = CreatePeriodOnlyOutputRecordsTypeData(taskConfiguration);

            List<FENROBEX.Data.Events.Enums.EventClass> eventsToRecordsList = null;
            long eventPreMargin = 0;
            long eventPostMargin = 0;

            List<Tuple<FENROBEX.Data.Events.Enums.EventClass, uint>> customEvents = null;

            // The event half repeats the steps of CreateEventsOnlyOutputRecordsTypeData without
            // calling it, so an override of that method does not reach this result.
            GetEventsDataFromConfigurations(taskConfiguration, out eventsToRecordsList, out customEvents, out eventPreMargin, out eventPostMargin);

            Dictionary<ExportDataTask.Enums.ResolutionTypeData, HashSet<MeasurementParameterBase>> events_HighResolutionParameters = null;
            HashSet<MeasurementParameterBase> events_WaveformResolutionParameters = null;
            ExportDataTask.Enums.ResolutionTypeData? events_WaveformResolutionParametersType = null;

            //Parameters
            GetEventsParametersFromConfigurations(taskConfiguration, out events_HighResolutionParameters,
                                                  out events_WaveformResolutionParameters,
                                                  out events_WaveformResolutionParametersType);

            return new PeriodicAndEventsOutputRecordsTypeData(periodData.LowResolutionParameters, periodData.HighResolutionParameters,
                                                                     periodData.WaveformResolutionParameters, periodData.WaveformResolutionParametersType,
                                                                     periodData.EnergyResolutionParameters, periodData.EnergyResolutionParametersType,
                                                                     eventsToRecordsList, customEvents, eventPreMargin, eventPostMargin,
                                                                     events_HighResolutionParameters, events_WaveformResolutionParameters, events_WaveformResolutionParametersType);
        }



        protected HashSet<FENROBEX.Data.Events.EventBase> GetEventsFromComponent(Guid compID, long startTime, long endTime,
                                                                            List<FENROBEX.Data.Events.Enums.EventClass> requestedEventsClasses,
                                                                            List<Tuple<FENROBEX.Data.Events.Enums.EventClass, uint>> customEvents)
        {
            HashSet<FENROBEX.Data.Events.EventBase> retVal = new HashSet<FENROBEX.Data.Events.EventBase>();

            // If neither class list nor custom list has entries, no server round trip is made and
            // an empty set is returned.
            if ((requestedEventsClasses == null || requestedEventsClasses.Count == 0) && (customEvents == null || customEvents.Count == 0))
                return retVal;

            // Past the early return, both lists must be non-null. The loop below reads
            // customEvents and adds to requestedEventsClasses.
            FENROBEXRequest request = new FENROBEXRequest();
            Dictionary<FENROBEX.Data.Events.Enums.EventClass, uint> customEventsDictionary = new Dictionary<FENROBEX.Data.Events.Enums.EventClass, uint>();

            //Get exclude COMTRADE ranges 
            ListValuesContainer<uint> excludedRanges;
            // The COMTRADE exclude ranges are read first because the filtering loop below needs
            // them. If the component has none set, an empty list keeps every non-SCADA custom
            // event.
            ConfigurationParameterBase parameterBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EVENT_EXCLUDE_COMTRADE_RANGES);
            GetInstantConfigurationRecord getInstantConfigurationRecord = new GetInstantConfigurationRecord(compID, new List<Configurations.ConfigurationParameterBase>() { parameterBase });
            request.AddRecord(getInstantConfigurationRecord);
            try
            {
                FENROBEXRecordsContainer container = (FENROBEXRecordsContainer)RequestFromServer(request);

                // Record 0 is the only record sent, so an ErrorRecord there means the
                // configuration request failed.
                if (container.GetRecord(0) is ErrorRecord)
                    throw new ArgumentException("Cannot get events from server");
                InstantConfigurationRecord record = container.GetRecord(0) as InstantConfigurationRecord;

                if (record == null)
                    throw new ArgumentException("Cannot get events from server");

                if (!record.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_EXCLUDE_COMTRADE_RANGES, out excludedRanges))
                    excludedRanges = new ListValuesContainer<uint>();
            }
            catch (Exception exception)
            {
                throw exception;
            }

            //Build request
            foreach (Tuple<FENROBEX.Data.Events.Enums.EventClass, uint> customEvent in customEvents)
            {
                // A class given twice keeps only its last ID in this map. That ID is the one the
                // filtering loop tests against the exclude ranges.
                customEventsDictionary[customEvent.Item1] = customEvent.Item2;
                // This appends to the caller's list, so the caller sees the custom classes added
                // after the call returns. The class filter below then also admits the custom
                // classes.
                requestedEventsClasses.Add(customEvent.Item1);
            }


            // A fresh request is built for the events, so the configuration record is not sent a
            // second time.
            request = new FENROBEXRequest();
            // The request asks for at most 100000 events in the range, so a longer range may
            // return only part of them.
            GetEventsRecord eventsRecord = new GetEventsRecord(compID, startTime, endTime, EventRequestTypeEnum.AllStart, 100000, FENROBEX.Data.Events.Enums.LimitTypeEnum.None, FENROBEX.Data.Events.Enums.SegmentationTypeEnum.None);


            FiltersGroup group = new FiltersGroup();
            FENROBEX.Data.Events.Filters.ClassFilter cf = new FENROBEX.Data.Events.Filters.ClassFilter();

            // The class filter and the config-ID filter go into separate filter groups on the same
            // events record.
            if (requestedEventsClasses.Count > 0)
            {
                cf.AddListOfValues(requestedEventsClasses);
                group.AddFilter(cf);
                eventsRecord.Filters.AddFilterGroup(group);
            }

            if (customEvents.Count > 0)
            {
                FiltersGroup customEventsFilterGroup = new FiltersGroup();
                FENROBEX.Data.Events.Filters.ConfigIDFilter customEventFilter = new FENROBEX.Data.Events.Filters.ConfigIDFilter();

                foreach (Tuple<FENROBEX.Data.Events.Enums.EventClass, uint> customEvent in customEvents)
                {
                    customEventFilter.AddSingleValue((int)customEvent.Item2);
                }

                customEventsFilterGroup.AddFilter(customEventFilter);
                eventsRecord.Filters.AddFilterGroup(customEventsFilterGroup);
            }

            request.AddRecord(eventsRecord);

            try
            {
                FENROBEXRecordsContainer records = (FENROBEXRecordsContainer)RequestFromServer(request);

                if (records.GetRecord(0) is ErrorRecord)
                    throw new ArgumentException("Cannot get events from server");
                EventsRecord res = records.GetRecord(0) as EventsRecord;

                // Besides an error record, a missing events record or any status other than OK
                // also fails the call.
                if (res == null || res.Status != Common.PQZStatus.OK)
                    throw new ArgumentException("Cannot get events from server");

                foreach (FENROBEX.Data.Events.EventBase ev in res.GetEventsContainer().GetAllEvents())
                {
                    // Only an event whose class and config ID both match a requested custom pair
                    // gets the exclude-range rule. Other events, including plain class matches,
                    // are always kept.
                    if (customEventsDictionary.ContainsKey(ev.Class) && customEvents.Contains(new Tuple<FENROBEX.Data.Events.Enums.EventClass, uint>(ev.Class, customEventsDictionary[ev.Class])))
                    {
                        // The ID tested is the one the map holds for the event's class, which is
                        // the last one listed for that class. It is not an ID read from the event
                        // itself.
                        bool isExcluded = excludedRanges.Contains(customEventsDictionary[ev.Class]);

                        // The exclude ranges work in opposite ways for the two sources. A
                        // SCADA-generated event is kept only if its config ID is in the excluded
                        // ranges, and any other event is kept only if its ID is not.
                        if (ev.IsGeneratedByScada.HasValue && ev.IsGeneratedByScada.Value == true)
                        {
                            if (!isExcluded)
                                continue;
                        }
                        else if (isExcluded)
                        {
                            continue;
                        }
                    }

                    retVal.Add(ev);
                }

                return retVal;
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// This searches all time for the one event with the given system index, and reads the
        /// component name in the same request. compName stays empty when the name is not returned.
        /// </summary>
        protected void GetEventBySystemIndex(Guid compID,
                                               long eventIndex,
                                               out HashSet<FENROBEX.Data.Events.EventBase> componentEvents,
                                               out string compName)
        {
            componentEvents = new HashSet<FENROBEX.Data.Events.EventBase>();
            compName = string.Empty;
            FENROBEXRequest request = new FENROBEXRequest();
            // The range spans all of Int64, so only the system-index filter narrows the search,
            // and the reply is capped at 10000 events.
            GetEventsRecord getEventsRecord = new GetEventsRecord(
                                                            compID,
                                                            Int64.MinValue,
                                                            Int64.MaxValue,
                                                            EventRequestTypeEnum.AllStart,
                                                            10000, FENROBEX.Data.Events.Enums.LimitTypeEnum.None, FENROBEX.Data.Events.Enums.SegmentationTypeEnum.None);

            FiltersGroup group = new FiltersGroup();
            FENROBEX.Data.Events.Filters.SystemIndexFilter filter = new FENROBEX.Data.Events.Filters.SystemIndexFilter();
            filter.AddSingleValue(eventIndex);
            group.AddFilter(filter);
            getEventsRecord.Filters.AddFilterGroup(group);
            request.AddRecord(getEventsRecord);

            // The name request goes into the same call as record 1, so one round trip returns both
            // the events and the name.
            GetInstantConfigurationRecord instantConfigurationRecord =
                new GetInstantConfigurationRecord(compID);
            instantConfigurationRecord.AddCnfiguration(
                                            new StandardConfiguration(
                                                        StandardConfigurationEnum.STD_NAME,
                                                        FENROBEXType.STRING));
            request.AddRecord(instantConfigurationRecord);

            try
            {
                FENROBEXRecordsContainer records = (FENROBEXRecordsContainer)RequestFromServer(request);

                if (records.GetRecord(0) is ErrorRecord)
                    throw new ArgumentException("Cannot get events from server");
                EventsRecord res = records.GetRecord(0) as EventsRecord;

                if (res == null || res.Status != Common.PQZStatus.OK)
                    throw new ArgumentException("Cannot get events from server");

                foreach (FENROBEX.Data.Events.EventBase ev in res.GetEventsContainer().GetAllEvents())
                {
                    componentEvents.Add(ev);
                }

                // The name is read only when a second record came back.
                if (records.RecordsCount > 1)
                    (records.GetRecord(1) as InstantConfigurationRecord).Configuration.
                        TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_NAME, out compName);
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Returns a measurement point for each available feeder of each component, taken from its
        /// electrical map.
        /// </summary>
        protected List<ComponentMeasurementPoint> GetCompsKeysFromCompsIDs(IEnumerable<Guid> tagComponents)
        {
            List<FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint> compsKeys = new List<ComponentMeasurementPoint>();

            FENROBEXRequest serverRequest = new FENROBEXRequest();

            List<ConfigurationParameterBase> confBaseList = new List<ConfigurationParameterBase>();

            foreach (Guid compId in tagComponents)
            {
                // The same list is passed to every record. Each loop adds one more entry to it, so
                // later records carry duplicate parameters.
                ConfigurationParameterBase confBase = new StandardConfiguration(StandardConfigurationEnum.STD_COMPONENT_SYSTEM_ELECTRICAL_MAP, FENROBEXType.STRING);
                confBaseList.Add(confBase);
                GetInstantConfigurationRecord getInstantConfigRecord = new GetInstantConfigurationRecord(compId, confBaseList);
                serverRequest.AddRecord(getInstantConfigRecord);
            }

            // All components go into one request, and the reply is read in record order.
            FENROBEXRecordsContainer serverResult = (FENROBEXRecordsContainer)RequestFromServer(serverRequest);

            // Only the first record is checked for an ErrorRecord before the loop.
            if (serverResult.GetRecord(0) is ErrorRecord)
                throw new Exception("Failed to load system electrical map");

            foreach (FENROBEXRecordBase resultConfigRecord in serverResult.GetRecords())
            {
                InstantConfigurationRecord instantRecord = resultConfigRecord as InstantConfigurationRecord;

                if (instantRecord != null && instantRecord.Configuration != null)
                {
                    Configurations.ElectricalMapping.SystemElectricalMap sysMapElem = null;
                    ConfigurationParameterAndValue csu;

                    if (instantRecord.Configuration.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_SYSTEM_ELECTRICAL_MAP), out csu))
                    {
                        FENROBEXValue<string> generalMap = csu.ConfigurationValue as FENROBEXValue<string>;

                        if (generalMap != null)
                            sysMapElem = new Configurations.ElectricalMapping.SystemElectricalMap(generalMap.Value);
                    }

                    // sysMapElem is null when the map is missing or is not a string, and this line
                    // would then throw.
                    foreach (uint feederNum in sysMapElem.GetAvailableFeeders())
                    {
                        // Each available feeder gives one point, so a component with feeders 1 and
                        // 2 gives two points with the same component ID.
                        compsKeys.Add(new ComponentMeasurementPoint(instantRecord.ObjectID.Value, feederNum));
                    }
                }
            }

            return compsKeys;
        }

        /// <summary>
        /// This joins the components found by tag with those picked directly, removing duplicates.
        /// It then names each point with the component name, plus the feeder name when more than
        /// one feeder of that component is selected.
        /// </summary>
        protected Dictionary<ComponentMeasurementPoint, string> GetTaskComponents(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            TaskSelectedComponentsAndTags selectedComponentsAndTags = GetSelectedComponentsAndTagsFromConfigurations(taskConfiguration);
            Dictionary<ComponentMeasurementPoint, string> resultSelectedComponentsWithNames = new Dictionary<ComponentMeasurementPoint, string>();

            if (selectedComponentsAndTags != null)
            {
                HashSet<ComponentMeasurementPoint> resultSelectedComponents = new HashSet<ComponentMeasurementPoint>();

                FENROBEX.Data.RecordsContainer.FENROBEXRequest serverRequest = new FENROBEX.Data.RecordsContainer.FENROBEXRequest();

                List<FENROBEX.Data.Configurations.ConfigurationParameterBase> confBaseList = new List<FENROBEX.Data.Configurations.ConfigurationParameterBase>();

                ConfigurationParameterBase confBaseTm = new Configurations.StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_TAGS_MAP, Configurations.Enums.FENROBEXType.STRING);
                confBaseList.Add(confBaseTm);
                // The null object ID asks for a setting that is not tied to any one component.
                GetInstantConfigurationRecord getInstantConfigTagMapRecord = new GetInstantConfigurationRecord(null, confBaseList);
                serverRequest.AddRecord(getInstantConfigTagMapRecord);

                TagMap map = null;

                FENROBEXRecordsContainer tagMapResult = (FENROBEXRecordsContainer)RequestFromServer(serverRequest);

                if (tagMapResult.GetRecord(0) is ErrorRecord)
                    throw new Exception("Failed to load tag map");

                InstantConfigurationRecord instantTmRecord = tagMapResult.GetRecord(0) as InstantConfigurationRecord;

                if (instantTmRecord != null && instantTmRecord.Configuration != null)
                {
                    ConfigurationParameterAndValue tm;

                    if (instantTmRecord.Configuration.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(Configurations.Enums.StandardConfigurationEnum.STD_TAGS_MAP), out tm))
                    {
                        FENROBEXValue<string> tagMapGeneral = tm.ConfigurationValue as FENROBEXValue<string>;

                        if (tagMapGeneral != null)
                            map = new FENROBEX.Data.Configurations.Tag.TagMap(tagMapGeneral.Value, false);
                    }
                }
                // If no tag map comes back, an empty map is used, so tag selections add no
                // components.
                if (map == null)
                {
                    map = new TagMap();
                }

                foreach (FENROBEX.Data.Configurations.ConfigurationParametersAndValuesContainer tagConfig in selectedComponentsAndTags.Tags)
                {
                    // Each tag selection is turned into component IDs through the tag map, then
                    // into one point for each available feeder. A tag therefore selects every
                    // feeder of a matching component.
                    IEnumerable<Guid> componentsSelectedByTag = map.GetComponentsWithTags(tagConfig);

                    foreach (FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint compKey in GetCompsKeysFromCompsIDs(componentsSelectedByTag))
                    {
                        resultSelectedComponents.Add(compKey);
                    }
                }

                // Points that were picked directly already name their feeder and are added as they
                // are.
                foreach (FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint selectedComponent in selectedComponentsAndTags.SelectedComponents)
                {
                    resultSelectedComponents.Add(selectedComponent);
                }

                FENROBEX.Data.RecordsContainer.FENROBEXRequest serverRequestGetConfigrations = new FENROBEX.Data.RecordsContainer.FENROBEXRequest();

                //for names
                Dictionary<Guid, string> componentsNames = new Dictionary<Guid, string>();
                List<FENROBEX.Data.Configurations.ConfigurationParameterBase> confBaseListNames = new List<FENROBEX.Data.Configurations.ConfigurationParameterBase>();

                ConfigurationParameterBase confBaseName = new Configurations.StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_NAME, Configurations.Enums.FENROBEXType.STRING);
                ConfigurationParameterBase confBaseMap = new Configurations.StandardConfiguration(Configurations.Enums.StandardConfigurationEnum.STD_COMPONENT_SYSTEM_ELECTRICAL_MAP, Configurations.Enums.FENROBEXType.STRING);

                confBaseListNames.Add(confBaseName);
                confBaseListNames.Add(confBaseMap);

                // One record is sent for each selected point, so a component with several selected
                // feeders is asked for more than once. Every component also starts with an empty
                // name here.
                foreach (FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint selectedComponent in resultSelectedComponents)
                {
                    GetInstantConfigurationRecord getInstantConfigRecord = new GetInstantConfigurationRecord(selectedComponent.SelectedCompID, confBaseListNames);
                    serverRequestGetConfigrations.AddRecord(getInstantConfigRecord);

                    if (!componentsNames.ContainsKey(selectedComponent.SelectedCompID))
                        componentsNames.Add(selectedComponent.SelectedCompID, "");
                }

                FENROBEXRecordsContainer serverResult = (FENROBEXRecordsContainer)RequestFromServer(serverRequestGetConfigrations);

                Dictionary<Guid, FENROBEX.Data.Configurations.ElectricalMapping.SystemElectricalMap> electricalMaps = new Dictionary<Guid, FENROBEX.Data.Configurations.ElectricalMapping.SystemElectricalMap>();

                foreach (FENROBEXRecordBase resultConfigRecord in serverResult.GetRecords())
                {
                    // Components the server cannot answer for are skipped, and their name stays
                    // empty.
                    if (resultConfigRecord is ErrorRecord)
                        continue;
                    InstantConfigurationRecord instantRecord = resultConfigRecord as InstantConfigurationRecord;

                    if (instantRecord != null && instantRecord.Configuration != null)
                    {
                        ConfigurationParameterAndValue csu;

                        if (instantRecord.Configuration.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_NAME), out csu))
                        {
                            FENROBEXValue<string> componentDEviceName = csu.ConfigurationValue as FENROBEXValue<string>;

                            if (componentDEviceName != null)
                            {
                                // A later record for the same component overwrites the name stored
                                // by an earlier one.
                                if (!componentsNames.ContainsKey(instantRecord.ObjectID.Value))
                                    componentsNames.Add(instantRecord.ObjectID.Value, componentDEviceName.Value);
                                else
                                    componentsNames[instantRecord.ObjectID.Value] = componentDEviceName.Value;

                            }
                        }

                        string electricalMapString;

                        if (instantRecord.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_COMPONENT_SYSTEM_ELECTRICAL_MAP, out electricalMapString))
                        {
                            // A map that cannot be parsed is ignored. Such points then get the
                            // name "Feeder n".
                            try
                            {
                                FENROBEX.Data.Configurations.ElectricalMapping.SystemElectricalMap electricalMap = new Configurations.ElectricalMapping.SystemElectricalMap(electricalMapString);
                                // Indexing instead of Add lets repeated records for one component
                                // replace its map without a duplicate-key error.
                                electricalMaps[instantRecord.ObjectID.Value] = electricalMap;
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

                foreach (var selectedComponent in resultSelectedComponents)
                {
                    bool hasFeeders = CheckNumOfFeeders(selectedComponent.SelectedCompID, resultSelectedComponents);

                    string name = "";
                    uint feeder;
                    // Every selected component was given an entry above, so this holds for all of
                    // them. The name stays empty when the server returned none.
                    if (componentsNames.ContainsKey(selectedComponent.SelectedCompID))
                    {
                        name = componentsNames[selectedComponent.SelectedCompID];
                        if (hasFeeders)
                        {
                            FENROBEX.Data.Configurations.ElectricalMapping.SystemElectricalMap electMap;
                            string feederName = string.Empty;

                            if (electricalMaps.TryGetValue(selectedComponent.SelectedCompID, out electMap))
                            {
                                // A feeder that has no name in the electrical map is left out of
                                // the result completely.
                                if (!electMap.TryGetFeederName(selectedComponent.FeederID, out feederName))
                                    continue;

                                // With a parsed map, the name is the component name, a space and
                                // the feeder's own name from that map.
                                name = name + " " + feederName;
                            }
                            else
                            {
                                // For example, component Meter with feeders 1 and 2 selected and
                                // no parsed map gives Meter Feeder 1 and Meter Feeder 2.
                                name = name + " Feeder " + selectedComponent.FeederID;
                            }
                        }
                    }

                    resultSelectedComponentsWithNames.Add(selectedComponent, name);
                }
            }


            return resultSelectedComponentsWithNames;
        }

        /// <summary>
        /// Returns the base output folder. The one exception is a custom path with codes, where the
        /// part before the first '?' is cut back to its last '\\'. The output and temp directories
        /// are both set to a "Temp" folder next to the last path segment.
        /// </summary>
        protected string SetOutputDirectory(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            string retVal = string.Empty;
            string customPath = null;

            if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, out customPath))
            {
                // Splitting on '?' only tells whether the path holds codes. The text before the
                // first '?' is kept as the base.
                string[] filePathParts = customPath.Split(BaseTask.PATH_CODE_SEPERATOR_CHARACTER);
                if (filePathParts != null && filePathParts.Length > 1)
                {
                    retVal = filePathParts[0];
                    // For example, C:\out\?V\data gives C:\out\. A prefix with no '\' gives an
                    // empty string, because LastIndexOf returns -1 and Substring then takes 0
                    // characters.
                    retVal = retVal.Substring(0, retVal.LastIndexOf('\\') + 1);
                    CreateDirectoryIfNotExists(retVal);
                }
                else
                {
                    retVal = customPath;
                    CreateDirectoryIfNotExists(customPath);
                }
            }
            else
            {
                // Without an output path setting, the base folder comes from the task's
                // temp-folder setting.
                retVal = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.TASK_TEMP_FOLDER_590);
            }

            _outputDirectory = retVal;

            // The base is split on the platform separator so its last segment can be dropped.
            // C:\out\ splits into C:, out and an empty last part, giving C:\out\Temp, while C:\out
            // gives C:\Temp.
            string[] directoryTokens = _outputDirectory.Split(Path.DirectorySeparatorChar);

            StringBuilder tempPathBuilder = new StringBuilder();

            for (int i = 0; i < directoryTokens.Length - 1; i++)
            {
                tempPathBuilder.Append(directoryTokens[i] + Path.DirectorySeparatorChar);
            }

            // With a path of one segment, "Temp" goes under that segment, not beside it.
            if (directoryTokens.Length == 1)
            {
                tempPathBuilder.Append(directoryTokens[0] + Path.DirectorySeparatorChar);
            }

            tempPathBuilder.Append(TEMP_FOLDER);
            CreateDirectoryIfNotExists(tempPathBuilder.ToString());

            // The returned value is the base folder, while both fields now hold the Temp staging
            // path.
            _outputDirectory = tempPathBuilder.ToString();
            _tempDirectory = tempPathBuilder.ToString();

            return retVal;
        }

        /// <summary>
        /// Returns NaN when the server reply is missing, fails or is empty. A success reply without
        /// the percentage value gives 0.
        /// </summary>
        private float GetAvailableDataPercents(Guid componentID, HashSet<MeasurementParameterBase> parameters,
                                                         PQZDateTime startTime, PQZDateTime endTime)
        {
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            // The parameters and the window go to the server as configuration values in a single
            // operation request for the component.
            string taskParameters = TaskXMLUtility.WriteTaskParameters(parameters, false);

            container.AddParamWithValue<string>(StandardConfigurationEnum.STD_COMPONENTS_SUPPORTED_PARAMETERS, taskParameters);
            container.AddParamWithValue<PQZDateTime>(StandardConfigurationEnum.STD_TASK_START_TIME, startTime);
            container.AddParamWithValue<PQZDateTime>(StandardConfigurationEnum.STD_TASK_END_TIME, endTime);

            OperationRequestRecord request = new OperationRequestRecord(componentID, OperationType.OperationWithConfigurationPair, container);
            FENROBEXRequest fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            fenrobexRequest.AddRecord(request);
            // The server call is outside the try, so an exception from RequestFromServer reaches
            // WaitForData, while a bad reply only gives NaN.
            FENROBEXResponse pqzResponse = RequestFromServer(fenrobexRequest);
            try
            {
                OperationResponseRecord response = pqzResponse.GetRecord(0) as OperationResponseRecord;
                if (response != null && response.Status == Common.PQZStatus.OK)
                {
                    ConfigurationParameterAndValueContainer result = response.OperationConfigurationResult;
                    if (result != null && result.Count > 0)
                    {
                        float percents;
                        result.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_AVAILABLE_DATA_IN_PERCENTS, out percents);
                        return percents;
                    }
                    // An empty result throws and is caught just below, so it ends as NaN, the same
                    // as a failed reply.
                    throw new ArgumentNullException("result cannot be null");
                }
            }
            catch (Exception)
            {
            }

            return float.NaN;
        }

        private long BuildStartTimeFromDataDuration(PQZDateTime endTimePQZ, DataDurationLength dataLengthType, double duration, PQZTimeSpan utcOffset)
        {
            // This stays MaxValue for any DataDurationLength that is not handled below.
            PQZDateTime startTimePQZ = PQZDateTime.MaxValue;
            // The duration is negated because each Add* call below goes back from the end time.
            duration *= -1;

            switch (dataLengthType)
            {
                case DataDurationLength.Minutes:
                    // For example, an end of 04:30 with a length of 90 minutes gives a start of
                    // 03:00.
                    startTimePQZ = endTimePQZ.AddMinutes(duration);
                    break;
                case DataDurationLength.Hours:
                    startTimePQZ = endTimePQZ.AddHours(duration);
                    break;
                case DataDurationLength.Days:
                    startTimePQZ = endTimePQZ.AddDays(duration);
                    break;
                case DataDurationLength.Weeks:
                    // Weeks are turned into days, so 2 weeks steps back 14 days.
                    startTimePQZ = endTimePQZ.AddDays(duration * DAYS_IN_WEEK);
                    break;
                case DataDurationLength.Month:
                    // A month has no fixed length, so the shift is done in the configured offset's
                    // local time and the offset is then taken off again. Without this, a month
                    // boundary could fall on the wrong day. For example, with a +2h offset, an end
                    // of 22:00 UTC on 31 Mar becomes 00:00 on 1 Apr local; going back one month
                    // gives 1 Mar local, which is 22:00 UTC on 28 Feb.
                    endTimePQZ += utcOffset;
                    // The cast truncates, so fractional month durations are dropped. For example,
                    // 1.5 becomes 1.
                    startTimePQZ = endTimePQZ.AddMonths((int)duration);
                    startTimePQZ -= utcOffset;
                    break;
            }

            return startTimePQZ.TicksTelroLor;
        }

        /// <summary>
        /// The voltage channels tagged with this signal are gathered from each entry of the
        /// network's time-sorted mapping list. An unknown network, or an entry without this tag,
        /// adds nothing.
        /// </summary>
        private List<uint> GetChannelsOfVoltageSignal(uint netNum, TagConfigEnum signalTag, FENROBEX.Data.Configurations.SystemElectricalMapping.SystemElectricalMappingByTime componentElectricalMap)
        {

            var channelList = new List<uint>();

            if (componentElectricalMap.NetworkMapping.ContainsKey(netNum))
            {
                foreach (FENROBEX.Data.Configurations.SystemElectricalMapping.MappingWithTimes networkMapWithTimes in componentElectricalMap.NetworkMapping[netNum].SortedNetworkMapList)
                {

                    FENROBEX.Data.Configurations.SystemElectricalMapping.NetworkMap networkMap = networkMapWithTimes.Mapping as FENROBEX.Data.Configurations.SystemElectricalMapping.NetworkMap;
                    if (networkMap != null && networkMap.VoltageTags.ContainsKey(signalTag))
                    {

                        channelList.AddRange(networkMap.VoltageTags[signalTag]);
                    }

                }

            }
            return channelList;
        }


        /// <summary>
        /// For each entry of the virtual channel's time-sorted mapping, the physical channel behind
        /// each of the slots A to D that exists is listed. A virtual channel that was remapped over
        /// time therefore yields all of its physical channels.
        /// </summary>
        protected List<uint> GetPhysicalChannelsForVirtual(uint virtualChannel, FENROBEX.Data.Configurations.SystemElectricalMapping.SystemElectricalMappingByTime componentElectricalMap)
        {
            FENROBEX.Data.Configurations.ElectricalMapping.ChannelMappingSortedByTime virtualChannelMapping;
            // An unknown virtual channel leaves this null, and the loop below then throws.
            componentElectricalMap.VirtualToPhysicals.TryGetValue(virtualChannel, out virtualChannelMapping);

            List<uint> physicalChannels = new List<uint>();

            foreach (FENROBEX.Data.Configurations.ElectricalMapping.ChannelMappingStartEndTime channelMapping in virtualChannelMapping.ChannelsAndFactorsByTimeList)
            {
                if (channelMapping.IsExistsChannelMappingA)
                {
                    physicalChannels.Add(channelMapping.ChannelMappingDataA.PhysicalChannel);
                }

                if (channelMapping.IsExistsChannelMappingB)
                {
                    physicalChannels.Add(channelMapping.ChannelMappingDataB.PhysicalChannel);
                }

                if (channelMapping.IsExistsChannelMappingC)
                {
                    physicalChannels.Add(channelMapping.ChannelMappingDataC.PhysicalChannel);
                }

                if (channelMapping.IsExistsChannelMappingD)
                {
                    physicalChannels.Add(channelMapping.ChannelMappingDataD.PhysicalChannel);
                }
            }

            return physicalChannels;
        }



        /// <summary>
        /// Network 0 means any network: every network's feeder with this number adds its channels.
        /// </summary>
        private List<uint> GetChannelsOfCurrentSignal(uint netNum, uint feederNum, TagConfigEnum signalTag, FENROBEX.Data.Configurations.SystemElectricalMapping.SystemElectricalMappingByTime componentElectricalMap)
        {

            var channelList = new List<uint>();
            // Network 0 means any network only when the map has no network numbered 0. When one
            // exists, only that network is searched.
            if (componentElectricalMap.NetworkMapping.ContainsKey(netNum))
            {
                FENROBEX.Data.Configurations.SystemElectricalMapping.NetworkMappingSortedByTime networkMapList = componentElectricalMap.NetworkMapping[netNum];
                if (networkMapList.FeederCollection.ContainsKey(feederNum))
                {
                    foreach (FENROBEX.Data.Configurations.SystemElectricalMapping.MappingWithTimes feederMapWithTimes in networkMapList.FeederCollection[feederNum].SortedFeederMapList)
                    {
                        FENROBEX.Data.Configurations.SystemElectricalMapping.FeederMap feederMap = feederMapWithTimes.Mapping as FENROBEX.Data.Configurations.SystemElectricalMapping.FeederMap;

                        if (feederMap != null && feederMap.CurrentTagList.ContainsKey(signalTag))
                        {

                            channelList.AddRange(feederMap.CurrentTagList[signalTag]);
                        }

                    }
                }
            }
            else if (netNum == 0)
            {
                // Add all networks with feeder that match the feeder number

                foreach (FENROBEX.Data.Configurations.SystemElectricalMapping.NetworkMappingSortedByTime networkMapList in componentElectricalMap.NetworkMapping.Values)
                {
                    if (networkMapList.FeederCollection.ContainsKey(feederNum))
                    {
                        foreach (FENROBEX.Data.Configurations.SystemElectricalMapping.MappingWithTimes feederMapWithTimes in networkMapList.FeederCollection[feederNum].SortedFeederMapList)
                        {
                            FENROBEX.Data.Configurations.SystemElectricalMapping.FeederMap feederMap = feederMapWithTimes.Mapping as FENROBEX.Data.Configurations.SystemElectricalMapping.FeederMap;

                            if (feederMap != null && feederMap.CurrentTagList.ContainsKey(signalTag))
                            {

                                channelList.AddRange(feederMap.CurrentTagList[signalTag]);
                            }

                        }
                    }
                }
            }
            return channelList;
        }

        /// <summary>
        /// Writing to the event log can fail, for example when access is denied. The failure is
        /// only traced so that logging never breaks the task.
        /// </summary>
        protected static void WriteLog(string message, EventLogEntryType type)
        {
            try
            {
                // Every entry from this class uses the same fixed event ID.
                EventLog.WriteEntry(EVENT_LOG_SOURCE, message, type, 4444);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        protected void InitializeLanguageManager(string language)
        {

            // The common messages assembly is looked for in the folder of the assembly that holds
            // BaseTask, found through its CodeBase as a local path.
            string taskAssemblyPath = Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(BaseTask)).CodeBase).LocalPath);
            string taskMessagesDirectoryPath;
            string localDefaultLanguageResourcePath;
            string localAssemblyPath;

            // The second out value is the derived task's assembly path and the third is its
            // resource path. They are passed to LoadLanguage in that method's own parameter order.
            GetLanguageDirectories(out taskMessagesDirectoryPath, out localAssemblyPath, out localDefaultLanguageResourcePath);
            LoadLanguage(language, taskAssemblyPath, taskMessagesDirectoryPath, localDefaultLanguageResourcePath, localAssemblyPath);

            // LoadLanguage already set this when it succeeded. After a failure, this assigns
            // whatever provider was there before, which may be null.
            TranslationManager.Instance.TranslationProvider = _translationProvider;
        }



        /// <summary>
        /// An existing provider only switches language. Otherwise the default texts are loaded from
        /// the local and common assemblies. Failures are logged, and the previous provider stays in
        /// place.
        /// </summary>
        protected void LoadLanguage(string languageCode, string taskPath, string taskMessagesDirectoryPath, string localDefaultLanguageResourcePath, string localAssemblyPath)
        {
            try
            {
                if (_translationProvider != null)
                {
                    // An empty language code leaves the current language unchanged.
                    if (!string.IsNullOrEmpty(languageCode))
                        _translationProvider.CurrentLanguage = new CultureInfo(languageCode);
                }
                else
                {
                    string commonAssemblyPath = Path.Combine(taskPath, COMMON_ASSEMBLY_NAME);
                    Dictionary<string, string> defaultLanguageEntries = TranslateUtils.LoadDefaultLanguage(localAssemblyPath, localDefaultLanguageResourcePath, commonAssemblyPath, COMMON_DEFAULT_LANGUAGE_RESOURCE_PATH);
                    _translationProvider = new FENROBEX.Translator.XMLTranslationProvider(defaultLanguageEntries, languageCode, taskMessagesDirectoryPath);
                }

                TranslationManager.Instance.TranslationProvider = _translationProvider;
            }
            catch (Exception ex)
            {
                WriteLog("Task : Failed to load language " + languageCode + ": Exception" + ex.Message, EventLogEntryType.Error);
            }
        }

        protected void GetLanguageDirectories(out string taskMessageDirectoryPath, out string taskMessageResourcePath, out string taskMessagePathInAssembly)
        {
            // The task assembly and the messages folder are both looked for beside the assembly
            // that holds ChannelConfiguration. That need not be the BaseTask folder used in
            // InitializeLanguageManager.
            string ecaAssemblyPath = Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(FENROBEX.Data.Configurations.ChannelConfiguration)).CodeBase).LocalPath);

            taskMessageResourcePath = Path.Combine(ecaAssemblyPath, this.LocalAssemblyName);
            taskMessageDirectoryPath = Path.Combine(ecaAssemblyPath, DEFAULT_BASE_MESSAGES_DIRECTORY);
            taskMessagePathInAssembly = this.LocalDefaultLanguageResourcePathInAssembly;
        }

        /// <summary>
        /// This uses the task's own provider, unlike the notification builders, which go through
        /// the shared TranslationManager. It returns the default until a provider is loaded.
        /// </summary>
        public string TranslateOrSetDefault(string key, string defaultValue)
        {
            if (_translationProvider == null)
                return defaultValue;
            else
                return _translationProvider.TranslateOrSetDefault(key, defaultValue);
        }

        /// <summary>
        /// This is true when more than one feeder of the component is selected.
        /// </summary>
        private bool CheckNumOfFeeders(Guid compID, HashSet<ComponentMeasurementPoint> selectedComps)
        {
            int count = 0;

            foreach (var comp in selectedComps)
            {
                if (comp.SelectedCompID == compID)
                {
                    count++;
                }
            }

            // For example, points (A,1), (A,2) and (B,1) give true for A and false for B.
            return count > 1;
        }

        /// <summary>
        /// The numeric culture and decimal places are set on the process-wide LocalizationSettings
        /// instance. When not configured, they default to 3 numeric and 2 percentage places.
        /// </summary>
        protected void SetPrecision(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            string numbersCustomCultureName;
            if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.NUMERAL_FORMAT_CUSTOM_CULTURE_NAME_885, out numbersCustomCultureName))
                _numericCustomCultureName = numbersCustomCultureName;

            // A new settings object replaces the shared one on every call, and the decimal places
            // below are set on that new object.
            FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings = new FENROBEX.Data.LocalizationSettings.NumbersFormatSettings
                (FENROBEX.Data.LocalizationSettings.Enums.NumbersFormatEnum.Manual, _numericCustomCultureName);

            uint decimalPlaces;

            // The configured uint is cast to ushort before it is stored as the number of decimal
            // places.
            if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.NUMERAL_FORMAT_NUMERIC_DECIMAL_PLACES_884, out decimalPlaces))
                FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces = (ushort)decimalPlaces;
            else
                FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces = (ushort)NUMERIC_PERCISION;

            uint precentageDecimalPlaces;
            if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.NUMERAL_FORMAT_PERCENTAGE_DECIMAL_PLACES_883, out precentageDecimalPlaces))
                FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces = (ushort)precentageDecimalPlaces;
            else
                FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces = (ushort)PERCENTAGE_PERCISION;
        }
    }
}
